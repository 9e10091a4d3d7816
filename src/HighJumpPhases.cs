/*
 * Defines the states the high jump runs in order, each driving the shared HighJump object. The
 * run-up turns taps into speed, power-bar fill and particle rate and ends at a z position; a pause
 * then stops the avatar and starts the jump animation. Launch, reach and flop each slow time to a
 * tenth, wait up to two real seconds for a tap and score the dial, ending when the jump animation
 * reaches their trigger time. The flop picks the perfect or fail animation, the fall waits for it
 * to loop once, and the land phase reports game over.
 */
using UnityEngine;

public abstract class HighJumpPhase : IState
{
	protected HighJump _gameState;

	public abstract bool UpdateState();

	public HighJumpPhase(HighJump gameState)
	{
		_gameState = gameState;
	}

	public virtual void InitState() {}
	public virtual void FinishState() {}

	protected virtual void OnTap(TKTapRecognizer tapObject) {}
}

#region HighJumpPhases
public class HighJumpPhase_Runup : HighJumpPhase
{
	private PowerBarHUD _powerBar;
	private float _touchDelta;
	private float _finishStateTrigger_AvatarZ;

	public HighJumpPhase_Runup(HighJump gameState, float finishStateTrigger_AvatarZ)
		: base(gameState)
	{
		_finishStateTrigger_AvatarZ = finishStateTrigger_AvatarZ;
	}

	public override void InitState()
	{
		base.InitState();

		_gameState.RunPhase.StartRun();

		_gameState.PowerBar.Show();
		_gameState.PowerBar.UpdateBar(0f);

		_gameState.ModelAnimator.GoToRun();

		_gameState.DirtyParticles.Play();
		_gameState.SpeedLinesParticles.Play();
	}

	public override bool UpdateState()
	{
		UpdatePlayerMove();
		UpdateUI();

		// The phase ends on z, the run axis.
		return _gameState.AvatarPosition.z >= _finishStateTrigger_AvatarZ;
	}

	public override void FinishState()
	{
		_gameState.RunPhase.DisableTaps();

		// Score squares this percent, so a slower run-up lowers the result quadratically.
		_gameState.ReportRunupScore(_gameState.RunPhase.Values.normalizedSpeed * 100);

		_gameState.AvatarSpeed = Vector3.zero;

		_gameState.PowerBar.Lock(true);

		base.FinishState();
	}

	private void UpdatePlayerMove()
	{		
		// The current z speed is fed in and the result written back, so the run helper builds each
		// frame's speed from the last one.
		_gameState.RunPhase.UpdateRun(_gameState.AvatarSpeedZ);

		_gameState.AvatarSpeedZ = _gameState.RunPhase.Values.speed;
		_gameState.ModelAnimator.SetRunSpeed(_gameState.RunPhase.Values.normalizedSpeed);

		var emission = _gameState.SpeedLinesParticles.emission;
		ParticleSystem.MinMaxCurve rateOverTime = emission.rate;
		// The emission rate grows with run speed: a normalized speed of 0.6 gives 0.6 * 5 + 1 = 4.
		// The emission module is a handle, so writing rate back changes the particle system.
		float rate = _gameState.RunPhase.Values.normalizedSpeed * 5f + 1f;
		rateOverTime.constantMin = rate;
		rateOverTime.constantMax = rate;
		emission.rate = rateOverTime;
	}

	#region UpdateUI
	private void UpdateUI()
	{
		_gameState.PowerBar.UpdateBar(_gameState.RunPhase.Values.normalizedSpeed);
	}
	#endregion

	private float NormalisedAvatarXSpeed
	{
		// Maps a speed of 7.5 to 0 and 16 to 1; for example, 11.75 gives 0.5.
		get { return (_gameState.AvatarSpeedX - 7.5f) / (16f - 7.5f); }
	}

	private float NormalisedAvatarZSpeed
	{
		get { return (_gameState.AvatarSpeedZ - 7.5f) / (16f - 7.5f); }
	}
}

public class HighJumpTimedPhase : HighJumpPhase
{
	private const float MAX_WAIT_FOR_INPUT_TIME = 2f;
	private const float BULLET_TIME_FACTOR = 0.1f;

	/// <summary>
	/// Because this is static, all timed phases share one reference; each InitState fetches it
	/// again and resets its callbacks.
	/// </summary>
	private static TapMeterHUD _tapMeterHUD;
	private float _timeLeft;
	private float _score;
	private bool _interactionFinished;

