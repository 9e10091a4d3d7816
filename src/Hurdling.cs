/*
 * Runs a hurdle sprint minigame in which the player taps to jump hurdles while four AI runners
 * race in parallel lanes. InitState resets HUDs, hurdles, avatars and the tap recognizer, then
 * after one second CountDown drives an intro state whose ticks pose the runners and whose finish
 * calls StartGame. In Play and Finish, each frame UpdatePlayer and UpdateAI scale speed by an
 * acceleration curve, time jumps and slow down runners past the goal. Clearing a hurdle cleanly
 * raises the player's speed and adds a precision score. Touching a hurdle slows the player and
 * knocks that hurdle down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class Hurdling : GameBase
{
    #region Add Reference
    /// <summary>
    /// Raised once from FinishGame with _allTriped, which is true only if the player cleared no
    /// hurdle cleanly during the race.
    /// </summary>
    public static event Action<bool> PrecissionResult;
    protected void OnPrecissionResult(bool value)
    {
        if (PrecissionResult != null)
        {
            PrecissionResult.Invoke(value);
        }
    }
    #endregion

    #region HurdlingLogic
    /// <summary>
    /// Read by UpdateUI: the game finishes only once more than 20 seconds of Play have passed and
    /// the player has also crossed the goal.
    /// </summary>
    protected override float GameTimeout { get { return 20.0f; } }
    protected override float AnimationTimeout { get { return 3.0f; } }

    /// <summary>
    /// Callback for the player's trigger handler. The id is ignored. The collider is remembered so
    /// that when the runner later passes that hurdle, the success check skips it instead of scoring
    /// it.
    /// </summary>
    public void OnCollideHurdle(int id, BoxCollider collider)
    {
        _thrownHurdle = collider;
        TriggerMistake();
    }

    public override string GetName()
    {
        return LM.game.hurdling.title;
    }

    public override string GetTutorial()
    {
        return LM.game.hurdling.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.hurdling.tip;
    }

    public override Type[] GetTutorialHUDS()
    {
        return new Type[] { typeof(TapTutorialHUD2) };
    }

    #region Values
    /// <summary>
    /// Sizes the per-opponent state, timer and animator arrays.
    /// </summary>
    const int N_OPPONENTS = 4;
    /// <summary>
    /// Top speeds reached once the acceleration curve is at full value; they are shuffled between
    /// lanes each round.
    /// </summary>
    const float AI1_SPEED = 8.9f; // In m/s
    const float AI2_SPEED = 9.3f; // In m/s
    const float AI3_SPEED = 11.9f; // In m/s
    const float AI4_SPEED = 12.5f; // In m/s
    const float FIELD_SIZE = 170.0f; // In degress
    const float TAP_DELTA = 0.083f; // In seconds
    /// <summary>
    /// Seconds after a jump starts at which the runner lands and returns to Run.
    /// </summary>
    const float JUMP_TIME = 0.45f;
    const float SPEED_INCREASE = 0.03f; // Meters per second
    const float SPEED_DECREASE = 0.05f; // Meters per second
    /// <summary>
    /// Between SLOWDOWN_START_TIME and SLOWDOWN_START_TIME + SLOWDOWN_TIME (0.2 s to 0.312 s) the
    /// jump animation plays at 0.01 speed, holding the runner mid-air.
    /// </summary>
    const float SLOWDOWN_TIME = 0.112f;
    const float SLOWDOWN_START_TIME = 0.2f;
    /// <summary>
    /// The player's collider is switched off from this point in the jump until the slowdown ends,
    /// so the hurdle being jumped does not register as a hit.
    /// </summary>
    const float COLLIDER_DEACTIVATE_START_TIME = 0.13f;
    const float ACCURACY_OFFSET = 0.4f;
    /// <summary>
    /// Runners accelerate along the curve over their first 3 metres of x position.
    /// </summary>
    const float ACCELERATION_DISTANCE = 3;
    #endregion


    #region Fields
    // Gesture
    TKTapRecognizer _tapRecognizer;
    TKLongPressRecognizer _longRecognizer;
    Vector3 _startCameraPos = new Vector3(-1.5f, 2.5f, -5);
    Vector3 _startCameraRot = new Vector3(15, 35.2f, 0);
    HurdlingAnimationController _playerAnimator;
    HurdlingAnimationController[] _opponentAnimators;

    // Gameplay
    enum AvatarState
    {
        OnYourMarks,
        GetSet,
        Run,
        Jump
    }

    /// <summary>
    /// Index i pairs with opponent i and hurdle lane i. SetupHurdles reads these values after
    /// SetupAvatars has shuffled them.
    /// </summary>
    List<float> _opponentSpeeds = new List<float>() { AI1_SPEED, AI2_SPEED, AI3_SPEED, AI4_SPEED };

    AvatarState _playerState;
    AvatarState[] _opponentsState;
    float _playerSpeed;
    [SerializeField]
    ParticleSystem _speedLinesParticles;
    float _timeCounter;
    float _initialSpeed = 11.75f;
    IntroState _countDownState;
    float _goalPosition;
    /// <summary>
    /// Names of runners past the goal, in crossing order. The count when a runner crosses decides
    /// whether that runner gets a win or a lose pose.
    /// </summary>
    List<string> finishedPlayers = new List<string>();
    GameObject _sprintTrack;
 

    // Gameplay Objects
    HurdleDropper _hurdleToDrop;
    Tap _tap;
    ResultTextHUD _resultHUD;
    PlayerModelHurdling _modelKinematic;
    float _score;
    bool _allTriped;
    float _slowDownTimer;

    // Inedit
    [SerializeField]
    Transform _playerCollider;
    [SerializeField]
    PlayerModelHurdling[] _opponents;
    [SerializeField]
    Transform _goal;
    [SerializeField]
    AnimationCurve _opponentAcceleration;
    [SerializeField]
    HurdleDropper[] _playerHurdles;
    [SerializeField]
    Transform _enviroment;
    [SerializeField]
    Transform[] _hurdlesParents;

    // Hurdling
    float _playerJumpTimer;
    float[] _opponentSlowDownTimer = new float[N_OPPONENTS];
    float[] _opponentJumpTimers = new float[N_OPPONENTS];
    BoxCollider _thrownHurdle;
    /// <summary>
    /// Collider of the last hurdle handled by the success check, so each hurdle is scored at most
    /// once.
    /// </summary>
    BoxCollider _lastPassedHurdle;
    int _comboMeter;

    // AI
    float _startTimer;
    /// <summary>
    /// Bounds of the player's current jump window, set in SetPlayerState(Jump) and used to rate
    /// precision when a hurdle is passed.
    /// </summary>
    float _jumpStartX, _jumpEndX;
    bool _playerFinished;
    #endregion

    public override void InitState()
    {
        // Starts true and is cleared by the first clean clearance.
        _allTriped = true;
        _playerFinished = false;
        base.InitState();
        finishedPlayers.Clear();

        // Gestures
        _tap = UI.GetHUD<GesturesHUD>().GetGesture<Tap>();
        _tap.Init();
        _tap.Hide();
        
        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        _resultHUD.Hide();
        _resultHUD.SetTimeOut(0.5f, 0.5f, 0.5f);

        // Values
        _goalPosition = _goal.localPosition.x;
        _timeCounter = 0f;
        for(int i = 0; i < _playerHurdles.Length; i++)
        {
            _playerHurdles[i].Restart();
        }

        GM.LoadEnviroment(Enviroments.Beach, _enviroment);
        AudioController.Play("UI_AmbianceLoop_Beach").FadeIn(.5f);

        // The tagged sprint track is hidden for this game and shown again in FinishState.
        _sprintTrack = GameObject.FindGameObjectWithTag("SprintTrack");
        _sprintTrack.SetActive(false);
        _score = 0;
        _thrownHurdle = null;
        _comboMeter = 0;

        _startTimer = 0;

        // SetupAvatars must run first: it creates _opponentsState and shuffles _opponentSpeeds,
        // which SetupHurdles and SetOpponentsState both rely on.
        SetupAvatars();
        SetupHurdles();
        SetupGestureRecognizers();
        _cameraModel.GetComponent<FollowObject>().IsFollowing = false;

        SetOpponentsState(AvatarState.OnYourMarks);
        DOVirtual.DelayedCall(1, CountDown);
    }

    public override bool UpdateState()
    {
        // Updates keep running in Finish, so runners carry on moving and posing past the goal.
        if (_gameState == GameState.Play || _gameState == GameState.Finish)
        {
            UpdatePlayer();
            UpdateAI();
        }
        
        return base.UpdateState();
    }

    public override float GetScore()
    {
        return Mathf.Clamp(_score, 0, 1500);
    }

    protected override void FinishGame()
    {
        OnPrecissionResult(_allTriped);
        AudioController.Stop("Shared_RunLoop3", 0.5f);
        _tap.Hide();
        base.FinishGame();
    }

    protected override void StartGame()
    {
        base.StartGame();
        _cameraModel.GetComponent<FollowObject>().GoToObject();
        AudioController.Play("Shared_Gunshot");
        // Opponents and the player start running on the gunshot itself, at _initialSpeed.
        SetOpponentsState(AvatarState.Run);
        StartRunning();
        _speedLinesParticles.Play();
    }
    
    protected override bool CheckWinningConditions()
    {
        if (_model.transform.localPosition.x >= _goalPosition)
        {
            return true;
        }
        return false;
    }

    public override void FinishState()
    {
        _tap.Hide();
        _resultHUD.Hide();
        _sprintTrack.SetActive(true);
        base.FinishState();
    }
    #endregion

    #region Updates

    void UpdateAI()
    {
        // Increment UI when arriving goal
        base.UpdateUI();

        // Only running or jumping opponents move. Before the start they stay in their poses.
        for (int i = 0; i < _opponents.Length; i++)
        {
            if (_opponentsState[i] == AvatarState.Run || _opponentsState[i] == AvatarState.Jump)
            {
                PlayerModel model = _opponents[i];
                // Opponents use their transform x. Example: x = 1.5 gives t = 0.5, and the speed
                // is the curve value at 0.5 times the lane's top speed.
                float t = Mathf.Clamp(model.transform.position.x / ACCELERATION_DISTANCE, 0, 1);
                float acceleration = _opponentAcceleration.Evaluate(t);
                model._movement.speed.x = acceleration * _opponentSpeeds[i];

                // m/s
                float speedNormalized = (model._movement.speed.x - 7.5f) / 8.5f;
                _opponentAnimators[i].SetRunSpeed(speedNormalized);

                // Called before Move so that once past the goal, the speed-curve value it writes
                // is the one used this frame.
                FinishOpponent(i, acceleration * _opponentSpeeds[i]);
                model.Move();
            }

            if (_opponentsState[i] == AvatarState.Jump)
            {
                // Freezes the jump pose for SLOWDOWN_TIME, starting 0.2 s into the jump, then
                // restores normal speed.
                if (_opponentJumpTimers[i] > SLOWDOWN_START_TIME && _opponentSlowDownTimer[i] < SLOWDOWN_TIME)
                {
                    _opponentAnimators[i].SetJumpSpeed(.01f);
                    _opponentSlowDownTimer[i] += Time.deltaTime;
                    if(_opponentSlowDownTimer[i] >= SLOWDOWN_TIME)
                    {
                        _opponentAnimators[i].SetJumpSpeed(1);
                    }
                }

                // The timer is advanced only after this check, so the runner lands on the first
                // frame where 0.45 s has already elapsed.
                if (_opponentJumpTimers[i] >= JUMP_TIME)
                {
                    _opponentAnimators[i].SetJumpSpeed(1);
                    _opponents[i].PlayJumpLand();
                    SetOpponentState(i, AvatarState.Run);
                }
                else
                {
                    _opponentJumpTimers[i] += Time.deltaTime;
                }
            }           
        }
    }

    /// <summary>
    /// Example: 11.75 m/s gives 0.5, 16 gives 1, and anything below 7.5 gives 0.
    /// </summary>
    float NormalizeSpeed(float speed)
    {
        return Mathf.Clamp((speed - 7.5f) / 8.5f, 0, 1);
    }

    void UpdatePlayer()
    {
        // Ready to run timer
        if (_playerState == AvatarState.GetSet)
        {
            // Counts time spent in GetSet. StartRunning caps it at 1 second.
            _startTimer += Time.deltaTime;
        }

        // Normal Run at sprint
        if (_playerState == AvatarState.Run || _playerState == AvatarState.Jump)
        {
            // Acceleration
            float t = Mathf.Clamp(_modelKinematic.rigidbody.position.x / ACCELERATION_DISTANCE, 0, 1);
            float acceleration = _opponentAcceleration.Evaluate(t);
            _modelKinematic._movement.speed.x = _playerSpeed * acceleration;

            // m/s
            float speedNormalized = NormalizeSpeed(_modelKinematic._movement.speed.x);
            _playerAnimator.SetRunSpeed(speedNormalized);

            // Passes the uncurved _playerSpeed. After the goal, FinishPlayer overwrites the speed
            // set above.
            FinishPlayer(_playerSpeed);
        }

        // Jumping time
        if (_playerState == AvatarState.Jump)
        {
            // Deactivate plaer trigger
            if (_playerJumpTimer > COLLIDER_DEACTIVATE_START_TIME && _modelKinematic.collider.enabled && _slowDownTimer < SLOWDOWN_TIME)
            {
                _modelKinematic.collider.enabled = false;
            }

            // Slowdown
            if (_playerJumpTimer > SLOWDOWN_START_TIME && _slowDownTimer < SLOWDOWN_TIME)
            {
                _playerAnimator.SetJumpSpeed(.01f);
                _slowDownTimer += Time.deltaTime;
                if (_slowDownTimer >= SLOWDOWN_TIME)
                {
                    _playerAnimator.SetJumpSpeed(1);
                    _modelKinematic.collider.enabled = true;
                }
            }
          
            // Landing calls SetPlayerState(Run), which snaps y back to 0.
            if (_playerJumpTimer >= JUMP_TIME)
            {
                _playerAnimator.SetJumpSpeed(1);
                _modelKinematic.PlayJumpLand();
                SetPlayerState(AvatarState.Run);
            }
            else
            {
                _playerJumpTimer += Time.deltaTime;
            }
        }
        else // success checker
        {
            // Runs only when not jumping. It finds the first hurdle, in array order, that lies
            // between 1 and 5 metres behind the runner.
            int id = GetNearestPassedHurdle(1, 5);
            if (id != -1)
            {
                HurdleDropper hurdleDropper = _playerHurdles[id];
                BoxCollider collider = hurdleDropper.GetCollider();

                if (_lastPassedHurdle != collider)
                {
                    _lastPassedHurdle = collider;

                    // Hurdle is not the one I have collided
                    if (_lastPassedHurdle != _thrownHurdle)
                    {
                        // Success
                        _playerSpeed += 0.48f;
                        _playerSpeed = Mathf.Clamp(_playerSpeed, 7.5f, 16);

                        // Combo
                        _comboMeter++;
                        _allTriped = false;

                        // precision
                        float midPoint = (_jumpStartX + _jumpEndX) * 0.5f;

                        float precision = Mathf.Abs(hurdleDropper.position.x - midPoint) / (_jumpEndX - _jumpStartX);
                        precision = 1 - Mathf.Clamp(precision, 0, 1);
                        precision = 100 * precision;
                        float score = Mathf.Sqrt(precision) * 15;
                        _score += score;

                        _tap.Hide();

                        // A score of 140 or more needs precision of at least 87.1, meaning the
                        // hurdle lies within about 12.9% of the window width from its midpoint.
                        // The maximum per hurdle is 150.
                        if (score >= 140)
                        {
                            _resultHUD.ShowResult(ResultTextHUD.Result.Perfect, true);
                        }
                        else
                        {
                            _resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
                        }
                    }
                }
            }

            // The tap prompt appears only while the next hurdle ahead is between 3 and 4 metres
            // away during Play.
            id = GetNextHurdle();
            if (id != -1 && _gameState == GameState.Play)
            {
                float dist = _playerHurdles[id].position.x - _modelKinematic.rigidbody.position.x;
                if (dist < 4 && dist > 3)
                {
                    _tap.Show();
                }
            }
        }

        // Set by TriggerMistake. The hurdle falls once the runner is within 0.3 m of it in x, and
        // then the field is cleared.
        if (_hurdleToDrop != null)
        {
            float dist = _modelKinematic.transform.position.x - _hurdleToDrop.transform.position.x;

            if (Mathf.Abs(dist) < 0.3f)
            {
                _hurdleToDrop.Drop();
                _hurdleToDrop = null;
            }
        }
    }
    #endregion

    #region Setup

    /// <summary>
    /// Each hurdle lane i belongs to opponent i. Every box collider in the lane gets its center x
    /// set from that opponent's speed: the faster the opponent, the more negative the x (from -40
    /// to -65). It stays at -35 if no speed matches within 0.01.
    /// </summary>
    void SetupHurdles()
    {
        for (int i = 0; i < _hurdlesParents.Length; i++)
        {
            BoxCollider[] colliders = _hurdlesParents[i].GetComponentsInChildren<BoxCollider>();
            Vector3 center = new Vector3(-35, 0.97f, 0);

            if (Mathf.Abs(_opponentSpeeds[i] - AI1_SPEED) < 0.01f)
            {
                center.x = -40;
            }
            else if (Mathf.Abs(_opponentSpeeds[i] - AI2_SPEED) < 0.01f)
            {
                center.x = -45;
            }
            else if (Mathf.Abs(_opponentSpeeds[i] - AI3_SPEED) < 0.01f)
            {
                center.x = -55;
            }
            else if (Mathf.Abs(_opponentSpeeds[i] - AI4_SPEED) < 0.01f)
            {
                center.x = -65;
            }
            for (int j = 0; j < colliders.Length; j++)
            {
                colliders[j].center = center;
            }
        }
    }

    /// <summary>
    /// Assumes hurdles are ordered by increasing x: the scan stops with -1 at the first hurdle
    /// still ahead. Example: with the runner at x = 20, hurdles at 10, 18 and 25, and a range of 1
    /// to 5, it returns 1.
    /// </summary>
    int GetNearestPassedHurdle(float minDistance = 1, float maxDistance = 1)
    {
        for (int i = 0; i < _playerHurdles.Length; i++)
        {
            float distance = _model.transform.position.x - _playerHurdles[i].position.x;
            if (distance > 0 && distance < maxDistance && distance > minDistance)
            {
                return i;
            }
            else if (distance < 0)
            {
                return -1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first hurdle in array order that is within maxDistance on either side of the
    /// runner, or -1 if none is.
    /// </summary>
    int GetNearestHurdle(float maxDistance)
    {
        for (int i = 0; i < _playerHurdles.Length; i++)
        {
            float distance = Mathf.Abs(_model.transform.position.x - _playerHurdles[i].position.x);
            if (distance < maxDistance)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first hurdle in array order that lies ahead of the runner, or -1 once all have
    /// been passed.
    /// </summary>
    int GetNextHurdle()
    {
        for (int i = 0; i < _playerHurdles.Length; i++)
        {
            float distance = _model.transform.position.x - _playerHurdles[i].position.x;
            if (distance < 0)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// On the first frame past the goal, this stops effects, marks the player finished, picks a win
    /// or lose pose by comparing the score with WIN_TRESHOLD, and records the name. On later frames
    /// it sets speed to speed times the avatar's speed curve.
    /// </summary>
    void FinishPlayer(float speed)
    {
        float distance = _goalPosition - _modelKinematic.transform.localPosition.x;
        // _goalPosition is a negative side
        if (distance < 0)
        {
            if (!finishedPlayers.Contains(_modelKinematic.name))
            {
                _modelKinematic.StopParticles();
                _speedLinesParticles.Stop();
                _playerFinished = true;
                if (GetScore() > WIN_TRESHOLD)
                {
                    _playerAnimator.GoToWin();
                }
                else
                {
                    _playerAnimator.GoToLoose();
                }

                finishedPlayers.Add(_modelKinematic.name);
            }
            else
            {
                float speedCurve = _modelKinematic.Avatar.GetSpeedCurve();
                _modelKinematic._movement.speed.x = speed * speedCurve;
            }
        }
    }

    /// <summary>
    /// A crossing opponent wins if fewer than three names, the player's included, are already
    /// recorded. Otherwise it gets the lose pose. Its speed follows the avatar's speed curve from
    /// the crossing frame on.
    /// </summary>
    void FinishOpponent(int i, float speed)
    {
        HurdlingAnimationController animator = _opponentAnimators[i];
        PlayerModel model = _opponents[i];

        float distance = _goalPosition - model.transform.localPosition.x;
        // _goalPosition is a negative side
        if (distance < 0)
        {
            if (!finishedPlayers.Contains(model.name))
            {
                _opponents[i].StopParticles();
                if (finishedPlayers.Count < 3)
                {
                    animator.GoToWin();
                }
                else if (finishedPlayers.Count == 2 && GetScore() < WIN_TRESHOLD)
                {
                    animator.GoToWin();
                }
                else
                {
                    animator.GoToLoose();
                }
                finishedPlayers.Add(model.name);
            }

            model._movement.speed.x = model.Avatar.GetSpeedCurve() * speed;
        }
    }

    /// <summary>
    /// Time counts only during Play. Finishing needs both conditions, so a player who crosses at 15
    /// seconds still waits until the counter passes 20.
    /// </summary>
    protected override void UpdateUI()
    {
        if (_gameState != GameState.Play)
            return;

        if (_timeCounter > GameTimeout && _playerFinished)
        {
            FinishGame();
            return;
        }

        _timeCounter += Time.deltaTime;
    }

    void SetPlayerState(AvatarState state)
    {
        switch (state)
        {
            case AvatarState.GetSet:
                _playerAnimator.GoToGetSet();
                break;
            case AvatarState.OnYourMarks:
                _playerAnimator.GoToOnYourMarks();
                break;
            case AvatarState.Jump:
                _playerJumpTimer = 0;
                _slowDownTimer = 0;
                // The player's collider switches off COLLIDER_DEACTIVATE_START_TIME into the jump,
                // so the window starts where the runner will be then, widened backwards by
                // ACCURACY_OFFSET. Example: at x=10 and speed 12, the start is 10 + 1.56 - 0.4 =
                // 11.16.
                _jumpStartX = _modelKinematic.rigidbody.position.x + COLLIDER_DEACTIVATE_START_TIME * _playerSpeed - ACCURACY_OFFSET;
                // The window covers the distance run during the slowdown plus another
                // ACCURACY_OFFSET. With the example above, the end is 11.16 + 0.112 × 12 + 0.4 =
                // 12.904.
                _jumpEndX = _jumpStartX + SLOWDOWN_TIME * _playerSpeed + ACCURACY_OFFSET;
                _playerAnimator.GoToJump();
                _modelKinematic.PlayJump();
                
                break;
            case AvatarState.Run:
                // Landing snaps y to 0 so each jump ends with the runner on the ground.
                Vector3 targetPos = _modelKinematic.rigidbody.position;
                targetPos.y = 0;
                _modelKinematic.rigidbody.position = targetPos;
                _playerAnimator.GoToRun();
                _modelKinematic.PlayRun();
                break;
        }

        // The state is stored after the switch's side effects have run.
        _playerState = state;
    }
    
    /// <summary>
    /// Same as SetPlayerState, but opponents have no jump window or collider switching.
    /// </summary>
    void SetOpponentState(int opponent, AvatarState state)
    {
        switch (state)
        {
            case AvatarState.GetSet:
                _opponentAnimators[opponent].GoToGetSet();
                break;
            case AvatarState.OnYourMarks:
                _opponentAnimators[opponent].GoToOnYourMarks();
                break;
            case AvatarState.Jump:
                _opponentJumpTimers[opponent] = 0;
                _opponentAnimators[opponent].GoToJump();
                _opponentSlowDownTimer[opponent] = 0;
                _opponents[opponent].PlayJump();
                break;
            case AvatarState.Run:
                Vector3 targetPos = _opponents[opponent].rigidbody.position;
                targetPos.y = 0;
                _opponents[opponent].rigidbody.position = targetPos;
                _opponentAnimators[opponent].GoToRun();
                _opponents[opponent].PlayRun();
                break;
        }
        _opponentsState[opponent] = state;
    }

    void SetOpponentsState(AvatarState state)
    {
        for (int i = 0; i < _opponentsState.Length; i++)
        {
            SetOpponentState(i, state);
        }
    }

    void SetupAvatars()
    {
        _opponentsState = new AvatarState[N_OPPONENTS];
        
        // Shuffling changes which lane gets which top speed each round.
        Utils.Shuffle(_opponentSpeeds);

        // Ten avatars are fetched and shuffled, and the first four are parented under the
        // opponents, so there must be at least as many as _opponents.Length.
        List<Transform> randomAvatars = GM.Avatar.GetAvatars(10);
        Utils.Shuffle(randomAvatars);

        _opponentAnimators = new HurdlingAnimationController[N_OPPONENTS];
        for (int i = 0; i < _opponents.Length; i++)
        {
            randomAvatars[i].SetParent(_opponents[i].transform, false);
            _opponentsState[i] = AvatarState.OnYourMarks;

            _opponentJumpTimers[i] = 0;
            _opponents[i].Reset();
            // An opponent's trigger calls Jump with the handler's own id, so opponents jump
            // automatically when their trigger fires.
            _opponents[i].GetComponent<HurdlingTriggerHandler>().onTriggerEnterCallback = Jump;
            _opponentAnimators[i] = new HurdlingAnimationController();
            _opponentAnimators[i].Initialize(_opponents[i].Avatar);
            _opponentSlowDownTimer[i] = 0;
        }


        // The base model must be a PlayerModelHurdling. It is used for the jump window, collider
        // switching and effects.
        _modelKinematic = _model as PlayerModelHurdling;
        _modelKinematic.Reset();
        _playerState = AvatarState.OnYourMarks;
        _playerJumpTimer = 0;

        HurdlingTriggerHandler trigger = _modelKinematic.GetComponent<HurdlingTriggerHandler>();
        trigger.onTriggerEnterCallback = OnCollideHurdle;

        _playerAnimator = new HurdlingAnimationController();
        _playerAnimator.Initialize(_model.Avatar);

    }

    /// <summary>
    /// About half a second in, the player takes the On Your Marks pose. Tick Three moves the camera
    /// to its start pose over 1 second and then fixes the follow positions. Two poses everyone On
    /// Your Marks, One poses everyone Get Set, and the finish calls StartGame.
    /// </summary>
    protected override void CountDown()
    {
        _countDownState = new IntroState(this, 3);
        DOVirtual.DelayedCall(0.5f, () => SetPlayerState(AvatarState.OnYourMarks));

        _countDownState.OnTick(IntroState.Tick.Three, () =>
        {
            _cameraModel.transform.DOLocalMove(_startCameraPos, 1.0f).OnComplete(() =>
            {
                _cameraModel.GetComponent<FollowObject>().SetPositions();
            });
            _cameraModel.transform.DOLocalRotate(_startCameraRot, 1.0f);
        });

        _countDownState.OnTick(IntroState.Tick.Two, () =>
        {
            SetOpponentsState(AvatarState.OnYourMarks);
            SetPlayerState(AvatarState.OnYourMarks);
        });

        _countDownState.OnTick(IntroState.Tick.One, () =>
        {
            SetOpponentsState(AvatarState.GetSet);
            SetPlayerState(AvatarState.GetSet);
        });

        _countDownState.OnFinish(StartGame);

        _gameSM.SendState(_countDownState);
    }

    /// <summary>
    /// Taps go straight to OnTapJump, which acts only during Play.
    /// </summary>
    void SetupGestureRecognizers()
    {
        _tapRecognizer = new TKTapRecognizer();
        _tapRecognizer.gestureRecognizedEvent += OnTapJump;
        TouchKit.addGestureRecognizer(_tapRecognizer);
    }

    /// <summary>
    /// Resets the score and speed. Setting Run plays the run sound and dust effect.
    /// </summary>
    void StartRunning()
    {
        _startTimer = _startTimer > 1.0f ? 1.0f : _startTimer;
        _score = 0;
        SetPlayerState(AvatarState.Run);
        _playerSpeed = _initialSpeed;
        _modelKinematic._movement.speed.x = _initialSpeed;
    }
    #endregion


    #region Gestures

    void OnTap(TKTapRecognizer tap)
    {
        if (_gameState == GameState.Play && _playerState == AvatarState.GetSet)
        {
            _tap.Hide();

            StartRunning();

            _tapRecognizer.gestureRecognizedEvent -= OnTap;
            _tapRecognizer.gestureRecognizedEvent += OnTapJump;
        }
    }

    /// <summary>
    /// Jumps are allowed only while running, so a tap mid-jump is ignored, and only while more than
    /// 8 metres before the goal.
    /// </summary>
    void OnTapJump(TKTapRecognizer r)
    {
        if (_gameState == GameState.Play && _playerState == AvatarState.Run)
        {
            if (_model.transform.localPosition.x < _goalPosition - 8)
                Jump(-1, null);
        }
    }
    #endregion

    #region Trigger
    /// <summary>
    /// Marks any hurdle within 4 m for dropping and cuts speed by 0.8, kept at least 7.5. For
    /// example, 8.0 becomes 7.5. It also decrements the combo, which never goes below 0.
    /// </summary>
    void TriggerMistake()
    {
        int id = GetNearestHurdle(4);
        if (id != -1)
        {
            _hurdleToDrop = _playerHurdles[id];
        }
        _playerSpeed -= 0.8f;
        _playerSpeed = Mathf.Clamp(_playerSpeed, 7.5f, 16);
        // The speed is written directly here as well; on the next frame UpdatePlayer replaces it
        // with the curve-scaled value.
        _modelKinematic._movement.speed.x = _playerSpeed;

        // Combo
        _comboMeter--;
        _comboMeter = _comboMeter < 0 ? 0 : _comboMeter;

        _tap.Hide();
        _resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
    }

    /// <summary>
    /// An id of -1 means the player; any other id is the opponent's index.
    /// </summary>
    void Jump(int i, BoxCollider collider)
    {
        if (i != -1)
        {
            SetOpponentState(i, AvatarState.Jump);
        }
        else
            SetPlayerState(AvatarState.Jump);
    }
    #endregion
}
