/*
 * Sets this tutorial HUD's title label to AIM via SetName.
 */
using UnityEngine;

public class Aim2TutorialHUD : TutorialHUD {

    protected override void SetName(){
        _tutorialNameText.text = "AIM";
    }

}
