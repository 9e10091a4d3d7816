/*
 * Grid button holding one game's id, name and image; DebugMenu reads id and calls Unselect to
 * switch its toggle off.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugSelectButton : UnitBehaviour 
{
	public int id;
	[SerializeField] private Text _title;
	[SerializeField] private Image _image;
	[SerializeField] private Toggle _toggle;

	public void Init(IGame game)
	{
		id = game.id;
		_title.text = game.GetName ();
		_image.sprite = game.GetImage ();
	}

	public void Unselect()
	{
		_toggle.isOn = false;
	}
}
