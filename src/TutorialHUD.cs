/*
 * Base tutorial panel: Init runs the base setup, then SetName, which subclasses override to set
 * the label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialHUD : PanelBase
{
    [SerializeField]
    protected Text _tutorialNameText;
    public override void Init()
    {
        base.Init();

        SetName();
    }

    protected virtual void SetName()
    {
    }
}
