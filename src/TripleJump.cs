/*
 * Runs a triple-jump minigame as a per-frame state machine: the runner speeds up from taps, slows
 * into near slow motion at the take-off line, and then makes three hops. Each hop opens a timed
 * tap window. The reaction time of each tap is stored by hop index and, together with the run
 * speed, gives the score. UpdateState moves _tripleState through run, jump and finishJump. OnTouch
 * closes each tap window, and a forced call with null stands in for a missed tap. The animator
 * controller follows the same sequence from take-off to landing, and its clip lengths turn elapsed
 * time into hop progress.
 */
using UnityEngine;

public class TripleJump : GameBase, IState
{
	/// <summary>
	/// Camera start pose; during the second half of the run-up the camera is blended from this pose
	/// toward the _next pose below.
	/// </summary>
	private Vector3 _initialCameraPosition = new Vector3(1.6f, 1.8f, -1.5f);
	private Vector3 _initialCameraRotation = new Vector3(24, 330, 0);
	private Vector3 _nextCameraPosition = new Vector3(5.0f, 1.0f, 0);
	private Vector3 _nextCameraRotation = new Vector3(0, 270, 0);

	private TripleJumpState _tripleState;
    private PowerBarHUD _powerBar;
    private EventTap _taps;
    private Tap _tapGesture;
    private ResultTextHUD _resultHUD;
    private TKAnyTouchRecognizer _touchRecognizer;

    /// <summary>
    /// Reaction time in seconds for each hop; a slot stays 0 for a missed or forced tap, and a zero
    /// slot also tells the jump branch that its window has not been handled yet.
    /// </summary>
    private float[] _reactionTimes;
    private float _gestureTime;

    private RunPhase _runPhase;


    private const float POWERBAR_MULTIPLIER = 1.5f;
    /// <summary>
    /// Seconds of the tap window; also used as the forced-input limit and for the Perfect, Good and
    /// valid thresholds in OnTouch.
    /// </summary>
    private const float REACTION_TIME = 2.0f;
    private const int JUMPS = 2;

    [SerializeField]
    private Transform _environment;

    [SerializeField]
    private Transform _startLine;

    [SerializeField]
    private ParticleSystem _dirtyParticles;

    [SerializeField]
    private ParticleSystem _speedLinesParticles;

    [SerializeField]
    private ParticleSystem _landParticles;


    private int _hopIndex;
    private bool _tapOn;
    private float _jumpTime;

    private float[] jumpTimes = new float[3] { 0.2f, 0.78f, 0.45f }; //START TIME for gesture in given percentage(0,1)
    private float SCALE_FACTOR = 0.1f;
    /// <summary>
    /// Set false at take-off and after each tap; while it is false and the hop has no stored time,
    /// the jump branch waits to open the next tap window.
    /// </summary>
    private bool _jumpStarted = true;

    private float _score;
    private bool _landSoundPlayed;

    private TripleJumpAnimatorController _tripleJumpController;

    private enum TripleJumpState
    {
        none,
        run,
        jump,
        finishJump
    }

    public override string GetName()
    {
        return LM.game.triplejump.title;
    }

    public override string GetTutorial()
    {
        return LM.game.triplejump.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.triplejump.tip;
    }

    public override System.Type[] GetTutorialHUDS()
    {
        return new System.Type[] { typeof(TapTutorialHUD), typeof(TimedTapTutorialHUD) };
    }

    public override float GetScore()
    {
        // The score is computed once and cached; if every reaction time is 0 the result is 0, so
        // it is computed again on each call.
        if (_score <= 0)
        {
            float totalShootTime = 0;
            for (int i = 0; i < _reactionTimes.Length; i++)
            {
                totalShootTime += _reactionTimes[i];
            }
            // Example: normalizedSpeed 0.8 and reaction times adding up to 5.4 give 80 × 5.4 ×
            // 2.55 = 1101.6.
            _score = (_runPhase.Values.normalizedSpeed * 100f) * totalShootTime * 2.55f;
        }
        return _score;
    }

