/*
 * Runs the in-game pause overlay. It has a pause button that pops in after a delay, a pause screen
 * with the game index, title, tutorial text and an optional retry, and a quit confirmation screen.
 * OnPause and OnUnPause send and finish GM.PauseState through the state machine. PauseScreen opens
 * or closes the overlay and swaps the pause and unpause buttons. Closing clears the index text and
 * the retry action, so both must be set again before the next pause if they should appear.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PauseModal : ModalPanel {
    #pragma warning disable 0649, 0108
    [SerializeField] Text _gameIndex;
    [SerializeField] Text _gameTitle;
    [SerializeField] Text _gameTutorial;
    [SerializeField] Button _retry;

    [SerializeField] RectTransform _pauseButton;
    [SerializeField] RectTransform _unPauseButton;
    [SerializeField] RectTransform _pauseScreen;
    [SerializeField] RectTransform _confirmationScreen;
    #pragma warning restore 0649

    /// <summary>
    /// Null means no retry is offered. PauseScreen(false) resets it to null.
    /// </summary>
    System.Action _retryAction;

    public override void Init(){
        // Close screens
        _pauseScreen.gameObject.SetActive(false);
        _confirmationScreen.gameObject.SetActive(false);

        _pauseButton.localScale = Vector3.zero;
        // Pops the pause button in after a one-second delay with an overshooting ease.
        _pauseButton.DOScale(Vector3.one, 0.3f).SetDelay(1).SetEase(Ease.OutBack);

        _unPauseButton.localScale = Vector3.zero;
        
        _darkLayer.uvRect = new Rect(-.5f, 0 , .5f, .285f);
        _maskLayer.uvRect = new Rect(-.5f, 0 , .5f, .285f);

        Show();
    }

    /// <summary>
    /// The override is left empty, so the base Finish behaviour does not run for this modal.
    /// </summary>
    public override void Finish(){
    }

    /// <summary>
    /// Set the text for the mini game index (1 / 3)
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="max">Max.</param>
    public void SetGameIndex(int index, int max){
        _gameIndex.text = string.Format("{0} / {1}", index, max);
    }

    /// <summary>
    /// Set the text for the mini game title (AIM)
    /// </summary>
    /// <param name="title">Title.</param>
    public void SetGameTitle(string title){
        _gameTitle.text = title;
    }

    /// <summary>
    /// Set the text for the mini game tutorial on this panel
    /// </summary>
    /// <param name="text">Text.</param>
    public void SetGameTutorial(string text){
        _gameTutorial.text = text;
    }

    /// <summary>
    /// Set the action to perform when user presses Retry
    /// </summary>
    /// <param name="cb">Cb.</param>
    public void SetRetryAction(System.Action cb){
        _retryAction = cb;
    }

    #region Button Callbacks

    /// <summary>
    /// While the state machine holds GM.CompeteMode, quitting shows the confirmation screen first.
    /// Otherwise it quits at once through OnQuit(true).
    /// </summary>
    public void OnQuit(){
        if(GM.StateMachine.HasState(GM.CompeteMode))
            ShowConfirmation(true);
        else
            OnQuit(true);
    }

    /// <summary>
    /// Receives the confirmation answer. True quits through PauseState, and false swaps back from
    /// the confirmation screen to the pause screen.
    /// </summary>
    public void OnQuit(bool confirmed){
        if(confirmed)
            GM.PauseState.OnQuit();
        else
            ShowConfirmation(false);
    }

    /// <summary>
    /// Does nothing when no retry action was set since the last close.
    /// </summary>
    public void OnRetry(){
        if(_retryAction != null)
            _retryAction();
    }

    public void OnPause(){
        GM.StateMachine.SendState(GM.PauseState);
    }

    public void OnUnPause(){
        GM.Analytics.TrackGameState("resume");
        GM.StateMachine.FinishState(GM.PauseState);
    }

    #endregion

    /// <summary>
    /// True opens the overlay and false closes it. The close path also resets the confirmation
    /// screen, so it never stays open across pauses.
    /// </summary>
    public void PauseScreen(bool show){
        if(show){
            GM.Analytics.TrackGameState("pause");
            GM.PauseState.HideUIonPause();
            IntroAnimation();

            // The index label shows only if SetGameIndex ran since the last close, because closing
            // empties it.
            _gameIndex.gameObject.SetActive(!string.IsNullOrEmpty(_gameIndex.text));
            _retry.gameObject.SetActive(_retryAction != null);

            _pauseScreen.gameObject.SetActive(true);
            // SetUpdate(true) runs these tweens on unscaled time, so they still play if the time
            // scale is zero during the pause.
            _pauseButton.DOScale(Vector3.zero, 0.3f).SetUpdate(true).SetEase(Ease.InBack);
            _unPauseButton.DOScale(Vector3.one, 0.5f).SetDelay(0.2f).SetUpdate(true).SetEase(Ease.OutBounce);
        }else{
            ShowConfirmation(false);
            // The pause screen is deactivated only after the exit animation finishes.
            ExitAnimation( ()=>{ _pauseScreen.gameObject.SetActive(false); } );

            // Clear UI
            _gameIndex.text = string.Empty;
            // Dropping the retry action here hides the retry button on the next pause unless
            // SetRetryAction is called again.
            _retryAction = null;

            _unPauseButton.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBounce);
            _pauseButton.DOScale(Vector3.one, 0.3f).SetUpdate(true).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Shows exactly one of the pause screen and the confirmation screen.
    /// </summary>
    void ShowConfirmation(bool show){
        _pauseScreen.gameObject.SetActive(!show);
        _confirmationScreen.gameObject.SetActive(show);
    }
}
