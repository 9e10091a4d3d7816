/*
 * Panel contract: Init and Finish each return a bool, and IsActive queries the panel's state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public interface IPanel
{
    bool Init();
    bool Finish();

    bool IsActive();
}
