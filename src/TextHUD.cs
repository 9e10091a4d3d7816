/*
 * Panel whose only job is to show the string passed to UpdateDisplay.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextHUD : PanelBase {
	[SerializeField]
	private Text _display;

	public void UpdateDisplay(string text){
		_display.text = text;
	}
}
