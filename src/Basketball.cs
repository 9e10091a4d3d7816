/*
 * Runs a swipe-to-shoot basketball minigame on top of GameBase, scoring each shot by how close the
 * swipe strength lands to a distance-based target on a vertical bar. InitState builds the HUDs,
 * resets fields, loads both avatars, installs a full-screen touch recognizer and places the player
 * at a spawn spot; StartGame then enables touch. While playing, UpdateState drives
 * _basketballState: Prepared, then Shooting after an upward swipe, then BallOnAir once the shot
 * animation is far enough along. From Ground the shot is scored, then ResetSoot moves the player
 * to a new spot and returns to Prepared. FinishGame raises PrecissionResult with the count of
 * Perfect and Good shots.
 */
using UnityEngine;
using System;

public class Basketball : GameBase
{
	public enum ShootType
	{
		Perfect,
		OneBounce,
		MoreBounces,
		BounceAndOut,
		Miss,
	}

	public enum BasketballState
	{
		Init,
		Prepared,
		Shooting,
		BallOnAir,
		BallOnHoop,
		Ground,
		ResetSoot,
		Finish
	}

	private enum BreathState
	{
		None,
		Up,
		Down
	}

	/// <summary>
	/// Static, so listeners need no instance; FinishGame raises it once per game with _strikeMax.
	/// </summary>
	public static event Action<int> PrecissionResult;

	protected void OnPrecissionResult(int value)
	{
		if (PrecissionResult != null)
		{
			PrecissionResult(value);
		}
	}

	public ShootType _shootType { get; set; }

	public BasketballState _basketballState { get; set; }

	/// <summary>
	/// The setter discards assignments, so this is read-only in practice.
	/// </summary>
	public GameState gameState
	{
		get
		{
			return _gameState;
		}
		set { }
	}

	public bool _isShootStarted { get; set; }

	public int _numberOfBounces { get; set; }

	public bool _isShootMade { get; set; }

	/// <summary>
	/// While true, SwapFrame runs each update and clears it after three calls.
	/// </summary>
	public bool _isBallCollisionOnSameFrame { get; set; }

	private const float MIN_SWIPE_SPEED = 1.0f;
	/// <summary>
	/// ComputeBallForce divides the square root of swipe speed by this, so a speed of 6400 maps to
	/// full strength.
	/// </summary>
	private const float MAX_SWIPE_SPEED = 80.0f;
	/// <summary>
	/// Compared against touch-position differences in OnSwipeFinished and SwipeHandler.
	/// </summary>
	private const float MIN_SWIPE_DISTANCE = 10.0f;
	/// <summary>
	/// Normalized time of the shot animation at which Shot releases the ball.
	/// </summary>
	private const float ANIM_TIME_TO_SHOT = 0.58f;

	private const float MAX_GAME_TIME = 15.0f;
	/// <summary>
	/// A finger held longer than this fires with its current speed.
	/// </summary>
	private const float MAX_SWIPE_TIME = 2.0f;

	private const float VARIANCE_FORCE_NORMALIZATION_FACTOR = 0.8f;

	private const float DEFAULT_SHOT_PERFECT_UPFORCE = 7.3f;
	private const float DEFAULT_SHOT_PERFECT_FORWARDFORCE = 5.4f;

	/// <summary>
	/// With DEFAULT_TARGET_POSITION, a spot this far from the basket puts the target at half the
	/// bar.
	/// </summary>
	private const float DEFAULT_DISTANCE = 7.55f;

	private const float DEFAULT_TARGET_POSITION = 0.5f;

	private const float BREATH_LERP_DURATION = 2.0f;

	public bool isPerfect = false;

	[HideInInspector]
	public Animator _basketballEnvironmentAnimator;

	[SerializeField]
	private Rigidbody _ballRb;
	[SerializeField]
	private Transform[] _spawnLocations;
	[SerializeField]
	private Transform _basketTransform;
	[SerializeField]
	private Transform _ballTransform;
	[SerializeField]
	private Transform _leftShootLimit;
	[SerializeField]
	private Transform _rightShootLimit;

