/*
 * Places a needle on a circle of _radius around _needlePivot at a given angle and turns it to
 * match, as a HUD panel. It also passes its Init, Finish, Show and Hide calls on to a swipe
 * control whose timer is hidden and frozen. Angles outside the range set by SetAngleClamp are
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class AngleHUD : PanelBase
{
    [SerializeField]
    CurvedSwipeRight _swipe;

    [SerializeField]
    RectTransform _needle;
    [SerializeField]
    Vector3 _needlePivot;

    [SerializeField]
    float _radius;

    float _angleMin;
    /// <summary>
    /// With these defaults, any angle from 0 to 360 is accepted until SetAngleClamp narrows the
    /// range.
    /// </summary>
    float _angleMax = 360f;

    public override void Init()
    {
        base.Init();

        _swipe.Init();
        _swipe.showTimer = false;
        _swipe.FreezeTimer();
    }

    public override void Finish()
    {
        base.Finish();

        _swipe.Finish();
    }

    public override void Show()
    {
        base.Show();

        _swipe.Show(false);
    }

    public override void Hide()
    {
        _swipe.Hide();
        base.Hide();
    }

    public void UpdateAngle(float angle)
    {
        angle = Utils.WrapValue(angle, 360f);

        if (angle > _angleMax || angle < _angleMin)
        {
            // An out-of-range angle leaves the needle where the last accepted angle put it.
            return;
        }

        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        float sin = Mathf.Sin(angle * Mathf.Deg2Rad);

        // For angle 90 and _radius 50, the offset is about (0, 50), so the needle sits directly
        // above the pivot.
        _needle.localPosition = _needlePivot + new Vector3(cos * _radius, sin * _radius, 0f);
        _needle.localRotation = Quaternion.Euler(0f, 0f, angle);
    }

    public void SetAngleClamp(float min, float max)
    {
        _angleMin = min;
        _angleMax = max;
    }
}