    public override void InitState()
    {
        base.InitState();

        _score = 0;

        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        _resultHUD.Hide();
        _resultHUD.SetTimeOut(0.35f, 0.5f, 0.5f);

        _powerBar = UI.GetHUD<PowerBarHUD>();
        _taps = UI.GetHUD<GesturesHUD>().GetGesture<EventTap>();
        _taps.SetTimeOut(REACTION_TIME);

        _tapGesture = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();

        GM.LoadEnviroment(Enviroments.Stadium, _environment);

        AudioController.Play("UI_AmbianceLoop_Stadium").FadeIn(0.5f);

        _hopIndex = 0;
        _jumpTime = 0;
        _gestureTime = 0;
        _tapOn = false;
        _landSoundPlayed = false;

        _runPhase = new RunPhase();
        _runPhase.SetTapMultiplier(POWERBAR_MULTIPLIER);

        _tripleJumpController = new TripleJumpAnimatorController();
        _tripleJumpController.Initialize(_model.Avatar);

        // Full-screen touch recognizer, kept disabled until the first tap window opens; OnTouch
        // ignores touches while _tapOn is false.
        _touchRecognizer = new TKAnyTouchRecognizer(new TKRect(0, 0, Screen.width, Screen.height));
        _touchRecognizer.onEnteredEvent += this.OnTouch;
        _touchRecognizer.enabled = false;
        TouchKit.addGestureRecognizer(_touchRecognizer);

        // One slot per hop: JUMPS is 2, so this holds three reaction times, indexed by _hopIndex
        // 0..2.
        _reactionTimes = new float[JUMPS+1];

        CountDown();
    }

    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
            if (_tripleState == TripleJumpState.run)
            {
                var em = _speedLinesParticles.emission;
                var curve = em.rate;
                // Speed lines scale with run speed: normalizedSpeed 0.6 gives an emission rate of
                // 4, and a standstill gives 1.
                var rateMulti = _runPhase.Values.normalizedSpeed * 5.0f + 1.0f;
                curve.constantMin = rateMulti;
                curve.constantMax = rateMulti;
                em.rate = curve;

                var halfPosition = _startLine.localPosition.x / 2.0f;

                // At 99% of the start line the run phase ends. The power bar lock is what makes
                // this block run once, because Locked is true on every later frame.
                if (_model.transform.localPosition.x >= _startLine.localPosition.x * 0.99f)
                {
                    if (!_powerBar.Locked)
                    {
                        _powerBar.Lock(true);
                        _runPhase.DisableTaps();
                        Time.timeScale = SCALE_FACTOR;
						_jumpStarted = false;
                        _tapGesture.Hide();
                    }

                    // Actual take-off: the animator moves from Move to JumpState01, and _jumpTime
                    // marks the start of hop 0.
                    if (_model.transform.localPosition.x >= _startLine.localPosition.x)
                    {
                        _tripleJumpController.GoToNextState();
                        _model._movement.speed.x = 7.5f;
                        AudioController.Stop("Shared_RunLoop2");

                        _tripleState = TripleJumpState.jump;
                        _jumpTime = Time.time;
                        _dirtyParticles.Stop();
                        _speedLinesParticles.Stop();
                    }
                }
                else
                {
                    _runPhase.UpdateRun(_model._movement.speed.x);
                }

                // Example: with the start line at x = 20, halfPosition is 10, and the runner at x
                // = 15 gives t = 0.5. Vector3.Lerp clamps t, so the pose stays at the end values
                // past the line.
                if (_model.transform.localPosition.x > halfPosition)
                {
                    var time = (_model.transform.localPosition.x - halfPosition) / halfPosition;
                    _cameraModel.transform.localPosition = Vector3.Lerp(_initialCameraPosition, _nextCameraPosition, time);
                    _cameraModel.transform.localEulerAngles = Vector3.Lerp(_initialCameraRotation, _nextCameraRotation, time);
                }

                _model.Avatar.Move(_runPhase.Values.normalizedSpeed);
                _model._movement.speed.x = _runPhase.Values.speed;
            }
            else if (_tripleState == TripleJumpState.jump)
            {
                
                // Progress through the current hop clip as a fraction of its length, compared
                // against jumpTimes to decide when the tap window opens.
                float time = Time.time - _jumpTime;
                time /= _tripleJumpController.times[_hopIndex];

                 _model._movement.speed.x = 7.5f;
				
				if(_hopIndex != 0)
				{
					 _model._movement.speed.x += _runPhase.Values.normalizedSpeed * 2.0f;
				}
				
				if(!_jumpStarted && _reactionTimes[_hopIndex] <= 0.0f)
				{
					// Opens the tap window: slow motion, the tap prompt replaces the power bar,
					// and _gestureTime marks the window start.
					if (time >= jumpTimes[_hopIndex])
					{
						_jumpStarted = true;

						Time.timeScale = SCALE_FACTOR;
						_powerBar.Hide();
						_taps.Show();
						
						_gestureTime = Time.time;
						_tapOn = true;
						_touchRecognizer.enabled = true;
					}
				}
				
				else
				{
					// Time.time runs at the reduced scale, so dividing by SCALE_FACTOR turns
					// elapsed game time into seconds: 0.2 game seconds at 0.1 equals
					// REACTION_TIME. This branch runs while a window is open and also after a tap
					// has filled the slot, and the hop advances either way.
					float gestureTime = (Time.time - _gestureTime) / SCALE_FACTOR;
					if (gestureTime >= REACTION_TIME) // Force input
					{
						if (_hopIndex != 0)
						{
							_jumpTime = Time.time;
						}
	
						// Must come after a real tap was stored: OnTouch writes
						// _reactionTimes[_hopIndex] with the index it sees, so this order decides
						// which slot a late forced call fills.
						_hopIndex++;
						
						if(_tapOn) OnTouch(null);

						// Three hops fill _reactionTimes[0..2], so reaching 3 ends the jump phase
						// before any array is read out of range.
						if (_hopIndex == 3)
						{
							_tripleState = TripleJumpState.finishJump;
						}
					}
				}
            }
            else if (_tripleState == TripleJumpState.finishJump)
            {
                var currentState = _tripleJumpController.GetCurrentState();

                // Waits for the avatar to be in the landing clip. normalizedTime 0.05 triggers the
                // landing effects once, and 1.0 ends the game.
                if (currentState.shortNameHash == _tripleJumpController.LandStateHash)
                {
                    _model._movement.speed.x = 0;

                    if (currentState.normalizedTime >= 0.05f && !_landSoundPlayed)
                    {
                        AudioController.Play("Shared_JumpLand");
                        _landParticles.Emit(10);
                        _landSoundPlayed = true;
                    }

                    if (currentState.normalizedTime >= 1.0f)
                    {
                        _tripleState = TripleJumpState.none;
                        if (GetScore() >= WIN_TRESHOLD)
                            _tripleJumpController.GoToWin();
                        else
                            _tripleJumpController.GoToLose();

                        FinishGame();
                    }
                }
            }
        }

        return base.UpdateState();
    }

    public override void FinishState()
    {
        // Detaches OnTouch so the recognizer no longer calls into this game after it ends.
        _touchRecognizer.onEnteredEvent -= this.OnTouch;
        base.FinishState();
    }

    private void OnTouch(TKAnyTouchRecognizer touch)
    {
		// With _tapOn false the call does nothing, so a touch and a forced call in the same window
		// are not both counted.
		if(_tapOn)
		{
	        bool valid = false;
	        if (touch != null)
	        {
	            // Dividing by the current timeScale converts slowed game time into seconds.
	            // Example: 0.16 game seconds at 0.1 gives 1.6 s, which is valid (within 0.5 of 2)
	            // and rated Good (under 1.8).
	            float timeSpent = (Time.time - _gestureTime) / Time.timeScale;
	            _reactionTimes[_hopIndex] = timeSpent;
	            if (REACTION_TIME - timeSpent <= 0.5f)
	            {
	                valid = true;
	            }
	
	            if (timeSpent >= REACTION_TIME - 0.2f)
	            {
	                _resultHUD.ShowResult(ResultTextHUD.Result.Perfect, true);
	            }
	
	            else if (timeSpent >= 0.5f)
	            {
	                _resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
	            }
	
	            else
	            {
	                _resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
	            }
	        }
	        else
	        {
	            _resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
	        }
	
	        _taps.Hide(valid);
	        _tapOn = false;
			
			// Closing the window restores normal speed and rearms the wait for the next hop's
			// window.
			Time.timeScale = 1;
			_jumpStarted = false;
			AudioController.Play("Shared_Jump");
		}
    }

    private void NextJumpState()
    {
        _hopIndex++;
        _jumpTime = Time.time;
        _tripleJumpController.GoToNextState();
    }

    protected override void UpdateUI()
    {
        base.UpdateUI();
        // Updates the bar only during the run and until it locks at take-off. Between 0.3 and 0.6
        // the tap prompt keeps its current visibility, so it does not flicker around a single
        // threshold.
        if (_tripleState == TripleJumpState.run && !_powerBar.Locked)
        {
            _powerBar.UpdateBar(_runPhase.Values.normalizedSpeed);
            if (_runPhase.Values.normalizedSpeed > 0.6f)
            {
                _tapGesture.Hide();
            }

            else if (_runPhase.Values.normalizedSpeed < 0.3f)
            {
                _tapGesture.Show();
            }
        }
    }

    protected override void StartGame()
    {
        base.StartGame();
        _dirtyParticles.Play();
        _speedLinesParticles.Play();
        AudioController.Play("Shared_RunLoop2", _model.transform);
        _tapGesture.SetSpeed(0.1f);
        _tapGesture.Init();
        _tapGesture.Hide();
        _runPhase.StartRun();
        _powerBar.Show();
        _tripleJumpController.GoToNextState();
        _tripleState = TripleJumpState.run;
    }
}
