/*
 * Supplies AIM as the title text shown by this tutorial HUD.
 */
using UnityEngine;

public class AimGolfTutorialHUD : TutorialHUD {

    protected override void SetName(){
        _tutorialNameText.text = "AIM";
    }

}
