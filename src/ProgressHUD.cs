using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visual representation of the progress percentage
/// </summary>
public class ProgressHUD : PanelBase
{

    [SerializeField] RectTransform _fillImage;
    /// <summary>
    /// value 0.5 gives a 960-wide fill; the height of 0 relies on the anchors to stretch
    /// vertically.
    /// </summary>
    const float WIDTH = 1920;

    public void UpdateProgress(float value)
    {
        _fillImage.sizeDelta = new Vector2(value * WIDTH, 0);
    }
}
