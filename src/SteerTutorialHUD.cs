/*
 * Tutorial panel whose SetName puts "STEER" into the inherited label during Init.
 */
using UnityEngine;

public class SteerTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "STEER";
	}
}
