/*
 * Tutorial panel whose SetName puts "STRENGTH" into the inherited label during Init.
 */
using UnityEngine;

public class StrengthTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "STRENGTH";
	}
}
