/*
 * Runs a three-swing golf minigame in which the player drags down to draw the club back and then
 * flicks up to hit, while an accuracy bar decides where the ball lands. Touch events move
 * `_golfState` from Prepared to SwingBack and then SwingHit. `UpdateState` polls the finger each
 * frame, and `CheckGameStates` then drives the hit, flight, landing and end steps.
 * `CalculateFinalScore` turns the accuracy reading into a swing score and picks a path of
 * transforms for the ball. `MoveBall`, a short bounce tween and timed lerps then carry the ball
 * along that path. After each swing, delayed calls either reset for the next swing or end the
 * game.
 */
using DG.Tweening;
using UnityEngine;

public class Golf : GameBase {
	private enum GolfState {
		Prepared,
		SwingBack,
		SwingHit,
		HitBall,
		BallLanding,
		BallLanded,
		EndAnimation,
		none
	}
	/// <summary>
	/// The screen height is divided by this to give the dead zone a backswing drag must leave
	/// before it counts. On a 1080 px tall screen that is 21.6 px.
	/// </summary>
	private const float HEIGHT_DIVISOR = 50f;
	private const float BALL_SCALE = 30f;
    private const int TOTAL_TIME = 20;
    private const float MIN_SWIPE_DISTANCE = 10f;
    private const float ANIM_TIME_TO_SWING = 0.25f;
    /// <summary>
    /// Also used as the flight duration: parabola progress is elapsed seconds / 1.5, so 0.75 s into
    /// the flight the ball is at progress 0.5.
    /// </summary>
    private const float MAX_SWIPE_TIME = 1.5f;
    private const float MIN_SWIPE_SPEED = 50f;

	[SerializeField] private Transform _environmentPosition;
	[SerializeField] private Rigidbody _ballRb;
	[SerializeField] private Transform _ballStartPosition;
	[SerializeField] private Transform _club;
	[SerializeField] private Transform[] _goldPath;
	/// <summary>
	/// Set by `CalculateFinalScore` to one of the five serialized paths for the current swing, and
	/// null between swings. `_nextPoint` indexes into it.
	/// </summary>
	private Transform[] _selectetPath;
	[SerializeField] private Transform[] _silverPath01;
	[SerializeField] private Transform[] _silverPath02;
	[SerializeField] private Transform[] _silverPath03;
	[SerializeField] private Transform[] _bronzePath;

	// Referencias
	private AccuracyBarHUD _accuracyHUD;
	private DownUpSwipe _downUpSwipeHUD;
	private TKAnyTouchRecognizer _anyTouch;
	/// <summary>
	/// Refreshed every frame while a swipe is in progress, after `CheckGameStates` has run.
	/// </summary>
	private Vector2 _lastLocation;
	private bool _isSwipeInProgress;

	// Variables de creacion de swipe
	private Vector2 _forceSwipeInitialPos;

	// Estado del swing
	private GolfState _golfState;

	// Timers
	private float _gameTime;
	private float _swipeSpeed;
	private float _swipeDistance;
	private float _parabolaTimer;
	private float _startParabolaTime;

	// Animacion
	private GolfAnimatorController _modelAnimator;
	private float _timeToSwitchCamera;
	private float _swingBackAnimCurrentState;

	// Puntos de la parabola
	private Vector3 _nextPointCoord;
	private Vector3 _lastPosition;
	private int _nextPoint;
	private float _pointTime;
	private bool _isInHolePlayed;

	// Observer Swipe
	private float _forceSwipeDistancePerc;
	private float _forceSwipeTotalPercentage;

	private Vector3 _nextCamPosition = new Vector3 (18.19f, -10.83f,-108.4f);
	private Vector3 _lastCamPosition = new Vector3 (-2.33f, 1.86f, -2.043f);
	private Vector3 _lastCamRotation = new Vector3 (21.21998f, 40.5f, 4.579f);

	private float _swingScore;
	private float _totalScore;
	/// <summary>
	/// Finger y from the previous frame, used by `DownSwipeHandler` to notice when a downward drag
	/// turns back up.
	/// </summary>
	private float _prevLastTouchPos;
	private int _swingCount;

	private ResultTextHUD _resultHUD;
	/// <summary>
	/// Uses integer division and is evaluated once, when the component is created. On a 1080 px
	/// screen the full backswing is 360 px and the up flick needs a tenth of that, 36 px.
	/// </summary>
	private float _perfectSwipeDistance = Screen.height / 3;

	protected override float GameTimeout{
		get{ return TOTAL_TIME; }
	}

