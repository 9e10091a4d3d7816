/*
 * Titles this tutorial HUD SWIPE AND HOLD through its SetName override.
 */
using UnityEngine;

public class ArcherySwipeTutorialHUD : TutorialHUD {

    protected override void SetName(){
        _tutorialNameText.text = "SWIPE AND HOLD";
    }

}
