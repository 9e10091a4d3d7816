/*
 * Menu panel whose back action hands off to UI.CloseMenu.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : PanelBase {

    public virtual void OnBack()
    {
        UI.CloseMenu();
    }
}