	public HighJumpTimedPhase(HighJump gameState) : base(gameState)
	{
	}
		
	public override void InitState()
	{
		base.InitState();

		_timeLeft = MAX_WAIT_FOR_INPUT_TIME;

		_tapMeterHUD = Singleton<GameManager>.Instance.UI.GetHUD<TapMeterHUD>();
		_tapMeterHUD.SetCallbacks(EnterWindowZone, ExitWindowZone);

		_interactionFinished = false;

		_gameState.SetEnableFastTapRecognition(true);
		// Subscribed here and removed in FinishState, so only the running timed phase receives
		// fast taps.
		_gameState.OnFastTap += OnFastTap;

		EnterFreezeFrame();
	}
		
	public override bool UpdateState()
	{
		if (!_interactionFinished)
		{
			// deltaTime is scaled by the 0.1 time scale, so dividing by 0.1 counts real time. The
			// window lasts about 2 real seconds, for example 120 frames at 60 per second.
			_timeLeft -= Time.deltaTime / BULLET_TIME_FACTOR;

			if (_timeLeft < 0f)
			{
				_timeLeft = 0f;
			}

			_tapMeterHUD.UpdateMoveDial();

			// On timeout, the score is taken from the dial as it stands. After the window closes
			// this returns false, and the subclass's animation check ends the phase.
			if (_timeLeft == 0f)
			{
				ExitFreezeFrame();

				return true;
			}
		}

		return false;
	}
		
	public override void FinishState()
	{
		base.InitState();
		
		_tapMeterHUD.Hide();

		_gameState.OnFastTap -= OnFastTap;
		_gameState.SetEnableFastTapRecognition(false);

		Time.timeScale = 1f;
	}
		
	protected void OnFastTap()
	{
		// Once the window has closed, by a tap or the timeout, a tap leaves its score alone.
		if (!_interactionFinished)
		{
			ExitFreezeFrame();
		}
	}
		
	protected virtual void EnterFreezeFrame()
	{
		Time.timeScale = BULLET_TIME_FACTOR;

		_tapMeterHUD.Show();
		_tapMeterHUD.ShowBar(MAX_WAIT_FOR_INPUT_TIME);

		AudioController.Stop("Shared_RunLoop1");
	}
		
	protected virtual void ExitFreezeFrame()
	{
		_interactionFinished = true;
		// The score is fixed here once per phase; _interactionFinished keeps later taps or the
		// timeout from running this again.
		_score = _tapMeterHUD.NormalisedDialToTargetDistance * 10f;
		_tapMeterHUD.HideBar();

		Time.timeScale = 1f;

		_gameState._tapGesture.Hide();
	}
		
	protected float Score
	{
		get { return _score; }
	}
		
	private void EnterWindowZone()
	{
		_gameState._tapGesture.RestartAnimation();
		_gameState._tapGesture.Show();
	}

	private void ExitWindowZone()
	{
		_gameState._tapGesture.Hide();
	}
}

public class HighJumpPhase_PauseBeforeLaunch : HighJumpPhase
{
	private float _pauseFor;
	private float _pauseTimeLeft;
	private float _triggerAnimTime;

	public HighJumpPhase_PauseBeforeLaunch(HighJump gameState, float pauseFor, float triggerAnimTime) : base(gameState)
	{
		_pauseFor = pauseFor;
		_triggerAnimTime = triggerAnimTime;
	}
		
	public override void InitState()
	{
		base.InitState();

		_pauseTimeLeft = _pauseFor;

		_gameState.AvatarSpeedZ = 7.5f;
		_gameState.ModelAnimator.SetRunSpeed(0f);

		_gameState.StartCameraEndTravelling();

		_gameState._tapGesture.Hide();
	}
		
	public override bool UpdateState()
	{
		_pauseTimeLeft -= Time.deltaTime;

		bool pauseComplete = _pauseTimeLeft <= 0f;

		float jumpNormTime = _gameState.ModelAnimator.GetJumpNormTime();

		// The jump trigger is sent on each frame after the pause while the jump time reads below
		// zero. The phase ends once that time reaches the launch trigger of 0.15.
		if (pauseComplete && jumpNormTime < 0f)
		{
			_gameState.ModelAnimator.GoToJump();

			_gameState.AvatarSpeed = Vector3.zero;
		}

		return pauseComplete && jumpNormTime >= _triggerAnimTime;
	}
		
