/*
 * Runs the high jump mini-game. InitState loads the stadium, places the camera and builds the
 * animator, run helper and HUD references, and StartGame queues seven phase states that read and
 * write this object's speed, animator, particles and scores. Each UpdateState frame bends the
 * avatar's x along the run curve, steps the phase machine and the game machine, and checks for a
 * win while in Play. It then moves the model and turns it along the curve. The phases report a
 * run-up percent and three tap scores through the Report methods, and Score, IsWon,
 * TriggerBarBehaviour and FinishGame read them.
 */
using UnityEngine;
using System;

public class HighJump : SequentialPhasesGameBase
{
	/// <summary>
	/// Normalized jump-animation times handed to the phases in CreateAndAddHighJumpStates; each
	/// phase ends when the animation reaches its value, so the values must keep rising from launch
	/// to fall.
	/// </summary>
	private const float START_LAUNCH_ANIM_TIME_TRIGGER = 0.15f;
	private const float START_REACH_ANIM_TIME_TRIGGER = 0.30f;
	private const float START_FLOP_ANIM_TIME_TRIGGER = 0.445f;
	private const float START_FALL_ANIM_TIME_TRIGGER = 0.55f;
	private const float START_LAND_ANIM_TIME_TRIGGER = 1f;

	private const float SCORE_THRESHOLD_GOLD = 1000f;
	private const float SCORE_THRESHOLD_SILVER = 600f;

	[SerializeField] private Vector3[] _runWaypoints;

	[SerializeField] private Transform _environment;

	[SerializeField] private ParticleSystem _dirtyParticles;

	[SerializeField] private ParticleSystem _speedLinesParticles;

	[SerializeField] private JumpingBar _jumpingBar;

	private HighJumpAnimatorController _modelAnimator;

	/// <summary>
	/// Raised by FinishGame with the sum of the three tap scores, not with Score.
	/// </summary>
	public static event Action<float> PrecissionResult;
	
	[HideInInspector] public Tap _tapGesture;

	private PowerBarHUD _powerBar;

	private RunPhase _runPhase;

	private Vector3 _initialCharacterPosition;
	private Vector3 _previousCharacterPosition;

	private float _runupPowerBarPercent;

	private float _launchPhaseScore;
	private float _reachPhaseScore;
	private float _flopPhaseScore;

	private bool landRotationChecked;

	private bool _landSoundPlayed;

	protected void OnPrecissionResult(float value)
	{
		if (PrecissionResult != null)
		{
			PrecissionResult(value);
		}
	}

	public HighJumpAnimatorController ModelAnimator { get { return _modelAnimator; } }

	public ParticleSystem DirtyParticles { get { return _dirtyParticles; } }

	public ParticleSystem SpeedLinesParticles { get { return _speedLinesParticles; }	}	

	public PowerBarHUD PowerBar { get { return _powerBar; } }

	public RunPhase RunPhase { get { return _runPhase; } }

	#region Overrided Methods
	public override string GetName()
	{
		return LM.game.highjump.title;
	}

	public override string GetTutorial()
	{
		return LM.game.highjump.tutorial;
	}

	public override string GetTip()
	{
		return LM.game.highjump.tip;
	}

	public override Type[] GetTutorialHUDS()
	{
		return new Type[] {typeof(TapTutorialHUD), typeof(NotchesTutorialHUD) };
	}

