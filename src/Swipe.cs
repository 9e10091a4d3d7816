/*
 * Shows an animated swipe prompt. SetDirection places and rotates the arrow, and Show scales the
 * panel in from double size while the images fade in and a timer fill drains over the timeout.
 * When the fill empties, a looping prompt that is still showing replays; otherwise Hide(false)
 * plays the failure exit. _sequence holds whichever show or hide animation is current, and each
 * new one completes the old one first. All tweens use SetUpdate(true), so they run on unscaled
 * time and keep playing when Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;



public class Swipe : PanelBase {

	// Consts

	const float DefaultTimeout = 1.0f;

	// Serialized Vars

	[SerializeField]
	protected RectTransform _swipeTransform;

	[SerializeField]
	Image _timer, _background;

	[SerializeField]
	Image _swipe;

	//PRIVATE VARS
	private Vector2 _swipePosition;

	bool _freezeTimer = false;

	public bool loop = false;

	private bool _isShowing = false;

	bool _showTimer = true;

	/// <summary>
	/// Setting false zeroes the timer's alpha at once. Setting true restores 0.5, the value Show
	/// fades it to, but only while showing; while hidden it stays transparent until the next Show.
	/// </summary>
	public bool showTimer {
		get { return _showTimer; }
		set {
			_showTimer = value;
			if (!_showTimer) {
				var color = _timer.color;
				color.a = 0.0f;
				_timer.color = color;
			} else if (_isShowing){
				var color = _timer.color;
				color.a = 0.5f;
				_timer.color = color;
			}
		}
	}

	/// <summary>
	/// Seconds the timer fill takes to drain from 1 to 0; Finish resets it to DefaultTimeout.
	/// </summary>
	float _timeout = DefaultTimeout;

	/// <summary>
	/// Current show or hide sequence. It is completed before a replacement is built, so its tweens
	/// jump to their end values instead of fighting the new ones.
	/// </summary>
	Sequence _sequence;


	public override void Init(){
		loop = false;
		showTimer = true;
		_freezeTimer = false;
		base.Init();
	}

	public bool IsShowing() {
		return _isShowing;
	}

	/// <summary>
	/// Resets everything to transparent at scale 2, then over 0.5s scales to 1, fades the swipe to
	/// 1, the timer to 0.5 and the background to 0.7, and centres the arrow. The countdown restarts
	/// unless FreezeTimer was called.
	/// </summary>
	public override void Show () {
		_isShowing = true;
		// Stops the running fill tween, so a re-show counts down again from full.
		_timer.DOKill();

		if (_sequence != null) {
			_sequence.Complete();
			_sequence = null;
			DOTween.Kill(_sequence);
		}

		//reset state
		transform.localScale = Vector3.one * 2;
		_swipe.color = new Color(1.0f,1.0f,1.0f,0.0f);
		_timer.color = new Color(0.140f,0.160f,0.210f, 0.0f);
		// The background copies the timer's dark tint, both transparent, so the fades reveal one
		// shared colour.
		_background.color = _timer.color;
		_timer.fillAmount = 1.0f;

		base.Show();

		_sequence = DOTween.Sequence();

		_sequence.Append(transform.DOScale(Vector3.one,0.5f).SetEase(Ease.OutQuad));
		_sequence.Join(_swipe.DOFade(1.0f,0.5f));
		if (_showTimer) {
			_sequence.Join(_timer.DOFade(0.5f,0.5f));
		}
		_sequence.Join(_background.DOFade(0.7f,0.5f));
		// Slides the arrow from the offset SetDirection gave it to the panel centre.
		_sequence.Join(_swipeTransform.DOAnchorPos(Vector2.zero,0.5f));
		_sequence.SetUpdate(true);

		if (!_freezeTimer)
			RunTimer();
	}

	public void Show(Direction direction) {
		SetDirection(direction);
		Show();
	}

	public override void Hide()
	{
		_isShowing = false;
		base.Hide();
	}

	/// <summary>
	/// Clearing _isShowing here stops a looping timer from replaying. On success the arrow
	/// continues to _swipePosition and the panel grows to 1.5; on failure the panel shrinks to
	/// zero.
	/// </summary>
	public void Hide(bool success)
	{
		_isShowing = false;
		_timer.DOKill();
		if (_sequence != null) {
			_sequence.Complete();
			DOTween.Kill(_sequence);
			_sequence = null;
		}

		_sequence = DOTween.Sequence();

		_sequence.Join(_swipe.DOFade(0.0f,0.5f));

		if (_showTimer) {
			_sequence.Join(_timer.DOFade(0.0f,0.5f));
		}

		// Tints toward white while the alpha fade runs in parallel.
		_sequence.Join(_background.DOBlendableColor(Color.white,0.5f));
		_sequence.Join(_background.DOFade(0.0f,0.5f));
		_sequence.SetUpdate(true);

		if (success) {
			_sequence.Join(_swipeTransform.DOAnchorPos(_swipePosition,0.5f));
			_sequence.Join(transform.DOScale(Vector3.one*1.5f,0.5f).SetEase(Ease.InQuad));
		} else {
			_sequence.Join(transform.DOScale(Vector3.zero,0.5f).SetEase(Ease.InQuad));
		}
	}

	public override void Finish(){
		base.Finish();
		loop = false;
		showTimer = true;
		_timeout = DefaultTimeout;
	}

	public void SetTimeout(float timeout){
		_timeout = timeout;
	}

	/// <summary>
	/// The arrow starts 220 units on the side opposite the swipe, and _swipePosition holds the
	/// mirrored end point. For example, Up starts at (0,-220) rotated -90, and a successful Hide
	/// slides it to (0,220). Left uses no rotation.
	/// </summary>
	public virtual void SetDirection(Direction direction) {

		_swipeTransform.localScale = Vector3.one;

		//Set Transformations on arrow to match direction
		switch (direction) {
			case Direction.Up:
				_swipePosition = new Vector2(0,220);
				_swipeTransform.anchoredPosition = new Vector2(0,-220);
				_swipeTransform.localRotation = Quaternion.Euler(0,0,-90);
                break;
			case Direction.Down:
				_swipePosition = new Vector2(0,-220);
				_swipeTransform.anchoredPosition = new Vector2(0,220);
				_swipeTransform.localRotation = Quaternion.Euler(0,0,90);
                break;
			case Direction.Left:
				_swipePosition = new Vector2(-220,0);
				_swipeTransform.anchoredPosition = new Vector2(220,0);
				_swipeTransform.localRotation = Quaternion.Euler(0,0,0);
                break;
			case Direction.Right:
				_swipePosition = new Vector2(220,0);
				_swipeTransform.anchoredPosition = new Vector2(-220,0);
				_swipeTransform.localRotation = Quaternion.Euler(0,0,180);
                break;
		}

	}


	/// <summary>
	/// Clears the freeze flag and drains the fill. If loop is set but the panel is no longer
	/// showing, completion does nothing.
	/// </summary>
	public void RunTimer() {
		_freezeTimer = false;
		// Timer
		_timer.DOFillAmount(0, _timeout).SetUpdate(true).OnComplete(() => {
			if(loop) {
				if (_isShowing) {
					//reset position
					_swipeTransform.anchoredPosition = -_swipePosition;
					Show();
				}
			} else {
				Hide(false);
			}
		});
	}

	/// <summary>
	/// Only sets a flag that Show reads; a fill already draining keeps running.
	/// </summary>
	public void FreezeTimer() {
		_freezeTimer = true;
	}
}
