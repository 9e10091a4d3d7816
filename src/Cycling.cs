/*
 * Runs a timed velodrome race: the player taps to build speed through RunPhase and swipes between
 * the _curves splines while opponent riders loop on the same splines. InitState places the player
 * on the middle spline with opponents ahead, StartGame starts the 15-second countdown and gives
 * each opponent a random lap duration, UpdateState turns run speed into the player's spline
 * duration every frame, and FinishGame scores distance covered and orbits the camera. Player and
 * opponent lane changes use the same gap test on lap fraction, and OpponentCollision sets the
 * player's MinDuration, which keeps it from outpacing a rider it trails.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Cycling : GameBase
{
    #region Constants
    /// <summary>
    /// Seconds of play; _timeCounter counts down from it and the race ends at zero.
    /// </summary>
    private const float GAME_TIME = 15;
    private const float SPEED_FACTOR = 0.5f;
    /// <summary>
    /// Lane-change gap on lap fraction: a lane is blocked while the rider is from 0.0125 behind to
    /// 0.005 ahead of someone in it.
    /// </summary>
    private const float BACK_MIN_DISTANCE_TO_OPPONENT = 0.0125f;
    private const float FRONT_MIN_DISTANCE_TO_OPPONENT = 0.005f;
    /// <summary>
    /// Each opponent starts 0.025 to 0.075 further along the spline than the previous one.
    /// </summary>
    private const float MIN_DISTANCE_BETWEEN_OPPONENTS = 0.025f;
    private const float MAX_DISTANCE_BETWEEN_OPPONENTS = 0.075f;

    /// <summary>
    /// Lap duration bounds for the player: MIN_TIME is the fastest without a blocker and MAX_TIME
    /// the slowest in play; MIN_TIME is also the low end of the 7.5 to 16 speed scale.
    /// </summary>
    private const float MIN_TIME = 7.5f;
    private const float MAX_TIME = 10.0f;
    private const float MIN_AVATAR_MOVEMENT = 0.5f;

    /// <summary>
    /// Spline duration given to every rider at InitState, before StartGame sets the player's to
    /// MAX_TIME.
    /// </summary>
    private const float INITIAL_TIME = 15;
    #endregion

    #region Run Game
    private float _timeCounter;
    #endregion

    [SerializeField]
    private Transform _environment;

    [SerializeField]
    private BezierSpline2[] _curves;

    #region Managers

    private TimerHUD _timer;

    #region HUDS
    private PowerBarHUD _powerBar;
    #endregion
    #region Inputs
    private TKSwipeDirection _input; // swipe direction
    private RunPhase _runPhase;
    private TKSwipeRecognizer _swipeRecognizer;
    private SwipeIndicator _swipeIndicator;
    #endregion

    #endregion

    #region Models
    [SerializeField]
    private PlayerModelCycling[] _opponentsCycling;
    private PlayerModelCycling _modelCycling;
    #endregion

    [SerializeField]
    private Transform _finalRotation; //rotation center on finishing

    [SerializeField]
    private ParticleSystem _speedLinesParticles;

    private Tap _tapGesture;
    private float _score;

    /// <summary>
    /// Set by FinishGame so UpdateState spins _finalRotation at 75 degrees per second; cleared in
    /// InitState.
    /// </summary>
    private bool _cameraMovement;

    #region Methods

    protected override float AnimationTimeout => 4;
    public override string GetName()
    {
        return LM.game.cycling.title;
    }

    public override string GetTutorial()
    {
        return LM.game.cycling.tutorial;
    }
    public override string GetTip()
    {
        return LM.game.cycling.tip;
    }

    /// <summary>
    /// Cached per round: InitState sets _score to -1, so the first call computes it and later calls
    /// reuse it. TotalProgress is mapped from 1.8..2.32 onto 0..1500 and clamped to that span.
    /// </summary>
    public override float GetScore()
    {
        if (_score < 0)
        {
            _score = Utils.Map(_modelCycling.TotalProgress, 1.8f, 2.32f, 0, 1500);
            _score = Mathf.Clamp(_score, 0, 1500);
        }
        return this._score;
    }

    public override System.Type[] GetTutorialHUDS()
    {
        return new System.Type[] { typeof(TapTutorialHUD), typeof(SwipeLeftRightTutorialHUD) };
    }

    public override void InitState()
    {
        base.InitState();

        _cameraModel.transform.localEulerAngles = Vector3.zero;

        _finalRotation.localPosition = Vector3.zero;
        _finalRotation.localEulerAngles = Vector3.zero;

        GM.LoadEnviroment(Enviroments.Velodrome, _environment);
        AudioController.Play("UI_AmbianceLoop_Indoor")
            .FadeIn(0.5f);
        _runPhase = new RunPhase();

        _score = -1;

        GestureInit();

        LoadOpponents();

        _timer = UI.GetHUD<TimerHUD>();
        _powerBar = UI.GetHUD<PowerBarHUD>();
        _tapGesture = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();
        _swipeIndicator = UI.GetHUD<GesturesHUD>().GetGesture<SwipeIndicator>();
        _swipeIndicator.Init();
        _swipeIndicator.Hide();

        _cameraMovement = false;

        _modelCycling = _model as PlayerModelCycling;

        // With three splines, Length / 2 is lane 1. The player starts at progress 0, behind every
        // opponent, since LoadOpponents places each at 0.025 or more.
        _modelCycling.InitSplineWalker(INITIAL_TIME, 0, _curves[_curves.Length / 2]);
        _modelCycling.CurrentLane = _curves.Length / 2;
        _modelCycling.Move(0.25f);
        _modelCycling.SetCyclingController();

        _modelCycling.GetComponent<OpponentCollision>().Reset();

        CountDown();
    }

    public override bool UpdateState()
    {
        if (this._gameState == GameState.Play)
        {
            // MinDuration above 7.5 means OpponentCollision has the player trailing a slower
            // rider: the swipe indicator is shown if not already up, with the left arrow off in
            // lane 0 and the right arrow off in lane 2, and the tap hint is hidden.
            if (_modelCycling.MinDuration > MIN_TIME)
            {
                if (!_swipeIndicator.gameObject.activeSelf)
                {
                    _swipeIndicator.Left = true;
                    _swipeIndicator.Right = true;
                    if (_modelCycling.CurrentLane == 0)
                    {
                        _swipeIndicator.Left = false;
                    }
                    else if (_modelCycling.CurrentLane == 2)
                    {
                        _swipeIndicator.Right = false;
                    }
                    _swipeIndicator.Show();

                    _tapGesture.Hide();
                }
            }
            else if (_modelCycling.MinDuration < 0)
            {
                // Negative means nobody is trailed, so the floor returns to MIN_TIME.
                _modelCycling.MinDuration = MIN_TIME;
            }
            // Duration becomes a speed for RunPhase and its new speed comes back as a duration,
            // clamped so the player never laps faster than MinDuration; behind a rider at 9
            // seconds, full speed still gives 9.
            _runPhase.UpdateRun(DurationToSpeed(_modelCycling.Duration));

            _modelCycling.Duration = Mathf.Clamp(SpeedToDuration(_runPhase.Values.speed), _modelCycling.MinDuration, MAX_TIME);

            _timeCounter = Mathf.Clamp(_timeCounter - Time.deltaTime, 0, GAME_TIME);
            var speedLinesEmission = _speedLinesParticles.emission;
            var curveMultiplier = speedLinesEmission.rate;
            // normalizedSpeed 0 gives an emission rate of 1 and 1 gives 6.
            var rateValue = _runPhase.Values.normalizedSpeed * 5 + 1;
            curveMultiplier.constantMin = rateValue;
            curveMultiplier.constantMax = rateValue;
            speedLinesEmission.rate = curveMultiplier;
        }

        // Runs in every state, so the avatar keeps pedaling after the finish; speed 0 gives 0.5
        // and 1 gives 1.
        float normalizedSpeed = Utils.Map(_runPhase.Values.normalizedSpeed, 0, 1, MIN_AVATAR_MOVEMENT, 1);

        _modelCycling.Move(normalizedSpeed);

        if (_cameraMovement)
            _finalRotation.localEulerAngles = new Vector3(0, _finalRotation.localEulerAngles.y + 75 * Time.deltaTime, 0);


        return base.UpdateState();
    }

    public override void FinishState()
    {
        base.FinishState();
        _swipeIndicator.Left = true;
        _swipeIndicator.Right = true;
        _modelCycling.StopSplineWalker();
    }

    protected override bool CheckWinningConditions()
    {
        if (_timeCounter <= 0)
            return true;
        else
            return false;
    }

    protected override void StartGame()
    {
        base.StartGame();
        _timeCounter = GAME_TIME;
        _timer.Show();
        _tapGesture.SetSpeed(0.1f);
        _tapGesture.Init();
        _runPhase.StartRun();
        _powerBar.Show();
        _swipeRecognizer.enabled = true;

        _modelCycling.Duration = MAX_TIME;
        AudioController.Play("Cycling_CycleLoop", _modelCycling.transform);
        
        SetOpponentsSpeed();

        _speedLinesParticles.Play();
    }

    protected override void FinishGame()
    {
        AudioController.Stop("Cycling_CycleLoop", 0.5f);
        base.FinishGame();

        _speedLinesParticles.Stop();
        // Computes and caches the final score if not already cached.
        if (GetScore() < WIN_TRESHOLD)
            _modelCycling.Lose();
        else
            _modelCycling.Win();

        // 12.5 seconds per lap, slower than any duration allowed in play.
        _modelCycling.Duration = MAX_TIME + 2.5f;

        _swipeRecognizer.enabled = false;

        _timer.Hide();
        _tapGesture.Hide();
        _swipeIndicator.Hide();

        _runPhase.DisableTaps();
        _powerBar.Hide();

        _cameraMovement = true;

        _cameraModel.transform.DOLocalMove(new Vector3(0, 1.5f, -2), 1);
        _cameraModel.transform.DOLocalRotate(new Vector3(15.0f, 0, 0), 1);
    }

    /// <summary>
    /// Tap hint has two thresholds: hidden above 0.6, shown below 0.3 unless the swipe indicator is
    /// up, and left as is in between.
    /// </summary>
    protected override void UpdateUI()
    {
        base.UpdateUI();
        _timer.UpdateDisplay(_timeCounter.ToString("00.00"));

        _powerBar.UpdateBar(_runPhase.Values.normalizedSpeed);

        if (_gameState == GameState.Play)
        {
            if (_runPhase.Values.normalizedSpeed > 0.6f)
            {
                _tapGesture.Hide();
            }
            else if (_runPhase.Values.normalizedSpeed < 0.3f)
            {
                if (!_swipeIndicator.gameObject.activeSelf)
                {
                    _tapGesture.Show();
                }
            }
        }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Paired with SpeedToDuration: the Utils.Map ranges pair duration 10 with speed 7.5 and
    /// duration 7.5 with speed 16, so a shorter lap reads as more speed.
    /// </summary>
    private float DurationToSpeed(float duration)
    {
        return Utils.Map(MAX_TIME - duration, 0, (MAX_TIME - MIN_TIME), MIN_TIME, 16);
    }

    private float SpeedToDuration(float speed)
    {
        float duration = Utils.Map(speed, MIN_TIME, 16, 0, (MAX_TIME - MIN_TIME));
        return MAX_TIME - duration;
    }

    /// <summary>
    /// Created disabled; StartGame enables it and FinishGame disables it.
    /// </summary>
    private void GestureInit()
    {
        _swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal, 1f, 2f);
        _swipeRecognizer.gestureRecognizedEvent += (r) => OnSwipe(r);

        _swipeRecognizer.enabled = false;
        TouchKit.addGestureRecognizer(_swipeRecognizer);
    }

    /// <summary>
    /// Each opponent gets a shuffled avatar, cumulative spacing and a lane unlike the previous
    /// opponent's. Trace: pool {1,2} with lastLane 0; drawing 2 leaves {1,0} with lastLane 2, then
    /// drawing 0 leaves {1,2}. The first opponent never starts in lane 0.
    /// </summary>
    private void LoadOpponents()
    {
        List<int> availableIndex = new List<int>() { 1, 2 };

        // Indexed per opponent, so it needs at least as many avatars as opponents.
        List<Transform> avatarsRand = new List<Transform>(GM.Avatar.GetAvatars(10));

        Utils.Shuffle(avatarsRand);
        
        float initValue = 0;
        int lastLane = 0;
        for (int i = 0; i < _opponentsCycling.Length; i++)
        {
            PlayerModelCycling current = _opponentsCycling[i];
            current.GetComponent<OpponentCollision>().Reset();

            // AVATAR
            avatarsRand[i].SetParent(current.transform, false);

            initValue += Random.Range(MIN_DISTANCE_BETWEEN_OPPONENTS, MAX_DISTANCE_BETWEEN_OPPONENTS);
            int laneIndex = Random.Range(0, availableIndex.Count);
            int lane = availableIndex[laneIndex];
            current.Reset();

            current.InitSplineWalker(INITIAL_TIME, initValue, _curves[lane]);
            current.CurrentLane = lane;
            current.Move(0.25f);
            current.SetCyclingController();
            availableIndex.RemoveAt(laneIndex);
            availableIndex.Add(lastLane);

            lastLane = lane;
        }
    }

    /// <summary>
    /// Durations are 7.5 to 10 times 1.25, so 9.375 to 12.5 seconds. Movement is 1 minus the
    /// clamped fraction: duration 10 gives (10 - 7.5) / 2.5 = 1 and Move(0), while 9.375 gives 0.75
    /// and Move(0.25). Callbacks are hooked here, so opponents dodge only after the start.
    /// </summary>
    private void SetOpponentsSpeed()
    {
        for (int i = 0; i < _opponentsCycling.Length; i++)
        {
            PlayerModelCycling opponent = _opponentsCycling[i];
            opponent.Duration = Random.Range(MIN_TIME, MAX_TIME) * 1.25f;

            float normalizedSpeed = (opponent.Duration - MIN_TIME) / (MAX_TIME - MIN_TIME);
            normalizedSpeed = Mathf.Clamp(normalizedSpeed, 0.4f, 1f);
            opponent.Move(1.0f - normalizedSpeed);

            AudioController.Play("Cycling_CycleLoop", opponent.transform);

            opponent.GetComponent<OpponentCollision>().SetCallback(OpponentCheckLanes);
        }
    }

    /// <summary>
    /// Ignored while a switch animation plays, so one switch cannot start over another.
    /// </summary>
    private void OnSwipe(TKSwipeRecognizer swipe)
    {
        if (!_modelCycling.CheckIfSwitchingLane())
        {
            TKSwipeDirection input = swipe.completedSwipeDirection;
            if (input == TKSwipeDirection.Left)
            {
                GoDownLane();
            }
            else if (input == TKSwipeDirection.Right)
            {
                GoUpLane();
            }
        }
    }

    /// <summary>
    /// The bounds test comes first, so CheckLanes and _curves only see a valid index.
    /// </summary>
    private void GoDownLane()
    {
        int nextLane = _modelCycling.CurrentLane - 1;

        if (_modelCycling.CurrentLane > 0 &&
            CheckLanes(nextLane))
        {
            _modelCycling.SwitchLeft(_curves[nextLane], nextLane);
        }
    }
    private void GoUpLane()
    {
        int nextLane = _modelCycling.CurrentLane + 1;

        if (_modelCycling.CurrentLane < _curves.Length - 1 &&
            CheckLanes(nextLane))
        {
            _modelCycling.SwitchRight(_curves[nextLane], nextLane);
        }
    }

    /// <summary>
    /// OpponentCollision callback: tries the lower lane, then the higher, with the same gap window
    /// as CheckLanes against every other rider including the player, and returns true only if the
    /// rider switched.
    /// </summary>
    private bool OpponentCheckLanes(PlayerModelCycling rider)
    {
        bool blocked = false;
        bool valid = false;

        PlayerModelCycling other;

        // Fraction of the current lap, so riders compare by track position whatever their lap
        // count: 2.37 gives 0.37.
        float riderProgress = rider.TotalProgress - Mathf.Floor(rider.TotalProgress);

        // opponent tries to go downlane
        int nextLane = rider.CurrentLane - 1;

        if (nextLane >= 0)
        {
            for (int i = 0; i < _opponentsCycling.Length; i++)
            {
                // Riders are matched by name; the entry equal to rider itself is swapped for the
                // player model, so the player is checked in place of the rider asking.
                if (rider.name != _opponentsCycling[i].name)
                    other = _opponentsCycling[i];
                else
                    other = _modelCycling;

                float otherProgress = other.TotalProgress - Mathf.Floor(other.TotalProgress);

                if (nextLane == other.CurrentLane &&
                    riderProgress >= otherProgress - BACK_MIN_DISTANCE_TO_OPPONENT &&
                    riderProgress <= otherProgress + FRONT_MIN_DISTANCE_TO_OPPONENT)
                {
                    blocked = true;
                }
            }

            if (!blocked)
            {
                rider.SwitchLeft(_curves[nextLane], nextLane);
                valid = true;
            }
        }

        if (!valid)
        {
            // Cleared so a block in the lower lane does not carry into the upper check.
            blocked = false;

            // opponent tries to go upLane
            nextLane = rider.CurrentLane + 1;

            if (nextLane <= _curves.Length - 1)
            {
                for (int i = 0; i < _opponentsCycling.Length; i++)
                {
                    if (rider.name != _opponentsCycling[i].name)
                        other = _opponentsCycling[i];
                    else
                        other = _modelCycling;

                    float otherProgress = other.TotalProgress - Mathf.Floor(other.TotalProgress);

                    if (nextLane == other.CurrentLane &&
                        riderProgress >= otherProgress - BACK_MIN_DISTANCE_TO_OPPONENT &&
                        riderProgress <= otherProgress + FRONT_MIN_DISTANCE_TO_OPPONENT)
                    {
                        blocked = true;
                    }
                }

                if (!blocked)
                {
                    rider.SwitchRight(_curves[nextLane], nextLane);
                    valid = true;
                }
            }
        }
        return valid;
    }

    /// <summary>
    /// False if any opponent in nextLane is within the window: an opponent at 0.50 blocks the
    /// player from 0.4875 to 0.505. On success it hides the swipe indicator before the caller
    /// switches.
    /// </summary>
    private bool CheckLanes(int nextLane)
    {
        float progress = _modelCycling.TotalProgress - Mathf.Floor(_modelCycling.TotalProgress);
        for (int i = 0; i < _opponentsCycling.Length; i++)
        {
            float opponentProgress = _opponentsCycling[i].TotalProgress - Mathf.Floor(_opponentsCycling[i].TotalProgress);
            if (nextLane == _opponentsCycling[i].CurrentLane &&
                progress >= opponentProgress - BACK_MIN_DISTANCE_TO_OPPONENT &&
                progress <= opponentProgress + FRONT_MIN_DISTANCE_TO_OPPONENT)
            {
                return false;
            }
        }
        _swipeIndicator.Hide();
        return true;
    }
    #endregion

    #region Getters & Setters

    /// <summary>
    /// A and D act only while the swipe recognizer is enabled; _input resets to Down on each such
    /// call.
    /// </summary>
    private void GetInput()
    {
        if (_swipeRecognizer.enabled)
        {
            // keyboard input control
            _input = TKSwipeDirection.Down;
            if (Input.GetKeyDown(KeyCode.A))
            {
                _input = TKSwipeDirection.Left;
                OnSwipe(null);
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                _input = TKSwipeDirection.Right;
                OnSwipe(null);
            }
        }
    }


    #endregion

}
