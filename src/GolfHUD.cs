/*
 * Drives the golf swipe hint and the final aim marker. Show restarts a looping fade-and-slide
 * hint, SetFinalMark places the second crosshair from distance and power and hides the HUD one
 * second later, and Hide kills the hint sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Golf minigame visual representation
/// </summary>
public class GolfHUD : PanelBase
{
    [SerializeField] RectTransform _swipeIndicatorTransform;
    [SerializeField] Image _swipeIndicator;
    [SerializeField] Image _swipeTrace;

    [SerializeField] RectTransform _secondCrossHair;

    Sequence _sequence;

    public override void Show()
    {
        base.Show();

        _secondCrossHair.gameObject.SetActive(false);

        _swipeTrace.color = new Color(1, 1, 1, 0);
        _swipeIndicator.color = new Color(1, 1, 1, 0);

        // Each loop runs as follows: the indicator fades in over 0.5 s with a 0.25 s trace flash,
        // then slides down from 0.75 s to 1.25 s with another trace flash, then shrinks and fades
        // out, ending at 1.4 s.
        _sequence = DOTween.Sequence();

        //create animation where the swipe indicator downcast a trace
        _sequence.Join(_swipeIndicator.DOFade(1, 0.5f));
        _sequence.Join(_swipeTrace.DOFade(1, 0.25f));
        _sequence.Append(_swipeTrace.DOFade(0, 0.25f));
        _sequence.Append(_swipeIndicatorTransform.DOAnchorPos(new Vector2(0, -66.4f), 0.5f));
        _sequence.Join(_swipeTrace.DOFade(1, 0.15f));
        _sequence.Append(_swipeTrace.DOFade(0, 0.15f));
        _sequence.Join(_swipeIndicatorTransform.DOSizeDelta(Vector3.one * 0.8f, 0.1f));
        _sequence.Join(_swipeIndicator.DOFade(0, 0.15f));

        _sequence.SetDelay(0.5f);
        _sequence.SetLoops(-1);
    }

    /// <summary>
    /// the HUD is connected to the minigame mechanic, the power bar marker is added to the UI
    /// </summary>
    public void SetFinalMark(float distance,float power,float sign)
    {
        _sequence.SetLoops(0);

        // distance over 0–1 goes onto -200*sign to 0, so sign picks the side; power over 0–1 goes
        // onto -895 to -26.3.
        float x = Utils.Map(distance, 0, 1, -200 * sign, 0);
        float y = Utils.Map(power, 0, 1, -895, -26.3f);

        _secondCrossHair.anchoredPosition = new Vector2(x, y);
        _secondCrossHair.gameObject.SetActive(true);

        DOVirtual.DelayedCall(1, Hide);
    }

    public override void Hide()
    {
        base.Hide();

        _sequence.Kill();
    }
}
