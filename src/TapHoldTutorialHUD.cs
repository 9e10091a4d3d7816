/*
 * Tutorial panel whose SetName puts "TAP AND HOLD" into the label during Init.
 */
using UnityEngine;

public class TapHoldTutorialHUD : TutorialHUD
{
    protected override void SetName()
    {
        _tutorialNameText.text = "TAP AND HOLD";
    }
}
