/*
 * Runs a 100 m sprint race against four opponents. InitState resets state, loads the environment
 * and opponents, registers a tap recognizer and queues a countdown whose finish calls StartGame.
 * The player's first tap during Play starts their run and a camera swing. Each UpdateState frame
 * then advances the camera lerp, passes the player's speed through RunPhase, drives opponents from
 * shuffled base speeds shaped by an acceleration curve, and applies finish-line animations and
 * deceleration. The race ends when CheckWinningConditions finds the player past the goal, or when
 * UpdateUI's counter passes 15 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

public class Sprint100m : GameBase
{
	#region CONSTS
	private const float MAX_GAMETIME = 15.0f;
    private const float AI1_SPEED = 10.0f;
	private const float AI2_SPEED = 10.5f;
	private const float AI3_SPEED = 12.0f;
	private const float AI4_SPEED = 13.3f;
	private const float FIELD_SIZE = 100.0f;

    /// <summary>
    /// The camera starts at yaw 330 with a 4.5 x offset and swings to yaw 360 with no offset over
    /// CAMERA_INIT_ROT_TIME.
    /// </summary>
    private Vector3 CAMERA_INITIAL_ROTATION = new Vector3(15.0f, 330.0f, 0.0f);
	private Vector3 CAMERA_RUNNING_ROTATION = new Vector3(15.0f, 360.0f, 0.0f);
	private float CAMERA_DISTANCE = 4.5f;

	private float CAMERA_INIT_ROT_TIME = 2.0f;
	#endregion
	
	#region Private variables
	private Vector3 _cameraInitialRotation;
	private Vector3 _cameraFinalRotation;

	private float _cameraInitialDistance;
	private float _cameraFinalDistance;

	private float _cameraRotationTime;

	[SerializeField]
	private AnimationCurve _opponentAcceleration;
	[SerializeField]
	private AnimationCurve _deceleration;
	#endregion

	#region Members
	private PowerBarHUD _powerBar;
	private Tap _tapGesture;

	/// <summary>
	/// Set true only if, half a second after the gun, the player's x is not ahead of any
	/// opponent's.
	/// </summary>
	public static bool started = false;
	private float _startTime;
	private bool _startChecked = false;

	public static event System.Action<int> PrecissionResult;
	protected void OnPrecissionResult(int value){ if (PrecissionResult != null) PrecissionResult (value); }

	[SerializeField]
	private PlayerModelSprint100m[] _opponentModels;
	private PlayerModelSprint100m _sprintModel;

    [SerializeField]
    private ParticleSystem _speedLinesParticles;
    [SerializeField]
    private Transform _enviroment;
	#endregion

	#region Private Data
	protected override float AnimationTimeout
	{
		get{ return 4.0f; }
	}
	private float _cameraRotationInitTime;

	[SerializeField]
	private Transform _goal;
	[SerializeField]
	private FollowObject _followObject;
	private float _goalPosition;
	private float _timeCounter;
	private IntroState _countDownState;
	
	private TKTapRecognizer _tapRecognizer;
	private bool _playerStart;
	private bool _rotation;
	private RunPhase _runPhase;
	/// <summary>
	/// Shuffled in LoadOponents; index i is the base speed of opponent model i.
	/// </summary>
	private List<float> _opponentSpeeds = new List<float> { AI1_SPEED, AI2_SPEED, AI3_SPEED, AI4_SPEED };
	private float _initialSpeed = 7.5f;
	private List<string> finishedPlayers = new List<string>();
	#endregion
	
	#region GameBase
	public override System.Type[] GetTutorialHUDS()
	{
		return new System.Type[]{ typeof(TapTutorialHUD) };
	}
	
	/// <summary>
	/// The score falls with the cube of the elapsed time: 10 s gives 410 and 12 s gives about 237.
	/// It is 0 if the player never tapped.
	/// </summary>
	public override float GetScore()
	{
		if(_playerStart)
			return 410000.0f/(_timeCounter*_timeCounter*_timeCounter);
		return 0;
	}
	
	public override string GetName()
	{
		return LM.game.sprint100m.title;
	}
	
	public override string GetTutorial()
	{
		return LM.game.sprint100m.tutorial;
	}
	public override string GetTip()
	{
		return LM.game.sprint100m.tip;
	}
	
	public override void InitState()
	{
		base.InitState();

        finishedPlayers.Clear();

        started = false;
		_startChecked = false;
	    _followObject.SetPositions();
	    _cameraRotationInitTime = 0.0f;

	    _timeCounter = 0.0f;
	    _playerStart = false;
	    _rotation = false;
		// Read once here and compared with runners' local x in CheckWinningConditions and
		// FinishSetup.
		_goalPosition = _goal.localPosition.x;
		_sprintModel = _model as PlayerModelSprint100m;

        _cameraInitialRotation = CAMERA_INITIAL_ROTATION;
	    _cameraFinalRotation = CAMERA_RUNNING_ROTATION;

        _cameraInitialDistance = CAMERA_DISTANCE;
	    _cameraFinalDistance = 0.0f;

	    _cameraRotationTime = CAMERA_INIT_ROT_TIME;

        GM.LoadEnviroment( Enviroments.Beach, _enviroment);
        AudioController.Play("UI_AmbianceLoop_Beach").FadeIn(0.5f);
        
        _tapGesture = UI.GetHUD<GesturesHUD> ().GetGesture<Tap> ();

        LoadOponents();
		GestureInit ();

		CountDown();
	    _model.Avatar.SetGame(1);

		_runPhase = new RunPhase();
	}

	public override bool UpdateState()
	{
		if(_gameState == GameState.Play || _gameState == GameState.Finish)
		{
            if(_playerStart)
			{
                if (_rotation)
			    {
				    float elapsed = Time.time - _cameraRotationInitTime;

				    if(elapsed < _cameraRotationTime)
				    {
					    _cameraModel.transform.localEulerAngles = Vector3.Lerp(_cameraInitialRotation, _cameraFinalRotation, elapsed / _cameraRotationTime);
					    _cameraModel.transform.localPosition = new Vector3(_model.transform.localPosition.x + Mathf.Lerp(_cameraInitialDistance, _cameraFinalDistance, elapsed / _cameraRotationTime), _cameraModel.transform.localPosition.y, _cameraModel.transform.localPosition.z);
					    _followObject.SetPositions();
				    }
				    else
				    {
					    // The endpoints and duration swap, so the next swing (started by
					    // CheckWinningConditions at the goal) returns from yaw 360 with no offset
					    // to yaw 330 with a 4.5 offset, taking AnimationTimeout (4 s) instead of 2
					    // s.
					    _rotation = false;
					    _cameraRotationInitTime = 0.0f;
                        
					    float distance = _cameraInitialDistance;
					    _cameraInitialDistance = _cameraFinalDistance;
					    _cameraFinalDistance = distance;
                        
					    Vector3 rotation = _cameraInitialRotation;
					    _cameraInitialRotation = _cameraFinalRotation;
					    _cameraFinalRotation = rotation;
                        
					    _cameraRotationTime = AnimationTimeout;
                    }
                }

				UpdatePlayer();
            }
            
            // Opponents update even before the player taps, because StartGame has already set them
            // running.
            UpdateOponents();

			// This is a one-time check, made 0.5 s after StartGame records _startTime.
			if(Time.time - _startTime >= 0.5f && !_startChecked)
			{
				int pos = 0;
				for (int i = 0; i < _opponentModels.Length; i++) 
				{
					if(_model.transform.localPosition.x > _opponentModels[i].transform.localPosition.x)
						pos++;
				}

				if(pos == 0)
					started = true;
				_startChecked = true;
			}
		}
		return base.UpdateState();
	}
	
	public override void FinishState()
	{
		base.FinishState();
	}

	protected override bool CheckWinningConditions()
	{
        // Setting _rotation here starts the camera's return swing.
        if( _model.transform.localPosition.x >= _goalPosition)
        {
            _rotation = true;
            _cameraRotationInitTime = Time.time;
            return true;
        }

		return false;
	}
	
	protected override void StartGame()
	{
        base.StartGame();
		_tapGesture.SetSpeed (0.1f);
		_tapGesture.Init ();

		_powerBar = UI.GetHUD<PowerBarHUD>();
        AudioController.Play("Shared_Gunshot");

		foreach(PlayerModelSprint100m model in _opponentModels)
		{
			model.Avatar.SetAux((int)EAnimationAux.Run);
			model.PlayRun();
		}
		_startTime = Time.time;
	}
	
	protected override void FinishGame()
	{
		base.FinishGame();
		OnPrecissionResult (finishedPlayers.Count);
		_powerBar.Hide();
		_tapGesture.Finish ();
	}

	protected	void GestureInit()
	{
		_tapRecognizer  = new TKTapRecognizer();
		_tapRecognizer.gestureRecognizedEvent +=  OnTap;

		TouchKit.addGestureRecognizer( _tapRecognizer );
	}

	void UpdatePlayer()
	{
		if(_gameState == GameState.Play)
        	_runPhase.UpdateRun(_model._movement.speed.x);
        _model.Avatar.Move(_runPhase.Values.normalizedSpeed);

        _sprintModel.ParticlesSpeed(_runPhase.Values.normalizedSpeed);
        var emission = _speedLinesParticles.emission;
        var rateCurve = emission.rate;
        // The speed-line rate goes from 1 per second at normalized speed 0 to 6 per second at 1.
        float rate = _runPhase.Values.normalizedSpeed * 5.0f + 1.0f;
        rateCurve.constantMin = rate;
        rateCurve.constantMax = rate;
        emission.rate = rateCurve;

        // The player's speed is overwritten each frame by RunPhase's speed; the value read on the
        // line above is only its input.
        _model._movement.speed.x = _runPhase.Values.speed;

        FinishSetup(_sprintModel, _runPhase.Values.speed);
	}

    void FinishSetup(PlayerModelSprint100m model, float speed)
    {
        // Before the goal, a runner closer than 1.725 × its speed switches to the crossing
        // animation; at speed 10 that is 17.25 units. Past the goal, the final animation is
        // assigned once, the runner fades out, and the speed is clamped between 0 and its current
        // value, so it can only drop.
        float distance = _goalPosition - model.transform.localPosition.x;

		if(distance > 0)
		{
            if(distance < model._movement.speed.x*1.725f)
            {
                model.Avatar.SetAux((int)EAnimationAux.Cross1);
            }
        }
		else
		{
			SetFinalAnimation(model);

			model.FadeOut();
			if(model == _sprintModel)
				DOVirtual.DelayedCall(1.0f, _speedLinesParticles.Stop);
			float finalSpeed;
			// Victory runners scale the given speed by the avatar's speed curve. Others multiply
			// their current speed by the deceleration curve at the seconds since crossing, which
			// SetFinalAnimation records in SprintTime.
			if(model.Avatar.GetAux() == (int)EAnimationAux.Victory)
				finalSpeed = model.Avatar.GetSpeedCurve()*speed;
			else
				finalSpeed = model._movement.speed.x * _deceleration.Evaluate(Time.time - model.SprintTime);

            model._movement.speed.x = Mathf.Clamp( finalSpeed, 0, model._movement.speed.x);
        }
    }

	void SetFinalAnimation(PlayerModelSprint100m model)
	{
		// Runner names are the keys, so each runner is ranked once. The first finisher jumps after
		// 0.5 s, the second and third get one of two poses at random after 0.75 s, and later
		// finishers get LosePos at once.
		if(!finishedPlayers.Contains(model.name))
		{
			if(finishedPlayers.Count == 0)
			{
				DOVirtual.DelayedCall(0.5f, model.JumpWinning);
			}
			else if(finishedPlayers.Count < 3)
			{
				if(Random.Range(0.0f, 1.0f) > 0.5f)
				   DOVirtual.DelayedCall(0.75f, model.WinPos01);
				else
				   DOVirtual.DelayedCall(0.75f, model.WinPos02);
			}
			else
			{
				model.LosePos();
			}

			finishedPlayers.Add(model.name);
			model.SprintTime = Time.time;
		}
	}

    void UpdateOponents()
    {
        for (int i = 0; i < _opponentModels.Length; i++)
        {
            PlayerModelSprint100m opponentModel = _opponentModels[i];

			// Speeds IA
			float advance = (FIELD_SIZE - (_goal.position.x - opponentModel.transform.position.x)) / FIELD_SIZE;
			float factor = _opponentAcceleration.Evaluate(advance);
			opponentModel._movement.speed.x = _opponentSpeeds[i] * factor;

			// Maps 7.5 to 0 and 16 to 1, with 12 giving about 0.53. It is not clamped here, so
			// speeds outside that range give values below 0 or above 1.
			var speedNormalized = (opponentModel._movement.speed.x - 7.5f) / 8.5f;
            opponentModel.Avatar.Move(speedNormalized);
            
            opponentModel.ParticlesSpeed(speedNormalized);
			FinishSetup(opponentModel, _opponentSpeeds[i] * factor);
			opponentModel.Move();
        }
    }

    /// <summary>
    /// The recognizer is disabled here, so only the first tap during Play starts the run; taps
    /// before Play are ignored.
    /// </summary>
    void OnTap( TKTapRecognizer tap )
    {
        if (_gameState == GameState.Play)
        {
            _model.Avatar.SetAux((int)EAnimationAux.Run);
            _model._movement.speed.x = _initialSpeed;

            _playerStart = true;
            _rotation = true;

            _cameraRotationInitTime = Time.time;

            _tapRecognizer.enabled = false;

            _runPhase.StartRun();

            _powerBar.Show();
            _sprintModel.PlayRun();

            _speedLinesParticles.Play();
        }
    }

	protected  override void UpdateUI()
	{
		base.UpdateUI();
		
		if(_gameState != GameState.Play)
			return;

		// The check comes before the increment, so the game ends on the first frame after the
		// counter exceeds 15 s.
		if(_timeCounter > MAX_GAMETIME)
		{
			FinishGame();
			return;
		}
		_timeCounter += Time.deltaTime;

		_powerBar.UpdateBar (_runPhase.Values.normalizedSpeed);

        float normalizedSpeed = ((_model._movement.speed.x - 7.5f) / 8.5f);
        normalizedSpeed = Mathf.Clamp(normalizedSpeed, 0, 1.0f);

		// The thresholds leave a gap: the hint hides above 0.6, shows below 0.3, and keeps its
		// state in between, so it does not flicker.
		if (normalizedSpeed > 0.6f)
			_tapGesture.Hide ();
        else if (normalizedSpeed < 0.3f)
            _tapGesture.Show();
    }

    /// <summary>
    /// The countdown passes 1 or 2 here, and that value is used directly as the aux value for every
    /// runner.
    /// </summary>
    void ModifyRunnersPositionState(int position)
    {
        _model.Avatar.SetAux(position);

        for (int i = 0; i < _opponentModels.Length; i++)
        {
            _opponentModels[i].Avatar.SetAux(position);
        }
    }

    void LoadOponents()
    {
        // GetAvatars(4) must return at least as many avatars as there are opponent models, since
        // one is indexed per model.
        _opponentSpeeds.Shuffle();

        List<Transform> allAvatars = new List<Transform>(GM.Avatar.GetAvatars(4));
        allAvatars.Shuffle();
        for (int i = 0; i < _opponentModels.Length; i++)
        {
            PlayerModel player = _opponentModels[i];
            allAvatars[i].SetParent(player.transform, false);
            player.Reset();
            player.Avatar.SetGame(1);
        }
    }

	override protected void CountDown()
    {
        // The Three and Two ticks set the runners' starting stance, and the finish starts the
        // game, which fires the gun and records _startTime.
        _countDownState = new IntroState(this, 3);
        _countDownState.OnTick(IntroState.Tick.Three, () => ModifyRunnersPositionState(1));
        _countDownState.OnTick(IntroState.Tick.Two, () => ModifyRunnersPositionState(2));
        _countDownState.OnFinish(this.StartGame);
        _gameSM.SendState(_countDownState);
    }
	#endregion
}
