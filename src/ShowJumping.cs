/*
 * Runs a show-jumping minigame in which the horse moves along world x and the player taps near tap
 * markers and swipes up near hurdle markers. During play a small state machine goes from Run into
 * Tap or Swipe when the horse comes within 0.5 units of the next marker, and back to Run once it
 * passes 0.5 units beyond it. TouchKit callbacks act only in the matching state. At the end
 * circuit the state becomes End, the horse slows down, and the score is calculated once; that
 * choice of score picks the win or lose animation and finishes the game.
 */
using UnityEngine;

public class ShowJumping : GameBase
{
    /// <summary>
    /// Starting value of _gameTime, which UpdateTimer counts down during play.
    /// </summary>
    private const float TOTAL_TIME = 15.0f;
    /// <summary>
    /// Horse speed along x, in world units per second.
    /// </summary>
    private const float INITIAL_SPEED = 4.7f;
    /// <summary>
    /// Rise per second of the run animation speed; going from 0 to 1 takes about 3.3 s.
    /// </summary>
    private const float ANIM_SPEED_INCREMENT = 0.3f;
    /// <summary>
    /// Deceleration per second at the end, also used as a divisor in the score formula.
    /// </summary>
    private const float SPEED_REDUCER_AT_END = 10.0f;
    /// <summary>
    /// Half-width of every gesture window: a window opens 0.5 units before a marker's x and closes
    /// 0.5 units after it, about 0.21 s at 4.7 units per second.
    /// </summary>
    private const float GESTURE_RECOGNITION_THRESHOLD = 0.5f;
    private const float TIME_RESETING_RUN_ANIM = 0.5f;

    [SerializeField]
    private Transform _envPosition;
    [SerializeField]
    private Canvas _showJumpUI;
    /// <summary>
    /// Markers whose x positions set the tap windows, used in array order.
    /// </summary>
    [SerializeField]
    private RectTransform[] _tapIcons;
    [SerializeField]
    private RectTransform[] _swipeIcons;
    [SerializeField]
    private RectTransform _targetIcon;
    [SerializeField]
    private HorseAnimatorController _horseAnimator;
    [SerializeField]
    private Transform _endCircuit;
    [SerializeField]
    private Tap[] _tapObjects;
    [SerializeField]
    private ShowJumpingSwipe[] _swipeObjects;
    [SerializeField]
    private GameObject _targetObject;
    /// <summary>
    /// Indexed together with _swipeObjects, so it needs at least as many entries as there are swipe
    /// objects; InitState also places five bars.
    /// </summary>
    [SerializeField]
    private Rigidbody[] _barRigidbodies;

    private float _totalScore;
    private float _gameTime;
    TKTapRecognizer _tapRecognizer;
    TKSwipeRecognizer _swipeRecognizer;
    private float _horsePosition;
    private float _currentSpeed;
    private int _tapIndex, _swipeIndex;
    /// <summary>
    /// Sum of the reaction times per window, until CalculateScore divides it by the number of tap
    /// markers.
    /// </summary>
    private float _averageTapReactionTime;
    /// <summary>
    /// Delay from the opening of the current tap window to the latest tap in it; 0 means there has
    /// been no tap yet.
    /// </summary>
    private float _currentTapReactionTime;
    private float _currentTapStartingTime;
    private float _hurdlesClearedCounter;
    private ShowJumpingAnimatorController _modelAnimator;
    /// <summary>
    /// Run animation speed, raised toward 1 by UpdateMovement and set to 0.5 after each hurdle.
    /// </summary>
    private float _animActualRunSpeed;
    private ShowJumpingState _showJumpingState;
    /// <summary>
    /// Makes CalculateScore, and the FinishGame call inside it, run only once per run.
    /// </summary>
    private bool _isScoreCalculated;
    /// <summary>
    /// Set by the first swipe in a hurdle window; it blocks later swipes in that window and decides
    /// whether the bar falls.
    /// </summary>
    private bool _wasCurrentSwipeMade;

    private ResultTextHUD _resultHUD;

    /// <summary>
    /// Run between markers, Tap or Swipe while inside a marker's window, and End after the end
    /// circuit.
    /// </summary>
    private enum ShowJumpingState
    {
        Init,
        Run,
        Tap,
        Swipe,
        End
    }

    /// <summary>
    /// Horse sound now playing; it is stopped before each switch between gallop and jump sounds.
    /// </summary>
    private AudioObject _lastSound;
    /// <summary>
    /// Taps since the last successful swipe; exactly 4 makes that swipe Perfect.
    /// </summary>
    private int _tapsCount = 0;

    [SerializeField]
    private ParticleSystem _frontalDirtParticles;
    [SerializeField]
    private ParticleSystem _backDirtParticles;

