/*
 * Runs a tap-hold-release prompt as a state machine. In ShowStart, the background shrinks from 1.1
 * to 0.9. Run then grows the timer from zero, and the background to 1, over the rest of _time.
 * Unless loop is set, Run then swells the background into the release window and tints it red, and
 * a run that ends untouched becomes HideLate. Callers end early through HideSoon, HideLate or
 * HidePerfect. Every state change first kills all tweens so only one state animates.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TapHoldRelease : PanelBase {

	//=========================================================================

	private const float T_SHOW_START = 0.25f;
	private const float T_HIDE_SOON  = 0.40f;
	private const float T_HIDE_LATE  = 0.20f;
	private const float T_HIDE_OK    = 0.50f;
	//=========================================================================

	public bool loop = false;
	/// <summary>
	/// Total seconds from Show until the timer is full. The intro uses T_SHOW_START of it, and half
	/// of _timeWindow drives the swell to 1.2.
	/// </summary>
	float _time = 1f;
	float _timeWindow = 0.2f;

	[SerializeField]
	RectTransform _backgroundTransform;

	[SerializeField]
	RectTransform _timerTransform;

	Image _timerImage;
	Image _backgroundImage;
	Color _backgroundDefaultColor;

	Sequence showSequence;

	enum State {
		ShowStart, // Show
		Run,       // Show + Start
		HideSoon,  // Fast
		HideOk,    // Special Done
		HideLate,
	}

	public void SetTime(float time = 1, float timeWindow = 0.6f) {
		_time = time;
		_timeWindow = timeWindow;
	}

	/// <summary>
	/// The background default is forced opaque so later states can undo hide fades.
	/// </summary>
	public override void Init() {
		_timerImage = _timerTransform.GetComponent<Image>();
		_backgroundImage = _backgroundTransform.GetComponent<Image>();
		_backgroundDefaultColor = _backgroundImage.color;
		_backgroundDefaultColor.a = 1.0f;
		SetTime(1, 0.6f);
		base.Init();
	}

	public override void Finish() {
		base.Finish();
	}

	public override void Show() {
		base.Show();
		SetState(State.ShowStart);
	}

	public override void Hide() {
		KillAllTweens();
		base.Hide();
	}

	public void HideSoon() {
		SetState(State.HideSoon);
	}

	public void HideLate() {
		SetState(State.HideLate);
	}

	public void HidePerfect() {
		SetState(State.HideOk);
	}

	private void SetState(State state) {
		if (state == State.ShowStart) {
			KillAllTweens();
			_backgroundTransform.gameObject.SetActive(true);
			_timerTransform.gameObject.SetActive(false);

			_backgroundImage.color = _backgroundDefaultColor;
			_timerImage.color = Color.white;

			_backgroundTransform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			_backgroundTransform
				.DOScale(new Vector3(0.9f, 0.9f, 0.9f), T_SHOW_START)
				.OnComplete(OnShowComplete);
		}
		else if (state == State.Run) {
			KillAllTweens();
			_timerTransform.gameObject.SetActive(true);
			_timerTransform.localScale = Vector3.zero;
			_backgroundImage.color = _backgroundDefaultColor;

			showSequence = DOTween.Sequence();
			Tweener appendTween;

			appendTween = _timerTransform
				.DOScale(new Vector3(1.0f, 1.0f, 1.0f), _time - T_SHOW_START);
			showSequence.Append(appendTween);
			appendTween = _backgroundTransform
				.DOScale(new Vector3(1.0f, 1.0f, 1.0f), _time - T_SHOW_START);
			showSequence.Join(appendTween);
			// Keep the Window

			if (!loop) {
				appendTween = _backgroundTransform
					.DOScale(new Vector3(1.2f, 1.2f, 1.2f), _timeWindow * 0.5f);
				showSequence.Append(appendTween);
				// Change Color Red
				appendTween = _backgroundImage
					.DOColor(new Color(0.920f,0.450f,0.450f), 0.05f);
				showSequence.Join(appendTween);
			}

			showSequence.OnComplete(OnRunComplete);
		}
		else if (state == State.HideLate) {
			// Shrinks to half size and fades in 0.2s; only the background tween carries the
			// completion callback, since all four end together.
			KillAllTweens();
			_timerImage
				.DOFade(0.0f, T_HIDE_LATE);
			_backgroundImage
				.DOFade(0.0f, T_HIDE_LATE);
			_timerTransform
				.DOScale(0.5f, T_HIDE_LATE);
			_backgroundTransform
				.DOScale(0.5f, T_HIDE_LATE)
				.OnComplete(OnHideComplete);			
		}
		else if (state == State.HideSoon) {
			// Collapses both parts to zero over 0.4s.
			KillAllTweens();
			_timerImage
				.DOFade(0.0f, T_HIDE_SOON);
			_timerTransform
				.DOScale(Vector3.zero, T_HIDE_SOON);
			_backgroundImage
				.DOFade(0.0f, T_HIDE_SOON);
			_backgroundTransform
				.DOScale(Vector3.zero, T_HIDE_SOON)
				.OnComplete(OnHideComplete);
		}
		else if (state == State.HideOk) {
			// Hides the background at once while the timer grows to 1.5 and fades.
			KillAllTweens();
			_backgroundTransform.gameObject.SetActive(false);
			_timerImage.DOFade(0.0f, 0.5f);
			_timerTransform
				.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.5f)
				.OnComplete(OnHideComplete);
		}
	}

	void OnShowComplete() {
		SetState(State.Run);
	}

	void OnRunComplete() {
		SetState(State.HideLate);
	}

	/// <summary>
	/// Every hide path ends here, so loop turns the prompt into a repeating cycle.
	/// </summary>
	private void OnHideComplete() {
		if(loop) {	
			Show();		
		} else{		
			Hide();
		}
	}

	/// <summary>
	/// DOTween.Kill(this) also removes tweens targeted at this component itself.
	/// </summary>
	private void KillAllTweens() {
		showSequence.Kill();
		_backgroundTransform.DOKill();
		_timerTransform.DOKill();
		_timerImage.DOKill();
		_backgroundImage.DOKill();
		DOTween.Kill(this);
	}

}
