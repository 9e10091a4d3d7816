/*
 * Tutorial panel whose SetName puts "SWIPE TO FLIP" into the label during Init.
 */
using UnityEngine;

public class SwipeToFlipTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "SWIPE TO FLIP";
	}
}