	public override void InitState()
	{
		base.InitState();

		GM.LoadEnviroment(Enviroments.Stadium, _environment);

		AudioController.Play("UI_AmbianceLoop_Stadium").FadeIn(0.5f);

		// The camera is placed from the model's start position before SetPositions and following
		// begin, so the follow starts from that pose.
		_cameraModel.transform.localPosition = _model.transform.localPosition + RunPhase.CAM_POS_OFFSET;
		_cameraModel.transform.localRotation = Quaternion.Euler(RunPhase.CAM_ROT_EULER);
		_cameraFollowObject.SetPositions();
		_cameraFollowObject.IsFollowing = true;

		_jumpingBar.Reset();
		
		_modelAnimator = new HighJumpAnimatorController();
		_modelAnimator.Initialize(_model.Avatar);

		_runPhase = new RunPhase();

		_initialCharacterPosition = _model.transform.localPosition;

		CountDown();

		_powerBar = UI.GetHUD<PowerBarHUD>();

		_tapGesture = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();
		_tapGesture.Hide();

		// _landSoundPlayed is cleared only here, so the two landing checks in UpdateState together
		// play at most one sound per game.
		landRotationChecked = false;
		_landSoundPlayed = false;
	}

	public override bool UpdateState()
	{
		UpdateCameraPath();

		UpdateCharactersX();

		// SequentialStateMachine update for the mini-games phases:
		_sequentialStateMachine.Update();

		// Game state machine update:
		_gameSM.Update();
		if (_gameState == GameState.Play) {
			if (CheckWinningConditions())
				FinishGame();

			UpdateUI();
		}

		_model.Move();
		UpdateRotationsToMatchRunCurve();

		// AvatarVelocity subtracts this from the next frame's position, giving a per-frame step
		// that is not divided by deltaTime.
		_previousCharacterPosition = AvatarPosition;

		AnimatorStateInfo animatorStateInfo = _modelAnimator.GetCurrentState();
		// These checks run every frame while the window holds; the sound plays on the first of
		// those frames only.
		if (animatorStateInfo.shortNameHash == _modelAnimator.FlopFail && animatorStateInfo.normalizedTime >= 0.18f && animatorStateInfo.normalizedTime < 1f && !_landSoundPlayed)
		{
			AudioController.Play("Shared_LandOnBed");
			_landSoundPlayed = true;
		}

		if (animatorStateInfo.shortNameHash == _modelAnimator.FlopPerfect && animatorStateInfo.normalizedTime >= 0.53f && animatorStateInfo.normalizedTime < 1f && !_landSoundPlayed)
		{
			AudioController.Play("Shared_LandOnBed");
			_landSoundPlayed = true;
		}

		return _gameState == GameState.EndGame;
	}

	public override void FinishState()
	{
		_runPhase.DisableTaps();
		_powerBar.Hide();

		_tapGesture.Hide();

		_jumpingBar.Reset();

		// Super method
		base.FinishState();
	}
	#endregion

	#region Game Flow
	protected override void StartGame()
	{
		base.StartGame();

		AudioController.Play("Shared_RunLoop1");

		_tapGesture.SetSpeed(0.1f);
		_tapGesture.Init();

		CreateAndAddHighJumpStates();
	}

	protected override void FinishGame()
	{
		base.FinishGame();

		if (Score >= WIN_TRESHOLD)
		{
			_modelAnimator.GoToWin();
		}

		OnPrecissionResult(_launchPhaseScore + _reachPhaseScore + _flopPhaseScore);

		UI.GetHUD<PowerBarHUD>().Hide();
	}
	#endregion

	public bool IsWon()
	{
		if (Score < WIN_TRESHOLD)
		{
			return false;
		}

		return true;
	}

	public override float GetScore()
	{
		return Score;
	}

	/// <summary>
	/// Squares both the run-up percent and the summed tap scores. A run-up of 80 with a total of 24
	/// gives 6400 * (576 / 9 = 64) * 0.0015 = 614.4. A run-up of 100 with three scores of 10 gives
	/// 10000 * 100 * 0.0015 = 1500. Any zero factor makes the score zero.
	/// </summary>
	private float Score
	{
		get 
		{
			float distanceScore = _launchPhaseScore + _reachPhaseScore + _flopPhaseScore;

			return _runupPowerBarPercent * _runupPowerBarPercent * (distanceScore * distanceScore / 9f) * 0.0015f;
		}
	}

