/*
 * Runs a four-avatar beach volleyball minigame in which the ball flies along quadratic curves
 * between court targets, and the player scores by tapping in time while the front player jumps or
 * spikes. Each frame UpdateState drives two linked state machines. UpdateBall moves the ball along
 * its current curve and, at set fractions of the flight, pushes avatars into new states.
 * UpdateAvatars watches animation progress and passes the ball on through SetBallState. SetThrower
 * keeps the current and previous hitter, and both machines branch on that pair to choose the next
 * shot.
 */
using DG.Tweening;
using UnityEngine;

public class BeachVolleyball2 : GameBase
{

	/// <summary>
	/// Flight time in seconds of a pass, serve or spike, and the divisor used for
	/// _currentBallSpeed.
	/// </summary>
	private const float T_TRAVEL_BALL = .9f;
	/// <summary>
	/// Real-time seconds the slowdown lasts: 2.2 if the front player is in Jump when it is checked,
	/// otherwise 1.8.
	/// </summary>
	private const float SLOWDOWN_JUMP_TIME = 2.2f;
	private const float SLOWDOWN_SMASH_TIME = 1.8f;
	private const float SLOWDOWN_VALUE = .1f;
	
	/// <summary>
	/// Fractions of the ball's flight, or of an animation's normalized time, at which the rebound,
	/// opponent smash, player jump and player smash begin; 0.7 is also used as the travel time of a
	/// point-winning spike.
	/// </summary>
	private const float REBOUNT_ANIM_START_FACTOR = .7f;
	private const float OPPONENT_SMASH_START_FACTOR = .35f;
	private const float PLAYER_JUMP_START_FACTOR = .25f;
	private const float PLAYER_SMASH_START_FACTOR = .3f;
	
	/// <summary>
	/// Horizontal distance within which the ball counts as reaching the front player, and beyond
	/// which it counts as a miss.
	/// </summary>
	private const float BALL_DISTANCE_OFFSET = .1f;

	/// <summary>
	/// Enum values double as indices into _avatars and _avatarStates, so the serialized array must
	/// list the avatars in this order.
	/// </summary>
	private enum AvatarType { FrontPlayer, BackPlayer, FrontOpponent, BackOpponent };
	private enum AvatarState { Idle, Serve, Jump, Smash, Rebound, Win, Loose };

	private enum BallState { Idle, GoToOpponent, GoToPlayer, GoOut };

	/// <summary>
	/// Seconds; a tap within this much of the window's end counts as Perfect, and the timed HUD
	/// hides once less than this remains.
	/// </summary>
	private const float PERFECT_TIME_WINDOW = .008f;
	[SerializeField] private BeachVolleyballPlayerModel[] _avatars;
	[SerializeField] private Transform _environment;
	[SerializeField] private Transform _ball;
	[SerializeField] private Transform _backOpponentTarget;
	[SerializeField] private Transform _backPlayerTarget;
	[SerializeField] private Transform _playerGroundTarget;
	[SerializeField] private Transform _opponentGroundTarget;
	[SerializeField] private Transform _playerGoOutTarget;
	[SerializeField] private Transform _opponentGoOutTarget;
	[SerializeField] private ParticleSystem _dirtyParticles;
	private Transform _dirtyParticlesTransform;

	[SerializeField] private float _serveShotHeight = 6.0f;
	[SerializeField] private float _spikeShotHeight = 3.0f;
	/// <summary>
	/// Horizontal units per second of the incoming ball, set when GoToPlayer begins and read by
	/// ComputeTimeWindow.
	/// </summary>
	private float _currentBallSpeed = 1f;

	private TKTapRecognizer _tapRecognizer;

	private EventTap _tapTimedHUD;

	private ResultTextHUD _resultHUD;
	
	/// <summary>
	/// One entry per avatar, indexed by AvatarType and written only through SetAvatarState.
	/// </summary>
	private AvatarState[] _avatarStates;
	private BallState _ballState = BallState.Idle;

	/// <summary>
	/// _thrower is the last avatar to hit the ball and _lastThrower the one before; SetThrower
	/// shifts them only on a change.
	/// </summary>
	private AvatarType _thrower;
	private AvatarType _lastThrower;