	public override string GetName () { return LM.game.golf.title; }
	public override string GetTutorial () { return LM.game.golf.tutorial; }
	public override string GetTip () { return LM.game.golf.tip; }

	public override System.Type[] GetTutorialHUDS() {
		return new System.Type[] { typeof(TiltTutorialHUD), typeof(AimGolfTutorialHUD), typeof(SwipeUpDownTutorialHUD) };
	}

	#region State Methods
	public override void InitState() {
		base.InitState();
		_accuracyHUD = UI.GetHUD<AccuracyBarHUD>();
		_accuracyHUD.Init();

		_downUpSwipeHUD = UI.GetHUD<GesturesHUD>().GetGesture<DownUpSwipe>();
		_downUpSwipeHUD.Init();
		_downUpSwipeHUD.SetLoop(true);
		_downUpSwipeHUD.Hide();

		_gameTime = TOTAL_TIME;

		SetInitialState();

		// Fixes the club to the avatar's left finger bone with a hand-tuned local offset and
		// rotation.
		_model.Avatar.Attach(_club, Bones.LeftFinger);
		_club.localPosition = new Vector3 (-0.01989556f,-0.004934266f,-0.004863045f);
		_club.localRotation = Quaternion.Euler(new Vector3 (302.1804f,119.0033f,267.2229f));

		_modelAnimator =  new GolfAnimatorController ();
		_modelAnimator.Initialize (_model.Avatar);
		_modelAnimator.SetIdle ();

		_totalScore = 0;
		_swingCount = 0;

		_swipeDistance = 0;
		_isSwipeInProgress = false;

		GM.LoadEnviroment(Enviroments.Rainforest, _environmentPosition);
		AudioController.Play("UI_AmbianceLoop_River").FadeIn(0.5f);

		// The recognizer is registered but left disabled until `StartGame`, so touches during the
		// countdown do nothing.
		GestureInit();
		CountDown ();

		_resultHUD = UI.GetHUD<ResultTextHUD> ();
		_resultHUD.Init ();
		_resultHUD.Hide ();
	}

	/// <summary>
	/// Runs at setup and again before each later swing. It puts the camera, player, ball and
	/// path-walking fields back to their pre-shot values.
	/// </summary>
	private void SetInitialState() {
		_cameraModel.Init();
		_gameState = GameState.Init;
		_model.transform.localRotation = Quaternion.Euler (new Vector3 (0, -90f, 0));
		// The trail is off while the ball goes back to the tee, so it draws no streak there.
		_ballRb.GetComponent<TrailRenderer> ().enabled = false;
		InitMemberVariables ();

		_swingBackAnimCurrentState = 0;
		_timeToSwitchCamera = 0.75f;
		_nextPointCoord = Vector3.zero;
		_lastPosition = Vector3.zero;
		_nextPoint = 0;
		_selectetPath = null;
		_pointTime = 0;
		_isInHolePlayed = false;

		_model.transform.LookAt(new Vector3(_ballStartPosition.position.x, _ballStartPosition.position.y, _ballStartPosition.position.z + 0.2f));

		ResetBall ();
	}

	/// <summary>
	/// The swing logic runs only in Play. Because the finger position is sampled after it,
	/// `CheckGameStates` sees the location from the previous frame.
	/// </summary>
	public override bool UpdateState() {
		if (_gameState == GameState.Play) {
			UpdateTimer ();
			CheckGameStates ();
		}

		if (_isSwipeInProgress) {
			_lastLocation = _anyTouch.touchLocation ();
		}
		return base.UpdateState();
	}

	public override void FinishState() {
		// Re-parents the club under the model root, undoing the finger attachment made in
		// `InitState`.
		_club.SetParent (_model.transform);

		_ballRb.GetComponent<TrailRenderer> ().enabled = false;
		_resultHUD.Hide ();
		_modelAnimator = null;
		TouchKit.removeAllGestureRecognizers ();
		_downUpSwipeHUD.Finish();
		base.FinishState();
	}

	public override float GetScore() { return _totalScore; }

	/// <summary>
	/// Called once after the countdown and again by a delayed call after each of the first two
	/// swings.
	/// </summary>
	protected override void StartGame () {
		base.StartGame ();
		_accuracyHUD.ResetSwayOffset ();
		_gameState = GameState.Play;
		_golfState = GolfState.Prepared;
		_anyTouch.enabled = true;
		_accuracyHUD.Show ();
		_downUpSwipeHUD.Show();
	}

	protected override void FinishGame () {
		base.FinishGame ();
		_gameState = GameState.Finish;
		_accuracyHUD.Hide ();
		_downUpSwipeHUD.Hide();

		TouchKit.removeAllGestureRecognizers ();
	}