	[SerializeField]
	private PlayerModel _opponent;

	[SerializeField]
	private SmoothFollowObject _smoothFollow;
	[SerializeField]
	private Transform _environmentPos;
	[SerializeField]
	private Transform _swayObjectTransform;
	[SerializeField]
	private float _targetSize = 170f;

	/// <summary>
	/// The bar animates up to the swipe value in roughly this many seconds.
	/// </summary>
	private float FILL_BAR_TIME = 0.4f;

	private BasketballAnimatorController _modelAnimator;
	private BasketballAnimatorController _opponentAnimator;

	private Vector2 _initialTouchPos;

	private TKAnyTouchRecognizer _anyTouch;

	private VerticalBarHUD _verticalBarHUD;
	/// <summary>
	/// Set as 0.5 * BarHeight / 7.55. RecalculateShotValues multiplies it by distance and divides
	/// by BarHeight, so BarHeight cancels: 7.55 units gives a target of 0.5 and 3.775 units gives
	/// 0.25.
	/// </summary>
	private float _barTargetPositionDistanceFactor;

	private ResultTextHUD _resultHUD;

	private float _gameTime;
	private int _totalScore;
	private bool _isSwipeActive;
	private bool _wasSwipeCorrect;
	private float _currentSwipePos;
	private float _currentSwipeDistance;
	private float _touchPrevPos;

	private int _frameCounterAtHoopCollision;

	private float _upForce;
	private float _forwardForce;
	/// <summary>
	/// Despite the name, ComputeBallForce derives this from swipe speed, in the range 0 to 1.
	/// </summary>
	private float _swipeDistanceNormalized;

	private float _barFillCounter;

	private float _initialSwipeTime;
	private float _totalSwipeTime;

	private float _perfectUpForce;
	private float _perfectForwardForce;

	/// <summary>
	/// Index into _spawnLocations; also selects the camera orbit and the perfect-shot forces.
	/// </summary>
	private int _actualSpot;

	private Vector3 _cameraInitialPos;
	private Vector3 _cameraInitialRotation;

	private Swipe _swipeHUD;

	// Sway object vars
	private float _breathLerpStartingTime;
	private float _targetPosition;
	private BreathState _breathState;
	/// <summary>
	/// Counts shots rated Perfect or Good; it is reset only in InitState.
	/// </summary>
	private int _strikeMax = 0;

	// Sway object method
	/* Handles camera sway during game execution
	 */
	private void HandleCameraBreath()
	{
		// For BreathState.None both ends are -1, so the sway holds there until the phase ends and
		// LerpBreatheObject switches to Up.
		float origin = -1.0f;
		float destination = -1.0f;
		/* switch for updating breathing state
		 */
		switch (_breathState)
		{
			case BreathState.Up:
				origin = 0.0f; destination = 1.0f;
				break;
			case BreathState.Down:
				origin = 1.0f; destination = 0.0f;
				break;
		}
		LerpBreatheObject(origin, destination);
	}

	/* Lerps between two Y positions based on a loop duration,
	 * for the camera sway effect, which is in charge of fake breath
	 */
	private void LerpBreatheObject(float origin, float destination)
	{
		// The fraction of the two-second phase is passed to Mathf.Lerp, so the sway moves through
		// the whole phase.
		float distCovered = (Time.time - _breathLerpStartingTime);
		float fracJourney = distCovered / BREATH_LERP_DURATION;
		_swayObjectTransform.localPosition = new Vector3(_swayObjectTransform.localPosition.x,
				Mathf.Lerp(origin, destination, fracJourney),
				5f);
		// At the end of each phase the timer restarts and the direction flips, so the height
		// swings 0 to 1 and back over four seconds. Mathf.Lerp clamps the fraction, so late frames
		// do not overshoot.
		if (fracJourney >= 1)
		{
			_breathLerpStartingTime = Time.time;
			switch (_breathState)
			{
				case BreathState.Up:
					_breathState = BreathState.Down;
					break;
				default:
					_breathState = BreathState.Up;
					break;
			}
		}
	}

