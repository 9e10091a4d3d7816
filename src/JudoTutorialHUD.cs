/*
 * Tutorial panel whose SetName puts "TRACE" into the inherited label during Init.
 */
using UnityEngine;

public class JudoTutorialHUD : TutorialHUD
{
	protected override void SetName()
	{
        _tutorialNameText.text = "TRACE";
	}
}
