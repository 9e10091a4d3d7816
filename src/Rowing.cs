/*
 * Runs a canoe race in which the player rows by dragging one finger in each half of the screen,
 * while opponent canoes travel at fixed speeds. Touch callbacks turn each finger's travel into
 * stroke totals and raise a power value. During play, UpdateState turns those totals into the
 * stroke animation, drains power and maps it onto the player's speed, and it advances opponents
 * through a timed Row/Retract cycle. Every canoe moves each frame, and the order in which canoes
 * cross the finish decides who wins. The player's elapsed time at crossing becomes the score.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Rowing : GameBase
{
    /// <summary>
    /// Used for both the player and every opponent; Win and Loose are assigned when a canoe crosses
    /// the finish.
    /// </summary>
    enum RowingState { Idle, Row, Retract, Win, Loose };

    /// <summary>
    /// Power lost per second. SetPlayerState also uses this value as the stroke-progress threshold
    /// below which a new stroke keeps full power gain.
    /// </summary>
    private const float POWERBAR_DRAIN = 0.1f;
    /// <summary>
    /// Swipe speed, in full strokes per second, at which a single move event would add 1.0 to
    /// power; see ComputePowerIncrease.
    /// </summary>
    private const float MAX_SWIPE_SPEED = 500.0f;
    /// <summary>
    /// Opponents row for this many seconds per stroke. The player's Row update uses the same value
    /// as the upper stroke-progress limit for row particles.
    /// </summary>
    private const float ROW_TIME = 0.8f;
    private const float RETRACT_TIME = 0.6f;
    /// <summary>
    /// Retract rewinds the stroke totals at 1200 pixels per second on a 768-pixel-tall screen,
    /// scaled by Screen.height. Because a full stroke is also a fixed 0.6 of the height, a full
    /// stroke always rewinds in 0.6 / (1200 / 768) = 0.384 s.
    /// </summary>
    private const float RETRACT_SPEED = 1200f;
    private const float REFERENCE_HEIGHT = 768.0f;
    /// <summary>
    /// Speed units per second taken off a canoe once it is past the finish and its speed is still
    /// positive.
    /// </summary>
    private const float FINISH_DECCELERATION = 20.0f;

    private int nOpponents
    {
        get { return _opponentCanoes.Length; }
    }

    /// <summary>
    /// Course length, taken as the finish point's absolute x; the speed formulas divide it by times
    /// in seconds.
    /// </summary>
    private float _distance
    {
        get { return Mathf.Abs(_finishPoint.localPosition.x); }
    }

    /// <summary>
    /// Race times in seconds for the opponents, shuffled at each start. StartGame reads one entry
    /// per opponent canoe, so this array needs at least as many entries as there are canoes.
    /// </summary>
    private float[] _opponentTimes = new float[] { 8f, 9.5f, 11f, 12f };
    private float[] _opponentSpeeds;
    /// <summary>
    /// Set in InitState: MAX_TOUCH_DISPLACEMENT is the pixel travel of a full stroke (60% of screen
    /// height), and MIN_SPEED and MAX_SPEED are the player's speeds at zero and full power.
    /// </summary>
    private float MAX_TOUCH_DISPLACEMENT;
    private float MIN_SPEED;
    private float MAX_SPEED;
    /// <summary>
    /// Scales power gain during a stroke; it is set each time a stroke begins in SetPlayerState.
    /// </summary>
    private float _speedMultiplyer = 1f;

    [SerializeField]
    private GameObject _trailParticles;
    [SerializeField]
    private Transform _environment = null;
    [SerializeField]
    private RowingCanoe _playerCanoe = null;
    [SerializeField]
    private RowingCanoe[] _opponentCanoes = null;
    [SerializeField]
    private Transform _finishPoint = null;

    private TKAnyTouchRecognizer _leftSwipeRecognizer;
    private TKAnyTouchRecognizer _rightSwipeRecognizer;
    private PowerBarHUD _powerBar;
    private RowingHUD _rowingHUD;

    /// <summary>
    /// Whether each screen half currently has a finger counted. Both must be true to start a
    /// stroke, and entering Retract clears both.
    /// </summary>
    private bool _leftTouchDown;
    private bool _rightTouchDown;
    private float _power;

    private RowingState _playerState;
    private RowingState[] _opponentsState;
    /// <summary>
    /// Seconds each opponent has spent in its current state; SetOpponentState resets it to 0.
    /// </summary>
    private float[] _opponentsTimer;
    /// <summary>
    /// Elapsed seconds when the player crossed the finish, or -1 until then.
    /// </summary>
    private float _playerTime;
    /// <summary>
    /// Canoes in crossing order; its count right after a canoe is added decides Win or Loose.
    /// </summary>
    private List<RowingCanoe> _finished;
    /// <summary>
    /// Last touch y and its Time.time for each half, used to turn each move event into a
    /// displacement and a speed.
    /// </summary>
    private float _leftTouchPosition;
    private float _rightTouchPosition;
    private float _leftTime;
    private float _rightTime;

    /// <summary>
    /// Pixels of y-decreasing travel in the current stroke for each half, clamped to
    /// MAX_TOUCH_DISPLACEMENT. Their mean divided by MAX_TOUCH_DISPLACEMENT is the stroke progress,
    /// from 0 to 1.
    /// </summary>
    private float _totalLeftTouch;
    private float _totalRightTouch;

    public override string GetName()
    {
        return LM.game.rowing.title;
    }

    public override string GetTutorial()
    {
        return LM.game.rowing.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.rowing.tip;
    }

    public override Type[] GetTutorialHUDS()
    {
        return new Type[] { typeof(SwipeDownDoubleTutorialHUD) };
    }

    public override void InitState()
    {
        base.InitState();

        _trailParticles.SetActive(false);

        GM.LoadEnviroment(Enviroments.Beach, _environment);
        AudioController.Play("UI_AmbianceLoop_Beach").FadeIn(0.5f);

        // SetupAvatars must run before the opponent loop below. SetOpponentState drives the rower
        // animators, and RowingCanoe.Initialize is what creates them.
        SetupInput();
        SetupAvatars();

        _powerBar = UI.GetHUD<PowerBarHUD>();
        _powerBar.UpdateBar(0f);
        _power = 0f;
        _totalLeftTouch = 0f;
        _totalRightTouch = 0f;

        // Both arrays are allocated before SetOpponentState runs, because it writes into them by
        // index.
        _opponentsTimer = new float[nOpponents];
        _opponentsState = new RowingState[nOpponents];
        for (int i = 0; i < nOpponents; i++)
        {
            _opponentsTimer[i] = 0f;
            SetOpponentState(i, RowingState.Idle);
        }

        // MIN_SPEED covers the course in exactly GameTimeout seconds and MAX_SPEED covers it in 6
        // s. For example, a distance of 120 and a GameTimeout of 20 give 6 and 20 units per
        // second.
        MIN_SPEED = _distance / GameTimeout;
        MAX_SPEED = _distance / 6f;
        MAX_TOUCH_DISPLACEMENT = Screen.height * 0.6f;

        _finished = new List<RowingCanoe>();
        // -1 marks the player as not finished, which GetScore turns into 0.
        _playerTime = -1f;

        _rowingHUD = UI.GetHUD<RowingHUD>();
        _rowingHUD.Hide();
        
        SetPlayerState(RowingState.Idle);
        CountDown();
    }

    public override void FinishState()
    {
        _trailParticles.SetActive(false);

        base.FinishState();
    }

    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
            UpdatePlayer();
            UpdateOpponents();
        }
        // While idle, the pose is held on the first row frame every frame, whatever the game
        // state.
        if (_playerState == RowingState.Idle)
        {
            _playerCanoe.SetRowFrame(0f);
        }
        // Canoes keep moving outside of play too, so finished canoes glide on while slowing down.
        MoveCanoes();
       return base.UpdateState();
    }

    public override float GetScore()
    {
        if (_playerTime < 0f)
        {
            return 0f;
        }
        else
        {
            // Score falls with the cube of the finish time and is capped at 1500. A time of 8 s
            // gives 400000 / 512 = 781.25, 10 s gives 400, and any time under about 6.44 s reaches
            // the cap.
            return Mathf.Clamp(400000f / (_playerTime * _playerTime * _playerTime), 0f, 1500f);
        }
    }

    protected override void FinishGame()
    {
        _powerBar.Hide();
        _rowingHUD.Hide();
        
        base.FinishGame();
    }

    protected override void StartGame()
    {
        _trailParticles.SetActive(true);

        _powerBar.Show();
        _rowingHUD.Show();
        
        // Each opponent gets a different race time each game. Setting speed = distance / time
        // makes opponent i reach the finish in _opponentTimes[i] seconds, since the slowdown only
        // starts past the line.
        Utils.Shuffle(_opponentTimes);

        _opponentSpeeds = new float[nOpponents];

        for (int i = 0; i < _opponentSpeeds.Length; i++)
        {
            _opponentSpeeds[i] = _distance / _opponentTimes[i];
            _opponentCanoes[i].SetSpeed(_opponentSpeeds[i]);
            SetOpponentState(i, RowingState.Row);
        }

        base.StartGame();
    }

    private void MoveCanoes()
    {
        // Past the finish, a moving canoe loses 20 units/s of speed every second. While play is
        // on, UpdatePlayer resets the player's speed each frame before this runs, so the player's
        // slowdown only builds up on frames without UpdatePlayer.
        if (_playerCanoe.transform.localPosition.x < _finishPoint.localPosition.x && _playerCanoe.speed > 0)
        {
            _playerCanoe.SetSpeed(_playerCanoe.speed - FINISH_DECCELERATION * Time.deltaTime);
        }

        _playerCanoe.Move();

        for (int i = 0; i < nOpponents; i++)
        {
            if (_opponentCanoes[i].transform.localPosition.x < _finishPoint.localPosition.x && _opponentCanoes[i].speed > 0)
            {
                _opponentCanoes[i].SetSpeed(_opponentCanoes[i].speed - FINISH_DECCELERATION * Time.deltaTime);
            }

            _opponentCanoes[i].Move();
        }
    }

	/// <summary>
	/// Stroke progress is the mean of both halves' totals as a fraction of a full stroke. For
	/// example, 300 px and 180 px with a 480 px full stroke give 240 / 480 = 0.5.
	/// </summary>
	private float ComputeAnimationFactor()
	{
		float averageTouch = (_totalLeftTouch + _totalRightTouch) * 0.5f;
		return averageTouch / MAX_TOUCH_DISPLACEMENT;
	}

	/// <summary>
	/// Sets both totals to their mean so the two halves move as one. It is called on entering Row
	/// and on entering Retract.
	/// </summary>
	private void ComputeRetractFactor()
	{
		float newTotal = (_totalLeftTouch + _totalRightTouch) * 0.5f;
		_totalLeftTouch = newTotal;
		_totalRightTouch = newTotal;
	}

    private void UpdatePlayer()
    {
        if (_playerState == RowingState.Row)
        {
            // The stroke animation follows finger travel rather than time, so a stroke only
            // advances while the fingers move.
            float strokeProgress = ComputeAnimationFactor();
            _playerCanoe.SetRowFrame(strokeProgress);

            // The splash plays only while progress is between 0.3 and 0.35. Row particles and
            // paddle sound run from 0.3 to 0.8, and AudioOn stops the sound from restarting every
            // frame inside that window.
            if (strokeProgress > 0.3f && strokeProgress < 0.35f)
            {
                _playerCanoe.PlaySplashParticles();
            }

            if (strokeProgress > 0.3f && strokeProgress < ROW_TIME)
            {
                _playerCanoe.PlayRowParticles();

                if (!_playerCanoe.AudioOn)
                {
                    AudioController.Play("Shared_PadleInWater", _playerCanoe.transform);
                    AudioController.Play("Shared_PadleInWater", _playerCanoe.transform);
                    _playerCanoe.AudioOn = true;
                }
            }
            else
            {
                _playerCanoe.StopRowParticles();
                _playerCanoe.AudioOn = false;
            }

            // Reaching 0.99 of full travel ends the stroke with Retract. Retract clears both touch
            // flags, so the fingers must register again before the next stroke.
            if (strokeProgress >= 0.99f)
            {
                SetPlayerState(RowingState.Retract);
                _playerCanoe.AudioOn = false;
            }
        }
        else if (_playerState == RowingState.Retract)
        {
			// Both totals shrink together. Left is reduced and then copied to right, which works
			// because entering Retract already made the two equal.
			_totalLeftTouch -= Time.deltaTime * RETRACT_SPEED * Screen.height / REFERENCE_HEIGHT;

            if (_totalLeftTouch < 0)
            {
                _totalLeftTouch = 0f;
            }

            _totalRightTouch = _totalLeftTouch;

            float strokeProgress = ComputeAnimationFactor();

            _rowingHUD.MoveRightBall(strokeProgress);
            _rowingHUD.MoveLeftBall(strokeProgress);

            // The retract frame runs opposite to progress: a full stroke shows frame 0, and a
            // fully rewound stroke shows frame 1.
            _playerCanoe.SetRetractFrame(1 - strokeProgress);
        }

        // Speed is set every frame from power. For example, power 0.5 with MIN_SPEED 6 and
        // MAX_SPEED 20 gives 0.5 × 14 + 6 = 13 units per second.
        float speed = _power * (MAX_SPEED - MIN_SPEED) + MIN_SPEED;
        _playerCanoe.SetSpeed(speed);

        // Power drains by 0.1 per second, so a full bar empties in 10 s without rowing.
        _power -= POWERBAR_DRAIN * Time.deltaTime;
        if (_power < 0f)
            _power = 0f;
        _powerBar.UpdateBar(_power);

        FinishPlayer();
    }

    private void UpdateOpponents()
    {
        // Opponents follow a timed cycle of 0.8 s rowing and 0.6 s retracting, which only drives
        // animation, particles and sound. Their speed is not changed here.
        for (int n = 0; n < _opponentCanoes.Length; n++)
        {
            if (_opponentsState[n] == RowingState.Row)
            {
                // Effect windows count seconds since the stroke began: the splash plays from 0.24
                // to 0.28 s, and row particles with sound run from 0.24 to 0.64 s.
                if (_opponentsTimer[n] > 0.24f && _opponentsTimer[n] <= 0.28f)
                {
                    _opponentCanoes[n].PlaySplashParticles();
                }

                if (_opponentsTimer[n] > 0.24f && _opponentsTimer[n] < 0.64f)
                {
                    _opponentCanoes[n].PlayRowParticles();

                    if (!_opponentCanoes[n].AudioOn)
                    {
                        AudioController.Play("Shared_PadleInWater", _opponentCanoes[n].transform);
                        AudioController.Play("Shared_PadleInWater", _opponentCanoes[n].transform);
                        _opponentCanoes[n].AudioOn = true;
                    }


                }
                else
                {
                    _opponentCanoes[n].StopRowParticles();
                    _opponentCanoes[n].AudioOn = false;
                }

                if (_opponentsTimer[n] > ROW_TIME)
                {
                    SetOpponentState(n, RowingState.Retract);
                    _opponentCanoes[n].AudioOn = false;
                }
            }
            else if (_opponentsState[n] == RowingState.Retract)
            {
                if (_opponentsTimer[n] > RETRACT_TIME)
                {
                    SetOpponentState(n, RowingState.Row);
                }
            }

            // The timer advances after the checks. A state change resets it to 0, and this line
            // then adds the current frame's delta.
            _opponentsTimer[n] += Time.deltaTime;
            FinishOpponent(n);
        }
    }

    private void FinishPlayer()
    {
        // A canoe has finished once its local x is below the finish point's x. The Contains check
        // makes sure it is counted only once.
        if (_playerCanoe.transform.localPosition.x < _finishPoint.localPosition.x && !_finished.Contains(_playerCanoe))
        {
            _finished.Add(_playerCanoe);

            // The count includes the canoe just added, so the first and second canoes across the
            // line win and the third and later lose, for player and opponents alike.
            if (_finished.Count < 3)
            {
                SetPlayerState(RowingState.Win);
            }
            else
            {
                SetPlayerState(RowingState.Loose);
            }

            // Elapsed race time, derived from the time left on the game clock.
            _playerTime = GameTimeout - GetTimeLeft();

            FinishGame();
        }
    }

    private void FinishOpponent(int i)
    {
        if (_opponentCanoes[i].transform.localPosition.x < _finishPoint.localPosition.x && !_finished.Contains(_opponentCanoes[i]))
        {
            _finished.Add(_opponentCanoes[i]);

            if (_finished.Count < 3)
            {
                SetOpponentState(i, RowingState.Win);
            }
            else
            {
                SetOpponentState(i, RowingState.Loose);
            }
        }
    }

    private void SetPlayerState(RowingState state)
    {
        switch (state)
        {
            case RowingState.Idle:
                _playerCanoe.GoToRow();
                break;
            case RowingState.Row:
                _playerCanoe.StopRowParticles();
                _playerCanoe.GoToRow();
                float strokeProgress = ComputeAnimationFactor();
                // Starting a stroke before the previous one has rewound below 0.1 progress cuts
                // power gain by the progress still left. At 0.4 the multiplier is 0.6; at 0.05 it
                // stays at 1.
                if (strokeProgress < POWERBAR_DRAIN)
                {
                    _speedMultiplyer = 1f;
                }
                else
                {
                    _speedMultiplyer = Mathf.Clamp(1f - strokeProgress, 0f, 1f);
                }
                // Totals are averaged after the multiplier is read, so the new stroke resumes from
                // the mean of the leftover travel.
                ComputeRetractFactor();
                break;
            case RowingState.Retract:
                _playerCanoe.GoToRetract();
                ComputeRetractFactor();
                _playerCanoe.SetRetractFrame(1 - ComputeAnimationFactor());
                // Clearing both flags means each finger has to register again through OnEnter
                // before TryToRow can start the next stroke.
                _leftTouchDown = false;
                _rightTouchDown = false;
                break;
            case RowingState.Win:
                _playerCanoe.GoToWin();
                break;
            case RowingState.Loose:
                _playerCanoe.GoToLoose();
                break;
        }

        _playerState = state;
    }

    private void SetOpponentState(int opponent, RowingState state)
    {
        switch (state)
        {
            case RowingState.Idle:
                _opponentCanoes[opponent].GoToIdle();
                break;
            case RowingState.Row:
                _opponentCanoes[opponent].StopRowParticles();
                _opponentCanoes[opponent].GoToRow();
                break;
            case RowingState.Retract:
                _opponentCanoes[opponent].GoToRetract();
                break;
            case RowingState.Win:
                _opponentCanoes[opponent].GoToWin();
                break;
            case RowingState.Loose:
                _opponentCanoes[opponent].GoToLoose();
                break;
        }

        _opponentsState[opponent] = state;
        _opponentsTimer[opponent] = 0f;
    }

    private void SetupAvatars()
    {
        // This needs 2 × opponents + 1 avatars. The player canoe takes index 0 as its back rower,
        // and opponent i takes indices 2i+1 and 2i+2, so four opponents use indices up to 8 of the
        // 10 requested.
        List<Transform> avatars = GM.Avatar.GetAvatars(10);
        Utils.Shuffle(avatars);

        // Passing null leaves the player canoe's front rower model as it is.
        _playerCanoe.Initialize(null, avatars[0]);

        for (int i = 0; i < _opponentCanoes.Length; i++)
        {
            _opponentCanoes[i].Initialize(avatars[i * 2 + 1], avatars[i * 2 + 2]);
        }
    }

    private void SetupInput()
    {
        // Each recognizer covers one half of the screen at full height, so each finger is tracked
        // by the half it touches.
        _leftSwipeRecognizer = new TKAnyTouchRecognizer(new TKRect(0f, 0f, Screen.width / 2, Screen.height));
        _rightSwipeRecognizer = new TKAnyTouchRecognizer(new TKRect(Screen.width / 2, 0f, Screen.width / 2, Screen.height));

        _leftSwipeRecognizer.onEnteredEvent += OnEnterLeft;
        _leftSwipeRecognizer.onMovedEvent += OnMovedLeft;
        _leftSwipeRecognizer.onExitedEvent += OnExitLeft;

        _rightSwipeRecognizer.onEnteredEvent += OnEnterRight;
        _rightSwipeRecognizer.onMovedEvent += OnMovedRight;
        _rightSwipeRecognizer.onExitedEvent += OnExitRight;

        TouchKit.addGestureRecognizer(_leftSwipeRecognizer);
        TouchKit.addGestureRecognizer(_rightSwipeRecognizer);
    }

    private void TryToRow()
    {
        // A stroke starts only when both halves have a finger down.
        if (_leftTouchDown && _rightTouchDown)
        {
            SetPlayerState(RowingState.Row);
        }
    }

    private void OnEnterLeft(TKAnyTouchRecognizer r)
    {
        if (_gameState == GameState.Play)
        {
            _leftTouchDown = true;
            _leftTouchPosition = r.touchLocation().y;
            _leftTime = Time.time;
            TryToRow();
        }
    }

    private float ComputePowerIncrease(float speed)
    {
        return speed / MAX_SWIPE_SPEED;
    }

    private void OnMovedLeft(TKAnyTouchRecognizer r)
    {
        if (_gameState == GameState.Play)
        {
            // While rowing, each move adds only y-decreasing travel to this half's total and
            // raises power by the swipe speed.
            if (_leftTouchDown && _rightTouchDown && _playerState == RowingState.Row)
            {
                // Skips events with no time elapsed since the previous one, which would otherwise
                // divide by a zero time step.
                if (!Mathf.Approximately(Time.time, _leftTime))
                {
                    float displacement = _leftTouchPosition - r.touchLocation().y;
                    float timeStep = Time.time - _leftTime;

                    displacement = displacement < 0 ? 0 : displacement;

                    float strokeFraction = displacement / MAX_TOUCH_DISPLACEMENT;

                    // Speed is measured in full strokes per second. With a 600 px full stroke, 60
                    // px in 0.02 s gives 0.1 / 0.02 = 5, which adds 5 / 500 = 0.01 power, scaled
                    // by _speedMultiplyer.
                    float computedSpeed = strokeFraction / timeStep;
                    _leftTime = Time.time;
                    _leftTouchPosition = r.touchLocation().y;

                    _totalLeftTouch += displacement;
                    _totalLeftTouch = Mathf.Clamp(_totalLeftTouch, 0f, MAX_TOUCH_DISPLACEMENT);

                    _rowingHUD.MoveLeftBall(_totalLeftTouch / MAX_TOUCH_DISPLACEMENT);
                    
                    _power = Mathf.Clamp01(_power + ComputePowerIncrease(computedSpeed) * _speedMultiplyer);
                }
            }
            else if (!_leftTouchDown || _playerState != RowingState.Row)
            {
                // Reached when this finger is not yet counted or no stroke is active, for example
                // after Retract cleared the flags. The move then re-registers the touch and may
                // start a new stroke.
                OnEnterLeft(r);
            }
        }
    }

    private void OnExitLeft(TKAnyTouchRecognizer r)
    {
        if (_gameState == GameState.Play)
        {
            _leftTouchDown = false;

            // Lifting either finger ends the current stroke by switching to Retract, even partway
            // through.
            if (_playerState != RowingState.Retract)
            {
                SetPlayerState(RowingState.Retract);
            }
        }
    }

    private void OnEnterRight(TKAnyTouchRecognizer r)
    {
        if (_gameState == GameState.Play)
        {
            _rightTouchDown = true;
            _rightTouchPosition = r.touchLocation().y;
            _rightTime = Time.time;
            TryToRow();
        }
    }

    private void OnMovedRight(TKAnyTouchRecognizer r)
    {
        if (_gameState == GameState.Play)
        {
            // Same as OnMovedLeft, applied to the right half and its own total, position and time.
            if (_leftTouchDown && _rightTouchDown && _playerState == RowingState.Row)
            {
                if (!Mathf.Approximately(Time.time, _rightTime))
                {
                    float displacement = _rightTouchPosition - r.touchLocation().y;
                    float timeStep = Time.time - _rightTime;

                    displacement = displacement < 0 ? 0 : displacement;

                    float strokeFraction = displacement / MAX_TOUCH_DISPLACEMENT;
                    float computedSpeed = strokeFraction / timeStep;
                    _rightTime = Time.time;
                    _rightTouchPosition = r.touchLocation().y;

                    _totalRightTouch += displacement;
                    _totalRightTouch = Mathf.Clamp(_totalRightTouch, 0f, MAX_TOUCH_DISPLACEMENT);

                    _power = Mathf.Clamp01(_power + ComputePowerIncrease(computedSpeed) * _speedMultiplyer);

                    _rowingHUD.MoveRightBall(_totalRightTouch / MAX_TOUCH_DISPLACEMENT);
                }
            }
            else if (!_rightTouchDown || _playerState != RowingState.Row)
            {
                OnEnterRight(r);
            }
        }
    }

    private void OnExitRight(TKAnyTouchRecognizer r)
    {
        if (_gameState == GameState.Play)
        {
            _rightTouchDown = false;

            // Same as OnExitLeft for the right half.
            if (_playerState != RowingState.Retract)
            {
                SetPlayerState(RowingState.Retract);
            }
        }
    }
}
