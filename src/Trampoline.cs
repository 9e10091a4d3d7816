/*
 * Runs a timed trampoline minigame: after a countdown the avatar falls onto the trampoline, then
 * bounces up and down on eased position lerps while left and right swipes spin it around its local
 * X axis. UpdateState drives everything each frame through CheckGameStates, which moves from the
 * first fall (Init) to bouncing (Playing) and, once the timer runs out near the bed, to a final
 * jump (Ending) that calls FinishGame when the win or lose animation completes. Each fall past 70%
 * of its lerp checks the landing angle once, scores the bounce by how close the spin ended to a
 * whole turn, and straightens the body. Shared flags and start times, reset by InitMemberVariables
 * and ResetJump, tie these phases together, and the trampoline mesh blend shape dips whenever the
 * avatar is near the ground.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Trampoline : GameBase
{
	/// <summary>
	/// Seconds of play; _gameTime counts down from this in UpdateTimer.
	/// </summary>
	private const float TOTAL_TIME = 15;
	/// <summary>
	/// Duration in seconds of each up or down leg of a bounce; UpdateTimer also compares
	/// _distanceFromGround against it.
	/// </summary>
	private const float JUMP_TIME = 1.75f;
	private const float IMPULSE_TIME = 0f;
	private const float FOV_CAMERA_TIME = 1;
	private const float FIRST_FALL_TIME = 0.4f;
	private const float LERP_ROTATION_TIME = 0.4f;
	private const float LERP_LAND_ROTATION_TIME = 0.4f;
	/// <summary>
	/// ROTATION_FIXED_SPEED scales swipe velocity into added spin, and ROTATION_MAX_SPEED caps it;
	/// spin is in degrees turned per frame by RotateAvatar.
	/// </summary>
	private const float ROTATION_FIXED_SPEED = 45f;
	private const float ROTATION_MAX_SPEED = 7.5f;
	/// <summary>
	/// Spin lost per second in FakeFriction, pulling the rotation speed toward zero.
	/// </summary>
	private const float FAKE_FRICTION = 1.75f;
	/// <summary>
	/// Base height above the ground below which the trampoline bed deforms; it is also passed to
	/// both swipe recognizers.
	/// </summary>
	private const float MIN_DISTANCE_BLENDSHAPE = 0.25f;
	/// <summary>
	/// After a standing landing the bounce starts and ends this far above the ground, and the
	/// falling leg is shortened by LANDING_STAND_OFFSET_TIME.
	/// </summary>
	private const float LANDING_STAND_OFFSET_POS = 0.75f;
	private const float LANDING_STAND_OFFSET_TIME = 0.075f;

	private TKSwipeRecognizer _leftSwipeRecognizer;
	private TKSwipeRecognizer _rightSwipeRecognizer;

	/// <summary>
	/// Spin in degrees per frame; positive from right swipes, negative from left ones.
	/// </summary>
	private float _rotationSpeed = 0f;
	[SerializeField]
	private Transform _endJumpPosition = null;
	[SerializeField]
	private Transform _groundPosition = null;
	[SerializeField]
	private Transform _environmentPosition = null;
	[SerializeField]
	private FollowObject _followObject = null;
	[SerializeField]
	private Transform _modelFather = null;

	/// <summary>
	/// Target position of the final jump played in the Ending state.
	/// </summary>
	[SerializeField]
	private Transform _lastBounce = null;

	private float _gameTime = 0;
	private int _nFlips = 0;
	/// <summary>
	/// Spin accumulated since the last counted flip, kept within ±360 by RotateAvatar and read at
	/// landing to classify the angle and score the bounce.
	/// </summary>
	private float _actualRotation = 0;
	private float _bounceScore = 0;
	private float _totalScore = 0;

	private TrampolineAnimatorController _modelAnimator;

	private float _lerpPositionStartingTime = 0;
	/// <summary>
	/// Progress of the current position lerp as elapsed time over duration; it is not clamped, so
	/// it passes 1 on the frame that ends a leg.
	/// </summary>
	private float _percentatgeLerpCompleted = 0;
	private float _lerpFovStartingTime = 0;
	private bool _isPositionLerping = false;
	private bool _isCameraLerping = false;
	/// <summary>
	/// _isCameraLerped stops HandleCameraLerp from restarting the FOV lerp more than once per fall.
	/// </summary>
	private bool _isCameraLerped = false;

	private float _firstFallStartingTime = 0;
	private bool _isFirstFallStarted = false;
	private bool _isFirstFallEnded = false;

	private Vector3 _originPosition;

	/// <summary>
	/// Per-bounce flags: the landing is checked once per fall, and ResetJump clears them when the
	/// takeoff rotation nears its end.
	/// </summary>
	private bool _isLerpLandingActive = false;
	private bool _isLerpImpulseActive = false;
	private bool _isLandingChecked = false;
	private bool _isPlayerOnLandingZone = false;
	private float _lerpRotationLandStartingTime = 0;
	private bool _isFirstTrickSelected = false;
	private bool _isLastLerpFinished = false;

	private float _lerpRotationAtImpulseStartingTime = 0;
	private bool _isLastLerpRunning = false;

	private string _endAnimName = null;
	private float _distanceFromGround = 0;
	private SkinnedMeshRenderer _trampolineMesh;

	/// <summary>
	/// _absoluteRotationAtLand holds the landing angle mapped into 0–360; the two X values are the
	/// pitch the body eases to after landing and after the next takeoff.
	/// </summary>
	private float _absoluteRotationAtLand = 0;
	private float _xLandingDestinationRotation = 0;
	private float _xImpulseDestinationRotation = 0;

	private Vector3 _lastBounceOrigin;

	private TrampolineHUD _trampolineHUD;

	/// <summary>
	/// Count of consecutive three-flip landings not rated Bad; reported through PrecissionResult.
	/// </summary>
	private int _tripleStrikes = 0;

	/// <summary>
	/// Static, so listeners hear results from every Trampoline instance; raised with the current
	/// three-flip streak.
	/// </summary>
	public static event Action<int> PrecissionResult;

	protected void OnPrecissionResult(int value)
	{
		if(PrecissionResult != null)
		{
			PrecissionResult(value);
		}
	}

	/// <summary>
	/// Selects the per-frame handler in CheckGameStates once the game state is Play.
	/// </summary>
	private enum TrampolineState
	{
		None,
		Playing,
		Ending
	}

	/// <summary>
	/// Prepare is set by a delayed call and starts the first fall; GoingUp and GoingDown then
	/// alternate through SwapBounceState.
	/// </summary>
	private enum BounceState
	{
		Prepare,
		GoingUp,
		GoingDown,
		None
	}

	/// <summary>
	/// Landing class chosen from the spin angle; Perfect and the two Good classes land standing,
	/// which raises the next bounce origin and the blend shape threshold.
	/// </summary>
	private enum LandAnimState
	{
		Perfect,
		GoodChest,
		GoodBack,
		Chest,
		Back
	}

	private TrampolineState _trampolineState = TrampolineState.None;
	private BounceState _bounceState = BounceState.None;
	private LandAnimState _landAnimState;

	private TrampolineHUD.LandingType _landingTypeHUD = TrampolineHUD.LandingType.None;

	/// <summary>
	/// Angle ranges in degrees on the landing angle mapped into 0–360, tested in
	/// CheckRotationAtLanding. With the defaults, Perfect wraps around 0 (above 350 or at most 10),
	/// Chest covers 25 to 180, Back 180 to 330, with narrow Good bands on either side of Perfect.
	/// </summary>
	[SerializeField]
	private float _perfectThresholdInferior = 350f;
	[SerializeField]
	private float _perfectThresholdSuperior = 10f;
	[SerializeField]
	private float _goodPositiveThresholdInferior = 10f;
	[SerializeField]
	private float _goodPositiveThresholdSuperior = 25f;
	[SerializeField]
	private float _chestThresholdInferior = 25f;
	[SerializeField]
	private float _chestThresholdSuperior = 180f;
	[SerializeField]
	private float _backThresholdInferior = 180f;
	[SerializeField]
	private float _backThresholdSuperior = 330f;
	[SerializeField]
	private float _goodNegativeThresholdInferior = 330f;
	[SerializeField]
	private float _goodNegativeThresholdSuperior = 350f;

	private SwipeIndicator _swipeIndicator;
	/// <summary>
	/// Keeps the swipe indicator from being shown again every frame while the avatar is airborne.
	/// </summary>
	private bool _areSwipeIndicatorsShown = false;

	public override string GetName()
	{
		return LM.game.trampoline.title;
	}

	public override string GetTutorial()
	{
		return LM.game.trampoline.tutorial;
	}

	public override string GetTip()
	{
        return LM.game.trampoline.tip;
	}

    public override Type[] GetTutorialHUDS()
    {
        return new [] { typeof(SwipeLeftRightTutorialHUD) };
    }

	public override void InitState()
	{
		base.InitState();

		// CountDown must run before InitMemberVariables: CountDown sets _gameState to CountDown
		// and InitMemberVariables then sets it to Init, the state in which CheckGameStates starts
		// the first fall.
		CountDown();

		GestureInit();

		InitMemberVariables();

		InitAvatar();

		_trampolineHUD = UI.GetHUD<TrampolineHUD>();
		_trampolineHUD.Init();
		_trampolineHUD.Hide();

		_swipeIndicator = UI.GetHUD<GesturesHUD>().GetGesture<SwipeIndicator>();
		_swipeIndicator.Init();
		_swipeIndicator.Hide();

		GM.LoadEnviroment(Enviroments.IndoorArena, _environmentPosition);

		AudioController.Play("UI_AmbianceLoop_Indoor").FadeIn(0.5f);

		// The bed mesh is found by tag; its blend shape 0 is the deformation driven by
		// SetTrampolineBlendShapeWeight.
		GameObject meshObject = GameObject.FindGameObjectWithTag ("TrampolineMesh");

		if(meshObject != null)
		{
			_trampolineMesh = meshObject.GetComponent<SkinnedMeshRenderer> ();
		}

		_trampolineMesh.SetBlendShapeWeight(0, 0);
	}

	public override bool UpdateState()
	{
		// Game logic runs before the blend shape update, so the deformation uses the position set
		// this frame.
		CheckGameStates();

		HandleTrampolineBlendShape();

		return base.UpdateState();
	}

	public override void FinishState()
	{
		// Unsubscribing and removing every recognizer stops swipe callbacks from reaching this
		// object after the state ends.
		base.FinishState();
        _modelAnimator = null;
        _leftSwipeRecognizer.gestureRecognizedEvent -= OnSwipeLeft;
        _rightSwipeRecognizer.gestureRecognizedEvent -= OnSwipeRight;
		_trampolineHUD.Finish();
		TouchKit.removeAllGestureRecognizers();
	}

	public override float GetScore()
	{
		return _totalScore;
	}

	protected override void StartGame()
	{
		base.StartGame();

		// Play with TrampolineState.Playing lets CheckGameStates run the bouncing loop; the
		// recognizers are enabled here because GestureInit creates them disabled.
		_gameState = GameState.Play;

		_leftSwipeRecognizer.enabled = true;
		_rightSwipeRecognizer.enabled = true;

		_trampolineHUD.Show();

		_rotationSpeed = 0;
		_modelAnimator.LandingChest();
		_trampolineState = TrampolineState.Playing;
	}

	protected void GestureInit()
	{
		// Each recognizer is registered with TouchKit but stays disabled until StartGame, so
		// swipes during the countdown change nothing.
		_leftSwipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Left, MIN_DISTANCE_BLENDSHAPE, 2.0f);
		_leftSwipeRecognizer.gestureRecognizedEvent += OnSwipeLeft;
		TouchKit.addGestureRecognizer(_leftSwipeRecognizer);
		_leftSwipeRecognizer.enabled = false;

		_rightSwipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Right, MIN_DISTANCE_BLENDSHAPE, 2.0f);
		_rightSwipeRecognizer.gestureRecognizedEvent += OnSwipeRight;
		TouchKit.addGestureRecognizer(_rightSwipeRecognizer);
		_rightSwipeRecognizer.enabled = false;
	}

	protected override void FinishGame()
	{
		_trampolineHUD.Hide();

		_gameState = GameState.Finish;

		// Removing all recognizers stops spin input for the rest of the run.
		TouchKit.removeAllGestureRecognizers();

		base.FinishGame();
	}

	/// <summary>
	/// Restores every per-run value so a replay starts clean; the final jump's origin starts at (0,
	/// 0.5, 0).
	/// </summary>
	private void InitMemberVariables()
	{
        _gameTime = TOTAL_TIME;
        _nFlips = 0;
        _rotationSpeed = 0;
        _totalScore = 0;
        _bounceScore = 0;

        _isCameraLerping = false;
        _isCameraLerped = false;
        _lerpFovStartingTime = 0;

        _lerpPositionStartingTime = 0;
        _isPositionLerping = false;
        _percentatgeLerpCompleted = 0;

        _firstFallStartingTime = 0;
        _isFirstFallStarted = false;
        _isFirstFallEnded = false;

        _isLerpLandingActive = false;
        _isLandingChecked = false;
        _lerpRotationLandStartingTime = 0;
        _isFirstTrickSelected = false;

        _isLerpImpulseActive = false;

        _trampolineState = TrampolineState.None;
        _gameState = GameState.Init;
        _bounceState = BounceState.None;

        _endAnimName = null;
        _isLastLerpRunning = false;
        _isLastLerpFinished = false;

        _isPlayerOnLandingZone = false;
        _distanceFromGround = 0;

        _absoluteRotationAtLand = 0;
        _xLandingDestinationRotation = 0;
        _xImpulseDestinationRotation = 0;

        _lastBounceOrigin = new Vector3(0, 0.5f, 0);

        _landingTypeHUD = TrampolineHUD.LandingType.None;

        _areSwipeIndicatorsShown = false;

        _tripleStrikes = 0;
	}

	private void InitAvatar()
	{
		// The camera follow ignores all axes until the first fall ends, then tracks only Y. The
		// avatar starts 5 units up with 180 degrees of yaw, which every later rotation lerp keeps.
		_followObject.AxisToFollow = Vector3.zero;
		_cameraModel.transform.localPosition = new Vector3(4.28f, 1.5f, 0.0f);
		_originPosition = new Vector3(0, 5.0f, 0);
		_modelFather.position = _originPosition;

		_modelFather.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		_model.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		_model.transform.localPosition = new Vector3(0, -1, 0);

        _modelAnimator = new TrampolineAnimatorController();
		_modelAnimator.Initialize(_model.Avatar);
        _modelAnimator.Trick1();
	}

	private void CheckGameStates()
	{
		// Init covers the first fall; in Play the trampoline state picks bouncing or the end
		// sequence. Other game states do nothing here.
		switch(_gameState)
		{
		case GameState.Init:
			HandleTrampolineStart();
			break;
		case GameState.Play:
			switch(_trampolineState)
			{
			case TrampolineState.Playing:
				HandleTrampolinGameplay();
				break;
			case TrampolineState.Ending:
				_trampolineMesh.SetBlendShapeWeight (0, 540);
				HandleTrampolineEnd ();
				break;
			}
			break;
		}
	}

	private void HandleTrampolineStart()
	{
		// Nothing happens until PrepareFirstBounce sets Prepare, five seconds after CountDown; the
		// start time is stamped once, then FirstFalling runs each frame until it ends.
		if(_bounceState == BounceState.Prepare)
		{
			if (!_isFirstFallEnded && !_isFirstFallStarted)
			{
				_firstFallStartingTime = Time.time;
				_isFirstFallStarted = true;
			}

			if(_isFirstFallStarted)
			{
				FirstFalling();
			}
		}
	}

	private void HandleTrampolinGameplay()
	{
		UpdateTimer();

		BounceAvatar();

		// Spin and friction apply only while airborne; from the landing check until ResetJump the
		// recognizers and the swipe indicator are switched off.
		if (!_isPlayerOnLandingZone)
		{
			RotateAvatar();
			FakeFriction();
			_leftSwipeRecognizer.enabled = true;
			_rightSwipeRecognizer.enabled = true;

			if (!_areSwipeIndicatorsShown && !_swipeIndicator.gameObject.activeSelf)
			{
				_swipeIndicator.Show();
				_areSwipeIndicatorsShown = true;
			}
		}
		else if(_swipeIndicator.gameObject.activeSelf)
		{
			_leftSwipeRecognizer.enabled = false;
			_rightSwipeRecognizer.enabled = false;
			_swipeIndicator.Hide();
			_areSwipeIndicatorsShown = false;
		}
	}

	private void HandleTrampolineEnd()
	{
		// On the first Ending frame the final jump's start time is stamped and the bounce state
		// forced to GoingUp, so LerpPosition eases out.
		if (!_isLastLerpRunning)
		{
			_lerpPositionStartingTime = Time.time;
			_isLastLerpRunning = true;
			_bounceState = BounceState.GoingUp;
		}


			
		// LerpPosition sets _isLastLerpFinished when the 0.5-second jump from _lastBounceOrigin to
		// _lastBounce completes; after that the game ends once the end animation's normalized time
		// reaches 1, while -1 from an unmatched state keeps it waiting.
		if (!_isLastLerpFinished && _isLastLerpRunning)
		{
			LerpImpulseRotation();
			LerpPosition (_lastBounceOrigin, _lastBounce.position, 0.5f);
		}
		else
		{
			float percentage = _modelAnimator.GetFinalAnimationTime (_endAnimName);

			if(percentage >= 1)
			{
				FinishGame();
			}
		}
	}

	private void HandleTrampolineBlendShape()
	{
		// Standing landings raise the threshold from 0.25 to 2.25, so the bed starts deforming far
		// higher above the ground.
		float thresholdYPosition = MIN_DISTANCE_BLENDSHAPE;

		if(_landAnimState == LandAnimState.Perfect || _landAnimState == LandAnimState.GoodBack || _landAnimState == LandAnimState.GoodChest)
		{
			thresholdYPosition += (1.0f + 1.0f);
		}

		SetTrampolineBlendShapeWeight(thresholdYPosition);
	}

	private void SetTrampolineBlendShapeWeight(float thresholdYPosition)
	{
		// Local Y values are compared here, while the bounce lerps use world positions. The bed
		// only changes while the avatar is below the threshold; above it the last weight stays.
		// For example, with threshold 0.25 and the avatar 0.1 above ground, 0.15 is remapped from
		// the 0–0.25 range onto 0–100.
		_distanceFromGround = _modelFather.localPosition.y - _groundPosition.localPosition.y;

		float distanceToGround = thresholdYPosition - _distanceFromGround;

		float weight = Utils.Map (distanceToGround, 0.0f, 0.25f, 0.0f, 100);

		if (_distanceFromGround < thresholdYPosition) 
		{
			_trampolineMesh.SetBlendShapeWeight (0, weight);
		}
	}

	private void FirstFalling()
	{
		// Slerps from the 5-unit start to 0.65 above the ground over FIRST_FALL_TIME; the perfect
		// landing pose is cued from halfway.
		float timeInterval = Time.time - _firstFallStartingTime;
		float porcentage = timeInterval / FIRST_FALL_TIME;

		Vector3 firstFallDestination = new Vector3(_groundPosition.position.x, _groundPosition.position.y + 0.65f, _groundPosition.position.z);
		_modelFather.transform.position = Vector3.Slerp(_originPosition, firstFallDestination, porcentage);

		if(porcentage >= 0.5f)
		{
			_modelAnimator.LandingPerfect();
		}

		// On arrival the bed is fully deformed, the camera starts following the avatar on Y, and
		// the bounce loop begins with a rise.
		if(porcentage >= 1)
		{
			_trampolineMesh.SetBlendShapeWeight(0, 100);
			_isFirstFallEnded = true;
			_followObject.SetTarget (_modelFather.transform);
			_followObject.GoToObject ();
			_followObject.AxisToFollow = Vector3.up;
			_bounceState = BounceState.GoingUp;
			_gameState = GameState.Play;
		}
	}

	/// <summary>
	/// Lowers _rotationSpeed by ROTATION_FIXED_SPEED times swipe velocity times frame time, only
	/// while speed is above the negative cap; a single swipe may overshoot the cap, which
	/// RotateAvatar then clamps.
	/// </summary>
	private void OnSwipeLeft(TKSwipeRecognizer swipe)
	{
		if(_rotationSpeed > -ROTATION_MAX_SPEED)
		{
			_rotationSpeed -= ROTATION_FIXED_SPEED * swipe.swipeVelocity * Time.deltaTime;
		}
	}

	/// <summary>
	/// Mirror of OnSwipeLeft in the positive direction.
	/// </summary>
	private void OnSwipeRight(TKSwipeRecognizer swipe)
	{
		if(_rotationSpeed < ROTATION_MAX_SPEED)
		{
			_rotationSpeed += ROTATION_FIXED_SPEED * swipe.swipeVelocity * Time.deltaTime;
		}
	}

	private void BounceAvatar()
	{
		switch(_bounceState)
		{
		case BounceState.GoingUp:
			CharacterGoingUp();
			break;
		case BounceState.GoingDown:
			float distanceToGround = _modelFather.transform.position.y - _groundPosition.position.y;
			CharacterGoingDown(distanceToGround);
			break;
		}

		// While a FOV lerp runs, the target is 40 when falling and 60 when rising.
		if(_isCameraLerping)
		{
			float newFov = 0;
			if(_bounceState == BounceState.GoingDown)
			{
				newFov = 40;
			}
			else if(_bounceState == BounceState.GoingUp)
			{
				newFov = 60;
			}
			LerpFov(newFov);
		}
	}

	private void CharacterGoingUp()
	{
        if(_isFirstTrickSelected)
        {
            _modelAnimator.Trick1();
            _isFirstTrickSelected = false;
        }
        else
        {
            _modelAnimator.Trick2();
            _isFirstTrickSelected = true;
        }

		// The first frame of each rise only stamps the start time; later frames lerp. After a
		// standing landing the rise starts 0.75 above the ground and lasts 1.65 seconds instead of
		// 1.75.
		if(_isPositionLerping)
		{
			Vector3 originPosition = _groundPosition.position;
			float duration = JUMP_TIME;

			if(_landAnimState == LandAnimState.Perfect || _landAnimState == LandAnimState.GoodChest || _landAnimState == LandAnimState.GoodBack)
			{
				originPosition = new Vector3(_groundPosition.position.x, _groundPosition.position.y + LANDING_STAND_OFFSET_POS, _groundPosition.position.z);
				duration = 1.65f;
			}

			LerpPosition(originPosition, _endJumpPosition.position, duration);
		}
		else
		{
			_isPositionLerping = true;
			_lerpPositionStartingTime = Time.time;
		}

		// The takeoff rotation started by SwapBounceState straightens the body during the rise and
		// clears the per-jump state through ResetJump.
		if(_isLerpImpulseActive)
		{
			LerpImpulseRotation();
		}
	}

	private void CharacterGoingDown(float distanceToGround)
	{
		// A standing landing ends the fall 0.75 above the ground in 1.675 seconds (1.75 minus
		// 0.075). The target only switches once HandleLanding has marked the landing zone at 70%
		// of the fall, so the path changes mid-fall.
		if(_isPositionLerping)
		{
			Vector3 finalPosition = _groundPosition.position;
			float duration = JUMP_TIME;

			if(_isPlayerOnLandingZone)
			{
				if(_landAnimState == LandAnimState.Perfect || _landAnimState == LandAnimState.GoodChest || _landAnimState == LandAnimState.GoodBack)
				{
					finalPosition = new Vector3(_groundPosition.position.x, _groundPosition.position.y + LANDING_STAND_OFFSET_POS, _groundPosition.position.z);
					duration = JUMP_TIME - LANDING_STAND_OFFSET_TIME;
				}
			}

			LerpPosition(_endJumpPosition.position, finalPosition, duration);
		}
		else
		{
			_lerpPositionStartingTime = Time.time;
			_isPositionLerping = true;
		}

		// From 70% of the fall the avatar counts as landed: HandleLanding scores once and then
		// eases the landing rotation each frame.
		if(_percentatgeLerpCompleted >= 0.70f)
		{
            HandleLanding();
		}

		HandleCameraLerp(distanceToGround);
	}

    private void HandleCameraLerp(float distanceToGround)
    {
        // Starts one FOV lerp per fall when the avatar comes within 4 units of the ground;
        // SwapBounceState clears _isCameraLerped at takeoff.
        if (distanceToGround < 4 && !_isCameraLerping && !_isCameraLerped)
        {
            _isCameraLerping = true;
            _isCameraLerped = true;
            _lerpFovStartingTime = Time.time;
        }
    }

    private void HandleLanding()
    {
        _isPlayerOnLandingZone = true;

        // Angle, score and landing pose are evaluated once per fall; no landing animation plays
        // once _gameTime is negative.
        if (!_isLandingChecked)
        {
            _rotationSpeed = 0;
            CheckRotationAtLanding();

            CalculateBounceScore();

            if(_gameTime >= 0)
            {
                PlayLandingAnimations();
            }
        }

        if (_isLerpLandingActive)
        {
            LerpLandingRotation();
        }
    }

	private void LerpPosition(Vector3 origin, Vector3 destination, float lerpDuration)
	{
		// Elapsed time is measured from _lerpPositionStartingTime, which callers stamp at the
		// start of each leg. Rising uses ease-out and falling ease-in; any other bounce state
		// leaves t at 0 and holds the origin.
		float lerpTimeInterval = Time.time - _lerpPositionStartingTime;

		float previousLerpCompleted = _percentatgeLerpCompleted;
		_percentatgeLerpCompleted = lerpTimeInterval / lerpDuration;

		float t = 0;
		switch(_bounceState)
		{
		case BounceState.GoingUp:
			t = Utils.EaseOut(lerpTimeInterval, lerpDuration);
			break;
		case BounceState.GoingDown:
			t = Utils.EaseIn(lerpTimeInterval, lerpDuration);
			break;
		}
		_modelFather.transform.position = Vector3.Slerp(origin, destination, t);

		// The bounce sound plays once, on the frame the lerp passes 95%.
		if (_percentatgeLerpCompleted >= 0.95f && previousLerpCompleted < 0.95f)
        {
			if(_trampolineState == TrampolineState.Playing && _bounceState == BounceState.GoingDown)
			{
				AudioController.Play("Trampoline_Bounce");
			}
        }

		// On completion during play the next leg is queued by SwapBounceState, which also resets
		// progress to 0; during Ending it only flags the final jump as done.
		if(_percentatgeLerpCompleted >= 1.0f)
		{
			if(_trampolineState == TrampolineState.Playing)
			{
				_isPositionLerping = false;
				SwapBounceState();
			}
			else if(_trampolineState == TrampolineState.Ending)
			{
				_isLastLerpFinished = true;
			}
		}
	}

	private void SwapBounceState()
	{
		// Each takeoff restarts the FOV lerp toward 60 and starts the rotation that returns the
		// body upright, both timed from this frame.
		_percentatgeLerpCompleted = 0;
		if(_bounceState == BounceState.GoingUp)
		{
			_bounceState = BounceState.GoingDown;
		}
		else if(_bounceState == BounceState.GoingDown)
		{
			_isCameraLerping = true;
			_lerpFovStartingTime = Time.time;

			_lerpRotationAtImpulseStartingTime = Time.time;
			_isCameraLerped = false;
			_isLerpImpulseActive = true;
			_bounceState = BounceState.GoingUp;
		}
	}

	private void LerpFov(float fov)
	{
		// Each frame lerps from the camera's current FOV, not a fixed start, so most of the change
		// happens early and the target is reached exactly when lerpPorc reaches 1 after
		// FOV_CAMERA_TIME.
		float lerpTimeInterval = Time.time - _lerpFovStartingTime;

		float lerpPorc = lerpTimeInterval / FOV_CAMERA_TIME;

		_cameraModel.SetFOV(Mathf.Lerp(_cameraModel.FieldOfView, fov, lerpPorc));

		if(lerpPorc >= 1)
		{
			_isCameraLerping = false;
		}
	}

	private void LerpLandingRotation()
	{
		// Same pattern as LerpFov: slerps from the current rotation toward pitch
		// _xLandingDestinationRotation, keeping the 180-degree yaw, and reaches it after
		// LERP_ROTATION_TIME.
		float lerpTimeInterval = Time.time - _lerpRotationLandStartingTime;

		float lerpPercentage = lerpTimeInterval / LERP_ROTATION_TIME;

		_modelFather.transform.localRotation = Quaternion.Slerp(_modelFather.transform.localRotation, Quaternion.Euler(_xLandingDestinationRotation, 180, 0), lerpPercentage);

		if (lerpPercentage >= 1)
		{
			_isLerpLandingActive = false;
		}
	}

	private void LerpImpulseRotation()
	{
		// Eases the pitch toward _xImpulseDestinationRotation after takeoff; at 90% of
		// LERP_ROTATION_TIME it calls ResetJump so the next fall is checked and scored again.
		float lerpTimeInterval = Time.time - _lerpRotationAtImpulseStartingTime;

		float lerpPercentage = lerpTimeInterval / LERP_ROTATION_TIME;

		_modelFather.localRotation = Quaternion.Slerp(_modelFather.localRotation, Quaternion.Euler(_xImpulseDestinationRotation, 180, 0), lerpPercentage);

		if (lerpPercentage >= 0.9f)
		{
			ResetJump();
		}
	}

	private void ResetJump()
	{
		// Clearing _isPlayerOnLandingZone re-enables spin and swipes in HandleTrampolinGameplay,
		// and clearing _isLandingChecked lets HandleLanding score the next fall.
		_isLerpImpulseActive = false;
		_nFlips = 0;
		_actualRotation = 0;
		_isLandingChecked = false;
		_isPlayerOnLandingZone = false;
		_absoluteRotationAtLand = 0;
		_xLandingDestinationRotation = 0;
		_xImpulseDestinationRotation = 0;

		_trampolineHUD.SetCurrentFlips(_nFlips);
	}

	private void CalculateActualAbsoluteRotation()
	{
		// Negative spins map into 0–360 and set the takeoff pitch target to 360, e.g. -20 becomes
		// 340; positive spins keep their value and the target stays 0 from ResetJump.
		_absoluteRotationAtLand = _actualRotation;

		if(_actualRotation < 0)
		{
			_absoluteRotationAtLand = 360 + _actualRotation;
			_xImpulseDestinationRotation = 360;
		}
	}

	private void CheckRotationAtLanding()
	{
		// Worked case: -20 gives 340, which with the default thresholds is GoodBack, so the body
		// eases to 350 degrees of pitch and lands standing. An angle in no range, such as exactly
		// 350 with the defaults, keeps the previous _landAnimState.
		CalculateActualAbsoluteRotation();

		if(_absoluteRotationAtLand > _perfectThresholdInferior || _absoluteRotationAtLand <= _perfectThresholdSuperior)
		{
			_landAnimState = LandAnimState.Perfect;
			_xLandingDestinationRotation = 0;
		}
		else if(_absoluteRotationAtLand > _goodPositiveThresholdInferior && _absoluteRotationAtLand <= _goodPositiveThresholdSuperior)
		{
			_landAnimState = LandAnimState.GoodChest;
			_xLandingDestinationRotation = 10;
		}
		else if(_absoluteRotationAtLand > _chestThresholdInferior && _absoluteRotationAtLand < _chestThresholdSuperior)
		{
			_landAnimState = LandAnimState.Chest;
			_xLandingDestinationRotation = 90;
		}
		else if(_absoluteRotationAtLand < _goodNegativeThresholdSuperior && _absoluteRotationAtLand >= _goodNegativeThresholdInferior)
		{
			_landAnimState = LandAnimState.GoodBack;
			_xLandingDestinationRotation = 350;
		}
		else if(_absoluteRotationAtLand < _backThresholdSuperior && _absoluteRotationAtLand >= _backThresholdInferior)
		{
			_landAnimState = LandAnimState.Back;
			_xLandingDestinationRotation = 270;
		}

		_isLerpLandingActive = true;
		_isLandingChecked = true;
		_lerpRotationLandStartingTime = Time.time;
	}

	private void RotateAvatar()
	{
		// Passing ±360 counts a flip and restarts the angle at 0, dropping any excess. Speed is
		// then clamped to ±ROTATION_MAX_SPEED before the transform turns by it about local X.
		_actualRotation += _rotationSpeed;
		if(_actualRotation > 360 || _actualRotation < -360)
		{
			_nFlips++;
			_actualRotation = 0;
			_trampolineHUD.SetCurrentFlips(_nFlips);
		}

		if(_rotationSpeed > ROTATION_MAX_SPEED)
		{
			_rotationSpeed = ROTATION_MAX_SPEED;
		}
		if(_rotationSpeed < -ROTATION_MAX_SPEED)
		{
			_rotationSpeed = -ROTATION_MAX_SPEED;
		}

		_modelFather.transform.Rotate(_rotationSpeed, 0, 0, Space.Self);
	}

	private void FakeFriction()
	{
		// Moves the speed toward zero by FAKE_FRICTION per second.
		if(_rotationSpeed > 0)
		{
			_rotationSpeed -= FAKE_FRICTION * Time.deltaTime;
		}
		else if(_rotationSpeed < 0)
		{
			_rotationSpeed += FAKE_FRICTION * Time.deltaTime;
		}
	}

	private void CalculateBounceScore()
	{
		_rotationSpeed = 0;

		// Scores how close the spin since the last counted flip is to a whole turn: more than half
		// a turn counts as one more flip, and either way the fraction maps to a 0–1 precision that
		// is highest near 0 or a full turn.
		float valorAbsolut = Mathf.Abs(_actualRotation/360);

		float percentage = 0;
        if (valorAbsolut > 0.5f)
        {
            _nFlips++;
        	percentage = Utils.Map(valorAbsolut, 0.5f, 1f, 0, 1);
        }
        else
        {
        	percentage = Utils.Map(valorAbsolut, 0, 0.5f, 1, 0);
        }

		_trampolineHUD.SetCurrentFlips(_nFlips);

		// Precision times 100 is multiplied by 0 for no flips, 2.2 for one, 2.6 for two, 3 for
		// three, and left as is for more. E.g. precision 0.8 with two flips adds 208 and rates
		// Good, since 0.8 is at least 0.72 but below 0.83.
		_bounceScore = percentage * 100;
		_bounceScore = _nFlips == 0 ? _bounceScore * 0 : _bounceScore;
		_bounceScore = _nFlips == 1 ? _bounceScore * 2.2f : _bounceScore;
		_bounceScore = _nFlips == 2 ? _bounceScore * 2.6f : _bounceScore;
		_bounceScore = _nFlips == 3 ? _bounceScore * 3 : _bounceScore;

		_totalScore += _bounceScore;

		if(percentage < 0.72f || _nFlips == 0)
		{
			_landingTypeHUD = TrampolineHUD.LandingType.Bad;

		}
		else if(percentage < 0.83f)
		{
			_landingTypeHUD = TrampolineHUD.LandingType.Good;
		}
		else
		{
			_landingTypeHUD = TrampolineHUD.LandingType.Perfect;
		}

		_trampolineHUD.ShowCurrentLanding(_landingTypeHUD, 0.1f);
		_trampolineHUD.HideCurrentLanding(_landingTypeHUD, 0.6f);

		// Only exactly three flips with a Good or Perfect rating extend the streak and raise the
		// event; anything else resets it to 0.
		if(_nFlips == 3 && _landingTypeHUD != TrampolineHUD.LandingType.Bad)
		{
			_tripleStrikes++;
			OnPrecissionResult(_tripleStrikes);
		}
		else
		{
			_tripleStrikes = 0;
		}

	}

	protected override void CountDown()
	{
		// The intro state runs with 3 and calls StartGame when it finishes; the first fall is
		// armed five seconds after this call by PrepareFirstBounce.
		IntroState countDown = new IntroState(this, 3);
		DOVirtual.DelayedCall(5, PrepareFirstBounce, false);
		countDown.OnFinish(StartGame);
		_gameSM.SendState(countDown);

		_gameState = GameState.CountDown;
	}

	private void PrepareFirstBounce()
	{
		_bounceState = BounceState.Prepare;
	}

	private void UpdateTimer()
	{
		// When time has run out, the end sequence starts only once _distanceFromGround is at most
		// JUMP_TIME (1.75); until then _gameTime keeps dropping below zero. Entering Ending
		// disables swipes, starts the takeoff rotation and picks the end animation.
		if(_gameTime <= 0 && _gameState == GameState.Play && _trampolineState == TrampolineState.Playing)
		{
			_gameTime = 0;
			if(_distanceFromGround <= JUMP_TIME)
			{
				_percentatgeLerpCompleted = 1;
				_trampolineState = TrampolineState.Ending;
				_leftSwipeRecognizer.enabled = false;
				_rightSwipeRecognizer.enabled = false;

				_lerpRotationAtImpulseStartingTime = Time.time;

				HandleEndAnimations();
			}
		}

		_gameTime -= Time.deltaTime;
	}

	private void HandleEndAnimations()
	{
		// _endAnimName must match the animator state name that GetFinalAnimationTime hashes to
		// detect completion.
		if(_totalScore >= WIN_TRESHOLD)
		{
			_endAnimName = "Win";
			_modelAnimator.Win();
		}
		else
        {
			_endAnimName = "Lose";
			_modelAnimator.Lose();
		}
	}

	private void PlayLandingAnimations()
	{
        switch(_landAnimState)
        {
            case LandAnimState.Perfect:
                _modelAnimator.LandingPerfect();
                break;
            case LandAnimState.GoodChest:
                _modelAnimator.LandingGoodFront();
                break;
            case LandAnimState.GoodBack:
                _modelAnimator.LandingGoodFront();
                break;
            case LandAnimState.Chest:
                _modelAnimator.LandingChest();
                break;
            case LandAnimState.Back:
                _modelAnimator.LandingBack();
                break;
        }
	}
}