	private readonly Vector3 _ballPositionInHand = new Vector3( 0.0613f, -0.1168f, 0.0159f );
	private Vector3 _ballStartPoint;
	private Vector3 _ballEndPoint;
	private Vector3 _ballMidlePoint;

	/// <summary>
	/// _ballFactor is _ballTimer over _ballTravelTime, e.g. 0.45 s into a 0.9 s flight gives 0.5.
	/// </summary>
	private float _ballTimer = 0;
	private float _ballTravelTime = 0;
	private float _ballFactor = 0;

	/// <summary>
	/// _tapWindow is the seconds from the start of a jump or spike until the ball reaches the
	/// player, and _jumpTimer counts scaled time since that start.
	/// </summary>
	private float _slowDownTimer = 0;
	private float _tapWindow = 0;
	private float _jumpTimer = 0;

	private float _score = 0f;
	
	private bool _runSlowDown = false;
	private bool _tapSuccess = false;
	private bool _allowSlowdown = false;
	private bool _isPoint = false;
	private bool _canJump = false;
	private bool _allowTap = false;

	private readonly int ReceiveHighHash = Animator.StringToHash("ReceiveHigh");
	private readonly int ReceiveLowHash = Animator.StringToHash("ReceiveLow");
	private readonly int SpikeHash = Animator.StringToHash("Spike");
	private readonly int JumpHash = Animator.StringToHash("Jump");
	 
	public override string GetName()
	{
		return "BEACH VOLLEYBALL";
	}

	public override float GetScore()
	{
		// Late or early taps can subtract points (see CheckTapTiming), so the raw score is clamped
		// to the range 0 to 1500.
		return Mathf.Clamp(_score,0f,1500f );
	}

	public override string GetTutorial()
	{
		return LM.game.beachvolley.tutorial;
	}

	public override string GetTip()
	{
		return LM.game.beachvolley.tip;
	}

	public override System.Type[] GetTutorialHUDS()
	{
		return new System.Type[]{typeof(TimedTapTutorialHUD)};
	}

	public override void InitState()
	{
		
		base.InitState();

		if(_dirtyParticles!=null){
			_dirtyParticlesTransform = _dirtyParticles.transform;
		}

		_slowDownTimer = 0;
		_runSlowDown = false;
		_score = 0;

		GM.LoadEnviroment(Enviroments.Beach, _environment);
		AudioController.Play("UI_AmbianceLoop_Beach").FadeIn(0.5f);

		// UIInit has to run before the first Serve state, because Serve calls DisableTap, which
		// uses the timed HUD.
		GestureInit();
		SetBallState(BallState.Idle);
		SetupAvatars();
		// The ball starts in the back player's hand, matching the Serve that StartGame gives the
		// back player.
		SetBallInCharsHand(AvatarType.BackPlayer);
		UIInit();
		CountDown();

	}

	public override bool UpdateState()
	{
		// The ball keeps moving in every game state; avatars and the slowdown update only during
		// Play.
		UpdateBall();
		if(_gameState == GameState.Play) {
			if(_runSlowDown) {
				// Unscaled time is needed because timeScale is 0.1 here; with scaled time 2.2 s of
				// slowdown would last 22 real seconds.
				_slowDownTimer += Time.unscaledDeltaTime;
				AvatarState state = _avatarStates[0];
				if(_slowDownTimer >= (state == AvatarState.Jump ? SLOWDOWN_JUMP_TIME : SLOWDOWN_SMASH_TIME)) {
					_runSlowDown = false;
					Time.timeScale = 1f;
				}
			}
			UpdateAvatars();
			if(GetTimeLeft() <= 0f) {
				FinishGame();
			}
		}
		return base.UpdateState();
	}

	public override void FinishState()
	{
		// Frees the ball from any hand bone before teardown; UIInit had turned off the HUD's
		// ignoreTimeScale, and this turns it back on.
		_ball.SetParent(transform);
		_tapTimedHUD.ignoreTimeScale = true;
		base.FinishState();
	}

