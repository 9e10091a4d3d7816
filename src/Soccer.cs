/*
 * Runs a goalkeeping minigame: the player swipes left or right to dive while an opponent kicks the
 * ball toward one of two end points. Each playing frame, UpdateState steps a per-kick state
 * machine and then updates the opponent and the kick count. Nearing the ball enables swipes and
 * reaching it starts the kick. The ball then flies a scripted parabola, is handed to physics and
 * scored, and WaitForReset calls NewKick. After the fourth kick reaches WaitForReset, a win or
 * lose animation plays and the game finishes.
 */
using UnityEngine;
using System;
using DG.Tweening;




public class Soccer : GameBase
{
 	private const float TOTAL_TIME = 15;
    private const float KICK_HEIGHT = 0.75f;
    private const float KICK_SPEED_MULTIPLIER = .8f;
    private const float TIME_TO_WAIT_AT_KICK_END = 1f;
    private const float JUMP_ANIM_GET_UP_TIME = .8f;
    /// <summary>
    /// The reaction bonus is sqrt((1 - reaction) * 15000), so an instant correct dive adds at most
    /// about 122.47 on top of the fixed 240.
    /// </summary>
    private const float SCORE_FACTOR = 15000;
	private const float GOLD_THRESHOLD = 1000;
	private const float SILVER_THRESHOLD = 600;
	/// <summary>
	/// UpdateTimer ends play once this many kicks have started and the last one reaches
	/// WaitForReset.
	/// </summary>
	private const float TOTAL_KICKS = 4f;
	
	/// <summary>
	/// Sum over all kicks; GetScore reports it, and PlayEndAnimations compares it with
	/// WIN_TRESHOLD.
	/// </summary>
	private float _totalScore;
    /// <summary>
    /// Score of the current kick; it stays zero unless the dive matched the kick direction, and
    /// NewKick resets it.
    /// </summary>
    private float _shotScore;
    private float _gameTime;
    /// <summary>
    /// Per-kick rate at which the parabola timer advances, 0.65 to 0.95, set in NewKick.
    /// </summary>
    private float _ballSpeedRandomize;
	
	
    [SerializeField]
    Transform             _environmentPosition;
    [SerializeField]
    PlayerModel         _opponent;
	[SerializeField]
    Rigidbody           _ballRigidbody;
    [SerializeField]
    Transform             _leftShotEndPosition;
    [SerializeField]
    Transform             _rightShotEndPosition;
	
	//---Model Collider--- To detect when the model hit the ball
	[SerializeField]
	Transform 			_modelCollider;
	//-------------------
	
#region PRIVATES	
	
	Vector3 				_selectedShotDirection;
	
    /// <summary>
    /// Both are created disabled, enabled once the opponent is within one unit of the ball, and
    /// disabled again by the first swipe or by NewKick.
    /// </summary>
    private TKSwipeRecognizer 	_leftSwipeRecognizer;
    private TKSwipeRecognizer 	_rightSwipeRecognizer;

    // model
    private SoccerAnimatorController    _modelAnimator;
    // opponent
	private SoccerAnimatorController    _opponentAnimator;
	

    // kick state
    private float       _kickParabolaTimer;

    private Vector3     _opponentInitialPos;
    private Vector3     _opponentInitialRot;
    private Vector3     _ballInitialPos;

    /// <summary>
    /// Seconds since the ball was handed to physics; WaitForReset starts the next kick once this
    /// reaches TIME_TO_WAIT_AT_KICK_END.
    /// </summary>
    private float       _endKickTime;
    /// <summary>
    /// Stays zero until the kick starts, so a dive made before the kick counts as a full one-second
    /// reaction.
    /// </summary>
    private float       _kickStartingTime;
    private Vector3     _lastBallPosition;
#endregion
    /// <summary>
    /// Velocity measured from the ball's frame-to-frame displacement during the scripted flight,
    /// applied as an impulse when the flight ends.
    /// </summary>
    [HideInInspector]
    public Vector3      _ballSpeed;

    // UI
    private CurvedSwipeLeft     _leftSwipe;
    private CurvedSwipeRight    _rightSwipe;
    private bool                _isUILaunched;

