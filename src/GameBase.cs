/*
 * Base for minigames, run as an IState. InitState sets up the HUD, camera and player model.
 * UpdateState drives an inner state machine for the intro and score screens and returns true once
 * QuitGame sets EndGame. FinishState tears everything down. A subclass calls CountDown, which
 * pushes IntroState; its finish callback calls StartGame and enters Play. FinishGame then
 * registers the score and shows the score screen after a delay.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class GameBase : UnitBehaviour, IEquatable<IGame>, IState, IGame {
    public enum GameState {
        /// <summary> Creating VFX's and setting up characters </summary>
        Init,
        /// <summary> Displaying 3 2 1 Go! </summary>
        CountDown,
        /// <summary> Input Mode </summary>
        Play,
        /// <summary> Waiting for air time and displaying score </summary>
        Score,
        /// <summary> Displaying score and returning to menu </summary>
        Finish,
        /// <summary> Destroying game and return to menu </summary>
        EndGame
    }

    /// <summary>
    /// Holds the intro and score states pushed by CountDown and ShowScore; updated every frame in
    /// UpdateState.
    /// </summary>
    protected StateMachine _gameSM = new StateMachine();

    #region Public Properties
    public int id { get; set; }
    #endregion

    #region Props
    [SerializeField] private Sprite _image;
    [SerializeField] private Costume _costume;

    [SerializeField] protected CameraModel _cameraModel;
    [SerializeField] protected PlayerModel _model;

    protected GameState _gameState;

    /// <summary>
    /// Seconds left on the progress bar, counting down from GameTimeout while in Play.
    /// </summary>
    private float _progressTimer;
    private ProgressHUD _progressHUD;
    #endregion

    #region Virtual Methods
    /// <summary>
    /// Score at which a game counts as won; FinishGame also uses it to choose the win or lose
    /// sound.
    /// </summary>
    protected const float WIN_TRESHOLD = 400;

    protected virtual float ShadowDistance { get { return 20; } }
    protected virtual float AnimationTimeout { get { return 1; } }

    protected virtual float GameTimeout { get { return 15; } }

    public virtual float GetScore() {
        return 0;
    }

    public int GetHighScore() {
        return DM.Games [id].highScore;
    }

    public virtual string GetName() {
        return string.Empty;
    }

    public virtual string GetTutorial() {
        return string.Empty;
    }

    public virtual Type[] GetTutorialHUDS() {
        return null;
    }

    public virtual string GetTip() {
        return string.Empty;
    }
    #endregion

    public Sprite GetImage() {
        return _image;
    }

    public Costume GetCostume() {
        return _costume;
    }

    public void QuitGame() {
        _gameState = GameState.EndGame;
    }

    public float GetTimeLeft() {
        return _progressTimer;
    }

    /// <summary>
    /// Two games are equal when their names match.
    /// </summary>
    public bool Equals(IGame other) {
        return GetName() == other.GetName();
    }

    #region IState implementation
    /// <summary>
    /// Sets up shadows, HUD, camera and player model, fills the progress timer, draws it once and
    /// enters GameState.Init. Badminton calls this before starting its countdown.
    /// </summary>
    public virtual void InitState() {
        gameObject.SetActive(true);
        QualitySettings.shadowDistance = ShadowDistance;

        UI.OpenMenu<GameHUD>();
        GM.ActiveGame = this;

        GM.Audio.PlayeGame();

        _cameraModel.Init();
        _model.Init(GM.Avatar.GetPlayerAvatar());
        _gameState = GameState.Init;
        _progressTimer = GameTimeout;
        _progressHUD = UI.GetHUD<ProgressHUD>();
        _progressHUD.Init();
        UpdateTimer();

        UI.GetModal<PauseModal>().Init();
        UI.GetHUD<GesturesHUD>().Init();

        GM.Analytics.TrackGameStart();
    }

    /// <summary>
    /// Returns true only in EndGame, reached through QuitGame. The player model moves every frame,
    /// even outside Play.
    /// </summary>
    public virtual bool UpdateState() {
        _gameSM.Update();

        if (_gameState == GameState.Play) {
            if (CheckWinningConditions()) {
                FinishGame();
            }

            UpdateUI();
        }

        _model.Move();

        return (_gameState == GameState.EndGame);
    }

    /// <summary>
    /// If menu music is already playing, as after ShowScore, only the score count loop is stopped.
    /// Otherwise all audio stops and menu music starts.
    /// </summary>
    public virtual void FinishState() {
        if (GM.Audio.IsMenuMusic()) {
            AudioController.Stop("UI_ScoreCountLoop", 0.5f);
        } else {
            AudioController.StopAll(0.5f);
            GM.Audio.PlayMenu();
        }

        _gameSM.FinishAllStates();
        GM.ActiveGame = null;
        GM.ResetCamera();

        GM.Avatar.ResetAll();

        GM.ResetEnviroments();

        UI.CloseMenu();

        TouchKit.removeAllGestureRecognizers();
        // Restores normal time in case the game was left paused at time scale 0.
        Time.timeScale = 1;

        DOTween.KillAll(false);

        UI.HideHUD();
        UI.GetModal<PauseModal>().Hide();

        // A retry appends a state, so the unlocked avatar is shown only when nothing is queued.
        if (!GM.StateMachine.HasAppendedStates()) {
            GM.Avatar.ShowUnlockedAvatar();
        }

        gameObject.SetActive(false);
    }
    #endregion

    protected virtual bool CheckWinningConditions() {
        return false;
    }

    protected virtual void UpdateUI() {
        UpdateTimer();
    }

    protected virtual void StartGame() {
        _gameState = GameState.Play;
    }

    /// <summary>
    /// Pushes the intro, whose finish callback calls StartGame and switches the game to Play.
    /// </summary>
    protected virtual void CountDown() {
        var introState = new IntroState(this);
        introState.OnFinish(StartGame);
        _gameSM.SendState(introState);

        _gameState = GameState.CountDown;
    }

    /// <summary>
    /// The score is registered as an int clamped to 0–1500, so 1620.4 becomes 1500 and 16.8 becomes
    /// 16. The score screen follows AnimationTimeout seconds later in scaled time, so a pause
    /// delays it.
    /// </summary>
    protected virtual void FinishGame() {
        _gameState = GameState.Finish;

        if (GM.CompeteMode.IsActive) {
            GM.CompeteMode.RegisterScore((int) Mathf.Clamp(GetScore(), 0, 1500), GetHighScore(), id);
        } else {
            GM.Profile.RegisterScore((int) Mathf.Clamp(GetScore(), 0, 1500), GetHighScore(), id);
        }

        TouchKit.removeAllGestureRecognizers();
        DOVirtual.DelayedCall(AnimationTimeout, ShowScore, false);

        if (GetScore() >= WIN_TRESHOLD) {
            AudioController.Play("UI_Win");
        } else {
            AudioController.Play("UI_Lose");
        }

        // Elapsed play time is the part of GameTimeout the progress timer has used.
        GM.Analytics.TrackGameEnd(GameTimeout - _progressTimer);
    }

    private void ShowScore() {
        UI.GetModal<PauseModal>().Hide();
        _gameSM.SendState(new ScoreState(this));

        AudioController.StopAll(0.5f);
        GM.Audio.PlayMenu();
    }

    /// <summary>
    /// Progress is drawn before this frame's time is subtracted, so the bar shows the value from
    /// the start of the frame.
    /// </summary>
    private void UpdateTimer() {
        _progressHUD.UpdateProgress(_progressTimer / GameTimeout);
        _progressTimer -= Time.deltaTime;
    }
}