	protected override void StartGame()
	{
		base.StartGame();
		SetAvatarState(AvatarType.BackPlayer, AvatarState.Serve);
	}

	protected override void FinishGame()
	{
		// Restores normal speed in case a slowdown is still running.
		Time.timeScale = 1f;
		
		// Indices follow AvatarType: 0 and 1 are the player's team and 2 and 3 the opponents.
		if(GetScore() < WIN_TRESHOLD ) {
			_avatars[1].ModelAnimator.GoToLose(); // Back Player
			_avatars[0].ModelAnimator.GoToLose(); // Front Player
			_avatars[3].ModelAnimator.GoToWin(); // Back Opponent
			_avatars[2].ModelAnimator.GoToWin(); // Front Opponent
		}
		else {
			_avatars[1].ModelAnimator.GoToWin(); // Back Player
			_avatars[0].ModelAnimator.GoToWin(); // Front Player
			_avatars[3].ModelAnimator.GoToLose(); // Back Opponent
			_avatars[2].ModelAnimator.GoToLose(); // Front Opponent
		}
		_tapTimedHUD.Hide();
		_resultHUD.Hide();
		base.FinishGame();
	}

	private void UpdateAvatars()
	{
		for(int i = 0; i < 4; i++) {
			AvatarState state = _avatarStates[i];
			AvatarType avatar = (AvatarType)i;
			BeachVolleyballAnimationController animator = GetAnimator(avatar);
			if(state == AvatarState.Serve) {
				// At 0.31 of the ReceiveHigh animation the server releases the ball toward the
				// other side.
				if(animator.GetNormTimeOf(ReceiveHighHash) >= .31f) {
					if(_thrower == AvatarType.BackPlayer) {
						SetBallState(BallState.GoToOpponent);
					}
					else if(_thrower == AvatarType.BackOpponent) {
						SetBallState(BallState.GoToPlayer);
					}
					SetAvatarState(avatar, AvatarState.Idle); // this state always goes to idle
				}
			}
			else if(state == AvatarState.Smash) {
				float time = animator.GetNormTimeOf(SpikeHash);
				if(_ballState == BallState.GoToPlayer && avatar == AvatarType.FrontPlayer) {

					if(_allowSlowdown && time >= .2f && time<PLAYER_SMASH_START_FACTOR) {
						EnableSlowDown();
					}

					// Positive offset means the ball's x is past the front player's x.
					float offset = _ball.position.x - _avatars[0].transform.position.x;
					if(!_tapSuccess) {
						UpdateJumpTimer();
					}
					// A tap already made and the ball within 0.1 on x win the point; _isPoint
					// makes SetBallState aim at the opponent ground instead of the back opponent.
					if(_tapSuccess && Mathf.Abs(offset) < BALL_DISTANCE_OFFSET) {
						_isPoint = true;
						SetThrower(AvatarType.FrontPlayer);
						SetAvatarState(AvatarType.BackPlayer, AvatarState.Idle);
						SetBallState(BallState.GoToOpponent);
					}
					// Only a ball more than 0.1 past the player counts as a miss; a ball still
					// short of the player keeps the spike waiting.
					if(offset > BALL_DISTANCE_OFFSET) {
						_resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
						SetAvatarState(avatar, AvatarState.Idle);
					}

				}
				else if(avatar == AvatarType.FrontOpponent && _ballState == BallState.GoToOpponent && time >= PLAYER_SMASH_START_FACTOR && time < .4f) {
					SetThrower(AvatarType.FrontOpponent);
					SetBallState(BallState.GoToPlayer);
				}

				// After one full loop of the spike the avatar goes back to Idle.
				int loops = animator.GetLoopCountOf(SpikeHash);
				if(loops > 0) {
					SetAvatarState(avatar, AvatarState.Idle);
				}

			}
			else if(state == AvatarState.Jump) {
				float time = animator.GetNormTimeOf(JumpHash);
				// A return from a jump leaves _isPoint unset, so the ball goes to the back
				// opponent; clearing _tapSuccess keeps the return from firing again.
				if(_ballState == BallState.GoToPlayer && avatar == AvatarType.FrontPlayer) {

					if(_allowSlowdown && time >= PLAYER_JUMP_START_FACTOR) {
						EnableSlowDown();
					}

					if(!_tapSuccess) {
						UpdateJumpTimer();
					}

					float offset = _ball.position.x - _avatars[0].transform.position.x;
					if(_tapSuccess && Mathf.Abs(offset) < BALL_DISTANCE_OFFSET) {
						_tapSuccess = false;
						SetThrower(AvatarType.FrontPlayer);
						SetBallState(BallState.GoToOpponent);
					}
					if(offset > BALL_DISTANCE_OFFSET) {
						_resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
						SetAvatarState(avatar, AvatarState.Idle);
					}

				}

				int loops = animator.GetLoopCountOf(SpikeHash);
				if(loops > 0) {
					SetAvatarState(avatar, AvatarState.Idle);
				}

			}
			else if(state == AvatarState.Rebound) {
				// At 0.22 of ReceiveLow the digger sends the ball across and resets the other
				// three avatars, ending any pending jump or spike.
				float time = animator.GetNormTimeOf(ReceiveLowHash);
				if(avatar == AvatarType.BackPlayer) {
					if(time >= .22f) {
						SetAvatarState(avatar, AvatarState.Idle);
						SetThrower(AvatarType.BackPlayer);
						SetBallState(BallState.GoToOpponent);
						SetAvatarState(AvatarType.FrontPlayer, AvatarState.Idle);
						SetAvatarState(AvatarType.FrontOpponent, AvatarState.Idle);
						SetAvatarState(AvatarType.BackOpponent, AvatarState.Idle);
					}
				}
				else if(avatar == AvatarType.BackOpponent) {
					if(time >= .22f) {
						SetAvatarState(avatar, AvatarState.Idle);
						SetThrower(AvatarType.BackOpponent);
						SetBallState(BallState.GoToPlayer);
						SetAvatarState(AvatarType.FrontPlayer, AvatarState.Idle);
						SetAvatarState(AvatarType.FrontOpponent, AvatarState.Idle);
						SetAvatarState(AvatarType.BackPlayer, AvatarState.Idle);
					}
				}
			}
		}
	}