	// GameBase metheods
	public override String GetName ()
	{
		return LM.game.basketball.title;
	}

	public override String GetTutorial()
	{
		return LM.game.basketball.tutorial;
	}

	public override String GetTip()
	{
		return LM.game.basketball.tip;
	}

	public override System.Type[] GetTutorialHUDS()
	{
		return new System.Type[] { typeof(SwipeUpTutorialHUD), typeof(StrengthTutorialHUD) };
	}

	public override void InitState()
	{
		// Cleared before base.InitState so a replay starts counting from zero.
		_strikeMax = 0;

		base.InitState ();
		_ballTransform.gameObject.SetActive(true);
		GM.LoadEnviroment(Enviroments.Basketball, _environmentPos);
		AudioController.Play ("UI_AmbianceLoop_Indoor").FadeIn (0.5f);
		_basketballState = BasketballState.Init;
		_cameraModel.transform.SetParent (_model.transform);
		// Must run before InitMemberVariables, which reads _verticalBarHUD.BarHeight.
		InitBasketballUI ();
		InitMemberVariables ();
		LoadAvatars ();
		GestureInit ();
		// Outside Play, PlaceModel only positions things and recalculates the target; it also
		// shows the swipe hint, which the next line hides again.
		PlaceModel ();
		CountDown ();
		_swipeHUD.Hide ();

		GameObject env = GameObject.FindGameObjectWithTag("BasketballEnvironment");
		// Looked up by tag after LoadEnviroment has created the environment.
		_basketballEnvironmentAnimator = env.GetComponent<Animator>();
	}

	public override bool UpdateState()
	{
		if (_gameState == GameState.Play)
		{
			CheckGameStates();

			UpdateTimer();


			// Clears the collision flag a few frames after it was set.
			if (_isBallCollisionOnSameFrame)
			{
				SwapFrame();
			}

			if(_isSwipeActive)
			{
				SwipeHandler();
			}

			HandleCameraBreath();
		}

		return base.UpdateState();
	}

	public override void FinishState()
	{
		base.FinishState();
		_cameraModel.transform.SetParent (_model.transform);
		_ballRb.velocity = Vector3.zero;
		_ballTransform.SetParent(_model.transform);
		_smoothFollow.StopFollowing();
		_modelAnimator = null;
		_opponentAnimator = null;
		_swipeHUD.Hide();
		_resultHUD.Hide();
		// Detaches the handlers added in GestureInit so a later InitState does not attach them
		// twice.
		_anyTouch.onEnteredEvent -= OnSwipeStarted;
        _anyTouch.onExitedEvent -= OnSwipeFinished;
        _anyTouch.enabled = false;
        TouchKit.removeAllGestureRecognizers();
	}

	public override float GetScore()
	{
		// Side effect: reading the score also hides the strength bar.
		_verticalBarHUD.Hide ();
		return _totalScore;
	}

	// Game methods
	protected override void StartGame ()
	{
		base.StartGame();
		_anyTouch.enabled = true;
		_verticalBarHUD.Show();
		_verticalBarHUD.UpdateBar(0);
		_totalScore = 0;
		_basketballState = BasketballState.Prepared;
		_opponentAnimator.MoveToPlayer ();
		_swipeHUD.Show();
		// Starts the sway cycle from this moment, rising first.
		_breathLerpStartingTime = Time.time;
		_breathState = BreathState.Up;
		_smoothFollow.StartFollowing(true, true);
	}

	protected override void FinishGame()
	{
		EndGameAnimations ();
		_swipeHUD.Hide();
		_anyTouch.enabled = false;
		_ballRb.velocity = Vector3.zero;
		TouchKit.removeAllGestureRecognizers();
		// Reported before base.FinishGame runs.
		OnPrecissionResult(_strikeMax);
		base.FinishGame();
	}

