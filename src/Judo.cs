/*
 * Runs a three-stage pattern-tracing minigame. Each stage briefly shows a path across nine grid
 * dots, then the player must drag through the dots in the same order before a 4.5-second stage
 * timer runs out. UpdateState drives a per-frame cycle: pattern display, tracing, a short wait
 * after success or failure, a 5.25-second gap with the grid hidden, and finally a 1.8-second end
 * delay after the third stage. Pointer callbacks from JudoGridHandler objects feed touches into
 * shared stage state, and each stage adds its remaining time multiplied by its correctness
 * percentage to the total score. InitGrid must run before ResetStage, because it builds the
 * sequence and the dot image arrays that ResetStage reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Judo : GameBase
{
    /// <summary>
    /// Stage order. SwapCurrentStage steps through these values, and the integer value of each
    /// playing stage indexes _sequenceOrder to pick that stage's shape.
    /// </summary>
    private enum JudoStageIndex
    {
        FirstStage,
        SecondStage,
        ThirdStage,
        End
    }

    private const int NUM_STAGES = 3;
    private const int GRID_SIZE = 9;
    private const float TOTAL_TIME = 19.5f;
    private const float STAGE_DURATION = 4.5f;
    private const float SHOW_PATTERN_DURATION = 0.75f;
    private const float SUCCEED_STAGE_THRESHOLD = 250f;
    private const float TIME_BETWEEN_STAGES = 5.25f;
    private const float WAIT_TIME_TO_HIDE_PATTERN = 0.5f;
    private const float END_TIME = 1.8f;

    #region Member variables

    [SerializeField] private PlayerModel _opponent = null;
    [SerializeField] private Transform _environmentTransform = null;
    [SerializeField] private Sprite _dotActive = null;
    [SerializeField] private Sprite _dotInactive = null;

    private JudoGridHUD _judoGrid;
    private ResultTextHUD _resultHUD;
    private JudoAnimatorController _modelAnimator;
    private JudoAnimatorController _opponentAnimator;
    private JudoStageIndex _judoStage;
    private Image[] _gridPointsList;
    private Image[] _highLightDotList;
    private Image _judoGridImage;
    /// <summary>
    /// Index into _sequence of the next dot the player must reach. It goes back to 0 when a trace
    /// completes and at each new stage.
    /// </summary>
    private int _stageCounter;
    /// <summary>
    /// Seconds left to trace. It counts down only once the pattern is hidden, can drop below zero,
    /// and is read and adjusted by CalculatePatternScore.
    /// </summary>
    private float _currentStageLeftTime;

    private int _buttonPointed;
    private GameObject[] _buttonList;
    private GameObject[] _buttonColliderList;
    /// <summary>
    /// Set on the first correct dot. From then on, having no touch held counts as a failed trace in
    /// CheckCurrentStageStatus.
    /// </summary>
    private bool _isCurrentSequenceStarted;
    private bool _isCurrentSecuenceCompleted;
    private bool _isCurrentSequenceFailed;
    private bool _touchPressed;
    private float _totalScore;

    /// <summary>
    /// Holds all eight shapes from Shape, keyed 0 to 7, but _sequenceOrder only ever selects keys 0
    /// to 3.
    /// </summary>
    private Dictionary<int, int[]> _shapes;
    /// <summary>
    /// Arrow images keyed by their object names. DrawRelation looks them up by two-digit keys.
    /// </summary>
    private Dictionary<string, Image> arrowListSequenced;
    /// <summary>
    /// Arrows drawn by correct player moves. They are kept so they can be turned green on success
    /// and reset to white by CleanRelations.
    /// </summary>
    private List<Image> arrowListed;
    private string[] _relationsKeyList;

    private int[] _sequence;
    /// <summary>
    /// Shuffled copy of {0,1,2,3}. Stage index s plays shape _sequenceOrder[s], so the three stages
    /// always get three different shapes.
    /// </summary>
    private int[] _sequenceOrder;
    /// <summary>
    /// Distinct dots the player has correctly reached this stage, in order. Its size is GRID_SIZE,
    /// and the duplicate check in AddCurrentNumberToUserSequence keeps it within that.
    /// </summary>
    private int[] _currentUserSequence;
    private int _userCurrentSequenceCounter;

    private bool _patternHasToBeShown;
    /// <summary>
    /// Countdown for how long the pattern stays visible. It is 0.75 s for the first stage's display
    /// and is reset to 1 s after each display ends.
    /// </summary>
    private float _patternShowTime;
    private float _counterTimeBetweenStages;
    private bool _isGameBetweenStages;

    private bool _isFailAnimationPlayed;
    /// <summary>
    /// Counts down from WAIT_TIME_TO_HIDE_PATTERN after a failure; the stage is swapped once it
    /// runs out.
    /// </summary>
    private float _showFailAnimTime;
    private float _completedPatternStartingTime;

    private float _endTimer;

    #endregion

    protected override float GameTimeout { get { return TOTAL_TIME; } }

    public override string GetName()
    {
        return LM.game.judo.title;
    }

    public override string GetTutorial()
    {
        return LM.game.judo.tutorial;
    }

    public override string GetTip()
    {
        return LM.game.judo.tip;
    }

    public override System.Type[] GetTutorialHUDS()
    {
        return new System.Type[]
        {
            typeof(JudoTutorialHUD)
        };
    }

    public override void InitState()
    {
        base.InitState();

        GM.LoadEnviroment(Enviroments.IndoorArena, _environmentTransform);
        AudioController.Play("UI_AmbianceLoop_Indoor").FadeIn(0.5f);

        _judoGrid = UI.GetHUD<JudoGridHUD>();
        _resultHUD = UI.GetHUD<ResultTextHUD>();
        _resultHUD.Init();
        _resultHUD.Hide();

        CountDown();

        InitMemberVariables();
        InitGrid();
        ResetStage();

        GM.Avatar.GetRandomAvatar().SetParent(_opponent.transform, false);

        _modelAnimator = new JudoAnimatorController();
        _opponentAnimator = new JudoAnimatorController();

        _opponentAnimator.Initialize(_opponent.Avatar);
        _modelAnimator.Initialize(_model.Avatar);
    }

    public override bool UpdateState()
    {
        switch (_gameState)
        {
            case GameState.Play:
                if (_judoStage != JudoStageIndex.End)
                {
                    if (_isGameBetweenStages)
                    {
                        HandleGameBetweenStages();
                    }
                    else
                    {
                        CheckCurrentStageStatus();
                    }
                }
                else
                {
                    // After the third stage is swapped out, the game only waits END_TIME seconds
                    // and then finishes.
                    _endTimer += Time.deltaTime;

                    if (_endTimer >= END_TIME)
                    {
                        FinishGame();
                    }
                }
                break;
        }

        return base.UpdateState();
    }

    public override void FinishState()
    {
        base.FinishState();

        _modelAnimator = null;
        _opponentAnimator = null;
        arrowListed = null;
        _resultHUD.Hide();
    }

    public override float GetScore()
    {
        return _totalScore;
    }

    #region Callbacks

    /// <summary>
    /// Sprite dots can only start a trace: a correct touch is checked only while no dot has been
    /// reached yet, but every dot entered is checked for a wrong entry. Example: entering the first
    /// dot while held runs CheckCorrectTouches, which moves _stageCounter to 1 and records the dot.
    /// The following CheckIncorrectTouches then finds that dot already traced and does not fail.
    /// </summary>
    public void EnterOnSpriteButton(int numberOnGrid)
    {
        if (!_patternHasToBeShown && _touchPressed)
        {
            if (_stageCounter == 0)
            {
                CheckCorrectTouches(numberOnGrid);
            }
            CheckIncorrectTouches(numberOnGrid);
        }
    }

    /// <summary>
    /// A press both marks the touch as held and checks the dot, so a trace can start by pressing
    /// directly on the first dot. The held flag is set even while the pattern is being shown.
    /// </summary>
    public void OnTouchDownSpriteButton(int numberOnGrid)
    {
        _touchPressed = true;

        if (!_patternHasToBeShown)
        {
            if (_stageCounter == 0)
            {
                CheckCorrectTouches(numberOnGrid);
            }
            CheckIncorrectTouches(numberOnGrid);
        }
    }

    /// <summary>
    /// Releases are ignored while the pattern is shown, so _touchPressed keeps its value until the
    /// next counted release or until ResetStage.
    /// </summary>
    public void OnTouchUpSpriteButton()
    {
        if (!_patternHasToBeShown)
        {
            _touchPressed = false;
        }

    }

    /// <summary>
    /// Collider dots advance the trace. Once the stage has failed, further collider entries are
    /// ignored.
    /// </summary>
    public void EnterOnColliderButton(int numberOnGrid)
    {
        if (!_patternHasToBeShown && _touchPressed && !_isCurrentSequenceFailed)
        {
            CheckCorrectTouches(numberOnGrid);
        }

    }

    public void OnTouchDownColliderButton(int numberOnGrid)
    {
        _touchPressed = true;
        Debug.Log("O " + numberOnGrid);
        if (!_patternHasToBeShown && !_isCurrentSequenceFailed)
        {
            CheckCorrectTouches(numberOnGrid);
        }

    }

    public void OnTouchUpColliderButton()
    {
        if (!_patternHasToBeShown)
        {
            _touchPressed = false;
        }

    }

    public void OnTouchUpGrid()
    {
        if (!_patternHasToBeShown)
        {
            _touchPressed = false;
        }
    }

    public void OnTouchDownGrid()
    {
        if (!_patternHasToBeShown)
        {
            _touchPressed = true;
        }
    }

    #endregion

    #region Protected

    protected override void StartGame()
    {

        base.StartGame();
        _judoGrid.Show();

        // Grid-level press and release only track whether a touch is held; dot numbers come only
        // from the button handlers.
        GameObject grid = GameObject.FindWithTag("JudoGrid");
        grid.GetComponent<JudoGridHandler>().SetUpGridCallback(OnTouchUpGrid);
        grid.GetComponent<JudoGridHandler>().SetDownGridCallback(OnTouchDownGrid);

        _buttonList = GameObject.FindGameObjectsWithTag("JudoGridButtons");
        _buttonColliderList = GameObject.FindGameObjectsWithTag("JudoGridColliders");

        // Assumes at least GRID_SIZE objects under each tag. The index i only picks an object; the
        // number each callback receives is parsed from that object's name by JudoGridHandler.
        for (int i = 0; i < GRID_SIZE; ++i)
        {
            _buttonList[i].GetComponent<JudoGridHandler>().SetEnterSpriteCallback(EnterOnSpriteButton);
            _buttonList[i].GetComponent<JudoGridHandler>().SetDownSpriteCallback(OnTouchDownSpriteButton);
            _buttonList[i].GetComponent<JudoGridHandler>().SetUpSpriteCallback(OnTouchUpSpriteButton);

            _buttonColliderList[i].GetComponent<JudoGridHandler>().SetEnterColliderCallback(EnterOnColliderButton);
            _buttonColliderList[i].GetComponent<JudoGridHandler>().SetDownColliderCallback(OnTouchDownColliderButton);
            _buttonColliderList[i].GetComponent<JudoGridHandler>().SetUpColliderCallback(OnTouchUpColliderButton);
        }

        _gameState = GameState.Play;
    }

    protected override void FinishGame()
    {
        _gameState = GameState.Finish;
        _judoGrid.Hide();
        base.FinishGame();
    }

    #endregion

    #region Private

    private void InitMemberVariables()
    {
        _stageCounter = 0;
        _isCurrentSecuenceCompleted = false;
        _isCurrentSequenceStarted = false;
        _isCurrentSequenceFailed = false;
        _touchPressed = false;
        _totalScore = 0f;

        _patternHasToBeShown = false;
        _patternShowTime = SHOW_PATTERN_DURATION;
        _counterTimeBetweenStages = 0f;
        _isGameBetweenStages = false;

        _userCurrentSequenceCounter = 0;

        _isFailAnimationPlayed = false;
        _showFailAnimTime = WAIT_TIME_TO_HIDE_PATTERN;

        _completedPatternStartingTime = 0f;

        _endTimer = 0f;
    }

    private void InitGrid()
    {
        Shape shape = new Shape();
        arrowListed = new List<Image>();

        _shapes = shape.GetShapes();

        var arrowList = _judoGrid.GetArrowList();
        _relationsKeyList = new string[arrowList.Length];
        for (var i = 0; i < arrowList.Length; i++)
        {
            _relationsKeyList[i] = arrowList[i].name;
        }

        arrowListSequenced = shape.GetArrowListDictionary(_judoGrid.GetArrowList());

        _sequenceOrder = new int[4] { 0, 1, 2, 3 };
        _currentUserSequence = new int[GRID_SIZE];

        _sequenceOrder = Shuffle(_sequenceOrder);

        _gridPointsList = _judoGrid.GetGridPointsList();
        _highLightDotList = _judoGrid.GetHighlightDotList();

        // NewStage needs _shapes, _sequenceOrder and both dot arrays to be set first, because it
        // calls ResetStage, which reads them.
        NewStage(JudoStageIndex.FirstStage, "First Stage");

        _gridPointsList[_sequence[0]].sprite = _dotActive;
        _highLightDotList[_sequence[0]].enabled = true;

        _judoGridImage = _judoGrid.GetGridImage();

    }
    /// <summary>
    /// Runs the checks each frame in this order. A completed trace waits WAIT_TIME_TO_HIDE_PATTERN
    /// seconds, then swaps. A timeout, or a released touch after the trace has started, fails and
    /// swaps at once. A wrong dot fails but swaps only after the fail timer runs down. The fail
    /// animation plays at most once per stage, guarded by _isFailAnimationPlayed.
    /// </summary>
    private void CheckCurrentStageStatus()
    {

        if (_isCurrentSecuenceCompleted)
        {
            // Measured with Time.time from the moment of completion. The stage timer is frozen
            // during this wait, because the early return skips HandleStageTime.
            var currentTime = Time.time - _completedPatternStartingTime;

            if (currentTime >= WAIT_TIME_TO_HIDE_PATTERN)
            {
                SwapCurrentStage();
            }

            return;
        }

        // The checks below still run in the same frame after a swap here, on whatever state the
        // swap left behind.
        if (_currentStageLeftTime <= 0)
        {
            if (!_isFailAnimationPlayed)
            {
                PatternFailed();
            }
            SwapCurrentStage();
        }

        if (!_touchPressed && !_isCurrentSecuenceCompleted && _isCurrentSequenceStarted)
        {
            if (!_isFailAnimationPlayed)
            {
                PatternFailed();
            }
            SwapCurrentStage();
        }

        if (_isCurrentSequenceFailed)
        {
            if (!_isFailAnimationPlayed)
            {
                PatternFailed();
            }

            // The check comes before the decrement, so the swap happens on the first frame after
            // at least 0.5 s have elapsed.
            if (_showFailAnimTime <= 0)
            {
                SwapCurrentStage();
            }

            _showFailAnimTime -= Time.deltaTime;
        }

        if (_patternHasToBeShown)
        {
            ShapeVisualPresentation();
        }
        else
        {
            HandleStageTime();
        }
    }

    private void HandleStageTime()
    {
        // Example: with 2.25 s left the fill is 2.25 / 4.5 = 0.5. Negative times are skipped, so
        // the last fill written stays on screen.
        if (_currentStageLeftTime >= 0f)
        {
            _judoGridImage.fillAmount = _currentStageLeftTime / STAGE_DURATION;
        }

        _currentStageLeftTime -= Time.deltaTime;
    }

    private void HandleGameBetweenStages()
    {
        // The counter rises after the check, so the grid returns on the first frame after 5.25 s
        // have built up, with its timer fill reset to full.
        if (_counterTimeBetweenStages >= TIME_BETWEEN_STAGES)
        {
            _isGameBetweenStages = false;
            _counterTimeBetweenStages = 0f;
            _judoGridImage.fillAmount = 1f;
            _judoGrid.Show();
        }

        _counterTimeBetweenStages += Time.deltaTime;

    }

    /// <summary>
    /// Counts how many leading dots of the player's sequence match the shape, up to the shorter of
    /// the two lengths, and returns that count as a percentage of the shape's length. Example:
    /// shape {0,4,5,8,7} with player dots {0,4,5} gives 3 / 5 * 100 = 60. The first mismatch stops
    /// the count, and an empty player sequence gives 0.
    /// </summary>
    private float CalculatePatternCorrectness()
    {
        float correctNumberSequence = 0f;
        int sequenceCounter = 0;

        if (_sequence.Length >= _userCurrentSequenceCounter)
        {
            sequenceCounter = _userCurrentSequenceCounter;
        }
        else
        {
            sequenceCounter = _sequence.Length;
        }

        for (int i = 0; i < sequenceCounter; i++)
        {
            if (_currentUserSequence[i] == _sequence[i])
            {
                correctNumberSequence++;
            }
            else
            {
                break;
            }
        }
        return (correctNumberSequence / _sequence.Length) * 100;
    }

    private float CalculatePatternScore(
        float patternCorrectness)
    {
        // A completed stage gets WAIT_TIME_TO_HIDE_PATTERN added to its remaining time, and this
        // changes the field itself.
        if (_isCurrentSecuenceCompleted)
        {
            _currentStageLeftTime = _currentStageLeftTime + WAIT_TIME_TO_HIDE_PATTERN;
        }

        float stageTimeLetf = 0f;

        if (_currentStageLeftTime > 0)
        {
            stageTimeLetf = _currentStageLeftTime;
        }

        // Example: completing with 2.0 s left gives (2.0 + 0.5) * 100 = 250. A timeout leaves no
        // positive time and scores 0. A failure scores the remaining time times the partial
        // percentage.
        float score = stageTimeLetf * patternCorrectness;
        _totalScore += score;
        return score;
    }

    private void SwapCurrentStage()
    {
        // The score must be taken before NewStage, which replaces _sequence and resets the timer
        // that the score reads.
        float patternCorrectness = CalculatePatternCorrectness();
        CalculatePatternScore(patternCorrectness);

        switch (_judoStage)
        {
            case JudoStageIndex.FirstStage:
                NewStage(JudoStageIndex.SecondStage, "Second Stage");
                break;
            case JudoStageIndex.SecondStage:
                NewStage(JudoStageIndex.ThirdStage, "Third Stage");
                break;
            case JudoStageIndex.ThirdStage:
                // No new shape is loaded for the end state, so from now on UpdateState only runs
                // the end timer.
                _judoStage = JudoStageIndex.End;
                break;
        }
        _judoGrid.Hide();
        // While this flag is set, UpdateState skips CheckCurrentStageStatus until
        // HandleGameBetweenStages clears it.
        _isGameBetweenStages = true;
    }

    /// <summary>
    /// A dot outside the expected one fails the round only if the player has not already passed
    /// over it, so re-entering traced dots is allowed; it never clears a failure.
    /// </summary>
    private void CheckIncorrectTouches(int numberOnGrid)
    {
        if (_sequence[_stageCounter] != numberOnGrid)
        {
            _isCurrentSequenceFailed |= CheckIfCurrentNumberIsIncorrect(numberOnGrid);
        }
    }

    /// <summary>
    /// Advances only when the touched dot is the next one expected. The arrow from the previous dot
    /// is drawn and recorded so it can be recoloured later.
    /// </summary>
    private void CheckCorrectTouches(int numberOnGrid)
    {
        if (_stageCounter < _sequence.Length && _sequence[_stageCounter] == numberOnGrid)
        {
            _gridPointsList[_sequence[_stageCounter]].sprite = _dotActive;
            _highLightDotList[_sequence[_stageCounter]].enabled = false;

            if (_stageCounter > 0)
            {
                DrawRelation(_sequence[_stageCounter - 1], _sequence[_stageCounter], true, true);
            }

            _stageCounter++;
            _isCurrentSequenceStarted = true;
            AddCurrentNumberToUserSequence(numberOnGrid);
        }

        // Checked on every call, not only after a correct touch. When the last dot is reached, the
        // player's model throws the opponent and "Good" is shown. _stageCounter returns to 0, so
        // later reads of _sequence[_stageCounter] stay in range.
        if (_stageCounter >= _sequence.Length)
        {
            _modelAnimator.PlayThrowSequence();
            _opponentAnimator.PlayGetThrownSequence();
            AudioController.Play("Shared_HitOpponent", 1, 0.7f, 0f);
            AudioController.Play("Shared_HitFloor", 1, 1.1f, 0f);

            _resultHUD.Show();
            _resultHUD.ShowResult(ResultTextHUD.Result.Good, autoHide: true);

            _isCurrentSecuenceCompleted = true;
            _stageCounter = 0;
            // Start time for the post-completion wait measured in CheckCurrentStageStatus.
            _completedPatternStartingTime = Time.time;

            for (var i = 0; i < _sequence.Length; i++)
            {
                _gridPointsList[_sequence[i]].color = Color.green;
            }

            for (var i = 0; i < arrowListed.Count; i++)
            {
                arrowListed[i].color = Color.green;
            }
        }
    }

    /// <summary>
    /// Returns true unless the dot is among those already recorded this stage. With none recorded,
    /// any dot counts as incorrect.
    /// </summary>
    private bool CheckIfCurrentNumberIsIncorrect(int numberOnGrid)
    {
        bool isSequenceFailed = true;
        for (int i = 0; i < _userCurrentSequenceCounter; i++)
        {
            if (numberOnGrid == _currentUserSequence[i])
            {
                isSequenceFailed = false;
                break;
            }
        }
        return isSequenceFailed;
    }

    /// <summary>
    /// Turns every dot red and reverses the throw so the player's model is thrown. Resetting
    /// _showFailAnimTime here restarts the wait before the swap.
    /// </summary>
    private void PatternFailed()
    {
        CleanRelations();
        for (int i = 0; i < GRID_SIZE; i++)
        {
            _gridPointsList[i].sprite = _dotActive;
            _gridPointsList[i].color = Color.red;
        }
        _modelAnimator.PlayGetThrownSequence();
        _opponentAnimator.PlayThrowSequence();
        AudioController.Play("Shared_HitOpponent", 1, 0.7f, 0f);
        AudioController.Play("Shared_HitFloor", 1, 1.1f, 0f);
        _showFailAnimTime = WAIT_TIME_TO_HIDE_PATTERN;
        _isFailAnimationPlayed = true;

        _resultHUD.Show();
        _resultHUD.ShowResult(ResultTextHUD.Result.Miss, autoHide: true);
    }

    /// <summary>
    /// Keeps the recorded dots distinct, so revisiting a dot does not add it again. Shape dot
    /// numbers run from 0 to 8, so the GRID_SIZE array never overflows.
    /// </summary>
    private void AddCurrentNumberToUserSequence(int numberOnGrid)
    {
        bool isAlreadyInSequence = false;
        for (int i = 0; i < _userCurrentSequenceCounter; i++)
        {
            if (numberOnGrid == _currentUserSequence[i])
            {
                isAlreadyInSequence = true;
                break;
            }
        }

        if (!isAlreadyInSequence)
        {
            _currentUserSequence[_userCurrentSequenceCounter] = numberOnGrid;
            _userCurrentSequenceCounter++;
        }
    }


    private void NewStage(JudoStageIndex actualJudoStage, string updateTextDisplay)
    {
        _judoStage = actualJudoStage;
        var shapeSequence = (int)actualJudoStage;
        _sequence = new int[_shapes[shapeSequence].Length];
        // Stage index s takes shape _sequenceOrder[s]. For example, if the shuffle gave {2,0,3,1},
        // the second stage plays shape 0.
        _sequence = _shapes[_sequenceOrder[shapeSequence]];

        _stageCounter = 0;
        _isCurrentSecuenceCompleted = false;
        _isCurrentSequenceFailed = false;
        // The pattern display runs before the timer starts, because CheckCurrentStageStatus calls
        // HandleStageTime only while this is false.
        _patternHasToBeShown = true;
        ResetStage();
        _currentStageLeftTime = STAGE_DURATION;
    }

    /// <summary>
    /// Clears the arrows and all nine dots, then marks and highlights only the first dot of
    /// _sequence as the starting point. _sequence must already be set.
    /// </summary>
    private void ResetStage()
    {
        CleanRelations();

        for (var i = 0; i < GRID_SIZE; i++)
        {
            _highLightDotList[i].enabled = false;
            _gridPointsList[i].sprite = _dotInactive;
            _gridPointsList[i].color = Color.white;
        }

        _stageCounter = 0;
        _userCurrentSequenceCounter = 0;
        _gridPointsList[_sequence[_stageCounter]].sprite = _dotActive;
        _highLightDotList[_sequence[_stageCounter]].enabled = true;

        _isCurrentSequenceStarted = false;
        _isFailAnimationPlayed = false;
        _touchPressed = false;
    }

    private void CleanRelations()
    {
        // Hides every arrow named in _relationsKeyList and turns it white. The recorded arrows
        // list is then emptied, so a new stage starts with none.
        for (int i = 0; i < _relationsKeyList.Length; i++)
        {
            if (arrowListSequenced.ContainsKey(_relationsKeyList[i]))
            {
                arrowListSequenced[_relationsKeyList[i]].enabled = false;
                arrowListSequenced[_relationsKeyList[i]].color = Color.white;
            }
        }

        for (var i = 0; i < arrowListed.Count; i++)
        {
            arrowListed[i].color = Color.white;
        }
        arrowListed.Clear();
    }

    private void DrawRelation(int firstDigit, int secondDigit, bool isPatternEnabled, bool isCorrect = false)
    {
        // Arrows are named by their two dot digits: dots 4 then 5 give the key "45". If no such
        // arrow exists, the reversed key "54" is tried, so one arrow serves both directions. If
        // neither exists, nothing is drawn.
        string key = string.Empty + firstDigit + string.Empty + secondDigit;
        if (arrowListSequenced.ContainsKey(key))
        {
            arrowListSequenced[key].enabled = isPatternEnabled;
            // Only arrows traced by the player are recorded. The pattern display passes false, so
            // its arrows are not recoloured on success.
            if (isCorrect)
            {
                arrowListed.Add(arrowListSequenced[key]);
            }
        }
        else
        {
            key = string.Empty + secondDigit + string.Empty + firstDigit;
            if (arrowListSequenced.ContainsKey(key))
            {
                arrowListSequenced[key].enabled = isPatternEnabled;
                if (isCorrect)
                {
                    arrowListed.Add(arrowListSequenced[key]);
                }
            }
        }

    }

    /// <summary>
    /// Shuffles the array in place (Fisher–Yates): each position t swaps with a random position
    /// from t to the end, since Random.Range with integers excludes its upper bound. The same array
    /// is returned.
    /// </summary>
    private int[] Shuffle(int[] shapeList)
    {
        for (int t = 0; t < shapeList.Length; t++)
        {
            int tmp = shapeList[t];
            int r = UnityEngine.Random.Range(t, shapeList.Length);
            shapeList[t] = shapeList[r];
            shapeList[r] = tmp;
        }

        return shapeList;
    }

    /// <summary>
    /// While the countdown is non-negative, the pattern is redrawn each frame. Once it goes
    /// negative, the pattern is hidden, only the start dot stays active, and the countdown is reset
    /// to 1 s for the next stage's display.
    /// </summary>
    private void ShapeVisualPresentation()
    {
        if (_patternShowTime >= 0)
        {
            ShowOrHidePattern(_dotActive, true);
        }
        else
        {
            _patternHasToBeShown = false;
            _patternShowTime = 1f;
            ShowOrHidePattern(_dotInactive, false);
            _gridPointsList[_sequence[_stageCounter]].sprite = _dotActive;
        }
        _patternShowTime -= Time.deltaTime;

    }
    /// <summary>
    /// Draws the shape's dots with the given sprite and toggles the arrow between each consecutive
    /// pair, so a shape of n dots toggles n - 1 arrows.
    /// </summary>
    private void ShowOrHidePattern(Sprite dot, bool isPatternEnabled)
    {
        for (int i = 0; i < _sequence.Length; i++)
        {
            _gridPointsList[_sequence[i]].sprite = dot;
        }

        for (int i = 0; i < _sequence.Length - 1; i++)
        {
            DrawRelation(_sequence[i], _sequence[i + 1], isPatternEnabled, false);
        }
    }
    #endregion
}