	private void UpdateBall()
	{
		if(_ballState == BallState.Idle) {
			return;
		}
		// Scaled deltaTime makes the ball slow to a tenth during slowdown, in step with the
		// animations.
		_ballTimer += Time.deltaTime;
		_ballFactor = _ballTimer / _ballTravelTime;
		// The midpoint is passed third, after the end point, as the curve's control point.
		_ball.position = Utils.QuadraticBezierCurve(_ballStartPoint, _ballEndPoint, _ballMidlePoint, _ballFactor);
		if(_ballState == BallState.GoToOpponent) {
			if(_thrower == AvatarType.BackPlayer) {
				// This runs on every frame past 0.35; SetAvatarState and SetThrower ignore
				// repeats, so the smash starts only once.
				if(_ballFactor >= OPPONENT_SMASH_START_FACTOR){
					SetAvatarState(AvatarType.FrontOpponent, AvatarState.Smash);
					SetThrower(AvatarType.FrontOpponent);
				}
			}
			else if(_thrower == AvatarType.FrontPlayer) {
				// A player return that answered a back-opponent pass is played out when it lands;
				// one that answered an opponent spike is dug by the back opponent at 0.7.
				if(_ballFactor >= .999f && _lastThrower == AvatarType.BackOpponent) {
					EmitDirtyParticles();
					SetBallState(BallState.GoOut);
				}
				else if(_ballFactor >= REBOUNT_ANIM_START_FACTOR && _lastThrower == AvatarType.FrontOpponent) {
					SetAvatarState(AvatarType.BackOpponent, AvatarState.Rebound);
				}
			}
		}
		else if(_ballState == BallState.GoToPlayer) {
			if(_thrower == AvatarType.FrontOpponent) {
				if(_ballFactor >= .999f) {
					EmitDirtyParticles();
					SetBallState(BallState.GoOut);
				}
				else if (_ballFactor > PLAYER_JUMP_START_FACTOR && _canJump){
					SetAvatarState(AvatarType.FrontPlayer, AvatarState.Jump);
					_canJump = false;
				}
			}
			else if(_thrower == AvatarType.BackOpponent) {
				if(_ballFactor >= REBOUNT_ANIM_START_FACTOR && !_tapSuccess) { // will not animate the rebound if player tapped
					SetAvatarState(AvatarType.BackPlayer, AvatarState.Rebound);
				}
				if (_ballFactor > PLAYER_SMASH_START_FACTOR && _canJump){
					SetAvatarState(AvatarType.FrontPlayer, AvatarState.Smash);
					_canJump = false;
				}
			}
		}
		else if(_ballState == BallState.GoOut) {
			// _lastThrower picks the next server: BackOpponent gives the serve to the back player,
			// any other value to the back opponent.
			if(_ballFactor >= .99f) {
				if(_lastThrower == AvatarType.BackOpponent) {
					SetAvatarState(AvatarType.BackPlayer, AvatarState.Serve);
				}
				else {
					SetAvatarState(AvatarType.BackOpponent, AvatarState.Serve);
				}
			}
		}
	}

