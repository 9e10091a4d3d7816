using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Visual representation of the power bar
/// </summary>
public class PowerBarHUD : PanelBase
{
    [SerializeField] Image _fillImage;
    [SerializeField] RectTransform _background;
    [SerializeField] RectTransform _lock;
    [SerializeField] GameObject _targetObject;

    Sequence _lockSequence;
    bool _locked;

    /// <summary>
    /// Read-only; only Lock, Show and Hide change it.
    /// </summary>
    public bool Locked
    {
        get { return _locked; }
    }

    public override void Show()
    {
        //set visual representation to 0% power state
        _lock.localScale = Vector3.zero;
        _background.anchoredPosition = Vector2.zero;
        _background.sizeDelta = Vector2.zero;
        _locked = false;
        UpdateBar(0);
        base.Show();
    }
    /// <summary>
    /// Resets at once after base.Hide, without animation, so the next Show starts at zero.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        _lock.localScale = Vector3.zero;
        _background.anchoredPosition = Vector2.zero;
        _background.sizeDelta = Vector2.zero;
        _locked = false;
        UpdateBar(0);
    }
    public void UpdateBar(float value)
    {
        //we only want to change the visuals when the power bar is not locked
        if (_locked) return;
        _fillImage.fillAmount = value;
    }
    public void Lock(bool value = true)
    {
        // Kills any running lock or unlock animation so the two cannot fight over the same
        // transforms.
        _lockSequence.Kill();
        _lockSequence = DOTween.Sequence();

        //we want to trigger a sequence that animates this HUD
        if (value && !_locked)
        {
            _lock.localScale = Vector3.zero;
            _background.anchoredPosition = Vector2.zero;
            _background.sizeDelta = Vector2.zero;

            _lockSequence.Append(_background.DOAnchorPos(new Vector2(-40, 0), 1));
            _lockSequence.Join(_background.DOSizeDelta(new Vector2(80, 10), 1));
            _lockSequence.Join(_lock.DOScale(Vector3.one, 1));
            _lockSequence.SetEase(Ease.OutBack);
        }
        //else we are unlocking this HUD
        else if(!value && _locked)
        {
            _lockSequence.Append(_lock.DOScale(Vector3.zero, 0.3f));
            _lockSequence.Append(_background.DOAnchorPos(Vector2.zero, 0.3f));
            _lockSequence.Join(_background.DOSizeDelta(Vector2.zero, 0.3f));
            _lockSequence.SetEase(Ease.OutQuad);
        }

        // Set after the branches, which read the old value to decide what to animate.
        _locked = value;
    }

    public void EnableTarget(bool enable)
    {
        _targetObject.SetActive(enable);
    }
}