    /// <summary>
    /// Net bulge progress from 0 to 200; the blend-shape weight rises with it up to about 100 and
    /// then falls back.
    /// </summary>
    private int         _netAnimationState;
    private int         _numberOfKicks;

    private SkinnedMeshRenderer _netMesh;

    // particles
    [SerializeField]
    private ParticleSystem     _grassParticles;
    private Transform          _grassParticlesTransform;

    [SerializeField]
    private ParticleSystem     _penaltyParticles;

    //Cameras
    private Vector3 _firstCameraPos = new Vector3(0f, 3.78f, -4.74f);
    private Vector3 _firstCameraRot = new Vector3(14.98f, 0, 0);
    private Vector3 _lastCameraPos = new Vector3(0f, 1.31f, -7.04f);
    private Vector3 _lastCameraRot = Vector3.zero;

#region ENUMS
    /// <summary>
    /// NewKick sets OpponentRunning, UpdateOpponent sets BallKicked, MoveBall sets BallCollisioned,
    /// StopBallParabola sets KickEnded and UpdateState sets WaitForReset.
    /// </summary>
    public KickState    _kickState { get; set; }

    /// <summary>
    /// Cast to int minus one, this selects the net blend shape: Right gives 0 and Left gives 1.
    /// </summary>
    private enum KickDirection
    {
        None,
        Right,
        Left
    }

    private enum SwipeDirection
    {
        None,
        Left,
        Right
    }
	
	private enum FootballGameState
	{
		Playing,
		Ended
	}

    public enum KickState
    {
        Init,
        OpponentRunning,
        BallKicked,
        BallCollisioned,
        KickEnded,
        WaitForReset,
    }
#endregion

    private KickDirection  _kickDirection;
    private SwipeDirection _swipeDirection;
    private FootballGameState _footballGameState;

    /// <summary>
    /// Assigned outside this class; KickEnded treats any value containing "Model" as a save and
    /// anything else as a goal.
    /// </summary>
    public string _collisionWith;

    public override string GetName()
    {
        return LM.game.soccer.title;
    }

    public override string GetTutorial()
    {
        return LM.game.soccer.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.soccer.tip;
    }

    public override System.Type[] GetTutorialHUDS()
    {
		return new System.Type[] {typeof(SwipeLeftRightTutorialHUD)};
    }

	//------------------------------------------------------------------------//
	// INITIALIZATION														  //
	//------------------------------------------------------------------------//
	#region INITIALIZATION
	
	public override void InitState()
	{
		base.InitState();

        if (_grassParticles != null) 
        {
            _grassParticlesTransform = _grassParticles.transform;
        }

        CountDown();
        InitGesture();
        InitAvatars();
        InitMemberVariables();
        InitUI();

        _numberOfKicks = 0;
        
        // The net is found by tag, and its two blend shapes, one per side, are zeroed so it starts
        // at rest.
        GameObject netMeshObject = GameObject.FindGameObjectWithTag("SoccerNetMesh");
        if(netMeshObject != null)
        {
            _netMesh = netMeshObject.GetComponent<SkinnedMeshRenderer>();
        }

        _netAnimationState = 0;
        _netMesh.SetBlendShapeWeight(0, 0);
        _netMesh.SetBlendShapeWeight(1, 0);
	}

    /// <summary>
    /// Each call after a goal advances the bulge: the weight climbs by 8 per call (8, 16 … 104),
    /// then the state grows by 4 and the weight becomes 200 minus the state, falling 92, 88 … to 0
    /// once the state is capped at 200.
    /// </summary>
    void NetBlendShapeAnimation()
    {
        if (_netAnimationState <= 100)
        {
            _netAnimationState += 8;
            _netMesh.SetBlendShapeWeight((int)_kickDirection - 1, _netAnimationState);
        }
        else
        {
            _netAnimationState += 4;
            if (_netAnimationState >= 200)
            {
                _netAnimationState = 200;
            }

            _netMesh.SetBlendShapeWeight((int)_kickDirection - 1, (100 - (_netAnimationState - 100)));
        }
    }
	


