/*
 * Shows one achievement as a card with its title and either its image or a locked sprite,
 * redrawing when the achievement or the achievements manager raises an event, and opens the
 * achievements modal when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardButton : UnitBehaviour {

	[SerializeField]
	private Text _title;
	[SerializeField]
	private Image _image;
	[SerializeField]
	private Button _button;
	[SerializeField]
	private Sprite _locked;

	private Achievement _achievement;

	public void Init(Achievement achievement){
		_achievement = achievement;

		// Called with null arguments so the card is drawn once before any event arrives.
		UpdateInfo (null, null);

		_achievement.Unlocked += UpdateInfo;
		GM.Achievements.AchievementsLocked += UpdateInfo;

		_button.onClick.AddListener (delegate {
			UI.OpenModal<AchievementsModal>().UpdateDisplay(achievement);});
	}

	private void UpdateInfo(object sender, System.EventArgs e){
		_title.text = _achievement.Title;
		if (_achievement.IsUnlocked ())
		{
			_image.sprite = _achievement.image;
		}
		else
		{
			_image.sprite = _locked;
		}
	}
}
