/*
 * Weightlifting minigame. Tapping raises a strength value that decays every frame, and while
 * strength sits inside the current phase's band, an upward swipe lifts the weight into the next
 * phase. After a countdown, StartGame enables taps, and UpdateState moves strength and toggles the
 * swipe prompt. CheckWinningConditions ends the round once both swipes are done and strength
 * reaches the cap, or once the 15 second clock runs out. Each phase's duration goes into
 * _timePhases, and GetScore turns short phases into points.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class Weightlifting : GameBase {

	private const float MAX_TIME = 15f;
	private const float TAP_DELTA = 0.85f;
	private const float MIN_SPEED = 0f;
	private const float MAX_SPEED = 15f;
	private const float THIRD_LIMIT = 15f;
	private const float SECOND_LIMIT = 10.5f;
	private const float FIST_LIMIT = 6f;

	private const int NUM_SWIPES = 2;

	[SerializeField] private Transform _environment;

	private Vector3 _weightInitialPos = new Vector3(0f, 0.232f, -0.046f);

	[SerializeField] private Transform _weight;
	private Transform _weightParent;

	private TKTapRecognizer _tapRecognizer;
	private TKSwipeRecognizer _swipeRecognizer;

	private VerticalBarHUD _verticalBarHUD;
	private Tap _tapGesture;
	private Swipe _swipeHud;

	/// <summary>
	/// Strength bands per phase, with x as the lower bound and y as the upper bound; the last band
	/// is the single value 15, so the final phase asks for full strength.
	/// </summary>
	private Vector2[] speedLimits = {
		new Vector2(FIST_LIMIT, SECOND_LIMIT),
		new Vector2(SECOND_LIMIT, THIRD_LIMIT),
		new Vector2(THIRD_LIMIT, THIRD_LIMIT)
	};
	private float _acceleration = 1f; // Speed to which the player gets the speed benefit.
	private float _deceleration = 3.5f; // Speed that the player loses speed.
	private float decreasePercent = 0.25f;

	private int _remainingSwipes;
	private float _textTime;
	private float _touchDelta = 0f;
	private float _tapSpeed = 0f;
	private float _multiplier;
	private float _timeCounter;

	private float[] _timePhases;
	private float _currentPhaseTime;
	private float _score;

	private WeightliftingAnimatorController _weightController;

	protected override float AnimationTimeout { get { return 3f; } }

	#region - GameBase inherited methods

	public override string GetName () {
		return LM.game.weightlifting.title;
	}

	public override string GetTutorial () {
		return LM.game.weightlifting.tutorial;
	}
	
	public override System.Type[] GetTutorialHUDS () {
		return new System.Type[] {
			typeof(TapVerticalBarTutorialHUD),
			typeof(SwipeUpPowerTutorialHUD)
		};
	}

	public override string GetTip() {
		return LM.game.weightlifting.tip;
	}

	public override void InitState () {
		base.InitState();
		GM.LoadEnviroment(Enviroments.Weightlifting, _environment);
		AudioController.Play("UI_AmbianceLoop_Indoor").FadeIn(0.5f);
		_tapGesture = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();

		GestureInit();

		_touchDelta = 0;
		_tapSpeed = 0f;

		_textTime = 0f;
		_timeCounter = MAX_TIME;
		_currentPhaseTime = 0f;
		// Phases that are never reached keep MAX_TIME and therefore score nothing.
		_timePhases = new[] { MAX_TIME, MAX_TIME, MAX_TIME };
		_score = -1f;

		_swipeHud = UI.GetHUD<GesturesHUD>().GetGesture<Swipe>();
		_verticalBarHUD = UI.GetHUD<VerticalBarHUD>();
		_verticalBarHUD.Init(true, true);

		_multiplier = _verticalBarHUD.BarHeight / MAX_TIME;

		// Must exist before CountDown, which registers its GoToNextState on the countdown tick.
		_weightController = new WeightliftingAnimatorController();
		_weightController.Initialize(_model.Avatar);

		_weight.localPosition = _weightInitialPos;
		_weight.localEulerAngles = Vector3.zero;
		// Saved before StartGame attaches the weight to the avatar, so FinishGame and FinishState
		// can put it back.
		_weightParent = _weight.transform.parent;

		_remainingSwipes = NUM_SWIPES;

		CountDown();
	}

	public override bool UpdateState () {
		if(_gameState == GameState.Play) {
			UpdatePlayerStrength();

			if(_remainingSwipes > 0) {
				int index = NUM_SWIPES - _remainingSwipes;

				if(!_swipeRecognizer.enabled) {
					// The prompt appears only inside the band shrunk by 10 percent at each end but
					// hides only outside the full band, so it does not flicker at the edges. For
					// band 0 it shows between 6.6 and 9.45 and hides below 6 or above 10.5.
					if(_tapSpeed > speedLimits[index].x * 1.1f && _tapSpeed < speedLimits[index].y * 0.9f) {
						ShowSwipeState();
					}
				} else {
					if(_tapSpeed < speedLimits[index].x || _tapSpeed > speedLimits[index].y) {
						HideSwipeState();
					}
				}
			}
		}

		if(_textTime > 0f && Time.time - _textTime > 1f) { _textTime = 0f; }

		return base.UpdateState();
	}

	protected override bool CheckWinningConditions () {
		bool isFinished = false;
		// The clamp in UpdatePlayerStrength pins _tapSpeed to exactly MAX_SPEED, so this equality
		// can hold; when it does, the last phase's duration is recorded here.
		if(_remainingSwipes == 0 && _tapSpeed == MAX_SPEED) {
			_timePhases[_timePhases.Length - 1] = Time.time - _currentPhaseTime;
			isFinished = true;
		} else if(_timeCounter <= 0) {
			isFinished = true;
		}
		return isFinished;
	}

	protected override void UpdateUI () {
		base.UpdateUI();
		float value = _tapSpeed / MAX_SPEED;
		value = Mathf.Clamp(value, 0f, 1f);
		_verticalBarHUD.UpdateBar(value);

		_timeCounter = Mathf.Clamp(_timeCounter - Time.deltaTime, 0f, MAX_TIME);
	}

	public override void FinishState () {
		_weight.SetParent(_weightParent, true);

		_weightController = null;
		base.FinishState();
	}

	#endregion

	protected void GestureInit () {

		_tapRecognizer = new TKTapRecognizer(1.0f, 0.4f);
		_tapRecognizer.gestureRecognizedEvent += OnTap;
		TouchKit.addGestureRecognizer(_tapRecognizer);
		_tapRecognizer.enabled = false;

		_swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Up, 0.5f, 4.0f);
		_swipeRecognizer.gestureRecognizedEvent += OnSwipe;
		TouchKit.addGestureRecognizer(_swipeRecognizer);
		_swipeRecognizer.enabled = false;
	}

	#region - Logic

	public override float GetScore () {
		// The score is computed once, and later calls return the cached value until InitState sets
		// it back to -1. Each phase adds (15 - t)^2 * 2.6, so phases of 3, 4 and 5 s give 374.4 +
		// 314.6 + 260 = 949. Three instant phases would give 1755, which is clamped to 1500.
		if(_score < 0f) {
			_score = 0f;
			for(int i = 0; i < _timePhases.Length; i++) {
				_score += (MAX_TIME - _timePhases[i]) * (MAX_TIME - _timePhases[i]) * 2.6f;
			}
			_score = Mathf.Clamp(_score, 0f, 1500f);
		}
		return _score;
	}

	protected override void StartGame () {
		base.StartGame();
		_model.Avatar.Attach(_weight, Bones.LeftFinger, true);
		_tapGesture.SetSpeed(0.1f);
		_tapGesture.Init();
		_currentPhaseTime = Time.time;

		// Init Verical Hud and Swipe Hud
		_verticalBarHUD.Show();
		// Band 0's midpoint is 8.25; multiplying by _multiplier and then dividing by BarHeight
		// leaves 8.25 / 15 = 0.55 of the bar.
		float position = speedLimits[0].x + (speedLimits[0].y - speedLimits[0].x) / 2.0f;
		_verticalBarHUD.SetTargetPosition(position * _multiplier / _verticalBarHUD.BarHeight);
		_swipeHud.SetTimeout(MAX_TIME);
		_swipeHud.showTimer = false;

		_tapRecognizer.enabled = true;
	}

	protected override void FinishGame () {
		base.FinishGame();
		_tapGesture.Hide();
		_tapGesture.Finish();
		_verticalBarHUD.Hide();
		_swipeHud.Hide(false);

		_weight.SetParent(_weightParent, true);
		_weight.DOLocalMoveY(_weightInitialPos.y, 0.5f).SetDelay(0.25f).SetEase(Ease.OutBounce);

		// The extra backward drop and its sound play only when at least one swipe lifted the
		// weight.
		if(_remainingSwipes < NUM_SWIPES) {
			_weight.DOLocalMoveZ(_weightInitialPos.z - 0.3f, 0.5f).SetDelay(0.25f).SetEase(Ease.OutExpo).OnComplete(() => {
				_weight.localEulerAngles = Vector3.zero;
			});
			AudioController.Play("Weightlifting_HeavyDrop", _weight, 1f, 0.5f, 0f);
		}

		if(GetScore() > WIN_TRESHOLD) {
			_weightController.GoToWin();
		} else {
			_weightController.GoToLose();
		}
	}

	#endregion

	#region - Swipe logic
	private void HideSwipeState () {
		_swipeRecognizer.enabled = false;
		_swipeHud.Hide(false);
		_tapGesture.Show();
	}

	private void ShowSwipeState () {
		_swipeRecognizer.enabled = true;
		_swipeHud.Show(Direction.Up);
		_tapGesture.Hide();
	}
	#endregion

	#region - Gesture 

	/// <summary>
	/// Taps gathered since the last frame are applied once. Each tap's 0.85 is scaled down by up to
	/// 25 percent as strength nears the cap, then 3.5 per second decays away. Example at strength
	/// 12: the scale is 0.8, so a tap adds 0.68, and about 5.1 taps per second hold strength
	/// steady.
	/// </summary>
	private void UpdatePlayerStrength () {
		float decreaseValue = (_tapSpeed / MAX_SPEED) * decreasePercent;
		decreaseValue = Mathf.Clamp(decreaseValue, 0f, decreasePercent);
		_tapSpeed += _acceleration * (1f - decreaseValue) * _touchDelta;
		_touchDelta = 0f;

		_tapSpeed -= _deceleration * Time.deltaTime;
		_tapSpeed = Mathf.Clamp(_tapSpeed, 0f, MAX_SPEED);
	}

	private void OnTap (TKTapRecognizer tap) {
		_touchDelta += TAP_DELTA;

		_cameraModel.transform.DOShakePosition(0.2f, 0.01f, 10, 90, false);
	}

	/// <summary>
	/// Swipes after the second do nothing because of this guard, even though the recognizer stays
	/// enabled.
	/// </summary>
	private void OnSwipe (TKSwipeRecognizer swipe) {
		if(_remainingSwipes > 0) {
			_remainingSwipes--;
			int index = NUM_SWIPES - _remainingSwipes;

			// index is 1 or 2 here, so this fills phases 0 and 1; phase 2 is filled in
			// CheckWinningConditions.
			_timePhases[index - 1] = Time.time - _currentPhaseTime;
			_currentPhaseTime = Time.time;

			// The new target is the midpoint of the next band: 12.75 (0.85 of the bar) after the
			// first swipe, and 15 (the full bar) after the second.
			float position = speedLimits[index].x + (speedLimits[index].y - speedLimits[index].x) / 2.0f;
			_verticalBarHUD.SetTargetPosition(position * _multiplier / _verticalBarHUD.BarHeight);
			_textTime = Time.time;

			_weightController.GoToNextState();
			_swipeHud.Hide(true);
			_cameraModel.transform.DOLocalMoveY(_cameraModel.transform.localPosition.y + 0.4f, 0.5f);

			if(_model.Avatar.Gender == Gender.Male) {
				if(_remainingSwipes == 1) {
					AudioController.Play("Weightlifting_Grunt1_male", _model.transform);
				} else if(_remainingSwipes == 0) {
					AudioController.Play("Weightlifting_Grunt2_male", _model.transform);
				}
			} else if(_model.Avatar.Gender == Gender.Female) {
				if(_remainingSwipes == 1) {
					AudioController.Play("Weightlifting_Grunt1_famale", _model.transform);
				} else if(_remainingSwipes == 0) {
					AudioController.Play("Weightlifting_Grunt2_famale", _model.transform);
				}
			}

			if(_remainingSwipes == 0) {
				_verticalBarHUD.DisableTarget();
				_tapGesture.Show();

				_verticalBarHUD.EnableLimit();
			}
		}
	}
	#endregion

	#region - State

	protected override void CountDown () {
		var introState = new IntroState(this, 3);
		// This is the first of three GoToNextState calls; the swipes make the other two.
		introState.OnTick(IntroState.Tick.Three, _weightController.GoToNextState);
		introState.OnFinish(StartGame);

		_gameSM.SendState(introState);
	}
	#endregion
}
