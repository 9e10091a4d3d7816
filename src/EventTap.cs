/*
 * Animates a timed tap prompt. A tap marker is placed at anchored x _width and moves to local x 0
 * over _timeout seconds while a target waits over a dimmed background. SetTimeOut must come before
 * Show, which reads _timeout. Hide(bool) fades everything out and either bursts the target or
 * pulses it. Finish only calls the base Hide.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EventTap : PanelBase
{
    [SerializeField] private Image _background = null;
    
    [SerializeField] private RectTransform _tap = null;
    [SerializeField] private Image _tapImage = null;
    [SerializeField] private Image _tapBackgroundImage = null;
    
    [SerializeField] private RectTransform _target = null;
    [SerializeField] private Image _targetImage = null;
    [SerializeField] private Image _targetBackgroundImage = null;

    private float _timeout;
    public bool ignoreTimeScale = true;

    private float _width = 400.0f;

    public override void Show()
    {
        // Kills running tweens on every element first, so an unfinished Hide cannot keep fading
        // them against the new fades.
        _background.DOKill();
        _tap.DOKill();
        _tapImage.DOKill();
        _tapBackgroundImage.DOKill();
        _target.DOKill();
        _targetImage.DOKill();
        _targetBackgroundImage.DOKill();

        _background.DOFade(0.75f, 0.1f);
        _tapImage.DOFade(0.75f, 0.1f);
        _tapBackgroundImage.DOFade(0.75f, 0.1f);
        _targetImage.DOFade(0.75f, 0.1f);
        _targetBackgroundImage.DOFade(0.75f, 0.1f);

        _target.localPosition = Vector3.zero;
        _target.localScale = Vector3.one;
        _tap.anchoredPosition = new Vector3(_width, 0.0f, 0.0f);
		// With ignoreTimeScale true, the slide runs on unscaled time and keeps its real duration
		// when Time.timeScale changes.
		_tap.DOLocalMoveX(0, _timeout).SetUpdate(ignoreTimeScale);

        base.Show();
    }

    public void SetTimeOut(float timeout)
    {
        _timeout = timeout;
    }

    public void Hide(bool state)
    {
        _background.DOKill();
        _tap.DOKill();
        _tapImage.DOKill();
        _tapBackgroundImage.DOKill();
        _target.DOKill();
        _targetImage.DOKill();
        _targetBackgroundImage.DOKill();

        _background.DOFade(0f, 0.25f);
        _tapImage.DOFade(0f, 0.25f);
        _tapBackgroundImage.DOFade(0f, 0.25f);
        // The marker drifts to -100 units, a quarter of _width, over half the timeout while
        // everything else fades within 0.25 s.
        _tap.DOLocalMoveX(-_width / 4f, _timeout / 2f);
        _targetImage.DOFade(0f, 0.25f);
        _targetBackgroundImage.DOFade(0f, 0.25f);

        // When true, the target bursts to 3x scale. Otherwise it pulses to 1.2x and then settles
        // at 0.95x, about 0.24 s in total.
        if(state)
            _target.DOScale( Vector3.one * 3f, 0.25f);
        else
            _target.DOScale( Vector3.one * 1.2f, 0.12f).OnComplete( ()=>
            {
                _target.DOScale( Vector3.one * 0.95f, 0.12f);
            });
    }

    public override void Finish()
    {
        base.Hide();
    }
}