	private void InitMemberVariables()
	{
		_barTargetPositionDistanceFactor = DEFAULT_TARGET_POSITION * _verticalBarHUD.BarHeight / DEFAULT_DISTANCE;
		_ballRb.useGravity = false;
		// Gravity stays off so the ball does not drop before Shot; PlaceModel then attaches it to
		// the hand.
		_ballRb.position = new Vector3(0 , 1.2f, 0.25f);
		_ballRb.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
		_cameraModel.transform.localPosition = new Vector3(0, 0, 0);
		_totalScore = 0;
		_gameTime = MAX_GAME_TIME;
		_isShootStarted = false;
		_numberOfBounces = 0;
		_isShootMade = false;
		_isSwipeActive = false;
		_wasSwipeCorrect = false;
		_currentSwipeDistance = 0f;
		_frameCounterAtHoopCollision = 0;

		_upForce = 0;
		_forwardForce = 0;
		_swipeDistanceNormalized = 0f;
		_barFillCounter = 0f;

		_initialSwipeTime = 0;
		_totalSwipeTime = 0;

		_perfectUpForce = 0;
		_perfectForwardForce = 0;

		// With the spot at 0, the first SelectNextSpot call skips spawn 0.
		_actualSpot = 0;

		// Camera pose relative to the player, reapplied by PlaceModel at every spot.
		_cameraInitialPos = new Vector3(0, 1.7f, -1);
		_cameraInitialRotation = new Vector3(7, 0, 0);

		isPerfect = false;
	}

	private void InitBasketballUI()
	{
		_verticalBarHUD = UI.GetHUD<VerticalBarHUD>();
		_verticalBarHUD.Init(true, false);
		_verticalBarHUD.SetTargetSize(_targetSize);
		_swipeHUD = UI.GetHUD<GesturesHUD> ().GetGesture<Swipe> ();
		_swipeHUD.Init ();
		_swipeHUD.SetTimeout (1f);
		_swipeHUD.loop = true;
		_swipeHUD.showTimer = false;
		_swipeHUD.SetDirection (Direction.Up);
		_swipeHUD.Hide ();
		_resultHUD = UI.GetHUD<ResultTextHUD>();
		_resultHUD.Init();
		_resultHUD.Hide();
	}

	void LoadAvatars()
	{
		GM.Avatar.GetRandomAvatar().SetParent(_opponent.transform, false);
		_modelAnimator = new BasketballAnimatorController();
		_opponentAnimator = new BasketballAnimatorController();
		_opponentAnimator.Initialize(_opponent.Avatar);
		_modelAnimator.Initialize(_model.Avatar);
		_modelAnimator.SetPrepareShot();
	}

	void GestureInit()
    {
        // Covers the whole screen; kept disabled until StartGame.
        _anyTouch = new TKAnyTouchRecognizer(new TKRect(0, 0, Screen.width, Screen.height));
        _anyTouch.onEnteredEvent += OnSwipeStarted;
        _anyTouch.onExitedEvent += OnSwipeFinished;

        TouchKit.addGestureRecognizer(_anyTouch);
        _anyTouch.enabled = false;
    }

	private void CheckGameStates()
	{
		switch (_basketballState)
		{
			case BasketballState.Shooting:
				// ShotAnimationTime returns -1 until the Shot state plays, so this waits for the
				// animation. Shot sets BallOnAir, so it fires once per throw.
				if (_modelAnimator.ShotAnimationTime () > ANIM_TIME_TO_SHOT)
				{
					Shot();
				}
				break;
			case BasketballState.Ground:
				_modelAnimator.SetIdle ();
				// UpdateScore moves to ResetSoot, so each throw is scored once.
				UpdateScore();
				break;
			case BasketballState.ResetSoot:
				ResetShoot();
				// ResetShoot zeroes the perfect forces, and PlaceModel restores them through
				// RecalculateShotValues.
				PlaceModel();
				break;
			case BasketballState.BallOnAir:
				float distance = Vector3.Distance(_ballRb.position, _basketTransform.position);
				// Near the basket the camera orbits and closes in every frame, with the ball no
				// longer followed.
				if(distance <= 1.75f)
				{
					RotateCamera ();
					_smoothFollow.StopFollowing();
				}
				break;
		}

		if(_basketballState == BasketballState.Shooting || _basketballState == BasketballState.BallOnAir || _basketballState == BasketballState.Prepared)
		{
			OpponentHandler();
		}

		if (_basketballState == BasketballState.Shooting || _basketballState == BasketballState.BallOnAir)
		{
			// The bar fills only after the finger lifts from a swipe that began in Play;
			// ResetShoot clears _wasSwipeCorrect.
			if (_wasSwipeCorrect && !_isSwipeActive)
			{
				FillBar();
			}
		}
	}

