/*
 * Animates a tap hint: an outer ring and an inner dot pop in with overshoot, pulse, settle, and
 * can optionally fade and loop. Init centres the hint and starts a looping, fading run; Finish
 * kills the sequence. The position helpers move it across a fixed lower row.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Tap : PanelBase {


	/// <summary>
	/// Side placements sit at x ±400; all three placements share y -250.
	/// </summary>
	private const float X_OFFSET =   400;
	private const float Y_OFFSET = -250;

	[SerializeField]
	Image _tap;

	[SerializeField]
	Image _tapOut;

	[SerializeField]
	RectTransform _tapTransform;

	[SerializeField]
	RectTransform _tapOutTransform;

	Sequence tapSequence;
	/// <summary>
	/// Fade duration in seconds; scale steps take this plus 0.1s. A new value applies from the next
	/// StartAnimation.
	/// </summary>
	float _speed = .3f;

    bool _tapHasToLoop = true;
	bool _tapHasToFade = true;

	public Tap(){
	}

	public override void Init() {
		base.Init ();
		SetOnMiddle ();
		StartAnimation(true,true);
	}

	public override void Finish(){
		base.Finish();
		tapSequence.Kill();
	}

	public void SetSpeed(float speed){
		_speed = speed;
	}

	public void RestartAnimation() {
		tapSequence.Restart(true);
	}

	/// <summary>
	/// With speed 0.3, the pop-in takes 0.4s, the pulse to 0.9/1.1 takes 0.4s and the settle takes
	/// 0.3s, after a 0.1s delay. The previous sequence is killed first so repeated calls don't
	/// stack tweens.
	/// </summary>
	public virtual void StartAnimation(bool tapHasToLoop = true, bool tapHasToFade = true) {
		var delay = .1f;
        float scaleDuration = _speed + delay;
			
		_tapHasToLoop = tapHasToLoop;
		_tapHasToFade = tapHasToFade;

		// Starting transparent at zero scale makes the pop-in grow from nothing.
		_tap.color = new Color(1.0f,1.0f,1.0f,0.0f);
		_tapOut.color = new Color(1.0f,1.0f,1.0f,0.0f);

		_tapTransform.localScale = Vector3.zero;
		_tapOutTransform.localScale = Vector3.zero;

		tapSequence.Kill();
		tapSequence = DOTween.Sequence();

		// Clear all Secuence

		tapSequence.Join(_tapOutTransform.DOScale(1.0f, scaleDuration).SetEase(Ease.OutBack));
		tapSequence.Join(_tapOut.DOFade(1.0f, _speed));

		tapSequence.SetDelay(delay);

		tapSequence.Join(_tapTransform.DOScale(1.0f, scaleDuration).SetEase(Ease.OutBack));
		tapSequence.Join(_tap.DOFade(1.0f, _speed));

		tapSequence.Append(_tapOutTransform.DOScale(0.9f, scaleDuration));
		tapSequence.Join(_tapTransform.DOScale(1.1f, scaleDuration));

		tapSequence.Append(_tapOutTransform.DOScale(1.0f, _speed).SetEase(Ease.OutQuad));
		tapSequence.Join(_tapTransform.DOScale(1.0f, _speed).SetEase(Ease.OutQuad));

		// Without this fade, both images stay opaque after the final step.
		if (_tapHasToFade) {
			tapSequence.Join(_tapOut.DOFade(0f, _speed));
			tapSequence.Join(_tap.DOFade(0f, _speed));
		}

		if (_tapHasToLoop) {
			tapSequence.SetLoops(-1);
		}

		tapSequence.Restart(true);
    }

	public void SetOnRightSide() {
		transform.localPosition = new Vector3(X_OFFSET,Y_OFFSET,0);
	}

	public void SetOnLeftSide() {
		transform.localPosition = new Vector3(-X_OFFSET,Y_OFFSET,0);
	}

	public void SetOnMiddle() {
		transform.localPosition = new Vector3(0.0f, Y_OFFSET, 0);
	}

	/// <summary>
	/// Makes both images opaque at once without touching the running sequence.
	/// </summary>
	public void ResetAlpha() {
		_tap.color = new Color(1.0f,1.0f,1.0f,1.0f);
		_tapOut.color = new Color(1.0f,1.0f,1.0f,1.0f);
	}
}
