/*
 * Tutorial panel whose SetName puts "SWIPE DOWN AND UP" into the label during Init.
 */
using UnityEngine;

public class SwipeUpDownTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "SWIPE DOWN AND UP";
	}
}
