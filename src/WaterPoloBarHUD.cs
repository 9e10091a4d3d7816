/*
 * Shows a fill bar and moves a target marker along it by anchor.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterPoloBarHUD : PanelBase
{
    private const float BAR_HEIGHT = 700;

    [SerializeField]
    private Image _fillImage;
    [SerializeField]
    private RectTransform _target;

    public void UpdateBar(float value)
    {
        _fillImage.fillAmount = value;
    }

    public void SetTargetPosition(float value)
    {
        // The value becomes the marker's lower anchor as a fraction of the parent's height;
        // anchorMax stays as it is.
        Vector2 pos = _target.anchorMin;
        pos.y = value;
        _target.anchorMin = pos;
    }
}
