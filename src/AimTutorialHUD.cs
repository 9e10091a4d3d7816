/*
 * Gives this tutorial HUD the label AIM when SetName runs.
 */
using UnityEngine;

public class AimTutorialHUD : TutorialHUD {

    protected override void SetName(){
        _tutorialNameText.text = "AIM";
    }

}
