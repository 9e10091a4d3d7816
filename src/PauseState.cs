/*
 * Freezes the running game while the pause modal is open. InitState stores the time scale, sets it
 * to 0 and pauses tweens and SFX, and FinishState restores all three. In compete mode the modal
 * shows the game index instead of offering retry.
 */
using DG.Tweening;

public class PauseState : IState {

    private readonly PauseModal _uiPauseModal;
    private readonly GameManager GM;
    private float _initTimeScale;

    public PauseState() {
        _uiPauseModal = Singleton<UIManager>.Instance.GetModal<PauseModal>();
        GM = Singleton<GameManager>.Instance;
        isPaused = false;
    }

    public void OnQuit() {
        GM.Analytics.TrackGameState("quit");
        GM.StateMachine.FinishState(this);
        GM.QuitGame();

        _initTimeScale = 1;
    }

    /// <summary>
    /// The game is appended again before it quits, so GameBase.FinishState sees a queued state and
    /// skips the unlocked-avatar screen.
    /// </summary>
    public void OnRetry() {
        GM.StateMachine.FinishState(GM.PauseState);
        GM.StateMachine.AppendState(GM.ActiveGame, GM.ActiveGame);
        GM.ActiveGame.QuitGame();
    }

    #region IState implementation
    public void InitState() {
        _initTimeScale = UnityEngine.Time.timeScale;

        UnityEngine.Time.timeScale = 0;
        DOTween.PauseAll();

        AudioController.PauseCategory("SFX");
        
        if (GM.CompeteMode.IsActive) {
            _uiPauseModal.SetGameIndex(GM.CompeteMode.GetCurrentIndex(), GM.CompeteMode.GetMaxIndex());
        } else {
            _uiPauseModal.SetRetryAction(OnRetry);
        }

        if (GM.ActiveGame != null) {
            _uiPauseModal.SetGameTitle(GM.ActiveGame.GetName());
            _uiPauseModal.SetGameTutorial(GM.ActiveGame.GetTutorial());
        }

        _uiPauseModal.PauseScreen(true);
        isPaused = true;
    }

    /// <summary>
    /// Always false, so the pause never signals its own end.
    /// </summary>
    public bool UpdateState() {
        return false;
    }

    public void FinishState() {
        ShowUIonUnpause();

        UnityEngine.Time.timeScale = _initTimeScale;
        _uiPauseModal.PauseScreen(false);

        DOTween.PlayAll();

        AudioController.UnpauseCategory("SFX");
        
        isPaused = false;
    }
    #endregion

    public void HideUIonPause() {
        Singleton<UIManager>.Instance.HideUIonPause();
    }

    public void ShowUIonUnpause() {
        Singleton<UIManager>.Instance.ShowUIonPause();
    }

    public bool isPaused {
        get;
        private set;
    }
}