    public override float GetScore()
    {
        // A negative total is reported as 0.
        if (_totalScore >= 0)
        {
            return _totalScore;
        }
        else
        {
            return 0;
        }
    }

    /* -- GameInfo -- */
    public override string GetName()
    {
        return LM.game.showjumping.title;
    }

    public override string GetTutorial()
    {
        return LM.game.showjumping.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.showjumping.tip;
    }

    public override System.Type[] GetTutorialHUDS()
    {
        return new System.Type[]{typeof(TimedTapTutorialHUD), typeof(SwipeUpTutorialHUD)};
    }

    /* -- Class IState -- */
    public override void InitState()
    {
        base.InitState();

        GM.LoadEnviroment(Enviroments.Grassfield, _envPosition);
        AudioController.Play("UI_AmbianceLoop_Field").FadeIn(0.5f);

        _showJumpUI.worldCamera = _cameraModel.GetComponentInChildren<Camera>();
        _showJumpUI.gameObject.SetActive(true);
        _targetObject.SetActive(false);
        // The bars go back to fixed local positions each run, so the first five entries must
        // exist.
        _barRigidbodies[0].transform.localPosition = new Vector3(20.101f, 1.189f, 44.875f);
        _barRigidbodies[1].transform.localPosition = new Vector3(10.165f, 1.189f, 44.875f);
        _barRigidbodies[2].transform.localPosition = new Vector3(0.303f, 1.189f, 44.875f);
        _barRigidbodies[3].transform.localPosition = new Vector3(-9.731f, 1.189f, 44.875f);
        _barRigidbodies[4].transform.localPosition = new Vector3(-19.611f, 1.189f, 44.875f);

        // CountDown runs before gestures, avatars and UI are set up; the intro state it sends
        // calls StartGame when it finishes.
        CountDown();
        InitGesture();
        InitAvatars();
        InitMemberVariables();
        InitUIShowJumping();
    }

    public override bool UpdateState()
    {
        if (_gameState == GameState.Play)
        {
            UpdateMovement();
            UpdateTimer();
            CheckGestures();

            // The end is reached by position, not by the timer.
            if (_horsePosition >= _endCircuit.position.x)
            {
                _showJumpingState = ShowJumpingState.End;
                HandleEnding();
            }
        }
        else if (_gameState == GameState.Finish)
        {
            UpdateMovement();
            HandleEnding();
        }

        return base.UpdateState();
    }
    public override void FinishState()
    {
        base.FinishState();

        _frontalDirtParticles.Stop();
        _backDirtParticles.Stop();

        for (int i = 0; i < _tapObjects.Length; i++)
        {
            _tapObjects[i].Finish();
        }

        // The bars are frozen again so that fallen bars stop moving.
        for (int i = 0; i < _swipeObjects.Length; i++)
        {
            _swipeObjects[i].Finish();
            _barRigidbodies[i].useGravity = false;
            _barRigidbodies[i].velocity = Vector3.zero;
        }

        _resultHUD.Hide();
        // Removes every gesture recognizer from TouchKit, including the two added in InitGesture.
        TouchKit.removeAllGestureRecognizers ();
    }

    protected override void StartGame()
    {
        base.StartGame();

        _showJumpingState = ShowJumpingState.Run;
        // The recognizers were created disabled in InitGesture and respond only from this point
        // on.
        _swipeRecognizer.enabled = true;
        _tapRecognizer.enabled = true;
        _modelAnimator.Run();
        _horseAnimator.Run();
        _targetObject.SetActive(true);

        _lastSound = AudioController.Play("ShowJumping_HorseFast", _model.transform);
        _lastSound.FadeIn(0.5f);

        // particles
        _frontalDirtParticles.Play();
        _backDirtParticles.Play();
    }

    protected override void FinishGame()
    {
        // The handlers are detached so that later taps and swipes change nothing; the recognizers
        // stay registered until FinishState.
        base.FinishGame();

        _frontalDirtParticles.Stop();
        _backDirtParticles.Stop();

        _targetObject.SetActive(false);
        _swipeRecognizer.gestureRecognizedEvent -= OnSwipeUp;
        _tapRecognizer.gestureRecognizedEvent -= OnTap;
    }
     
    protected override void CountDown()
    {
        // The intro state calls StartGame when it ends, and _gameState becomes CountDown after the
        // state is sent.
        IntroState introState = new IntroState(this);
        introState.OnFinish(StartGame);
        _gameSM.SendState(introState);

        _gameState = GameState.CountDown;
    }

