/*
 * Tutorial panel whose SetName puts "SWIPE DOWN" into the inherited label during Init.
 */
using UnityEngine;

public class SwipeDownDoubleTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "SWIPE DOWN";
	}
}
