/*
 * Loops a hint in which one or both arrows fade in, slide across the panel and fade out. The Left
 * and Right flags, set before Show, choose which arrows play, and Finish turns both back on. Hide
 * fades the arrows out before hiding the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SwipeIndicator : PanelBase {

	//Serialized Vars
	[SerializeField]
	RectTransform _leftSwipeTransform;

	[SerializeField]
	RectTransform _rightSwipeTransform;

	[SerializeField]
	Image _leftSwipeImage;

	[SerializeField]
	Image _rightSwipeImage;

	//PRIVATE VARS
	Sequence _swipeSequence;

	/// <summary>
	/// Start and end points mirror each other: each arrow crosses 700 units, the left one from +350
	/// to -350 and the right one from -350 to +350.
	/// </summary>
	Vector2 _finalRightSwipePosition = new Vector2(350f, 0);
	Vector2 _finalLeftSwipePosition  = new Vector2(-350f, 0);
	Vector2 _startLeftSwipePosition  = new Vector2(350f, 0);
	Vector2 _startRightSwipePosition = new Vector2(-350f, 0);

	bool _left  = true;
	bool _right = true;



	public bool Left {
		get {
			return _left;
		}
		set {
			_left = value;
		}
	}

	public bool Right {
		get {
			return _right;
		}
		set {
			_right = value;
		}
	}

	/// <summary>
	/// Each arrow plays a 0.1s fade-in joined with a 1.0s slide, then a 0.4s fade-out, so a pass
	/// lasts 1.5s. With both flags set, the right pass follows the left one. The sequence loops
	/// forever (-1) on unscaled time.
	/// </summary>
	public override void Show () {
		base.Show();

		// Set swipe start positions
		_leftSwipeTransform.anchoredPosition = _startLeftSwipePosition;
		_leftSwipeImage.color = new Vector4(1f,1f,1f,0f);

		_rightSwipeTransform.anchoredPosition = _startRightSwipePosition;
		_rightSwipeImage.color = new Vector4(1f,1f,1f,0f);

		_swipeSequence = DOTween.Sequence();

		if (_left) {
			_swipeSequence.Append(_leftSwipeImage.DOFade(1.0f, 0.1f));
			_swipeSequence.Join(_leftSwipeTransform.DOAnchorPos(_finalLeftSwipePosition, 1.0f));
			_swipeSequence.Append(_leftSwipeImage.DOFade(0.0f, 0.4f));
		}

		if (_left && _right) {
			// The extra 0.2s start delay is added only when both arrows play.
			_swipeSequence.SetDelay(0.2f);
		}

		if (_right) {
			_swipeSequence.Append(_rightSwipeImage.DOFade(1.0f, 0.1f));
			_swipeSequence.Join(_rightSwipeTransform.DOAnchorPos(_finalRightSwipePosition, 1.0f));
			_swipeSequence.Append(_rightSwipeImage.DOFade(0.0f, 0.4f));
		}


		_swipeSequence.SetLoops(-1);
		_swipeSequence.SetUpdate(true);
	}

	/// <summary>
	/// Both the arrow fades and the base.Hide call take 0.2s, so the panel stays visible while the
	/// arrows fade. The looping sequence is killed immediately.
	/// </summary>
	public override void Hide () {
		float time = 0.2f;
		DOVirtual.DelayedCall(time, base.Hide);
		_leftSwipeImage.DOFade(0f, time);
		_rightSwipeImage.DOFade(0f, time);
		_swipeSequence.Kill();
	}

	public override void Finish() {
		_left  = true;
		_right = true;
		base.Finish();
		_swipeSequence.Kill();
	}

}
