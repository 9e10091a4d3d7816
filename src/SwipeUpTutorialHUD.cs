/*
 * Tutorial panel whose SetName puts "SWIPE" into the inherited label during Init.
 */
using UnityEngine;

public class SwipeUpTutorialHUD : TutorialHUD
{
    protected override void SetName()
    {
        _tutorialNameText.text = "SWIPE";
    }
}