	private void EmitDirtyParticles(){
		// Moves the shared particles from the ball to the ball's parent, keeping local values, and
		// puts them at the flight's end point in that parent's space.
		_dirtyParticlesTransform.SetParent(_ball.parent, false );
		_dirtyParticlesTransform.localPosition = _ballEndPoint;
		_dirtyParticles.Emit(20);
	}

	private void SetAvatarState(AvatarType avatar, AvatarState state)
	{
		int index = (int)avatar;
		// Repeated calls with the current state return here, so callers that run every frame start
		// animations and sounds only once.
		if(_avatarStates[index] == state) {
			return;
		}

		bool player = avatar == AvatarType.FrontPlayer;

		if(player) {
			Debug.Log("<color=orange>SetAvatarState " + avatar + " / " + state + "</color>");
		}

		switch(state) {

			case AvatarState.Idle:
				if(player) {
					_tapSuccess = false;
				}
				break;

			case AvatarState.Smash:
				AudioController.Play("Shared_Jump", _avatars[(int)avatar].transform);
				GetAnimator(avatar).GoToSpike();
				_avatars[index].EmitDirtyParticles();
				// Only the front player gets slowdown and tapping; an opponent's spike clears both
				// flags.
				_allowSlowdown = player;
				_allowTap = player;
				if(player) {
					ComputeTimeWindow();
					_tapRecognizer.enabled = true;
				}
				break;

			case AvatarState.Jump:
				AudioController.Play("Shared_Jump", _avatars[(int)avatar].transform);
				GetAnimator(avatar).GoToJump();
				_avatars[index].EmitDirtyParticles();
				_allowSlowdown = player;
				if(player) {
					ComputeTimeWindow();
					_tapRecognizer.enabled = true;
					_allowTap = player;
				}
				break;

			case AvatarState.Serve:
				DisableTap();
				GetAnimator(avatar).GoToReceiveHigh();
				// Stops the ball, puts it in the server's hand and makes the server the thrower;
				// every other avatar is forced to Idle through recursive calls.
				SetBallState(BallState.Idle);
				SetBallInCharsHand(avatar);

				SetThrower(avatar);

				_isPoint = false;

				for(int i = 0;i<_avatars.Length;i++){
					var other = (AvatarType)i;
					if(other != avatar){
						SetAvatarState( other, AvatarState.Idle);
					}
				}

				break;

			case AvatarState.Rebound:
				GetAnimator(avatar).GoToReceiveLow();
				break;

			case AvatarState.Win:
			case AvatarState.Loose:

				break;

		}
		
		// The state is stored only after the switch, so inside it _avatarStates still holds the
		// previous state.
		_avatarStates[index] = state;
	}