	private void RotateCamera()
	{
		// The angle is in degrees per second and the approach speed in units per second. For
		// example, spot 3 orbits at 60°/s and closes at 2 units/s. Spot 0 has no orbit and only
		// approaches.
		_smoothFollow.lookAt = false;
		float angle = 0f;
		float cameraDistSpeed = 3.5f;
		Vector3 axis = Vector3.zero;

		switch (_actualSpot)
		{
			case 1:
				cameraDistSpeed = 4f;
				angle = 30f;
				axis = Vector3.up;
				break;
			case 2:
				angle = 50f;
				axis = Vector3.down;
				break;
			case 3:
				cameraDistSpeed = 2f;
				angle = 60f;
				axis = Vector3.up;
				break;
			case 4:
				cameraDistSpeed = 2f;
				angle = 60f;
				axis = Vector3.down;
				break;
		}

		if(_actualSpot != 0)
		{
			_cameraModel.transform.RotateAround(_basketTransform.position, axis, angle * Time.deltaTime);
		}

		float distance = Vector3.Distance(_cameraModel.transform.position, _basketTransform.position);

		// Stops the approach once the camera is within 2 units of the basket.
		if (distance >= 2f)
		{
			_cameraModel.transform.position = Vector3.MoveTowards(_cameraModel.transform.position, _basketTransform.position, cameraDistSpeed * Time.deltaTime );
		}
	}

	private void OnSwipeStarted(TKAnyTouchRecognizer touch)
	{
		if (_gameState == GameState.Play)
		{
			_initialTouchPos = touch.startTouchLocation();
			_isSwipeActive = true;
			_wasSwipeCorrect = true;
			_initialSwipeTime = Time.time;
		}
	}

	private void OnSwipeFinished(TKAnyTouchRecognizer touch)
	{
		_isSwipeActive = false;
		// _isSwipeActive is cleared first so SwipeHandler stops even outside Play.
		if (_gameState == GameState.Play)
		{
			if(touch.GetLastTouch().y >= _initialTouchPos.y + MIN_SWIPE_DISTANCE)
			{
				Vector2 currentTouch = touch.GetLastTouch();
				_totalSwipeTime = Time.time - _initialSwipeTime;
				float distance = currentTouch.y - _initialTouchPos.y;
				// Speed is scaled to a 1080-pixel-high screen per second. For example, 540 px on a
				// 1080 px screen in 0.5 s gives 1080, so sqrt(1080) / 80 ≈ 0.41 strength. Short or
				// downward releases do not shoot, and the hint stays visible.
				float speed = (distance / Screen.height) * 1080.0f / _totalSwipeTime;
				if(currentTouch.y > _initialTouchPos.y && distance > MIN_SWIPE_DISTANCE)
				{
					if (_basketballState == BasketballState.Prepared)
					{
						_basketballState = BasketballState.Shooting;
					}
					ComputeBallForce(speed);
					_totalSwipeTime = Time.time - _initialSwipeTime;
				}

				_swipeHUD.Hide();
			}
		}
	}