    /// <summary>
    /// Once the game has Ended, only the end animations run. KickEnded lasts a single frame before
    /// moving to WaitForReset.
    /// </summary>
    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
			if (_footballGameState == FootballGameState.Playing)
			{
				switch(_kickState)
				{
				case KickState.BallKicked:
					// Speed is measured before the move, so it reflects the displacement made by
					// the previous frame's MoveBall.
					CalculateBallSpeed();
					MoveBall();
					
					_penaltyParticles.Emit(5);
					
					break;
				case KickState.BallCollisioned:
					StopBallParabola();
					_netAnimationState = 0;
					break;
				case KickState.KickEnded:
					// A save keeps the full shot score. A goal keeps that score remapped from
					// 0..362.47 (sqrt(15000) + 240, the largest shot score) onto 0..85. A wrong
					// dive scores zero either way.
					if (_collisionWith.Contains("Model"))
					{
						AudioController.Play("Shared_ShotBallBlocked" );
						
						_totalScore += _shotScore;
					}
					else
					{
						AudioController.Play("Soccer_Net" );
						
						
						// The net's first step; WaitForReset plays the rest.
						NetBlendShapeAnimation();
		
						_totalScore += Utils.Map(_shotScore, 0f, Mathf.Sqrt(SCORE_FACTOR) + 240f, 0, 85); // 240 = REWARD BY CORRECT DIRECTION
					}
					
					_kickState = KickState.WaitForReset;
					break;
				case KickState.WaitForReset:
					// A goal's net bulges out and settles back while the kick waits for its reset.
					if (!_collisionWith.Contains("Model"))
					{
						NetBlendShapeAnimation();
					}
					WaitForReset();
					break;
				}
				
				UpdateOpponent();
				
				UpdateTimer();
			}
			else if (_footballGameState == FootballGameState.Ended)
			{
				PlayEndAnimations();
			}
        }

        return base.UpdateState();
    }

    private void CalculateBallSpeed()
    {
        // For example, at 60 fps a 0.2-unit step gives 12 units per second.
        _ballSpeed = (_ballRigidbody.transform.position - _lastBallPosition) / Time.deltaTime;
        _lastBallPosition = _ballRigidbody.transform.position;
    }

    

    public override void FinishState()
    {
        base.FinishState();

        // Releases the HUD gestures, returns the collider from the avatar to the model, and
        // removes every TouchKit recognizer so the swipe handlers stop firing.
        _leftSwipe.Finish();
        _rightSwipe.Finish();

		_modelCollider.SetParent(_model.transform);

		// destroy user created swipeRecognizers
		TouchKit.removeAllGestureRecognizers();
	}
	
	public override float GetScore()
	{
		return _totalScore;
	}
	
	#endregion
	//------------------------------------------------------------------------//

	
	//------------------------------------------------------------------------//
	// STATE FUNCTIONS														  //
	//------------------------------------------------------------------------//

	#region STATE_FUNCTIONS
	protected override void StartGame()
	{
		base.StartGame();
		
		// Play must be set for UpdateState to drive the kick that NewKick starts.
		_gameState = GameState.Play;
		
        _modelAnimator.Idle();
		
		AudioController.Play("Shared_Whistle" );

	    NewKick();
	}

    /// <summary>
    /// Plays four footsteps with the fourth argument at 0, 0.15, 0.3 and 0.45, then the kick at
    /// 0.7, just after the last step; NewKick schedules this half a second after each reset.
    /// </summary>
    void RunSFX()
    {
        // SFX RUN
		
        for (int i = 0; i < 4; i++)
        {
			AudioController.Play("Shared_RunOnGrass_03", _opponent.transform, 1f, 0.15f * i, 0f );
        }
        // SFX KICK
		AudioController.Play("Soccer_Kick", _opponent.transform, 1f, 0.15f * 4 + 0.1f, 0f );
    }
	
	
	protected override void FinishGame()
	{
	
		_gameState = GameState.Finish;
		
		// destroy user created swipeRecognizers
		TouchKit.removeAllGestureRecognizers();
		
		base.FinishGame();
	}
	
	#endregion
	//------------------------------------------------------------------------//
	

	//------------------------------------------------------------------------//
	// INITILIZATION OPTIONS												  //
	//------------------------------------------------------------------------//
	#region SET_UP_OPTIONS
    private void InitMemberVariables()
    {  
        // Fixed world start points; NewKick puts the ball and the opponent back here before every
        // kick.
        _ballInitialPos = new Vector3(0f, .1f, 10.787f);
        _ballRigidbody.transform.position = _ballInitialPos;

        _gameTime = TOTAL_TIME;
        _kickParabolaTimer = 0f;
        _endKickTime = 0f;

        _totalScore = 0;
        _shotScore = 0;
        _ballSpeedRandomize = 0;

        _opponentInitialPos = new Vector3(0f, 0f, 16.12f);
        _opponentInitialRot = new Vector3(0, 180f, 0);



        _kickState = KickState.Init;
        _kickDirection = KickDirection.None;
        _swipeDirection = SwipeDirection.None;
		_footballGameState = FootballGameState.Playing;
        _isUILaunched = false;
        _collisionWith = string.Empty;
    }

    private void InitAvatars()
    {
        // A random avatar becomes the opponent, and the collider is parented to the keeper's
        // avatar so it follows each dive.
        GM.Avatar.GetRandomAvatar().SetParent(_opponent.transform, false);
		
        GM.LoadEnviroment( Enviroments.Soccer, _environmentPosition);
		AudioController.Play( "UI_AmbianceLoop_Stadium" ).FadeIn(0.5f);
		

        _modelAnimator = new SoccerAnimatorController();
        _opponentAnimator = new SoccerAnimatorController();

        _modelAnimator.Initialize(_model.Avatar);
        _opponentAnimator.Initialize(_opponent.Avatar);
		
		_modelCollider.SetParent(_model.Avatar.transform);
    }
	
	private void InitGesture()
	{
		// Recognizers start disabled so swipes during the run-up are ignored until UpdateOpponent
		// enables them.
		_leftSwipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Left, 0.1f, 4f);
		_leftSwipeRecognizer.gestureRecognizedEvent += OnSwipeLeft;
		TouchKit.addGestureRecognizer(_leftSwipeRecognizer);
		_leftSwipeRecognizer.enabled = false;
		
		_rightSwipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Right, 0.1f, 4f);
		_rightSwipeRecognizer.gestureRecognizedEvent += OnSwipeRight;
		TouchKit.addGestureRecognizer(_rightSwipeRecognizer);
		_rightSwipeRecognizer.enabled = false;
	}

    private void InitUI()
    {
        // Both swipe hints point up and start hidden; UpdateOpponent shows them with a one-second
        // timeout.
        _leftSwipe = UI.GetHUD<GesturesHUD>().GetGesture<CurvedSwipeLeft>();
        _rightSwipe = UI.GetHUD<GesturesHUD>().GetGesture<CurvedSwipeRight>();
        _leftSwipe.SetDirection(Direction.Up);
        _rightSwipe.SetDirection(Direction.Up);
        _leftSwipe.Init();
        _rightSwipe.Init();
        _rightSwipe.Hide();
        _leftSwipe.Hide();
    }

    void EmitGrassParticles()
    {
        _grassParticles.Emit(20);
    }

	/// <summary>
	/// The dive always animates and sends grass toward y 90 after half a second, but it scores only
	/// if the kick also went left. Disabling both recognizers allows one dive per kick.
	/// </summary>
	private void OnSwipeLeft( TKSwipeRecognizer swipe )
	{
        _modelAnimator.JumpLeft();

        _grassParticlesTransform.localEulerAngles = new Vector3(_grassParticlesTransform.localEulerAngles.x, 90f, _grassParticlesTransform.localEulerAngles.z);
        DOVirtual.DelayedCall(0.5f, EmitGrassParticles);
        
        if (_kickDirection == KickDirection.Left)
        {
            CalculateScore();
        }

        _swipeDirection = SwipeDirection.Left;
        _leftSwipe.Hide(true);
        _leftSwipeRecognizer.enabled = false;
        _rightSwipeRecognizer.enabled = false;
	}

	/// <summary>
	/// Mirrors OnSwipeLeft, with the grass turned to y 270.
	/// </summary>
	private void OnSwipeRight( TKSwipeRecognizer swipe )
	{
        _modelAnimator.JumpRight();

        _grassParticlesTransform.localEulerAngles = new Vector3(_grassParticlesTransform.localEulerAngles.x, 270f, _grassParticlesTransform.localEulerAngles.z);
        DOVirtual.DelayedCall(0.5f, EmitGrassParticles);

        if (_kickDirection == KickDirection.Right)
        {
            CalculateScore();
        }

        _swipeDirection = SwipeDirection.Right;
        _rightSwipe.Hide(true);
        _leftSwipeRecognizer.enabled = false;
        _rightSwipeRecognizer.enabled = false;
    }
	#endregion
	//------------------------------------------------------------------------//

    private void CalculateScore()
    {
        // Reaction is clamped to 0..1 s. A correct dive 0.36 s into the kick gives sqrt(0.64 *
        // 15000) ≈ 97.98 + 240 ≈ 337.98, while a dive at 1 s or later gives 240.
        float reactionTime = Mathf.Clamp(Time.time - _kickStartingTime, 0f, 1f);
        _shotScore += Mathf.Sqrt((1 - reactionTime) * SCORE_FACTOR) + 240f; // 240 = REWARD BY CORRECT DIRECTION
    }

    /// <summary>
    /// Returns the camera, both avatars and the ball to their start poses and zeroes the per-kick
    /// values. Gravity stays off so the scripted parabola alone sets the ball's path until
    /// StopBallParabola.
    /// </summary>
    private void NewKick()
    {
        _cameraModel.transform.localPosition = _firstCameraPos;
        _cameraModel.transform.localEulerAngles = _firstCameraRot;

        _opponent.Avatar.transform.position = _opponentInitialPos;
        _opponent.Avatar.transform.rotation = Quaternion.Euler(_opponentInitialRot);

        _model.Avatar.transform.position = Vector3.zero;
        _model.Avatar.transform.rotation = Quaternion.Euler(Vector3.zero);

        _ballRigidbody.transform.position = _ballInitialPos;
        _ballRigidbody.useGravity = false;
        _ballRigidbody.velocity = Vector3.zero;
        _ballRigidbody.angularVelocity = Vector3.zero;

        _shotScore = 0f;
        _kickParabolaTimer = 0f;
        _endKickTime = 0f;
        _kickStartingTime = 0f;
        _ballSpeed = Vector3.zero;

        _ballSpeedRandomize = KICK_SPEED_MULTIPLIER + UnityEngine.Random.Range(-0.15f, 0.15f);

        _modelAnimator.Idle();

        DOVirtual.DelayedCall(0.5f, RunSFX, false);


        _kickState = KickState.OpponentRunning;
        _kickDirection = KickDirection.None;
        _swipeDirection = SwipeDirection.None;
        _collisionWith = string.Empty;
        // A kick with no dive left the swipes on; they wait for the run-up again.
        _leftSwipeRecognizer.enabled = false;
        _rightSwipeRecognizer.enabled = false;

        RandomizeKickDirection();
        _isUILaunched = false;

        _numberOfKicks++;
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so this is an even pick between 0 and 1, and
    /// it also triggers the opponent's matching kick animation.
    /// </summary>
    private void RandomizeKickDirection()
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:

                _selectedShotDirection = _leftShotEndPosition.position;

                _kickDirection = KickDirection.Left;
                _opponentAnimator.KickLeft();
                break;

            case 1:

                _selectedShotDirection = _rightShotEndPosition.position;

                _kickDirection = KickDirection.Right;
                _opponentAnimator.KickRight();
                break;
        }

    }

    /// <summary>
    /// Within 1 unit, the hints show after 0.1 s and swipes are enabled, once per kick through
    /// _isUILaunched. Within 0.55 units the kick starts, and the start time keeps refreshing while
    /// the ball is still that close.
    /// </summary>
    private void UpdateOpponent()
    {
        float distance = Vector3.Distance(_opponent.Avatar.transform.position, _ballRigidbody.transform.position);

        if (distance <= 1f && !_isUILaunched)
        {
            _leftSwipe.SetTimeout(1f);
            _rightSwipe.SetTimeout(1f);

            // drag up lines
            DOVirtual.DelayedCall(0.1f, _leftSwipe.Show, false);
            DOVirtual.DelayedCall(0.1f, _rightSwipe.Show, false);

            _isUILaunched = true;
            _leftSwipeRecognizer.enabled = true;
            _rightSwipeRecognizer.enabled = true;
        }

        if (distance <= .55f)
        {
            _kickState = KickState.BallKicked;
            _kickStartingTime = Time.time;
        }
    }

    /// <summary>
    /// Flight takes about 1.05 s at rate 0.95 and 1.54 s at 0.65. The timer is clamped at 1, so the
    /// ball ends exactly on the chosen end point.
    /// </summary>
    private void MoveBall()
    {
        _kickParabolaTimer += Time.deltaTime * _ballSpeedRandomize;

        if (_kickParabolaTimer >= 1f)
        {
            _kickParabolaTimer = 1f;
            _kickState = KickState.BallCollisioned;
        }

        _ballRigidbody.position = Utils.DrawParabola(_ballInitialPos, _selectedShotDirection, KICK_HEIGHT, _kickParabolaTimer);

        // Ball z from 10.7 to -2.9 maps onto 0..1, minus 0.25 and clamped, so the camera holds
        // still for the first quarter; midway (z 3.9) gives 0.5 - 0.25 = 0.25 of the way.
        float newZ = Utils.Map(_ballRigidbody.position.z, 10.7f, -2.9f, 0f, 1f);
        newZ = Mathf.Clamp(newZ - 0.25f, 0f, 1f);

        _cameraModel.transform.localPosition = Vector3.Lerp(_firstCameraPos, _lastCameraPos, newZ);
        _cameraModel.transform.localEulerAngles = Vector3.Lerp(_firstCameraRot, _lastCameraRot, newZ);
    }

    /// <summary>
    /// Gravity comes on and the last measured velocity is added as an impulse, divided by the
    /// rigidbody's mass, so the ball carries on from its scripted path.
    /// </summary>
    private void StopBallParabola()
    {
        _ballRigidbody.useGravity = true;
        _kickState = KickState.KickEnded;

        _ballRigidbody.AddForce(_ballSpeed, ForceMode.Impulse);
        _endKickTime = 0f;
    }

    /// <summary>
    /// Waits one second after StopBallParabola, and longer if a keeper jump animation is below
    /// normalized time 1. The timer advances after the check.
    /// </summary>
    private void WaitForReset()
    {
        // if ball is kicked
        bool isJumpAnimationDone = false;

        if (_endKickTime >= TIME_TO_WAIT_AT_KICK_END)
        {
            isJumpAnimationDone = true;
        }

        // if user swipe
        if (_swipeDirection != SwipeDirection.None)
        {
            var state = _modelAnimator.GetCurrentState();
            if (state.shortNameHash == _modelAnimator.JumpLeftHash || state.shortNameHash == _modelAnimator.JumpRightHash)
            {
                if (state.normalizedTime < 1)
                {
                    isJumpAnimationDone = false;
                }
            }
        }

        if (isJumpAnimationDone)
        {
            NewKick();
        }

        _endKickTime += Time.deltaTime;
    }

    /// <summary>
    /// Sets the pose each frame and finishes the game once that animation's normalized time reaches
    /// 1; until the animator is in or entering the state, the time is -1.
    /// </summary>
    private void PlayEndAnimations()
    {
        if (_totalScore < WIN_TRESHOLD)
        {
            _modelAnimator.Lose();

            if (_modelAnimator.GetLoseTime() >= 1f)
            {
                FinishGame();
            }
        }
        else if(_totalScore >= WIN_TRESHOLD)
        {
            _modelAnimator.Win();

            if (_modelAnimator.GetWinTime() >= 1f)
            {
                FinishGame();
            }
        }
    }

    /// <summary>
    /// KickEnded sets WaitForReset earlier in the same frame, so on the fourth kick play ends right
    /// after its score is added and before a fifth kick can start.
    /// </summary>
    private void UpdateTimer()
    {
        if (_numberOfKicks == TOTAL_KICKS && 
			_gameState == GameState.Play &&
            _kickState == KickState.WaitForReset)
        {
            _footballGameState = FootballGameState.Ended;
        }

        _gameTime -= Time.deltaTime;
    }
}
