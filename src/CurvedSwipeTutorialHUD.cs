/*
 * Overrides SetName to label this tutorial HUD with SWIPE.
 */
using UnityEngine;

public class CurvedSwipeTutorialHUD : TutorialHUD {

    protected override void SetName(){
        _tutorialNameText.text = "SWIPE";
    }

}