	private void SwipeHandler ()
	{
		// Runs each frame while the finger is down. Speed here is raw touch units per second, not
		// screen-normalized as in OnSwipeFinished.
		_currentSwipeDistance = _anyTouch.touchLocation().y - _initialTouchPos.y;
		float swipeTime = Time.time - _initialSwipeTime;
		float swipeSpeed = _currentSwipeDistance/swipeTime;
		// Skips the first frame, where the time is zero, and a finger that has not moved.
		if(Mathf.Approximately(swipeTime, 0) || Mathf.Approximately(swipeSpeed, 0))
		{
			return;
		}
		// A long enough drag only enters Shooting. The force comes at release, or from the branch
		// below once the state is no longer Prepared.
		if (_currentSwipeDistance >= MIN_SWIPE_DISTANCE && _basketballState == BasketballState.Prepared)
		{
			_basketballState = BasketballState.Shooting;
		}
		else if (((swipeSpeed > 0) && (swipeSpeed < 1))|| swipeTime >= MAX_SWIPE_TIME)
		{
			if (_basketballState == BasketballState.Prepared)
			{
				_basketballState = BasketballState.Shooting;
			}
			// A downward drag held that long has a negative speed, taken as no power.
			ComputeBallForce (swipeSpeed < 0 ? 0 : swipeSpeed);
			_isSwipeActive = false;
			_totalSwipeTime = Time.time - _initialSwipeTime;
		}
	}

	private void PlaceModel()
	{
		// Always a different spot from the previous shot.
		_actualSpot = SelectNextSpot();
		_model.Avatar.Attach (_ballTransform, Bones.RightFinger, false);
		_ballTransform.localPosition = new Vector3(0, -0.124f, -0.038f);
		_ballTransform.localRotation = Quaternion.identity;
		_ballRb.velocity = Vector3.zero;
		_ballRb.angularVelocity = Vector3.zero;
		_model.transform.position = _spawnLocations [_actualSpot].position;
		_model.transform.LookAt(_basketTransform);
		// Keeps only the yaw so the player stays upright while facing the basket.
		_model.transform.eulerAngles = new Vector3(0, _model.transform.eulerAngles.y, 0);
		_cameraModel.transform.localPosition = _cameraInitialPos;
		_cameraModel.transform.localRotation = Quaternion.Euler (_cameraInitialRotation);
		_smoothFollow.SetFollowObject (_swayObjectTransform);
		_smoothFollow.traslationSpeed = 0f;
		_smoothFollow.lookAt = true;
		_smoothFollow.NormalFollow = false;
		// Following, opponent movement, the shot pose and touch are started only during play, not
		// while InitState sets up.
		if (_gameState == GameState.Play)
		{
			_smoothFollow.StartFollowing(true, true);
		}
		// The opponent starts on the floor under the basket and walks in via OpponentHandler.
		_opponent.transform.position = new Vector3(_basketTransform.position.x, 0, _basketTransform.position.z);
		_opponent.transform.LookAt (_model.transform);
		_basketballState = BasketballState.Prepared;
		_swipeHUD.Show ();
		_verticalBarHUD.UpdateBar(0);

		if (_gameState == GameState.Play)
		{
			_opponentAnimator.MoveToPlayer();
			_modelAnimator.SetPrepareShot();
			_anyTouch.enabled = true;
		}

		RecalculateShotValues();
	}

	private int SelectNextSpot()
	{
		int nextSpot = -1;
		// Rerolls until the index differs from the current spot.
		while (true) {
			nextSpot = UnityEngine.Random.Range (0, _spawnLocations.Length);
			if (nextSpot != _actualSpot) {
				break;
			}
		}
		return nextSpot;
	}

	private void RecalculateShotValues()
	{
		float distance = Vector3.Distance (_model.transform.position, _basketTransform.position);
		// Impulses tuned per spot so a rated shot scores; they are applied by Shot on the
		// model-facing axes.
		switch(_actualSpot)
		{
			case 0:
				_perfectUpForce = 7.4f;
				_perfectForwardForce = 5.4f;
				break;
			case 1:
				_perfectUpForce = 7.8f;
				_perfectForwardForce = 6.4f;
				break;
			case 2:
				_perfectUpForce = 7.685f;
				_perfectForwardForce = 5.75f;
				break;
			case 3:
				_perfectUpForce = 6.3f;
				_perfectForwardForce = 4.92f;
				break;
			case 4:
				_perfectUpForce = 7.4f;
				_perfectForwardForce = 5.3f;
				break;
		}

		// The target is distance * 0.5 / 7.55 because BarHeight cancels with the factor.
		_targetPosition = distance * _barTargetPositionDistanceFactor / _verticalBarHUD.BarHeight;
		_verticalBarHUD.SetTargetPosition(_targetPosition);
	}

