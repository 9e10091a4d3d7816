/*
 * Tutorial panel whose SetName puts "TAP" into the inherited label during Init.
 */
using UnityEngine;

public class TapVerticalBarTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "TAP";
	}
}