	#endregion State Methods
	#region Initialization Methods

	private void InitMemberVariables() {
		_forceSwipeInitialPos = new Vector2 (0f, 0f);
		_parabolaTimer = 0;
		_ballRb.transform.rotation = Quaternion.identity;
		_ballRb.transform.localPosition = new Vector3 (61.9888f, 14.9697f, -10.1444f);

		_swingScore = 0;
		_forceSwipeTotalPercentage = 0f;
		_forceSwipeDistancePerc = 0f;

		_prevLastTouchPos = 0;
	}

	private void GestureInit() {
		_anyTouch = new TKAnyTouchRecognizer (new TKRect (0, 0, Screen.width, Screen.height));
		_anyTouch.onEnteredEvent += OnSwipeStarted;
		_anyTouch.onExitedEvent += OnSwipeFinished;
		TouchKit.addGestureRecognizer (_anyTouch);
		_anyTouch.enabled = false;
	}
	#endregion Initialization Methods
	#region StateName Methods

	/// <summary>
	/// Only the states listed here act. While `_golfState` is none (during the bounce tween or the
	/// gap between swings), each frame does nothing.
	/// </summary>
	private void CheckGameStates() {
		switch (_golfState) {
		case GolfState.SwingBack:
			Vector2 swipeOffset = _lastLocation - _forceSwipeInitialPos;
			// Jitter smaller than the dead zone neither animates the backswing nor measures the
			// swipe.
			if (swipeOffset.magnitude >= Screen.height / HEIGHT_DIVISOR) {
				_modelAnimator.PlaySwingBack (_swingBackAnimCurrentState);
				DownSwipeHandler ();
			}
			break;
		case GolfState.SwingHit:
			UpSwipeHandler ();
			break;
		case GolfState.HitBall:
			// `SwingAnimationTime` returns -1 until the swing-hit clip is playing, so the ball
			// stays on the tee until a quarter of that clip has passed.
			if (_modelAnimator.SwingAnimationTime () > ANIM_TIME_TO_SWING) {
				MoveBall ();
				_timeToSwitchCamera -= Time.deltaTime;
				_cameraModel.transform.LookAt (_ballRb.transform);
				// After 0.75 s of flight, the camera cuts to a fixed landing view and the ball is
				// enlarged so it stays visible from there.
				if (_timeToSwitchCamera <= 0) {
					_golfState = GolfState.BallLanding;
					_ballRb.transform.localScale = new Vector3(BALL_SCALE, BALL_SCALE, BALL_SCALE);
					_cameraModel.transform.localPosition = _nextCamPosition;
					_cameraModel.transform.LookAt (_ballRb.transform);
				}
			}
			break;
		case GolfState.BallLanding:
			if (_modelAnimator.SwingAnimationTime () > ANIM_TIME_TO_SWING) {
				MoveBall ();
				_cameraModel.transform.LookAt (_ballRb.transform);
			}
			break;
		case GolfState.BallLanded:
			// Stops any tween still running from the landing bounce, including the 0.6 s sideways
			// drift, so it cannot fight the lerp below.
			_ballRb.transform.DOKill ();
			float timeDif = Time.time - _pointTime;
			// `timeDif` in seconds is the lerp factor, so each path segment takes one second. For
			// example, 0.5 s after `_pointTime` the ball is halfway between the points.
			_ballRb.transform.localPosition = Vector3.Lerp (_lastPosition, _nextPointCoord, timeDif);
			// The hole sound plays once per swing, 0.2 s into a segment whose target transform's
			// name contains "GoldPath2".
			if (!_isInHolePlayed && timeDif >= 0.2 && _selectetPath[_nextPoint].name.Contains("GoldPath2")) {
				_isInHolePlayed = true;
				AudioController.Play ("Golf_InHole");
			}
			if (timeDif >= 1) {
				SetNextPoint ();
				_pointTime = Time.time;
			}
			break;
		case GolfState.EndAnimation:
			timeDif = Time.time - _pointTime;
			if (timeDif >= 1) {
				_golfState = GolfState.none;
				_totalScore += _swingScore;
				// `_swingCount` goes 0→1→2, so the third completed swing ends the game.
				if (_swingCount < 2 ) {
					_swingCount++;
					// The staggered delays keep the order idle pose, reset, restart, so
					// `StartGame` runs on an already reset scene.
					DOVirtual.DelayedCall (0.1f, _modelAnimator.SetIdle);
					DOVirtual.DelayedCall (0.15f, SetInitialState);
					DOVirtual.DelayedCall (0.2f, StartGame);
				} else {
					DOVirtual.DelayedCall (0.5f, FinishGame);
					_cameraModel.transform.localPosition = _lastCamPosition;
					_cameraModel.transform.localEulerAngles = _lastCamRotation;
					if (_totalScore > WIN_TRESHOLD) {
						_modelAnimator.Win ();
					} else {
						_modelAnimator.Lose ();
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Drops a swipe that failed a threshold and returns to Prepared, so the next touch can start a
	/// fresh backswing.
	/// </summary>
	private void ResetSwipe() {
		_isSwipeInProgress = false;
		_golfState = GolfState.Prepared;
		_modelAnimator.SetIdle ();
		_swipeDistance = 0;
		_swingBackAnimCurrentState = 0;
	}
		
	// Checkea si el swipe empezó correctamente, si empezó y lo termina mal lo tiene que resetear
	private void OnSwipeStarted(TKAnyTouchRecognizer touch) {
		// Touches that begin while the ball is in flight or during the end sequence are ignored.
		if (!_isSwipeInProgress && _golfState == GolfState.Prepared) {
			_isSwipeInProgress = true;
			_forceSwipeInitialPos = touch.startTouchLocation ();
			_lastLocation = _forceSwipeInitialPos;
			// Starting 5 px above the touch makes the first `distanceDif` positive, so the first
			// frame is not read as the finger turning back.
			_prevLastTouchPos = _forceSwipeInitialPos.y + 5;
			_golfState = GolfState.SwingBack;
		}
	}
	private void OnSwipeFinished(TKAnyTouchRecognizer touch) {
		// Lifting the finger before `UpSwipeEnded` clears the flag cancels the swing. A lift after
		// the hit is ignored.
		if (_isSwipeInProgress) {
			ResetSwipe ();
		}
	}

	/// <summary>
	/// A backswing must reach the full `_perfectSwipeDistance` to arm the hit. The up flick then
	/// needs only a tenth of it, measured from where the backswing stopped.
	/// </summary>
	private void FinishSwipe() {
		if (_isSwipeInProgress && _golfState == GolfState.SwingBack) {
			if (_swipeDistance >= _perfectSwipeDistance) {
				_forceSwipeInitialPos = _lastLocation;
				_prevLastTouchPos = _forceSwipeInitialPos.y - 5;
				_golfState = GolfState.SwingHit;
				_accuracyHUD.StartSwayIncrement ();
			}
			else {
				ResetSwipe ();
			}
		} else if (_isSwipeInProgress && _golfState == GolfState.SwingHit) {
			if (_swipeDistance >= _perfectSwipeDistance / 10) {
				UpSwipeEnded ();
			} else {
				ResetSwipe ();
			}
		}
	}

	/// <summary>
	/// The score is 500 × (1 − normalized distance). A distance of 0.05 gives 475, which is gold. A
	/// distance of 0.2 gives 400, which is one of three random silver paths. A distance of 0.4
	/// gives 300, which is bronze.
	/// </summary>
	private void CalculateFinalScore() {
		float distance = _accuracyHUD.GetNormalizeDistance ();
		_swingScore = (1-distance) * 500;

		if (_swingScore > 450) {
			_selectetPath = _goldPath;
			_resultHUD.ShowResult (ResultTextHUD.Result.Perfect, true);
		} else if (_swingScore > 350) {
			switch (Random.Range(0, 3)) {
			case 0:
				_selectetPath = _silverPath01;
				break;
			case 1:
				_selectetPath = _silverPath02;
				break;
			case 2:
				_selectetPath = _silverPath03;
				break;
			}
			_resultHUD.ShowResult (ResultTextHUD.Result.Good, true);
		} else {
			_selectetPath = _bronzePath;
			_resultHUD.ShowResult (ResultTextHUD.Result.Miss, true);
		}
	}

	/// <summary>
	/// Records where the ball now sits as the start of the next lerp. At the last point, it
	/// switches to EndAnimation instead.
	/// </summary>
	private void SetNextPoint() {
		_lastPosition = _ballRb.transform.localPosition;
		if (_nextPoint < _selectetPath.Length-1) {
			_nextPoint += 1;
			_nextPointCoord = _selectetPath [_nextPoint].localPosition;
		} else {
			_golfState = GolfState.EndAnimation;
		}
	}

	/// <summary>
	/// Screen y falls as the finger moves down here, so `_swipeDistance` grows with the drag. For
	/// example, starting at y 800 and now at 560 gives 240 of 360, and the backswing pose is set to
	/// about 0.67.
	/// </summary>
	private void DownSwipeHandler() {
		float distanceDif = _prevLastTouchPos - (_anyTouch.touchLocation ()).y;
		_swipeDistance = _forceSwipeInitialPos.y - (_anyTouch.touchLocation ()).y;

		// Moving back up or reaching full length ends the backswing. A short reversal resets
		// through `FinishSwipe`.
		if (distanceDif < 0 || _swipeDistance >= _perfectSwipeDistance) {
			FinishSwipe ();
		}
		_swingBackAnimCurrentState = _swipeDistance / _perfectSwipeDistance;
		_prevLastTouchPos = (_anyTouch.touchLocation ()).y;
	}

	private void UpSwipeHandler() {
		float distanceDif = (_anyTouch.touchLocation ()).y - _prevLastTouchPos;
		_swipeDistance = (_anyTouch.touchLocation ()).y - _forceSwipeInitialPos.y;

		if (_swipeDistance >= _perfectSwipeDistance / 10) {
			FinishSwipe ();
		}
		_prevLastTouchPos = (_anyTouch.touchLocation ()).y;
	}

	private void UpSwipeEnded() {
		_isSwipeInProgress = false;
		_accuracyHUD.StopMovement ();
		DOVirtual.DelayedCall (1, _accuracyHUD.Hide);
		DOVirtual.DelayedCall (1, _downUpSwipeHUD.Hide);
		CalculateFinalScore ();
		// The fuller the backswing, the smaller the value handed to `PlaySwingHit`. A state of 1
		// maps to 0.27 and passes 0, while a state of 0.5 passes 0.135.
		float newTimeofAnim = Utils.Map (_swingBackAnimCurrentState, 0, 1, 0, 0.27f);
		_modelAnimator.PlaySwingHit (0.27f - newTimeofAnim);
		_ballRb.GetComponent<TrailRenderer> ().enabled = true;
		_golfState = GolfState.HitBall;

		AudioController.Play("Shared_Swing", 1, 0.15f);
		AudioController.Play("Golf_Hit", 1, ANIM_TIME_TO_SWING);
	}

	/// <summary>
	/// The ball always flies from the tee toward `_selectetPath[_nextPoint]`, which is the first
	/// path point, since `_nextPoint` is 0 during flight.
	/// </summary>
	private void MoveBall () {
		_parabolaTimer += Time.deltaTime;
		_ballRb.position = Utils.DrawParabola (_ballStartPosition.position, _selectetPath[_nextPoint].position, 15, (_parabolaTimer / MAX_SWIPE_TIME));

		// Landing is detected once the ball passes the target's x or drops to its y, and the ball
		// then snaps onto the target.
		if (_ballRb.transform.position.x >= _selectetPath [_nextPoint].position.x || _ballRb.transform.position.y <= _selectetPath [_nextPoint].position.y) {
			AudioController.Play ("Shared_BounceOnGrass");
			// Setting the state to none stops `CheckGameStates` from calling `MoveBall` again
			// while the bounce tween runs.
			_golfState = GolfState.none;
			_ballRb.transform.position = _selectetPath [_nextPoint].position;
			// The ball rises 0.7 in 0.3 s and falls 0.45 in 0.2 s, a net +0.25. Only then does it
			// advance to the next point and start the one-second segment timer.
			_ballRb.transform.DOLocalMoveY (_ballRb.transform.localPosition.y + 0.7f, 0.3f).SetEase(Ease.OutQuad).OnComplete( () => {
				_ballRb.transform.DOLocalMoveY (_ballRb.transform.localPosition.y - 0.45f, 0.2f).SetEase(Ease.InQuad).OnComplete( () => {
					SetNextPoint ();
					_golfState = GolfState.BallLanded;
					if (_swingScore > 350) {
						AudioController.Play ("Shared_BounceOnGrass");
					} else {
						AudioController.Play ("Shared_PadleInWater");
					}
					_pointTime = Time.time;
				});
			});
			_ballRb.transform.DOLocalMoveX (_ballRb.transform.localPosition.x - 2, 0.6f);
		}
	}

	private void UpdateTimer () {
		// Time running out ends the game only from Prepared, so a swing already in progress plays
		// out first.
		if (_gameTime <= 0 && _gameState == GameState.Play && _golfState == GolfState.Prepared) {
			_gameTime = 0;
			FinishGame ();
		}
		_gameTime -= Time.deltaTime;
	}

	private void ResetBall() {
		// Resets the ball to a scale of 10 on each axis, which undoes the enlargement applied at
		// the camera cut.
		_ballRb.transform.localScale = Vector3.one * MIN_SWIPE_DISTANCE;
	}
}
	#endregion
