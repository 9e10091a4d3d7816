/*
 * Modal panel that opens and closes behind a dark layer and a mask layer by tweening their uvRect.
 * Init sets the 3D background, shows the panel through the base, then slides both layers across;
 * Finish slides them out and hides the panel only when that sequence ends.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ModalPanel : PanelBase {

    private Sequence In, Out;

    public override void Init()
    {
        SetupBackground();
        base.Init();
        IntroAnimation();
    }

    public override void Finish()
    {
        ExitAnimation(base.Finish);
    }

    public virtual void OnClose()
    {
        UI.CloseModal();
    }

    protected void SetupBackground()
    {
        if (_UI3DBackground != null)
            _UI3DBackground.texture = UI.UI3DImage;
    }

    protected void IntroAnimation()
    {
        if (_maskLayer == null || _darkLayer == null)
            return;
        
        // Stops a running exit so the two sequences do not drive the same rects.
        Out.Kill();

        // Both layers slide on x from -0.5 to 0.5 over 0.6 s, the mask starting 0.1 s later; once
        // done, the mask and its image are turned off so the content shows unmasked.
        _darkLayer.uvRect = new Rect(-0.5f, 0, 0.5f, 0.285f);
        _maskLayer.uvRect = new Rect(-0.5f, 0, 0.5f, 0.285f);

        In = DOTween.Sequence();
        In.Append(
            DOTween.To(() => _darkLayer.uvRect, x => _darkLayer.uvRect = x, new Rect(0.5f, 0, 0.5f, 0.285f), 0.6f));
        In.Join(
            DOTween.To(() => _maskLayer.uvRect, x => _maskLayer.uvRect = x, new Rect(0.5f, 0, 0.5f, 0.285f), 0.6f)
                .SetDelay(0.1f).OnComplete(() => {
                    _maskLayer.GetComponent<Mask>().enabled = false;
                    _maskLayer.GetComponent<RawImage>().enabled = false;
                }));
        // Unscaled time, so modals opened while the game is paused (timeScale 0) still slide.
        In.SetUpdate(true);
    }

    protected void ExitAnimation(Action cb)
    {
        if (_maskLayer == null || _darkLayer == null)
        {
            // Without both layers the panel is hidden at once and cb is not called.
            base.Finish();
            return;
        }

        In.Kill();

        // The intro left the mask off, so it is turned back on before the exit.
        _maskLayer.GetComponent<RawImage>().enabled = true;
        _maskLayer.GetComponent<Mask>().enabled = true;

        _darkLayer.uvRect = new Rect(0.5f, 0, 0.5f, 0.285f);
        _maskLayer.uvRect = new Rect(0.5f, 0, 0.5f, 0.285f);

        Out = DOTween.Sequence();
        // The exit slides on y from 0 to 1; the callback is appended after the longer 0.5 s tween,
        // so the panel hides after both finish.
        Out.Append(
            DOTween.To(() => _darkLayer.uvRect, x => _darkLayer.uvRect = x, new Rect(0.5f, 1f, 0.5f, 0.285f), 0.5f));
        Out.Join(
            DOTween.To(() => _maskLayer.uvRect, x => _maskLayer.uvRect = x, new Rect(0.5f, 1f, 0.5f, 0.285f), 0.3f));
        Out.AppendCallback(() => cb());
        Out.SetUpdate(true);
    }
}
