/*
 * Shows a results screen with the score clamped to 0–1500, the high score, the title and a tip.
 * Game time is frozen from InitState until FinishState. In compete mode an 8-second countdown,
 * measured in unscaled time, calls OnContinue on its own. In train mode the state waits for the
 * continue or retry buttons.
 */
using UnityEngine;
using DG.Tweening;

public class ScoreState : IState
{
    private readonly ScoreHUD _uiScoreHUD;
    private readonly ProgressHUD _uiProgressHUD;
    private readonly IGame _game;
    private readonly GameManager GM;

    private const float TIMEOUT = 8f;
    private float _timer;

    public ScoreState(IGame game)
    {
        _game = game;
        _uiScoreHUD = Singleton<UIManager>.Instance.GetHUD<ScoreHUD>();
        _uiProgressHUD = Singleton<UIManager>.Instance.GetHUD<ProgressHUD>();
        GM = Singleton<GameManager>.Instance;
    }

    public void OnContinue()
    {
        _game.QuitGame();
    }

    public void OnRetry()
    {
        GM.StateMachine.AppendState(_game, _game);
        _game.QuitGame();
    }

    public void InitState()
    { 
        _uiScoreHUD.UpdateScore((int)Mathf.Clamp(_game.GetScore(), 0f, 1500f));
        _uiScoreHUD.UpdateHighScore(_game.GetHighScore());
        _uiScoreHUD.SetTitle(_game.GetName());
        _uiScoreHUD.SetTip(_game.GetTip());

        if (GM.CompeteMode.IsActive)
            CompeteScore();
        else
            TrainScore();

        _uiScoreHUD.Init();

        // Because scaled time is frozen, UpdateState and the delayed call must both use unscaled
        // time.
        Time.timeScale = 0f;
    }

    public bool UpdateState()
    {
        // The progress bar goes from 1 to 0; for example, with _timer at 2 the value is (8-2)/8 =
        // 0.75. The method always returns false, so the state never ends itself here.
        _uiProgressHUD.UpdateProgress((TIMEOUT - _timer) / TIMEOUT);
        _timer += Time.unscaledDeltaTime;
        return false;
    }

    public void FinishState()
    {
        Time.timeScale = 1f;
         
        _uiScoreHUD.Hide();
        _uiProgressHUD.Finish();
    }

    void TrainScore()
    {
        GM.Analytics.TrackState("pt:train:result");

        _uiScoreHUD.ActivateTrainMode();
        _uiScoreHUD.SetContinueAction(OnContinue);
        _uiScoreHUD.SetRetryAction(OnRetry);

        _uiProgressHUD.Finish();
    }

    void CompeteScore()
    {
        _uiScoreHUD.ActivateCompeteMode();
        _uiScoreHUD.SetNextGame(GM.CompeteMode.GetNextGame());
        // The last argument makes DOTween ignore timeScale, so the call still fires while the game
        // is paused.
        DOVirtual.DelayedCall(TIMEOUT, OnContinue, true);
        _timer = 0f;
        _uiProgressHUD.Init();
    }
}
