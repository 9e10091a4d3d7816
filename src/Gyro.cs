/*
 * Loops a tilt hint: on Init the phone and arrow graphics swing about the Y axis to one side,
 * across to the other and back to neutral, repeating until Finish kills the sequence. The arrows
 * swing further than the phone, 15 degrees against 10, and each phone step waits 0.2 s before
 * moving.
 */
using UnityEngine;
using DG.Tweening;

public class Gyro : PanelBase 
{
    #region Editor Variables
    [SerializeField] private RectTransform _arrows, _phone;
    #endregion

    #region overridden methods
    public override void Init()
    {
        base.Init();
        StartAnimation();
    }

    public override void Finish()
    {
        base.Finish();
        // Expects Init to have run, since gyroSequence is created only in StartAnimation.
        gyroSequence.Kill();
    }
    #endregion

    #region Animation Implementation
    private Sequence gyroSequence;
    private void StartAnimation()
    {
        // Rotations are cleared before building so every run starts from neutral.
        _phone.localRotation = Quaternion.identity;
        _arrows.localRotation = Quaternion.identity;

        gyroSequence = DOTween.Sequence();
        gyroSequence.Append(_phone.DOLocalRotate(new Vector3(0, -10, 0), 1f).
            SetDelay(.2f).SetEase(Ease.OutQuad));
        gyroSequence.Join(_arrows.DOLocalRotate(new Vector3(0, -15, 0), 1f).
            SetEase(Ease.OutQuad));
        // This step takes 2 s because it crosses from one side to the other, twice the distance of
        // the others.
        gyroSequence.Append(_phone.DOLocalRotate(new Vector3(0, 10, 0), 2f).
            SetDelay(.2f).SetEase(Ease.OutQuad));
        gyroSequence.Join(_arrows.DOLocalRotate(new Vector3(0, 15, 0), 2f).
            SetEase(Ease.OutQuad));
        gyroSequence.Append(_phone.DOLocalRotate(new Vector3(0, 0, 0), 1f).
            SetDelay(.2f).SetEase(Ease.OutQuad));
        gyroSequence.Join(_arrows.DOLocalRotate(new Vector3(0, 0, 0), 1f).
            SetEase(Ease.OutQuad));

        gyroSequence.SetLoops(-1, LoopType.Restart);
        gyroSequence.Play();
    }
    #endregion
}
