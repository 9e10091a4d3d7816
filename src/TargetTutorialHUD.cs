/*
 * Tutorial panel whose SetName puts "TARGET" into the inherited label during Init.
 */
using UnityEngine;

public class TargetTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "TARGET";
	}
}