	/// <summary>
	/// Until z passes waypoint 1's z plus 7.5, t runs from 0 at the start z to 1 at that limit. x
	/// is then taken from Utils.QuadraticBezierCurve over the start x, waypoint 1's x and waypoint
	/// 0's x. With a start z of 0 and waypoint 1 at z 20, the limit is 27.5, and z 13.75 gives t =
	/// 0.5. Past the limit, x is left as it is.
	/// </summary>
	private void UpdateCharactersX()
	{
		float triggerX = _runWaypoints[1].z + 7.5f;
		if (AvatarPosition.z < triggerX)
		{
			float t = (AvatarPosition.z - _initialCharacterPosition.z) / (triggerX - _initialCharacterPosition.z);
			float x = Utils.QuadraticBezierCurve(_initialCharacterPosition.x, _runWaypoints[1].x, _runWaypoints[0].x, t);
			Vector3 position = AvatarPosition;
			position.x = x;
			AvatarPosition = position;
		}		
		else
		{
			if (!landRotationChecked)
			{
				landRotationChecked = true;
			}
		}
	}

	/// <summary>
	/// Adds the seven phases in run order; the pause lasts 1 second, and the fall ends after one
	/// loop of a landing animation.
	/// </summary>
	private void CreateAndAddHighJumpStates()
	{
		// RunupState
		HighJumpPhase runupState = new HighJumpPhase_Runup(this, _runWaypoints[1].z);
		AddNewStateToSequentialSM(runupState);

		// PauseBeforeJump state
		HighJumpPhase pauseState = new HighJumpPhase_PauseBeforeLaunch(this, 1.00f, START_LAUNCH_ANIM_TIME_TRIGGER);
		AddNewStateToSequentialSM(pauseState);

		// LaunchState
		HighJumpPhase launchState = new HighJumpPhase_Launch(this, START_REACH_ANIM_TIME_TRIGGER);
		AddNewStateToSequentialSM(launchState);

		// ReachState
		HighJumpPhase reachState = new HighJumpPhase_Reach(this, START_FLOP_ANIM_TIME_TRIGGER);
		AddNewStateToSequentialSM(reachState);

		// FlopState
		HighJumpPhase flopState = new HighJumpPhase_Flop(this, START_FALL_ANIM_TIME_TRIGGER);
		AddNewStateToSequentialSM(flopState);
		
		// FallState
		HighJumpPhase fallState = new HighJumpPhase_Fall(this, 1f);
		AddNewStateToSequentialSM(fallState);
				
		// LandState
		HighJumpPhase landState = new HighJumpPhase_Land(this);
		AddNewStateToSequentialSM(landState);
	}

	/// <summary>
	/// Between z 0.1 and the same limit used for x, the avatar faces from its start point towards
	/// its current position; outside that range its rotation is left alone.
	/// </summary>
	public void UpdateRotationsToMatchRunCurve()
	{
		if (AvatarPosition.z > 0.1f)
		{
			float characterTriggerXtoRotate = _runWaypoints[1].z + 7.5f;
			if (AvatarPosition.z < characterTriggerXtoRotate)
			{
				AvatarRotation = Quaternion.LookRotation(AvatarPosition - _initialCharacterPosition);
			}
		}
	}

	/// <summary>
	/// The flop phase calls this after reporting its score, so Score here already holds all three
	/// tap scores.
	/// </summary>
	public void TriggerBarBehaviour()
	{
		if (Score < WIN_TRESHOLD)
		{
			_jumpingBar.Fall();
		}
	}

	public Vector3 AvatarVelocity
	{
		get { return AvatarPosition - _previousCharacterPosition; }
	}

	/// <summary>
	/// The run-up phase passes normalized speed times 100.
	/// </summary>
	public void ReportRunupScore(float value)
	{
		_runupPowerBarPercent = value;
	}

	public void ReportLaunchScore(float value)
	{
		_launchPhaseScore = value;
	}

	public void ReportReachScore(float value)
	{
		_reachPhaseScore = value;
	}

	public void ReportFlopScore(float value)
	{
		_flopPhaseScore = value;
	}
}
