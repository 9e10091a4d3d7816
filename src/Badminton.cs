/*
 * Runs a timed badminton rally between the player and a scripted opponent, and scores how closely
 * each player swing matches the shuttle's arrival. Each frame UpdateState advances the player,
 * then the opponent, then the ball. The ball's countdown _timeOut is set from distance over
 * _ballSpeed on every launch, and it is the shared clock that the opponent's swing, the player's
 * timing check and the miss rule all read. Input comes from a long-press recognizer: a press
 * starts a pull, a release turns it into a smash, and the smash is judged SMASH_TIME later. When
 * the 15-second clock runs out, input is ignored and the last rally plays out by script, ending in
 * FinishGame once the shuttle drops to the ground.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Badminton : GameBase {
    /// <summary>
    /// Peak height of every shuttle arc, reached halfway through the flight; see MoveBall.
    /// </summary>
    private const float MAX_BALL_HEIGHT = 5f;
    /// <summary>
    /// Seconds on the rally clock _time, set in StartGame.
    /// </summary>
    private const float TOTAL_GAME_TIME = 15f;
    /// <summary>
    /// Each successful hit multiplies _ballSpeed by 1.1, so after three hits from base speed it is
    /// 10 × 1.1³ ≈ 13.31 and flights get shorter.
    /// </summary>
    private const float SPEED_INCREASE = 0.1f;
    private const float BASE_SPEED = 10f;
    /// <summary>
    /// Timing windows in seconds around the shuttle's arrival (_timeOut = 0). Within 0.025 is
    /// Perfect and within 0.1 is Soon or Late. An incoming shuttle more than 0.1 past arrival
    /// without a hit becomes a miss.
    /// </summary>
    private const float DELTA_TIME_WINDOW = 0.025f;
    private const float HIT_TIME_WINDOW = 0.1f;
    /// <summary>
    /// Durations in seconds: the opponent's serve wind-up, the delay between the player's smash
    /// animation and its timing check, and the opponent's smash before it returns to idle.
    /// </summary>
    private const float SERVE_TIME = 0.3f;
    private const float SMASH_TIME = 0.1f;
    private const float OPPONENT_SMASH_TIME = 0.3f;
    /// <summary>
    /// How long past arrival a missed shuttle keeps flying before the opponent serves again.
    /// </summary>
    private const float MISS_TIME = 0.5f;
    /// <summary>
    /// A press held for no longer than this is released back to idle instead of smashing.
    /// </summary>
    private const float MIN_PUL_TIME = 0.15f;

    /// <summary>
    /// Raised each time the shuttle is sent toward the opponent. It carries the player's hit streak
    /// including that hit.
    /// </summary>
    public static event Action<int> PrecissionResult;
    protected void OnPrecissionResult(int value) => PrecissionResult?.Invoke(value);

    /// <summary>
    /// Recognition on touch-down calls OnTap; completion on lift calls OnRelease.
    /// </summary>
    private TKLongPressRecognizer _tapRecognizer;

    private PlayerState _playerState;
    private PlayerState _opponentState;
    private BallState _ballState;

    private TapHoldRelease _indicator;
    private ResultTextHUD _resultHUD;

    /// <summary>
    /// _time is the rally clock counting down from TOTAL_GAME_TIME. _timeOutValue is the full
    /// flight time of the current shot, and _timeOut counts down from it, reaching zero at arrival
    /// and going negative while the shuttle is late.
    /// </summary>
    private float _time;
    private float _timeOut;
    private float _timeOutValue;
    /// <summary>
    /// _comboCounter is the hit streak and is reset to zero on a miss. _scoreComboCounter is the
    /// score multiplier, which a miss only lowers by two.
    /// </summary>
    private int _comboCounter;
    private int _scoreComboCounter;
    private float _score;
    /// <summary>
    /// Shuttle speed in world units per second; reset to BASE_SPEED on each serve.
    /// </summary>
    private float _ballSpeed;

    #region ScreenObjects
    [SerializeField] private PlayerModel _opponent;
    [SerializeField] private Transform _ballTransform;
    [SerializeField] private Transform _opponentRacquetTransform;
    [SerializeField] private Transform _modelRacquetTransform;
    [SerializeField] private Transform _opponentSmashPoint;
    [SerializeField] private Transform _modelSmashPoint;
    [SerializeField] private Transform _environment;
    #endregion

    private GameObject _ballObject;


    /// <summary>
    /// Seconds since the opponent's or the player's last state change; every Set...State call
    /// resets its timer to zero.
    /// </summary>
    private float _opponentTimer;
    private float _playerTimer;

    /// <summary>
    /// Unit vector from the hitter's smash point toward the receiver's, set with each launch.
    /// </summary>
    private Vector3 _ballDirection;

    private BadmintonAnimationController _playerAnimationController;
    private BadmintonAnimationController _opponentAnimationController;

    /// <summary>
    /// Set once the rally clock runs out. From then on input is ignored and the remaining shots are
    /// scripted.
    /// </summary>
    private bool _finishAnimation;

    /// <summary>
    /// Verdict of CheckSmashTimming for a player's swing; Soon means before arrival and Late means
    /// after it.
    /// </summary>
    private enum SmashResult {
        Perfect,
        Late,
        Soon,
        Miss
    }

    /// <summary>
    /// serve keeps the shuttle hidden at the opponent, the two going states fly it, and miss lets
    /// it fly on until the rally restarts.
    /// </summary>
    private enum BallState {
        serve,
        goingToPlayer,
        goingToOpponent,
        miss
    }

    /// <summary>
    /// Shared by player and opponent. pull is the wind-up held before a smash, and only the
    /// opponent uses serve.
    /// </summary>
    private enum PlayerState {
        idle,
        serve,
        pull,
        smash
    }

    #region implemented abstract members of GameBase

    public override string GetName() {
        return LM.game.badminton.title;
    }

    public override string GetTutorial() {
        return LM.game.badminton.tutorial;
    }

    public override string GetTip() {
        return LM.game.badminton.tip;
    }

    public override Type[] GetTutorialHUDS() {
        return new Type[] { typeof(TapHoldTutorialHUD) };
    }

    /// <summary>
    /// Resets score, streaks and speed, wires input, attaches a racquet to each avatar's right hand
    /// and prepares both HUDs hidden. CountDown then starts the intro, whose end calls StartGame.
    /// </summary>
    public override void InitState() {
        base.InitState();

        GM.Avatar.GetRandomAvatar().SetParent(_opponent.transform, false);

        _time = 0;
        _timeOut = 0;
        _timeOutValue = 0;
        _comboCounter = 0;
        _scoreComboCounter = 0;
        _score = 0;
        _ballSpeed = BASE_SPEED;

        // A 0.01 s minimum press makes almost any touch count as recognized, so OnTap fires on
        // touch-down.
        _tapRecognizer = new TKLongPressRecognizer(0.01f, 100f, 1);
        _tapRecognizer.gestureRecognizedEvent += OnTap;
        _tapRecognizer.gestureCompleteEvent += OnRelease;
        TouchKit.addGestureRecognizer(_tapRecognizer);

        GM.LoadEnviroment(Enviroments.Grassfield, _environment);

        AudioController.Play("UI_AmbianceLoop_Field").FadeIn(0.5f);

        _playerState = PlayerState.idle;
        _opponentState = PlayerState.idle;
        _ballState = BallState.serve;

        _ballObject = _ballTransform.gameObject;
        _ballObject.SetActive(false);

        _playerAnimationController = new BadmintonAnimationController();
        _playerAnimationController.Initialize(_model.Avatar);

        _opponentAnimationController = new BadmintonAnimationController();
        _opponentAnimationController.Initialize(_opponent.Avatar);

        _model.Avatar.Attach(_modelRacquetTransform, Bones.RightHand, false);
        _opponent.Avatar.Attach(_opponentRacquetTransform, Bones.RightHand, false);

        // The offsets are set after Attach so they are relative to the hand; both sides use the
        // same pose.
        _modelRacquetTransform.localPosition = new Vector3(0.07f, -0.02f, 0.02f);
        _modelRacquetTransform.localRotation = Quaternion.Euler(350.8f, 190.09f, 264.47f);
        _opponentRacquetTransform.localPosition = new Vector3(0.07f, -0.02f, 0.02f);
        _opponentRacquetTransform.localRotation = Quaternion.Euler(350.8f, 190.09f, 264.47f);

        _finishAnimation = false;

        // The indicator is shown again with each incoming shuttle during play.
        _indicator = UI.GetHUD<GesturesHUD>().GetGesture<TapHoldRelease>();
        _indicator.Init();
        _indicator.Hide();

        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        _resultHUD.Hide();

        CountDown();
    }

    /// <summary>
    /// Order matters here. The player and opponent react to the current _timeOut before UpdateBall
    /// changes states and advances it.
    /// </summary>
    public override bool UpdateState() {
        if (_gameState == GameState.Play) {
            UpdatePlayer();
            UpdateOpponent();
            UpdateBall();

            _time -= Time.deltaTime;

            // The clock only ends play once the player is not in a pull, so a held wind-up is not
            // cut off. _time is then pinned at zero and _finishAnimation stays set.
            if (_time <= 0 && _playerState != PlayerState.pull) {
                _time = 0;
                _finishAnimation = true;
            }
        }

        // The base call runs the intro and score states and reports whether the game has ended.
        return base.UpdateState();
    }

    /// <summary>
    /// Unhooks input, then moves both racquets back under this object before the base teardown
    /// resets the avatars.
    /// </summary>
    public override void FinishState() {
        _tapRecognizer.gestureCompleteEvent -= OnRelease;
        _tapRecognizer.gestureRecognizedEvent -= OnTap;
        _tapRecognizer = null;

        _playerAnimationController = null;
        _opponentAnimationController = null;

        _opponentRacquetTransform.SetParent(transform);
        _modelRacquetTransform.SetParent(transform);

        _resultHUD.Hide();
        base.FinishState();
    }

    public override float GetScore() {
        return _score;
    }

    /// <summary>
    /// Plays the win or lose animation on each side; the base then registers the score and
    /// schedules the score screen.
    /// </summary>
    protected override void FinishGame() {
        _indicator.Hide();
        if (HasWon()) {
            _opponentAnimationController.GoToLoose();
            _playerAnimationController.GoToWin();
        } else {
            _opponentAnimationController.GoToWin();
            _playerAnimationController.GoToLoose();
        }

        base.FinishGame();
    }

    /// <summary>
    /// Called when the intro finishes. It starts the clock and has the opponent serve, which resets
    /// the shuttle.
    /// </summary>
    protected override void StartGame() {
        _time = TOTAL_GAME_TIME;
        SetOpponentState(PlayerState.serve);
        SetPlayerState(PlayerState.idle);
        base.StartGame();
    }
    #endregion

    /// <summary>
    /// A win is a score of at least WIN_TRESHOLD (400).
    /// </summary>
    bool HasWon() {
        return GetScore() >= WIN_TRESHOLD;
    }

    private void UpdateBall() {

        if (_ballState == BallState.goingToOpponent || _ballState == BallState.goingToPlayer) {

            if (_ballState == BallState.goingToPlayer) {
                // During play, an incoming shuttle more than HIT_TIME_WINDOW past arrival with no
                // judged hit becomes a miss.
                if (!_finishAnimation) {
                    if (_timeOut < -HIT_TIME_WINDOW) {
                        SetBallState(BallState.miss);
                    }

                }
                else if (_timeOut <= 0) {
                    if (HasWon()) {
                        SetBallState(BallState.goingToOpponent);
                    } else {
                        if (_ballTransform.position.y <= 0) {
                            FinishGame();
                        }
                    }
                }
                else if (_timeOut < 0.25f && HasWon() && _playerState == PlayerState.pull) {
                    SetPlayerState(PlayerState.smash);
                }
                else if (_timeOut < 0.8f && HasWon() && _playerState == PlayerState.idle) {
                    SetPlayerState(PlayerState.pull);
                }

            } else {
                // On reaching the opponent during play, the shuttle is always returned. After time
                // is up, a losing player gets one more smash from the opponent, while a winning
                // player's shot is left to fall on the opponent's side and end the game.
                if (_timeOut <= 0) {
                    if (!_finishAnimation) {
                        SetBallState(BallState.goingToPlayer);
                    } else {
                        if (!HasWon()) {
                            SetOpponentState(PlayerState.smash);
                            SetBallState(BallState.goingToPlayer);
                        } else {
                            if (_ballTransform.position.y <= 0) {
                                FinishGame();
                            }
                        }
                    }
                }
            }

        } else if (_ballState == BallState.miss) {
            // After MISS_TIME past arrival the player is reset and the opponent serves again at
            // base speed.
            if (_timeOut < -MISS_TIME) {
                SetPlayerState(PlayerState.idle);
                SetOpponentState(PlayerState.serve);
            }
        }

        // _timeOut is ticked after the checks, so a shuttle launched above is first drawn with one
        // frame of flight already done.
        _timeOut -= Time.deltaTime;

        MoveBall();
    }

    private void MoveBall() {
        // t is the fraction of the flight done: 0 at launch, 1 at arrival and above 1 when late.
        // It is only applied in the flying states, so its value before the first launch, while
        // _timeOutValue is zero, is never used.
        var t = 1 - _timeOut / _timeOutValue;

        if (_ballState == BallState.goingToOpponent || _ballState == BallState.goingToPlayer || _ballState == BallState.miss) {
            Vector3 pos;
            if (_ballState == BallState.goingToPlayer || _ballState == BallState.miss) {
                // Horizontal motion is a straight line from the hitter's smash point at
                // _ballSpeed, so a missed shuttle keeps its incoming line.
                pos = _opponentSmashPoint.position + _ballDirection * _ballSpeed * (_timeOutValue - _timeOut);
            } else {
                pos = _modelSmashPoint.position + _ballDirection * _ballSpeed * (_timeOutValue - _timeOut);
            }
            var maxHeight = MAX_BALL_HEIGHT;
            // The arc is a parabola in t that starts and ends at the height of the opponent's
            // smash point and peaks at MAX_BALL_HEIGHT at t = 0.5. With that point at y = 1,
            // heightDiff is 16, so at t = 0.25 the height is 5 − 16 × 0.0625 = 4. Past t = 1 the
            // shuttle keeps falling, which lets the end checks see y ≤ 0.
            var heightDiff = (maxHeight - _opponentSmashPoint.position.y) * 4;

            pos.y = -heightDiff * (t - 0.5f) * (t - 0.5f) + maxHeight;

            // The pitch follows the arc's slope dy/dt, scaled to 30% so the shuttle only tilts
            // slightly.
            var angle = Mathf.Atan(-2 * heightDiff * (t - 0.5f));

            _ballTransform.rotation = Quaternion.Euler(new Vector3(angle * Mathf.Rad2Deg * 0.3f, 0, 0));
            _ballTransform.position = pos;
        }
    }

    /// <summary>
    /// Opponent cycle: serve for SERVE_TIME and then launch; idle until an outgoing shuttle is 0.8
    /// s from arrival; pull until 0.25 s; then smash for OPPONENT_SMASH_TIME. The return launch
    /// itself happens in UpdateBall at arrival.
    /// </summary>
    private void UpdateOpponent() {
        if (_gameState == GameState.Play) {
            if (_opponentState == PlayerState.serve) {
                if (_opponentTimer >= SERVE_TIME) {
                    SetOpponentState(PlayerState.idle);
                    SetBallState(BallState.goingToPlayer);
                }
            }
            else if (_opponentState == PlayerState.idle) {
                if (_ballState == BallState.goingToOpponent && _timeOut <= 0.8f) {
                    // After time is up, the opponent only winds up if the player has not won,
                    // since a winning shot is left to land.
                    if (!_finishAnimation) {
                        SetOpponentState(PlayerState.pull);
                    } else if (!HasWon()) {
                        SetOpponentState(PlayerState.pull);
                    }
                }
            }
            else if (_opponentState == PlayerState.smash) {
                if (_opponentTimer > OPPONENT_SMASH_TIME) {
                    SetOpponentState(PlayerState.idle);
                }
            }
            else if (_opponentState == PlayerState.pull) {
                if (_timeOut < 0.25f) {
                    SetOpponentState(PlayerState.smash);
                }
            }

            _opponentTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// A smash is judged SMASH_TIME after it starts, so a Perfect needs the release about 0.1 s
    /// before arrival.
    /// </summary>
    private void UpdatePlayer() {
        if (_gameState == GameState.Play) {

            if (_playerState == PlayerState.smash) {
                if (_playerTimer > SMASH_TIME) {
                    _playerTimer = 0;
                    SetPlayerState(PlayerState.idle);
                    PlayerSmash();
                }
            }

            _playerTimer += Time.deltaTime;
        }
    }


    /// <summary>
    /// Plays the matching animation and restarts _playerTimer; serve has no player animation.
    /// </summary>
    void SetPlayerState(PlayerState state) {
        switch (state) {
            case PlayerState.idle:
                _playerAnimationController.GoToIdle();
                break;
            case PlayerState.smash:
                _playerAnimationController.GoToSmash();
                break;
            case PlayerState.pull:
                _playerAnimationController.GoToPul();
                break;
        }
        _playerState = state;
        _playerTimer = 0;
    }

    /// <summary>
    /// Setting serve also puts the ball into its serve state, which resets speed and hides the
    /// shuttle until UpdateOpponent launches it.
    /// </summary>
    private void SetOpponentState(PlayerState state) {

        switch (state) {
            case PlayerState.idle:
                _opponentAnimationController.GoToIdle();
                break;
            case PlayerState.serve:
                SetBallState(BallState.serve);
                _opponentAnimationController.GoToSmash();
                break;
            case PlayerState.smash:
                _opponentAnimationController.GoToSmash();
                break;
            case PlayerState.pull:
                _opponentAnimationController.GoToPul();
                break;
        }

        _opponentTimer = 0;
        _opponentState = state;
    }

    /// <summary>
    /// Each launch places the shuttle at the hitter's racquet and takes its flight time and
    /// direction from the current _ballSpeed; MoveBall moves it from then on.
    /// </summary>
    void SetBallState(BallState state) {

        switch (state) {
            case BallState.goingToOpponent:
                // The streak is reported as _comboCounter + 1 because PlayerSmash raises the
                // counter only after this call.
                OnPrecissionResult(_comboCounter + 1);
                AudioController.Play("Shared_Hit");
                _ballTransform.position = _modelRacquetTransform.position;
                ComputeTravelTime(true, out _timeOutValue, out _ballDirection);
                _timeOut = _timeOutValue;
                break;
            case BallState.goingToPlayer:
                AudioController.Play("Shared_Hit");
                _ballObject.SetActive(true);
                _ballTransform.position = _opponentRacquetTransform.position;
                ComputeTravelTime(false, out _timeOutValue, out _ballDirection);

                // The timing indicator is only shown while the player can still act.
                if (!_finishAnimation) {
                    _indicator.SetTime(_timeOutValue, 0.2f);
                    _indicator.Show();
                }

                _timeOut = _timeOutValue;
                break;
            case BallState.serve:
                _ballTransform.position = _opponentSmashPoint.position;
                _ballSpeed = BASE_SPEED;
                _ballObject.SetActive(false);
                break;
            case BallState.miss:
                _comboCounter = 0;
                // The multiplier drops by two but not below zero: 5 becomes 3 and 1 becomes 0.
                _scoreComboCounter = Mathf.Clamp(_scoreComboCounter - 2, 0, _scoreComboCounter);
                _resultHUD.ShowResult(ResultTextHUD.Result.Miss, true);
                break;
        }

        _ballState = state;
    }

    /// <summary>
    /// Judges the time to arrival. |_timeOut| ≤ 0.025 is Perfect. Up to 0.1 is Soon while the
    /// shuttle is still coming (_timeOut &gt; 0) and Late after it. Anything further is Miss. For
    /// example, _timeOut = −0.06 gives Late.
    /// </summary>
    private SmashResult CheckSmashTimming() {
        var timeout = Mathf.Abs(_timeOut);
        return
            timeout <= DELTA_TIME_WINDOW ? SmashResult.Perfect :
            timeout <= HIT_TIME_WINDOW ? (_timeOut > 0 ? SmashResult.Soon : SmashResult.Late) :
            SmashResult.Miss;
    }

    /// <summary>
    /// Shows feedback for the judged swing and, on any hit, scores it and sends the shuttle back.
    /// While finishing it does nothing.
    /// </summary>
    private void PlayerSmash() {
        var timming = CheckSmashTimming();

        if (!_finishAnimation) {
            if (timming == SmashResult.Perfect) {
                _indicator.HidePerfect();
                _resultHUD.ShowResult(ResultTextHUD.Result.Perfect, true);

            } else if (timming == SmashResult.Late || timming == SmashResult.Soon) {
                if (timming == SmashResult.Late) {
                    _indicator.HideLate();
                    _resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
                } else {
                    _resultHUD.ShowResult(ResultTextHUD.Result.Good, true);
                    _indicator.HideSoon();
                }
            }

            // A shuttle already missed on its way keeps that one miss.
            else if (_ballState != BallState.miss) {
                SetBallState(BallState.miss);
            }

            // This must run after the HUD feedback. The speed increase applies after scoring, so
            // this hit is scored at its own speed, and before the return, so its flight time and
            // its movement use the same speed.
            if (timming == SmashResult.Perfect || timming == SmashResult.Late || timming == SmashResult.Soon) {
                _scoreComboCounter++;
                // Example: a first Perfect hit at speed 10 scores 10 × 1 × 1.4 × 1.2 = 16.8. A
                // following Late hit at speed 11 scores 11 × 2 × 1.4 = 30.8.
                _score += _ballSpeed * _scoreComboCounter * 1.4f * ((timming == SmashResult.Perfect) ? 1.2f : 1f);
                _ballSpeed *= 1 + SPEED_INCREASE;
                SetBallState(BallState.goingToOpponent);
                _comboCounter++;
            }
        }
    }

    /// <summary>
    /// Flight time is the distance between the two smash points over the current speed, so 20 units
    /// at speed 10 takes 2 s. The magnitude is read before Normalize shortens the vector to unit
    /// length.
    /// </summary>
    private void ComputeTravelTime(bool playerSmash, out float time, out Vector3 direction) {
        if (playerSmash) {
            direction = _opponentSmashPoint.position - _modelSmashPoint.position;
        } else {
            direction = _modelSmashPoint.position - _opponentSmashPoint.position;
        }
        time = direction.magnitude / _ballSpeed;
        direction.Normalize();
    }

    /// <summary>
    /// Touch-down starts a pull only from idle during play. Presses while swinging, before the
    /// start or after time is up are ignored.
    /// </summary>
    private void OnTap(TKLongPressRecognizer tap) {
        if (!_finishAnimation) {
            if (_playerState == PlayerState.idle && _gameState == GameState.Play) {
                SetPlayerState(PlayerState.pull);
            }
        }
    }

    /// <summary>
    /// A release smashes only if the pull was held longer than MIN_PUL_TIME and a shuttle is
    /// incoming. Otherwise the player drops back to idle without being judged.
    /// </summary>
    private void OnRelease(TKLongPressRecognizer tap) {
        if (_playerState == PlayerState.pull && !_finishAnimation) {
            if (MIN_PUL_TIME < _playerTimer && _ballState == BallState.goingToPlayer) {
                SetPlayerState(PlayerState.smash);
            } else {
                SetPlayerState(PlayerState.idle);
            }
        }
    }
}
