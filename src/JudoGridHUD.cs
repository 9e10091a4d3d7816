/*
 * Holds the balance grid's images and exposes them through getters. Each getter returns the
 * serialized array itself, so any change a caller makes to its elements reaches this HUD.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual representation of the balance grid
/// </summary>
public class JudoGridHUD : PanelBase
{
    [SerializeField] Image[] _gridPointsList;
    [SerializeField] Image[] _gridCollidersList;
    [SerializeField] Image[] _highligthDotList;
    [SerializeField] Image[] _arrowList;
    [SerializeField] Image _judoGrid;

    public Image[] GetGridCollidersList()
    {
        return _gridCollidersList;
    }
    public Image[] GetGridPointsList()
    {
        return _gridPointsList;
    }
    public Image[] GetHighlightDotList()
    {
        return _highligthDotList;
    }
    public Image[] GetArrowList()
    {
        return _arrowList;
    }
    public Image GetGridImage()
    {
        return _judoGrid;
    }
}