	private void SetBallState(BallState state)
	{
		if(state == _ballState) {
			return;
		}
		switch(state) {

			case BallState.Idle:
				// Reattaches the shared particles to the ball, undoing the move made in
				// EmitDirtyParticles.
				_dirtyParticlesTransform.SetParent( _ball, false );
				break;

			case BallState.GoToOpponent:
				// Reparenting to this object frees the ball from the hand bone, so the world
				// positions set by UpdateBall apply.
				_ball.SetParent(transform);
				_ballTravelTime = T_TRAVEL_BALL;
				// A point spike reaches the opponent ground in 0.7 s on the low arc; other
				// front-player returns use the low arc and serves or digs use the high arc.
				if(_isPoint) {
					SetBallControlPoints( _ball.position, _opponentGroundTarget.position, false);
					_ballTravelTime = REBOUNT_ANIM_START_FACTOR;
				}
				else if(_lastThrower == AvatarType.FrontPlayer) {
					SetBallControlPoints( _ball.position, _backOpponentTarget.position, false);
				}
				else {
					SetBallControlPoints( _ball.position, _backOpponentTarget.position, true);
				}

				DisableTap();

				AudioController.Play("Volleyball_BallBounce");

				break;

			case BallState.GoToPlayer:
				_canJump = true;
				_ball.SetParent(transform);
				_ballTravelTime = T_TRAVEL_BALL;
				// An opponent spike takes the low arc to the player ground; a serve or dig takes
				// the high arc to the back player target.
				if(_thrower == AvatarType.FrontOpponent) {
					SetBallControlPoints( _ball.position, _playerGroundTarget.position, false);
				}
				else {
					SetBallControlPoints( _ball.position, _backPlayerTarget.position, true);
				}
				
				// Speed always uses the distance to the back player target, e.g. 1.8 units over
				// 0.9 s gives 2 units per second.
				var offset = Mathf.Abs(_ball.position.x-_backPlayerTarget.position.x);
				_currentBallSpeed = offset / T_TRAVEL_BALL;

				AudioController.Play("Volleyball_BallBounce");
				
				break;

			case BallState.GoOut:

				if(_thrower == AvatarType.FrontOpponent) {
					SetBallControlPoints( _ball.position, _playerGoOutTarget.position, false);
				}
				else {
					SetBallControlPoints( _ball.position, _opponentGoOutTarget.position, false);
				}
				AudioController.Play("Volleyball_BallBounce");

				break;
		}
		// Each real change restarts the flight at factor 0.
		_ballFactor = 0;
		_ballTimer = 0;
		_ballState = state;

	}

	private void GestureInit()
	{
		_tapRecognizer = new TKTapRecognizer();
		_tapRecognizer.gestureRecognizedEvent += OnTap;
		TouchKit.addGestureRecognizer(_tapRecognizer);
	}

	private void UIInit()
	{
		_tapTimedHUD = UI.GetHUD<GesturesHUD>().GetGesture<EventTap>();
		_tapTimedHUD.Init();
		// One second is only an initial timeout; ComputeTimeWindow sets the real one.
		_tapTimedHUD.SetTimeOut(1f);
		_tapTimedHUD.Hide();
		_tapTimedHUD.ignoreTimeScale = false;
		_resultHUD = UI.GetHUD<ResultTextHUD>();
		_resultHUD.Init();
	}

	private void SetupAvatars()
	{
		// The list must hold at least as many entries as _avatars; entries from index 1 on are
		// parented under the matching model, and index 0 is skipped.
		System.Collections.Generic.List<Transform> pals = new System.Collections.Generic.List<Transform>(GM.Avatar.GetAvatars( 10 ));
		_avatarStates = new AvatarState[_avatars.Length];
		for(int i = 0; i < _avatars.Length; i++) {
			if(i > 0) {
				pals[i].SetParent(_avatars[i].transform, false);
			}
			_avatars[i].Reset();
			SetAvatarState((AvatarType)i, AvatarState.Idle);
		}
	}

	private BeachVolleyballAnimationController GetAnimator(AvatarType avatar)
	{
		return _avatars[(int)avatar].ModelAnimator;
	}

	private void SetBallInCharsHand(AvatarType avatar)
	{
		_avatars[(int)avatar].Avatar.Attach( _ball, Bones.RightHand, false);
		_ball.localPosition = _ballPositionInHand;
		_ball.localRotation = Quaternion.identity;
	}