	public override void FinishState()
	{
		_gameState.PowerBar.Hide();
		_gameState.DirtyParticles.Stop();
		_gameState.SpeedLinesParticles.Stop();

		base.FinishState();
	}
}

public class HighJumpPhase_Launch : HighJumpTimedPhase
{
	private float _animTimeTrigger;

	public HighJumpPhase_Launch(HighJump gameState, float triggerEndPhaseAtModelAnimTime) : base(gameState)
	{
		_animTimeTrigger = triggerEndPhaseAtModelAnimTime;
	}
		
	public override void InitState()
	{
		base.InitState();
	}
		
	public override bool UpdateState()
	{
		// The base result is ignored; the phase ends on the jump animation time whether or not a
		// tap came, and reports whatever score the window left.
		base.UpdateState();

		bool phaseFinished = _gameState.ModelAnimator.GetJumpNormTime() >= _animTimeTrigger;

		if (phaseFinished)
		{
			_gameState.ReportLaunchScore(Score);
		}

		return phaseFinished;
	}
		
	public override void FinishState()
	{
		base.FinishState();
	}
}

public class HighJumpPhase_Reach : HighJumpTimedPhase
{
	private float _animTimeTrigger;

	public HighJumpPhase_Reach(HighJump gameState, float triggerEndPhaseAtModelAnimTime) : base(gameState)
	{
		_animTimeTrigger = triggerEndPhaseAtModelAnimTime;
	}
		
	public override void InitState()
	{
		base.InitState();
	}
		
	public override bool UpdateState()
	{
		base.UpdateState();

		bool phaseFinished = _gameState.ModelAnimator.GetJumpNormTime() >= _animTimeTrigger;

		if (phaseFinished)
		{
			_gameState.ReportReachScore(Score);
		}

		return phaseFinished;
	}
		
	public override void FinishState()
	{
		base.FinishState();
	}
}

public class HighJumpPhase_Flop : HighJumpTimedPhase
{
	private float _animTimeTrigger;

	public HighJumpPhase_Flop(HighJump gameState, float triggerEndPhaseAtModelAnimTime) : base(gameState)
	{
		_animTimeTrigger = triggerEndPhaseAtModelAnimTime;
	}
		
	public override void InitState()
	{
		base.InitState();
	}
		
	public override bool UpdateState()
	{
		base.UpdateState();

		bool mercyJumpFinished = _gameState.ModelAnimator.GetJumpNormTime() >= _animTimeTrigger;

		if (mercyJumpFinished)
		{
			// The flop score is reported before TriggerBarBehaviour and IsWon so both see the full
			// Score; below the threshold, the bar drops and the fail animation is chosen.
			_gameState.ReportFlopScore(Score);

			_gameState.TriggerBarBehaviour();

			if (_gameState.IsWon())
			{
				_gameState.ModelAnimator.GoToJumpPerfect();
			}
			else
			{
				_gameState.ModelAnimator.GoToJumpFail();
			}
		}
		
		return mercyJumpFinished;
	}
		
	public override void FinishState()
	{
		base.FinishState();
	}
}

public class HighJumpPhase_Fall : HighJumpPhase
{
	private float _animTimeTrigger;

	public HighJumpPhase_Fall(HighJump gameState, float animTimeNextStateTrigger)
		: base(gameState)
	{
		_animTimeTrigger = animTimeNextStateTrigger;
	}

	public override void InitState()
	{
		base.InitState();
	}

	public override bool UpdateState()
	{
		// Loop counts are compared with 1, so the phase ends once either the perfect or the fail
		// animation has played through.
		return _gameState.ModelAnimator.GetFlopPerfectLoopCount() >= _animTimeTrigger ||
			_gameState.ModelAnimator.GetJumpFailLoopCount() >= _animTimeTrigger;
	}

	public override void FinishState()
	{
		base.FinishState();
	}
}

public class HighJumpPhase_Land : HighJumpPhase
{
	public HighJumpPhase_Land(HighJump gameState)
		: base(gameState)
	{
	}

	public override void InitState()
	{
		base.InitState();
	}

	public override bool UpdateState()
	{
		return true;
	}

	public override void FinishState()
	{
		base.FinishState();
		
		// Land ends on its first update, and game over is reported only as it finishes.
		_gameState.ReportGameOver();
	}
}
#endregion