    private void InitMemberVariables()
    {
        _gameTime = TOTAL_TIME;
        _currentSpeed = INITIAL_SPEED;
        _tapIndex = 0;
        _swipeIndex = 0;
        _hurdlesClearedCounter = 0;
        _averageTapReactionTime = 0;
        _currentTapReactionTime = 0;
        _currentTapStartingTime = 0;
        _totalScore = 0;
        _animActualRunSpeed = 0;
        _showJumpingState = ShowJumpingState.Init;
        // Setting this to false lets CalculateScore run again in the new run.
        _isScoreCalculated = false;
        _wasCurrentSwipeMade = false;

        _tapsCount = 0;
    }

    private void InitGesture()
    {
        _swipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Up, 0.25f); // <- detect fast swipes up, minimal displacement .25cm, minimal velocity 2cm/s (default)
        _swipeRecognizer.gestureRecognizedEvent += OnSwipeUp;

        _tapRecognizer = new TKTapRecognizer();
        _tapRecognizer.gestureRecognizedEvent += OnTap;

        TouchKit.addGestureRecognizer(_swipeRecognizer);
        TouchKit.addGestureRecognizer(_tapRecognizer);

        // Kept disabled until StartGame, so gestures made during the countdown are not recognized.
        _swipeRecognizer.enabled = false;
        _tapRecognizer.enabled = false;
    }

    private void InitAvatars()
    {
        _modelAnimator = new ShowJumpingAnimatorController();
        _modelAnimator.Initialize(_model.Avatar);
    }

    private void InitUIShowJumping()
    {
        for (int i = 0; i < _tapObjects.Length; i++)
        {
            _tapObjects[i].Show();
            _tapObjects[i].ResetAlpha();
            _tapObjects[i].SetSpeed(0.05f);
        }

        for (int i = 0; i < _swipeObjects.Length; i++)
        {
            _swipeObjects[i].Initialize();
            _swipeObjects[i].Show();
            _barRigidbodies[i].useGravity = false;
        }

        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        _resultHUD.Hide();
        _resultHUD.SetTimeOut(1.0f, 0.2f, 0.5f);
    }

    void OnSwipeUp(TKSwipeRecognizer swipe)
    {
        // Only the first swipe in a jump window clears the hurdle.
        if (_showJumpingState == ShowJumpingState.Swipe && !_wasCurrentSwipeMade)
        {
            _hurdlesClearedCounter++;
            _swipeObjects[_swipeIndex].HideObject();
            _wasCurrentSwipeMade = true;

            // Four taps since the last successful swipe show Perfect and any other count shows
            // Good, then the count goes back to 0; taps made before a missed hurdle carry over.
            if (_tapsCount == 4)
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Perfect);
            }
            else
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Good);
            }

            _tapsCount = 0;
        }
    }

    void OnTap(TKTapRecognizer tap)
    {
        if (_showJumpingState == ShowJumpingState.Tap)
        {
            // Each tap overwrites the reaction time, so the last tap inside the window is the one
            // that gets graded.
            _currentTapReactionTime = Time.time - _currentTapStartingTime;

            _tapsCount++;

            _tapObjects[_tapIndex].StartAnimation(false, true);
        }
    }

    private void UpdateMovement()
    {
        // The horse moves only along x, and the target icon follows its x.
        _model.transform.position = new Vector3(_model.transform.position.x + _currentSpeed * Time.deltaTime, _model.transform.position.y, _model.transform.position.z);
        _horsePosition = _model.transform.position.x;
        _targetIcon.position = new Vector3(_horsePosition, _targetIcon.position.y, _targetIcon.position.z);

        // The rise stops once the speed is 1 or more; a value such as 0.99 can step a little past
        // 1.
        if (_animActualRunSpeed < 1)
        {
            _animActualRunSpeed += ANIM_SPEED_INCREMENT * Time.deltaTime;
        }

        _modelAnimator.SetRunSpeed(_animActualRunSpeed);
        _horseAnimator.SetRunSpeed(_animActualRunSpeed);
    }

    private void CheckGestures()
    {
        switch (_showJumpingState) 
        {
            case ShowJumpingState.Run:
                RunPhase();
                break;

            case ShowJumpingState.Tap:
                TapPhase();
                break;

            case ShowJumpingState.Swipe:
                SwipePhase();
                break;
        }
    }

    private void RunPhase()
    {
        if (_tapIndex < _tapIcons.Length)
        {
            float minPositionTapIcon = _tapIcons[_tapIndex].transform.position.x - GESTURE_RECOGNITION_THRESHOLD;
            // Records when the window opened, for the reaction time. _wasCurrentSwipeMade is
            // cleared here, when a tap window opens, and not when a swipe window opens.
            if (_horsePosition >= minPositionTapIcon)
            {
                _showJumpingState = ShowJumpingState.Tap;
                _currentTapStartingTime = Time.time;
                _wasCurrentSwipeMade = false;
            }
        }

        // Checked after the tap test, so if both windows open on the same frame the swipe state
        // wins.
        if (_swipeIndex < _swipeIcons.Length)
        {
            float minPositionSwipeIcon = _swipeIcons[_swipeIndex].transform.position.x - GESTURE_RECOGNITION_THRESHOLD;
            if (_horsePosition >= minPositionSwipeIcon)
            {
                _showJumpingState = ShowJumpingState.Swipe;
                _modelAnimator.Jump();
                _horseAnimator.Jump();

                // While the horse is in the air the dirt particles stop and the gallop sound is
                // swapped for the jump sound.
                _frontalDirtParticles.Stop();
                _backDirtParticles.Stop();
                _swipeObjects[_swipeIndex].Show();

                _lastSound.Stop();
                _lastSound = AudioController.Play("ShowJumping_HorseJump");
            }
        }
    }

    private void TapPhase()
    {
        // Reads _tapIcons[_tapIndex], which RunPhase checked was in range before it entered this
        // state.
        float maxPositionTapIcon = _tapIcons[_tapIndex].transform.position.x + GESTURE_RECOGNITION_THRESHOLD;
        if (_horsePosition >= maxPositionTapIcon)
        {
            // No tap in the window counts as 2 s. Grades are Perfect under 0.1 s, Good under 0.2 s
            // and Miss otherwise, so a tap 0.15 s after the window opens is Good.
            if (_currentTapReactionTime == 0)
            {
                _currentTapReactionTime = 2;
            }

            if (_currentTapReactionTime < 0.1f)
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Perfect);
            }
            else if (_currentTapReactionTime < 0.2f)
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Good);
            }
            else
            {
                _resultHUD.ShowResult(ResultTextHUD.Result.Miss);
            }

            _averageTapReactionTime += _currentTapReactionTime;
            _currentTapReactionTime = 0;
            _showJumpingState = ShowJumpingState.Run;
            _tapIndex++;
        }
    }

    private void SwipePhase()
    {
        float maxPositionSwipeIcon = _swipeIcons[_swipeIndex].transform.position.x + GESTURE_RECOGNITION_THRESHOLD;
        if (_horsePosition >= maxPositionSwipeIcon)
        {
            // With no swipe, the bar gets gravity and a sideways push of 1 or 2 units per second
            // (the integer Random.Range leaves out 3), and Miss is shown.
            if (!_wasCurrentSwipeMade)
            {
                _barRigidbodies[_swipeIndex].useGravity = true;
                _barRigidbodies[_swipeIndex].AddForce(new Vector3(Random.Range(1, 3), 0, 0), ForceMode.VelocityChange);
                _resultHUD.ShowResult(ResultTextHUD.Result.Miss);
            }

            _showJumpingState = ShowJumpingState.Run;
            _swipeIndex++;
            _modelAnimator.Run();
            _horseAnimator.Run();

            _frontalDirtParticles.Play();
            _backDirtParticles.Play();

            _lastSound.Stop();
            _lastSound = AudioController.Play("ShowJumping_HorseFast");
            _lastSound.FadeIn(1f);

            // The run animation restarts from 0.5 and climbs back to 1 in about 1.7 s.
            _animActualRunSpeed = 0.5f;
        }
    }

    private void HandleEnding()
    {
        // Speed drops by 10 per second, and the clamp keeps it from going below 0; from 4.7 the
        // horse stops in 0.47 s.
        _currentSpeed -= Mathf.Clamp(SPEED_REDUCER_AT_END * Time.deltaTime, 0, _currentSpeed);

        if (!_isScoreCalculated)
        {
            CalculateScore();
        }
    }

    private void CalculateScore()
    {
        _isScoreCalculated = true;
        // The summed reaction time is averaged over all tap markers and clamped to 0.1..3 s. With
        // 5 hurdles cleared and an average of 0.15 s: 5 / (10 × 0.15) = 3.33, its root is 1.83,
        // and × 550 gives ≈ 1004. An average at or below 0.1 gives 5 / 1, or ≈ 1230. The result is
        // then limited to 0..1500.
        _averageTapReactionTime = Mathf.Clamp(_averageTapReactionTime / _tapIcons.Length, 0.1f, 3);
        _totalScore = Mathf.Clamp(Mathf.Sqrt(_hurdlesClearedCounter / (SPEED_REDUCER_AT_END * _averageTapReactionTime)) * 550, 0, 1500);

        if (_totalScore < WIN_TRESHOLD)
        {
            _modelAnimator.Lose();
            _horseAnimator.Lose();
        }
        else
        {
            _modelAnimator.Win();
            _horseAnimator.Win();
        }

        // The game finishes from here, on the first frame of End.
        FinishGame();
    }

    private void UpdateTimer()
    {
        _gameTime -= Time.deltaTime;
    }
}
