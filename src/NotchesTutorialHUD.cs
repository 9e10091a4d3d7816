/*
 * Tutorial panel whose SetName puts "TAP AT NOTCHES" into the label during Init.
 */
using UnityEngine;

public class NotchesTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "TAP AT NOTCHES";
	}
}