	private void ComputeBallForce(float speed)
	{
		_currentSwipeDistance = 0;
		// Mathf.Lerp clamps the value, so any speed above 6400 gives 1.
		_swipeDistanceNormalized = Mathf.Lerp(0f, 1f, Mathf.Sqrt (speed) / MAX_SWIPE_SPEED);
		float speedBarvalue = _verticalBarHUD.GetFilledPosition (_swipeDistanceNormalized);
		// Inside the perfect range around the target, the shot gets the tuned forces and sets
		// isPerfect.
		if (speedBarvalue > _verticalBarHUD.GetTargetPosition () - _verticalBarHUD.GetPerfectRange() && speedBarvalue < _verticalBarHUD.GetTargetPosition () + _verticalBarHUD.GetPerfectRange())
		{
			_resultHUD.ShowResult(ResultTextHUD.Result.Perfect, true);
			_upForce = _perfectUpForce;
			_forwardForce = _perfectForwardForce;
			isPerfect = true;
			_strikeMax ++;
		}
		else if (speedBarvalue > _verticalBarHUD.GetTargetPosition () - _verticalBarHUD.GetGoodRange() && speedBarvalue < _verticalBarHUD.GetTargetPosition () + _verticalBarHUD.GetGoodRange())
		{
			_resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
			_upForce = _perfectUpForce;
			_forwardForce = _perfectForwardForce;
			_strikeMax ++;
		}
		else
		{
			_resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
			float variance = 0;
			if(speedBarvalue < _verticalBarHUD.GetTargetPosition())
			{
				// A shortfall is measured in half-bar heights, divided by 0.8, and taken off both
				// forces, forward 1.5 times as much, with a floor of 0.1. For example, at spot 0 a
				// shortfall of a quarter bar gives variance 0.625, up 6.625 and forward 4.3125.
				variance = (_verticalBarHUD.GetTargetPosition () - speedBarvalue) / (_verticalBarHUD.BarHeight/2);
				variance /= VARIANCE_FORCE_NORMALIZATION_FACTOR;
				_upForce = Mathf.Clamp(_perfectUpForce - 0.15f - variance, 0.1f, _perfectUpForce);
				_forwardForce = Mathf.Clamp((_perfectForwardForce - 0.15f - variance * 1.5f), 0.1f, _perfectForwardForce);
			}
			else if(speedBarvalue > _verticalBarHUD.GetTargetPosition())
			{
				// Overshoot from spot 0 adds a fixed 0.1; other spots scale the excess like a
				// shortfall but add it.
				if(_actualSpot == 0)
				{
					_upForce = _perfectUpForce + 0.1f;
					_forwardForce = _perfectForwardForce + 0.1f;
				}
				else
				{
					variance = (speedBarvalue - _verticalBarHUD.GetTargetPosition ()) / (_verticalBarHUD.BarHeight/2);
					variance /= VARIANCE_FORCE_NORMALIZATION_FACTOR;
					_upForce = _perfectUpForce + 0.15f + variance;
					_forwardForce = _perfectForwardForce + 0.15f + (variance * 1.5f);
				}
			}
		}
		// Blocks a second shot; PlaceModel re-enables touch for the next spot.
		_anyTouch.enabled = false;
		_modelAnimator.Shot ();
	}

	private void Shot()
	{
		_smoothFollow.SetFollowObject(_ballTransform);
		_smoothFollow.NormalFollow = true;
		_ballRb.useGravity = true;
		_isShootStarted = true;
		// Moves the ball from the hand to the model and aims it at the basket, so the local Y and
		// Z of the impulse mean up and toward the hoop.
		_ballRb.transform.SetParent (_model.transform);
		_ballRb.rotation = Quaternion.identity;
		_ballRb.transform.LookAt (_basketTransform);
		_ballRb.AddRelativeForce(new Vector3(0f, _upForce, _forwardForce), ForceMode.Impulse);
		// Adds a fixed spin about the ball's left axis.
		_ballRb.AddRelativeTorque (Vector3.left * 5, ForceMode.Impulse);

		_basketballState = BasketballState.BallOnAir;
	}

