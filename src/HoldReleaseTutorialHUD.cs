/*
 * Sets this tutorial HUD's title to HOLD AND RELEASE in SetName.
 */
using UnityEngine;

public class HoldReleaseTutorialHUD : TutorialHUD {

    protected override void SetName(){
        _tutorialNameText.text = "HOLD AND RELEASE";
    }

}
