using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Used for mini pictures/icons in the HUDs
/// </summary>
public class IconHUD : PanelBase
{
    [SerializeField] Image _display;

    public void UpdateDisplay(Sprite sprite)
    {
        _display.sprite = sprite;
    }
}