	private void ResetShoot()
	{
		_ballRb.useGravity = false;
		_isShootStarted = false;
		_isShootMade = false;
		_numberOfBounces = 0;
		_barFillCounter = 0f;
		_wasSwipeCorrect = false;
		_initialSwipeTime = 0;
		_totalSwipeTime = 0;
		_anyTouch.reset();
		_perfectUpForce = 0;
		_perfectForwardForce = 0;
		isPerfect = false;
	}

	private void OpponentHandler()
	{
		float distance = Vector3.Distance(_model.transform.position, _opponent.transform.position);

		// The opponent walks at 4 units per second until within 1.5 units. Then each frame it
		// picks defend or disturb at random, since the integer Random.Range excludes 2.
		if(distance > 1.5f)
		{
			_opponent.transform.position = Vector3.MoveTowards(_opponent.transform.position, _model.transform.position, 4f * Time.deltaTime );
		}
		else
		{
			switch (UnityEngine.Random.Range(0, 2))
			{
				case (0):
					_opponentAnimator.DefendPlayer();
					break;
				case 1:
					_opponentAnimator.DisturbPlayer();
					break;
			}
		}
	}

	private void SwapFrame()
	{
		_frameCounterAtHoopCollision++;
		if (_frameCounterAtHoopCollision >= 3)
		{
			_frameCounterAtHoopCollision = 0;
			_isBallCollisionOnSameFrame = false;
		}
	}

	private void FillBar ()
	{
		// With a zero strength this is 0/0, a NaN. The comparison fails and the bar snaps to 0.
		float barPosition = _barFillCounter / _swipeDistanceNormalized;
		if(barPosition <= 0.95f)
		{
			// The rate makes the bar reach the target in 0.4 s. For example, 0.8 adds 2 per second
			// and snaps once past 0.76.
			_barFillCounter += (_swipeDistanceNormalized / FILL_BAR_TIME) * Time.deltaTime;
		}
		else
		{
			_barFillCounter = _swipeDistanceNormalized;
		}
		_verticalBarHUD.UpdateBar(_barFillCounter);
	}

	private void UpdateTimer()
	{
		// Time runs out only between shots, so a ball in flight is still finished. The camera then
		// takes a fixed pose for the end animation.
		if(_gameTime <= 0f && _basketballState == BasketballState.Prepared)
		{
			FinishGame();
			_resultHUD.Hide();
			_smoothFollow.StopFollowing();
			_cameraModel.transform.SetParent (_model.transform);
			_cameraModel.transform.localPosition = new Vector3(-0.81f, 1.65f, 1.93f);
			_cameraModel.transform.localRotation = Quaternion.Euler(28.36f, 156.84f, 1.93f);
		}
		_gameTime -= Time.deltaTime;
	}

	private void UpdateScore ()
	{
		// The score uses only the gap between the target and the swipe strength. For example, a
		// gap of 0 gives 17³/17 = 289, and a gap of 0.1 gives 15.3³/17 ≈ 210.68, which the cast
		// truncates to 210.
		float distance = Mathf.Abs(_targetPosition - _swipeDistanceNormalized);
		float scoreFormulaDenominator = 17f - 17.0f * distance;
		float score = (Mathf.Pow(scoreFormulaDenominator, 3f) / 17.0f);

		_totalScore += ((int) score);
		_basketballState = BasketballState.ResetSoot;
		_smoothFollow.StopFollowing();
	}

	private void EndGameAnimations()
	{
		_ballRb.useGravity = true;
		_opponentAnimator.SetIdle();
		_ballTransform.gameObject.SetActive (false);
		// The win or lose pose is chosen by comparing the total with WIN_TRESHOLD.
		if (_totalScore >= WIN_TRESHOLD)
		{
			_modelAnimator.Win();
		}
		else
		{
			_modelAnimator.Lose();
		}
	}
}