	private void SetBallControlPoints(Vector3 start, Vector3 end, bool isParabolic)
	{
		_ballStartPoint = start;
		_ballEndPoint = end;
		// E.g. start (0,0,0) and end (4,0,0) give midpoint (2,6,0) on the high arc with the
		// default heights, or (2,3,0) on the low arc.
		_ballMidlePoint = ((end - start) * 0.5f) + start;
		if(isParabolic) {
			_ballMidlePoint.y += _serveShotHeight;
		}
		else {
			_ballMidlePoint.y += _spikeShotHeight;
		}
	}

	private void EnableSlowDown()
	{
		// Each jump or spike can start a slowdown only once, and a slowdown already running is not
		// restarted.
		_allowSlowdown = false;
		
		if(!_runSlowDown) {
			_runSlowDown = true;
			_slowDownTimer = 0;
			Time.timeScale = SLOWDOWN_VALUE;
		}
	}

	private void DisableSlowDown()
	{
		// A tap ends the slowdown at once, without waiting for the timer.
		_runSlowDown = false;
		_allowSlowdown = false;
		Time.timeScale = 1f;
	}

	private void DisableTap()
	{
		_tapTimedHUD.Hide();
	}

	private void OnTap(TKTapRecognizer tapObj)
	{
		// Counts only during Play, while the ball comes toward the player and the front player is
		// jumping or spiking.
		if(_gameState == GameState.Play && _ballState == BallState.GoToPlayer && _allowTap) {
			AvatarState state = _avatarStates[0];
			if(state == AvatarState.Jump || state == AvatarState.Smash) {
				CheckTapTiming();
				_tapRecognizer.enabled = false;
				_tapSuccess = true;
				DisableSlowDown();
				_allowTap = false;
			}
		}
	}

	private void UpdateJumpTimer()
	{
		_jumpTimer += Time.deltaTime;
		// Hides the timed HUD once less than 0.008 s of the window remains, and after the window
		// has run out.
		if(_tapWindow - _jumpTimer < PERFECT_TIME_WINDOW) {
			_tapTimedHUD.Hide(false);
		}
	}

	private void ComputeTimeWindow()
	{
		if(_gameState != GameState.Play) {
			return;
		}

		// E.g. offset -0.5 at speed 2 gives (-0.5 - 0.1) / 2 = -0.3, so the window is 0.3 s.
		float offset = _ball.position.x - _avatars[0].transform.position.x;
		var time = (offset - BALL_DISTANCE_OFFSET)/ _currentBallSpeed;
		// Only a ball more than 0.1 short on x gives a negative time; otherwise the window and the
		// HUD stay as they were.
		if(time < 0f) {
			_tapWindow = Mathf.Abs(time);
			_jumpTimer = 0;
			_tapTimedHUD.SetTimeOut(_tapWindow);
			_tapTimedHUD.Show();
		}
	}

	private void CheckTapTiming()
	{
		// Score is (2 - 4·absDiff)³·31: 248 for an exact tap, 31 at 0.25 s off, 0 at 0.5 s and
		// negative beyond that.
		float diff = _tapWindow - _jumpTimer;
		float absDiff = Mathf.Abs(diff);
		float score = (2f - (absDiff*4f));

		score = score * score * score *31f;
		_score += score;
		Debug.Log("<color=green>Score " + score + " diff " + diff +" absDiff "+absDiff+ "</color>");
		#pragma warning disable 642
		if(absDiff < PERFECT_TIME_WINDOW) {
			_resultHUD.ShowResult(ResultTextHUD.Result.Perfect, true);
			_tapTimedHUD.Hide(true);
		}
		else {
		#pragma warning restore 642
			// A positive diff means the tap came before the window ended.
			if(diff > 0) {
				_tapTimedHUD.Hide(true);
			}
			else {
				_tapTimedHUD.Hide(false);
			}
			_resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
		}
	}

	private void SetThrower(AvatarType thrower)
	{
		// A repeat call leaves _lastThrower holding the previous different hitter.
		if(_thrower == thrower) {
			return;
		}
		_lastThrower = _thrower;
		_thrower = thrower;
	}

}
