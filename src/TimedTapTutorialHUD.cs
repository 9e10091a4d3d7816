/*
 * Tutorial panel whose SetName puts "TIMING" into the inherited label during Init.
 */
using UnityEngine;

public class TimedTapTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "TIMING";
	}
}
