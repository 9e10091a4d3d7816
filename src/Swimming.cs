/*
 * Runs a swimming race minigame against AI opponents. InitState loads the pool, opponents and
 * swipe recognizers and schedules the jump; UpdateState then pans the camera during the jump and,
 * once play starts, moves the player and opponents every frame. The player gains speed by
 * alternating strokes on the two halves of the screen: each accepted stroke adds to _onSwipe,
 * which CalculatePlayerMove turns into speed and then clears. Colliders drive the turn: the
 * slow-motion collider drops the time scale and asks for an up swipe then a down swipe, the turn
 * collider starts the turn animation, and the animator's end-of-turn event runs ExitTurnState,
 * which reverses direction and camera. The finish-line collider ranks swimmers and ends the game
 * when the player arrives.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Swimming : GameBase
{
	public enum AnimationState
	{
		none,
		swipeUp,
		swipeDown,
		turning,
		swimming
	}

	public enum SwipeType
	{
		none,
		left,
		right
	}

	/// <summary>
	/// Opponent pacing distance after the turn; InitState overrides the starting value with 98.4
	/// for the outbound length, and PerformSwipeDown restores this one.
	/// </summary>
	private const float TOTAL_DISTANCE = 82f;

	private const float SWIPE_DELTA = 0.2f;

	/// <summary>
	/// Player speed runs from MIN_SPEED to MAX_SPEED; the 4.2 divisor used for power values
	/// elsewhere is MAX_SPEED - MIN_SPEED.
	/// </summary>
	private const float MIN_SPEED = 4.8f;

	private const float MAX_SPEED = 9f;

	/// <summary>
	/// LoadOponents assigns these values to each opponent's time field, and UpdateOpponents reads
	/// them as target finish times on the _timeCounter clock.
	/// </summary>
	private const float AI1_SPEED = 12.3f;

	private const float AI2_SPEED = 13.4f;

	private const float AI3_SPEED = 13.9f;

	private const float AI4_SPEED = 14.4f;

	/// <summary>
	/// ACCELERATION is speed gained per unit of _onSwipe before the speed cut; DECELERATION is
	/// speed lost per second of scaled time.
	/// </summary>
	private const float ACCELERATION = 3f;

	private const float DECELERATION = 1f;

	private const float DECREASE_PERCENT = 0.8f;

	/// <summary>
	/// Seconds of _timeCounter after slow motion starts before the down swipe completes on its own;
	/// time left unused becomes a speed bonus.
	/// </summary>
	private const float TOTAL_REACTION_TIME = 2f;

	/// <summary>
	/// Length of the jump camera pan; StartJumpState replaces this default with the length of the
	/// jump animation.
	/// </summary>
	private float _cameraMovementTime = 3f;

	private float _startTime;

	private float _totalDistance = TOTAL_DISTANCE;

	/// <summary>
	/// Real-time seconds, because UpdateState adds deltaTime / timeScale and slow motion does not
	/// stretch it; it is restarted when the race opens and drives the reaction windows, opponent
	/// pacing and the score.
	/// </summary>
	private float _timeCounter;

	/// <summary>
	/// Avatar-to-camera x gap, captured when the jump pan ends and reused after the turn to place
	/// the camera on the other side.
	/// </summary>
	private float _cameraDistance = 3f;

	/// <summary>
	/// Arrival counter; the first three swimmers through the finish get the win animation.
	/// </summary>
	private int _position;

	private PowerBarHUD _powerBar;

	private CurvedSwipeLeft _leftSwipe;

	private CurvedSwipeRight _rightSwipe;

	private Swipe _swipeHud;

	/// <summary>
	/// Stroke strength accumulated since the last frame; each accepted swipe adds 0.2 times its
	/// normalised length.
	/// </summary>
	private float _onSwipe;

	[SerializeField]
	private ColliderTrigger _slowMotionCollider;

	[SerializeField]
	private ColliderTrigger _turnStateCollider;

	[SerializeField]
	private ColliderTrigger _finishLineCollider;

	private Vector3 _cameraInitialPosition = new Vector3(-4f, 5f, 0f);

	private Vector3 _cameraFinalPosition = new Vector3(7.5f, 1f, 0f);

	private Vector3 _cameraInitialRotation = new Vector3(25f, 90f, 0f);

	private Vector3 _cameraFinalRotation = new Vector3(35f, 90f, 0f);

	private AnimationState _animationState;

	/// <summary>
	/// Enforces alternation: a stroke matching the last one is ignored.
	/// </summary>
	private SwipeType _lastSwipe;

	private TKSwipeRecognizer _swipeLeft;

	private TKSwipeRecognizer _swipeRight;

	private TKSwipeRecognizer _verticalSwipe;

	private PlayerModelSwimming _swimModel;

	[SerializeField]
	private PlayerModelSwimming[] _opponentModels;

	[SerializeField]
	private Transform _environment;

	[SerializeField]
	private FollowObject _followObject;

	/// <summary>
	/// Speed stashed on entering slow motion, plus any reaction bonus, and restored as _playerSpeed
	/// after the turn.
	/// </summary>
	private float _currentSpeed;

	private float _playerSpeed;

	/// <summary>
	/// _timeCounter value when slow motion began; the up and down swipe windows are measured from
	/// it.
	/// </summary>
	private float _slowMotionTime;

	private float _timeScore;

	private List<float> _opponentSpeeds = new List<float>();

	/// <summary>
	/// Sign of the player's x speed: 1 on the way out and -1 after the turn.
	/// </summary>
	private float _direction = 1f;

	private bool _cameraMoving;

	private GameObject _ropeObject;

	private float _screenWidth = Screen.width;

	private float _screenHeight = Screen.height;

	[SerializeField]
	private ParticleSystem[] _splashes;

	public List<IState> Constraints
	{
		get
		{
			return null;
		}
	}

	protected override float AnimationTimeout
	{
		get
		{
			return 3f;
		}
	}

	private bool _splashesEmitted;

	public override string GetName()
	{
		return LM.game.swimming.title;
	}

	public override string GetTutorial()
	{
		return LM.game.swimming.tutorial;
	}

	public override string GetTip()
	{
		return LM.game.swimming.tip;
	}

	/// <summary>
	/// The square root of a square is |15 - t| * sqrt(100000), about 316.23 points per second under
	/// 15; with t clamped to [0, 15], 12 s gives about 949 and 15 s gives 0.
	/// </summary>
	public override float GetScore()
	{
		return Mathf.Sqrt((15f - _timeScore) * (15f - _timeScore) * 100000f);
	}

	public override Type[] GetTutorialHUDS()
	{
		return new Type[1] { typeof(CurvedSwipeTutorialHUD) };
	}

	public override void InitState()
	{
		base.InitState();
		GM.LoadEnviroment(Enviroments.SwimmingPool, _environment);
        AudioController.Play("UI_AmbianceLoop_Indoor").FadeIn(.5f);
		_splashesEmitted = false;
		_powerBar = UI.GetHUD<PowerBarHUD>();
		_swimModel = _model as PlayerModelSwimming;
		_swimModel.SetSwimmingController();
		LoadOponents();
		_cameraMoving = false;
		GestureInit();
		_position = 0;
		_timeCounter = 0f;
		_animationState = AnimationState.none;
		// The jump starts 2.5 s after setup; JumpAnimation starts the camera pan and the first
		// animator transition for every swimmer.
		DOVirtual.DelayedCall(2.5f, JumpAnimation);
		_cameraModel.transform.localPosition = _cameraInitialPosition;
		CountDown();
		_totalDistance = 98.4f;
		_slowMotionCollider.SetCallback(SlowMotionStateEntered);
		_turnStateCollider.SetCallback(TurnStateEntered);
		_direction = 1f;
		_playerSpeed = 0f;
		_slowMotionTime = 0f;
		_timeScore = 0f;
		// Starting at left means the first stroke accepted is one handled by OnSwipeRight.
		_lastSwipe = SwipeType.left;
		// StartJumpState unsubscribes itself after the first jump event; ExitTurnState stays
		// subscribed until FinishGame or FinishState removes it.
		Singleton<GameEvents>.Instance.SwimPlayerStartJumping += StartJumpState;
		Singleton<GameEvents>.Instance.SwimPlayerEndTurning += ExitTurnState;
		_ropeObject = GameObject.FindGameObjectWithTag("SwimmingRope");
		Debug.Log((_ropeObject == null).ToString());
		if (_ropeObject != null)
		{
			_ropeObject.SetActive(true);
		}
	}

	public override bool UpdateState()
	{
		if (_cameraMoving)
		{
			float elapsed = Time.time - _startTime;
			if (elapsed < _cameraMovementTime)
			{

				// Splashes fire once, 1.2 s into the pan; InitState resets the flag.
				if(elapsed > 1.2f && !_splashesEmitted)
				{
					_splashesEmitted = true;
					InitSplashes();
				}

				// With t = (elapsed - 1) / (time - 1), Vector3.Lerp clamps t, so the camera holds
				// its start pose for the first second and then pans; with a 3 s pan, the midpoint
				// comes at 2 s.
				_cameraModel.transform.localPosition = Vector3.Lerp(_cameraInitialPosition, _cameraFinalPosition, (elapsed - 1f) / (_cameraMovementTime - 1f));
				_cameraModel.transform.localEulerAngles = Vector3.Lerp(_cameraInitialRotation, _cameraFinalRotation, (elapsed - 1f) / (_cameraMovementTime - 1f));
			}
			else
			{
				// Once the pan ends, the x gap is recorded, FollowObject tracks the avatar on x
				// only, and all swimmers start at MIN_SPEED.
				_cameraDistance = _model.Avatar.transform.position.x - _cameraModel.transform.localPosition.x;
				_cameraMoving = false;
				_followObject.SetTarget(_model.Avatar.transform);
				_followObject.SetPositions();
				_followObject.AxisToFollow = new Vector3(1f, 0f, 0f);
				_model._movement.speed.x = MIN_SPEED;
				_swimModel.PlayParticles();
				for (int i = 0; i < _opponentModels.Length; i++)
				{
					_opponentModels[i]._movement.speed.x = MIN_SPEED;
					_opponentModels[i].PlayParticles();
				}
			}
		}
		if (_animationState == AnimationState.swipeUp)
		{
			// If no up swipe comes within 1 s of slow motion starting, the up step completes on
			// its own.
			if (_timeCounter - _slowMotionTime > 1f)
			{
				PerformSwipeUp(false);
			}
		}
		else if (_animationState == AnimationState.swipeDown && _timeCounter - _slowMotionTime > TOTAL_REACTION_TIME)
		{
			// The down step completes on its own after TOTAL_REACTION_TIME, which yields no speed
			// bonus.
			PerformSwipeDown(false);
		}
		if (_gameState == GameBase.GameState.Play || _gameState == GameBase.GameState.Finish)
		{
			CalculatePlayerMove();
			UpdateOpponents();
		}
		// Skipped at time scale 0 to avoid dividing by zero.
		if (Time.timeScale != 0f)
		{
			_timeCounter += Time.deltaTime / Time.timeScale;
		}
		for (int j = 0; j < _opponentModels.Length; j++)
		{
			_opponentModels[j].Move();
		}
		return base.UpdateState();
	}

	public override void FinishState()
	{
		// Tears down controllers and particles for every swimmer; removing ExitTurnState again is
		// harmless, because removing a handler that is not subscribed does nothing.
		_followObject.AxisToFollow = new Vector3(0f, 0f, 0f);
		_swimModel.UnsetSwimmingController();
		_swimModel.UnattachParticles();
		for (int i = 0; i < _opponentModels.Length; i++)
		{
			_opponentModels[i].UnsetSwimmingController();
			_opponentModels[i].UnattachParticles();
		}
		_finishLineCollider.DisableCallbacks();
		Singleton<GameEvents>.Instance.SwimPlayerEndTurning -= ExitTurnState;
		base.FinishState();
	}

	protected override void FinishGame()
	{
		// Clamping to [0, 15] keeps GetScore within 0 to about 4743.
		_timeScore = Mathf.Clamp(_timeCounter, 0f, 15f);
		_slowMotionCollider.DisableCallbacks();
		_turnStateCollider.DisableCallbacks();
		_swipeLeft.enabled = false;
		_swipeRight.enabled = false;
		base.FinishGame();
		_powerBar.Hide();
		_rightSwipe.Hide();
		_leftSwipe.Hide();
		Singleton<GameEvents>.Instance.SwimPlayerEndTurning -= ExitTurnState;
	}

	protected override void StartGame()
	{
		base.StartGame();
		// Runs after the base start logic, so strokes open and _timeCounter restarts from here.
		EndJumpState();
	}

	protected override void UpdateUI()
	{
		base.UpdateUI();
		if (_animationState == AnimationState.swimming)
		{
			// Same 0..1 normalisation as CalculatePlayerMove, clamped for the bar; a speed of 6.9
			// shows 0.5.
			float power = (_playerSpeed - MIN_SPEED) / 4.2f;
			if (power < 0f)
			{
				power = 0f;
			}
			else if (power > 1f)
			{
				power = 1f;
			}
			_powerBar.UpdateBar(power);
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void GetInput()
	{
		// Editor-only mouse shortcut: the right button gives a left stroke and the left button a
		// right stroke.
		if (Input.GetMouseButtonDown(1) && _swipeLeft != null && _swipeLeft.enabled)
		{
			OnSwipeLeft(null, true);
		}
		if (Input.GetMouseButtonDown(0) && _swipeRight != null && _swipeRight.enabled)
		{
			OnSwipeRight(null, true);
		}
	}

	protected void GestureInit()
	{
		_screenWidth = Screen.width;
		_screenHeight = Screen.height;

		_swipeLeft = new TKSwipeRecognizer(TKSwipeDirection.All, SWIPE_DELTA, 4f);
		// The left-stroke recognizer covers the half of the screen starting at x = width/2, the
		// right-stroke one the half starting at x = 0.
		_swipeLeft.boundaryFrame = new TKRect(_screenWidth / 2f, 0f, _screenWidth / 2f, _screenHeight);
		_swipeLeft.gestureCompleteEvent += SwipingLeft;
		_swipeLeft.timeToSwipe = 0f;
		TouchKit.addGestureRecognizer(_swipeLeft);
		// Both recognizers stay disabled until EndJumpState.
		_swipeLeft.enabled = false;
		_swipeRight = new TKSwipeRecognizer(TKSwipeDirection.All, SWIPE_DELTA, 4f);
		_swipeRight.boundaryFrame = new TKRect(0f, 0f, _screenWidth / 2f, _screenHeight);
		_swipeRight.gestureCompleteEvent += SwipingRight;
		_swipeRight.timeToSwipe = 0f;
		TouchKit.addGestureRecognizer(_swipeRight);
		_swipeRight.enabled = false;
		_leftSwipe = UI.GetHUD<GesturesHUD>().GetGesture<CurvedSwipeLeft>();
		_leftSwipe.SetDirection(Direction.Down);
		_leftSwipe.Init();
		_leftSwipe.Hide();
		_leftSwipe.SetTimeout(15f);
		_leftSwipe.showTimer = false;
		_rightSwipe = UI.GetHUD<GesturesHUD>().GetGesture<CurvedSwipeRight>();
		_rightSwipe.SetDirection(Direction.Down);
		_rightSwipe.Init();
		_rightSwipe.Hide();
		_rightSwipe.SetTimeout(15f);
		_rightSwipe.showTimer = false;
		_swipeHud = UI.GetHUD<GesturesHUD>().GetGesture<Swipe>();
		_swipeHud.showTimer = false;
	}

	private void InitSplashes()
	{
		for(int i = 0; i < _splashes.Length; i++)
		{
			// Each splash emitter gets 250 particles and a splash sound.
			_splashes[i].Emit(250);   
			AudioController.Play("Shared_WaterSplash",_splashes[i].transform);
		}
	}
	private void SwipingLeft(TKSwipeRecognizer swipe)
	{
		OnSwipeLeft(swipe);
	}

	/// <summary>
	/// Auto swipes skip the game-state and direction checks and add a flat 0.2; a real stroke
	/// counts only during Play, after a right stroke, and if the finger moved neither up in y nor
	/// right in x. OnSwipeRight mirrors the x check.
	/// </summary>
	private void OnSwipeLeft(TKSwipeRecognizer swipe, bool autoSwipe = false)
	{
		if (autoSwipe)
		{
			if (_lastSwipe == SwipeType.right)
			{
				_rightSwipe.Hide();
				_leftSwipe.Show();
				_lastSwipe = SwipeType.left;
				_onSwipe += 0.2f;
			}
		}
		else if (_gameState == GameBase.GameState.Play && _lastSwipe != SwipeType.left && !(swipe.startPoint.y < swipe.lastPoint.y) && !(swipe.startPoint.x < swipe.lastPoint.x))
		{
			_rightSwipe.Hide();
			_leftSwipe.Show();
			_lastSwipe = SwipeType.left;
			// Stroke strength scales with swipe length, so a full diagonal swipe adds about 0.28.
			_onSwipe += 0.2f * CalculateSwipeDistance(swipe);
		}
	}

	private void SwipingRight(TKSwipeRecognizer swipe)
	{
		OnSwipeRight(swipe);
	}

	private void OnSwipeRight(TKSwipeRecognizer swipe, bool autoSwipe = false)
	{
		if (autoSwipe)
		{
			if (_lastSwipe == SwipeType.left)
			{
				_leftSwipe.Hide();
				_rightSwipe.Show();
				_lastSwipe = SwipeType.right;
				_onSwipe += 0.2f;
			}
		}
		else if (_gameState == GameBase.GameState.Play && _lastSwipe != SwipeType.right && !(swipe.startPoint.y < swipe.lastPoint.y) && !(swipe.startPoint.x > swipe.lastPoint.x))
		{
			_leftSwipe.Hide();
			_rightSwipe.Show();
			_lastSwipe = SwipeType.right;
			_onSwipe += 0.2f * CalculateSwipeDistance(swipe);
		}
	}

	/// <summary>
	/// Each axis becomes a fraction of the screen, capped at half and doubled into [0, 1], so the
	/// result lies in [0, about 1.41]; a swipe of 0.25 width and 0.1 height gives (0.5, 0.2), with
	/// a magnitude of about 0.54.
	/// </summary>
	private float CalculateSwipeDistance(TKSwipeRecognizer swipe)
	{
		Vector2 distance = new Vector2(Mathf.Abs(swipe.lastPoint.x - swipe.startPoint.x), Mathf.Abs(swipe.lastPoint.y - swipe.startPoint.y));
		distance.x = Mathf.Clamp(distance.x / _screenWidth, 0f, 0.5f) * 2f;
		distance.y = Mathf.Clamp(distance.y / _screenHeight, 0f, 0.5f) * 2f;
		return distance.magnitude;
	}

	private void SwipeUp(TKSwipeRecognizer swipe)
	{
		if (swipe.completedSwipeDirection == TKSwipeDirection.Up)
		{
			PerformSwipeUp(true);
		}
	}

	/// <summary>
	/// Rewires the same vertical recognizer from the up handler to the down handler; the hint delay
	/// runs on scaled time, so at time scale 0.2 it is 0.025 scaled seconds, about 0.125 real
	/// seconds.
	/// </summary>
	private void PerformSwipeUp(bool state)
	{
		_verticalSwipe.gestureRecognizedEvent -= SwipeUp;
		_verticalSwipe.gestureRecognizedEvent += SwipeDown;
		_swipeHud.Hide(state);
		DOVirtual.DelayedCall(0.125f * Time.timeScale, ShowSwipeDown, false);
		_animationState = AnimationState.swipeDown;
	}

	private void ShowSwipeDown()
	{
		_swipeHud.SetTimeout(1f);
		_swipeHud.Show(Direction.Down);
	}

	private void SwipeDown(TKSwipeRecognizer swipe)
	{
		if (swipe.completedSwipeDirection == TKSwipeDirection.Down)
		{
			PerformSwipeDown(true);
		}
	}

	private void PerformSwipeDown(bool state)
	{
		// Unused reaction time adds 0.42 per second to the saved speed: a swipe 0.5 s in leaves
		// 1.5 s and adds 0.63, a swipe at or after 2 s adds nothing, and the most it can add is
		// 0.84.
		float reactionLeft = Mathf.Clamp(TOTAL_REACTION_TIME - (_timeCounter - _slowMotionTime), 0f, TOTAL_REACTION_TIME);
		_currentSpeed += reactionLeft * 0.42f;
		Time.timeScale = 1f;
		_verticalSwipe.enabled = false;
		_swipeHud.Hide(state);
		_animationState = AnimationState.turning;
		_totalDistance = TOTAL_DISTANCE;
	}

	/// <summary>
	/// Paces each opponent to finish at its target time: Distance accumulates absolute x travel,
	/// and the speed needed to cover the rest is approached by at most 0.1 per frame. With 20
	/// covered of 98.4 and a 13.4 target at t = 3, it asks for 78.4 / 10.4 ≈ 7.5. Direction 0 holds
	/// an opponent still while it turns.
	/// </summary>
	private void UpdateOpponents()
	{
		for (int i = 0; i < _opponentModels.Length; i++)
		{
			if (!_opponentModels[i].GoalReached)
			{
				_opponentModels[i].Distance += Mathf.Abs(_opponentModels[i].transform.localPosition.x - _opponentModels[i].LastPosition);
				_opponentModels[i].LastPosition = _opponentModels[i].transform.localPosition.x;
				float distanceLeft = _totalDistance - _opponentModels[i].Distance;
				float timeLeft = _opponentModels[i].time - _timeCounter;
				if (_opponentModels[i].Direction != 0)
				{
					float targetSpeed = distanceLeft / timeLeft * _opponentModels[i].Direction;
					_opponentModels[i]._movement.speed.x = Mathf.Clamp(targetSpeed, _opponentModels[i]._movement.speed.x - 0.1f, _opponentModels[i]._movement.speed.x + 0.1f);
					// Animation intensity uses the same (speed - MIN_SPEED) / 4.2 scale as the
					// player.
					_opponentModels[i].Avatar.Move(Mathf.Abs((Mathf.Abs(targetSpeed) - MIN_SPEED) / 4.2f));
				}
				else
				{
					_opponentModels[i]._movement.speed.x = 0f;
					_opponentModels[i].Avatar.Move(0f);
				}
			}
			else
			{
				// After the goal, speed eases to 0; the Lerp t reaches 1 after 0.5 s.
				_opponentModels[i]._movement.speed.x = Mathf.Lerp(_opponentModels[i].CurrentSpeed, 0f, (Time.time - _opponentModels[i].FinalTime) * 2f);
			}
		}
	}

	private void CalculatePlayerMove()
	{
		if (!_swimModel.GoalReached)
		{
			if (_animationState == AnimationState.swimming)
			{
				// Normalised speed 0..1 across 4.8..9. Gains per swipe shrink as speed rises: at
				// full speed only 20% of the boost applies, since speedCut caps at 0.8.
				float power = (_playerSpeed - MIN_SPEED) / 4.2f;
				float speedCut = power * DECREASE_PERCENT;
				speedCut = Mathf.Clamp(speedCut, 0f, DECREASE_PERCENT);
				// _onSwipe is used here once and then cleared, so each stroke boosts speed in a
				// single frame: at 6.9 (power 0.5, cut 0.4), a 0.2 stroke adds 3 × 0.6 × 0.2 =
				// 0.36.
				_playerSpeed += ACCELERATION * (1f - speedCut) * _onSwipe;
				_playerSpeed -= DECELERATION * Time.deltaTime;
				_onSwipe = 0f;
				// Clamped every frame, which also caps any restored post-turn speed above
				// MAX_SPEED.
				_playerSpeed = Mathf.Clamp(_playerSpeed, MIN_SPEED, MAX_SPEED);
				_model.Avatar.Move(power);
			}
			// Outside the swimming state, _playerSpeed holds what the turn logic set: MIN_SPEED in
			// slow motion and 0 during the turn.
			_swimModel._movement.speed.x = _playerSpeed * _direction;
		}
		else
		{
			// Eases from the -MIN_SPEED that GoalReached stored down to 0 over 0.5 s.
			_swimModel._movement.speed.x = Mathf.Lerp(_swimModel.CurrentSpeed, 0f, (Time.time - _swimModel.FinalTime) * 2f);
		}
	}

	private void StartJumpState(PlayerModel model)
	{
		// Raised by the animator when the jump state is entered; the handler unsubscribes so later
		// jump events are ignored.
		_cameraMovementTime = (model as PlayerModelSwimming).SwimController.GetNextAnimationLength();
		Singleton<GameEvents>.Instance.SwimPlayerStartJumping -= StartJumpState;
	}

	/// <summary>
	/// Opens the race: strokes are enabled, the clock restarts, the finish line is armed, and
	/// opponents get Direction 1 so UpdateOpponents begins pacing them.
	/// </summary>
	private void EndJumpState()
	{
		_swipeLeft.enabled = true;
		_swipeRight.enabled = true;
		_animationState = AnimationState.swimming;
		_playerSpeed = MIN_SPEED;
		_timeCounter = 0f;
		_powerBar.Show();
		_powerBar.UpdateBar(0f);
		_leftSwipe.Show();
		_finishLineCollider.SetCallback(GoalReached);
		for (int i = 0; i < _opponentModels.Length; i++)
		{
			_opponentModels[i].Direction = 1;
		}
	}

	private void SlowMotionStateEntered(Collider collider)
	{
		// Only the player's collider, whose name contains the Model name type, triggers slow
		// motion.
		if (collider.name.Contains(PlayerModel.NameTypes.Model.ToString()))
		{
			// Time runs at 0.2 while the cruising speed is stashed and the player drops to
			// MIN_SPEED, with strokes off and the bar frozen, until the swipe sequence ends.
			Time.timeScale = 0.2f;
			_animationState = AnimationState.swipeUp;
			EnterSwipeToTurnState();
			_slowMotionTime = _timeCounter;
			_swipeLeft.enabled = false;
			_swipeRight.enabled = false;
			_currentSpeed = _playerSpeed;
			_playerSpeed = MIN_SPEED;
			_powerBar.Lock(true);
		}
	}

	private void TurnStateEntered(Collider collider)
	{
		// Runs for every swimmer: the player stops for the turn animation, while an opponent gets
		// Direction 0; both keep their speed in CurrentSpeed.
		PlayerModelSwimming swimmer = collider.GetComponent<PlayerModelSwimming>();
		swimmer.StopParticles();
		if (collider.name.Contains(PlayerModel.NameTypes.Model.ToString()))
		{
			swimmer.CurrentSpeed = _playerSpeed;
			_playerSpeed = 0f;
			swimmer._movement.speed.x = 0f;
		}
		else
		{
			swimmer.Direction = 0;
			swimmer.CurrentSpeed = swimmer._movement.speed.x;
		}
		swimmer.SwimController.GoToNextState();
	}

	private void EnterSwipeToTurnState()
	{
		// A new vertical recognizer is made on each slow-motion entry; it starts on SwipeUp.
		_verticalSwipe = new TKSwipeRecognizer(TKSwipeDirection.Vertical, 0.5f, 1.5f);
		_verticalSwipe.gestureRecognizedEvent += SwipeUp;
		TouchKit.addGestureRecognizer(_verticalSwipe);
		_swipeHud.SetTimeout(1f);
		_swipeHud.Show(Direction.Up);
		_leftSwipe.Hide();
		_rightSwipe.Hide();
	}

	private void ExitTurnState(PlayerModel model)
	{
		PlayerModelSwimming swimmer = model as PlayerModelSwimming;
		swimmer.TurnParticles();
		// An opponent swims back at the negated speed it stashed on entering the turn.
		if (model.name.Contains(PlayerModel.NameTypes.Opponent.ToString()))
		{
			swimmer.Direction = -1;
			swimmer._movement.speed.x = 0f - swimmer.CurrentSpeed;
		}
		else if (model.name.Contains(PlayerModel.NameTypes.Model.ToString()))
		{
			_animationState = AnimationState.swimming;
			// The camera moves to the avatar's other side at the same x gap and turns to face
			// back, and FollowObject then re-reads its offsets.
			_cameraModel.transform.position = new Vector3(model.Avatar.transform.position.x + _cameraDistance, _cameraModel.transform.position.y, model.Avatar.transform.position.z);
			_cameraModel.transform.eulerAngles = new Vector3(35f, 270f, 0f);
			_followObject.SetPositions();
			_swipeLeft.enabled = true;
			_swipeRight.enabled = true;
			_direction = -1f;
			_playerSpeed = _currentSpeed;
			_currentSpeed = 0f;
			// Shows again whichever stroke hint was visible before slow motion hid both.
			if (_lastSwipe == SwipeType.left)
			{
				_leftSwipe.Show();
			}
			else
			{
				_rightSwipe.Show();
			}
			_powerBar.Lock(false);
		}
	}

	private void GoalReached(Collider collider)
	{
		PlayerModelSwimming swimmer = collider.GetComponent<PlayerModelSwimming>();
		swimmer.StopParticles();
		swimmer.GoalReached = true;
		swimmer.FinalTime = Time.time;
		swimmer.CurrentSpeed = -MIN_SPEED;
		// Arrivals are counted in order, so the first three win and the rest lose; only the
		// player's arrival ends the game.
		if (_position < 3)
		{
			swimmer.SwimController.GoToWin();
		}
		else
		{
			swimmer.SwimController.GotToLose();
		}
		_position++;
		if (collider.name.Contains(PlayerModel.NameTypes.Model.ToString()))
		{
			FinishGame();
		}
	}

	/// <summary>
	/// The four target times are shuffled and dealt to the opponents in order, and random avatars
	/// from a pool of 10 are parented under them.
	/// </summary>
	private void LoadOponents()
	{
		_opponentSpeeds.Clear();
		_opponentSpeeds.Add(AI1_SPEED);
		_opponentSpeeds.Add(AI2_SPEED);
		_opponentSpeeds.Add(AI3_SPEED);
		_opponentSpeeds.Add(AI4_SPEED);
		_opponentSpeeds.Shuffle();
		List<Transform> avatars = GM.Avatar.GetAvatars(10);
		avatars.Shuffle();
		for (int i = 0; i < _opponentModels.Length; i++)
		{
			PlayerModelSwimming opponent = _opponentModels[i];
			avatars[i].SetParent(opponent.transform, false);
			opponent.Reset();
			opponent.SetSwimmingController();
			opponent.time = _opponentSpeeds[i];
		}
	}

	private void JumpAnimation()
	{
		// Starts the pan clock and moves every swimmer out of Idle.
		_cameraMoving = true;
		_startTime = Time.time;
		_swimModel.SwimController.GoToNextState();
		for (int i = 0; i < _opponentModels.Length; i++)
		{
			_opponentModels[i].SwimController.GoToNextState();
		}
	}
}
