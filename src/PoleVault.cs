/*
 * Runs the pole vault game round. InitState loads the stadium, resets the bar and pole, builds the
 * animator controller and run phase, and starts the countdown in the prepare pose. StartGame
 * queues the six play phases, and each phase sends its partial score back through the Report
 * methods. FinishGame picks the win or lose clip from the combined score. UpdateState then plays
 * the landing sound once, partway through that clip.
 */
using System;
using UnityEngine;

public class PoleVault : SequentialPhasesGameBase {
    private const float SCORE_THRESHOLD_GOLD = 1000.0f;
    private const float SCORE_THRESHOLD_SILVER = 600.0f;

    /// <summary>
    /// Sets how sharply UpdateYOfCameraWithLogisticFunction raises the camera around its midpoint.
    /// </summary>
    private const float CAMERA_CLIMB_UP_SLOPE = 0.03f; // LogFunction slope

    // Inspector Refs
    [SerializeField] Transform _startPlantTrigger;
    [SerializeField] JumpingBar _bar;
    [SerializeField] PoleVaultPole _pole;
    [SerializeField] Transform _environment;

    /// <summary>
    /// This is the normalized clip time (0 to 1) at which the landing sound fires. FinishGame sets
    /// it and UpdateState reads it.
    /// </summary>
    private float _finalAnimationSound;
    private int _finalAnimationHash;
    /// <summary>
    /// InitState clears this, so the landing sound plays at most once per round.
    /// </summary>
    private bool _audioPlayed;


    private PoleVaultAnimatorController _modelAnimator;
    private TKSwipeRecognizer _swipeRecogniser;

    private PowerBarHUD _powerBar;

    [SerializeField] private ParticleSystem _dirtyParticles;
    [SerializeField] private ParticleSystem _speedLinesParticles;

    private RunPhase _runPhase;

    private float _runupScore = 0.0f;
    private float _plantTimingScore = 0.0f;
    private float _swingTimingScore = 0.0f;
    private float _turnTimingScore = 0.0f;

	/// <summary>
	/// When true, the camera's x and z track the avatar, offset by the initial camera position.
	/// </summary>
	protected bool _cameraFollowingAvatar = false;
    public PoleVaultPole Pole { get { return _pole; } }

    public PoleVaultAnimatorController ModelAnimator { get { return _modelAnimator; } }
    public PowerBarHUD PowerBar { get { return _powerBar; } }
    public ParticleSystem DirtyParticles { get { return _dirtyParticles; } }
    public ParticleSystem SpeedLinesParticles { get { return _speedLinesParticles; } }
    public RunPhase RunPhase { get { return _runPhase; } }

    public override string GetName() { return LM.game.polevault.title; }
    public override string GetTutorial() { return LM.game.polevault.tutorial; }
    public override string GetTip() { return LM.game.polevault.tip; }
    public override Type[] GetTutorialHUDS() {
        return new [] { typeof(TapTutorialHUD), typeof(SwipeSequenceTutorialHUD) };
    }

    #region StateMachine overrides
    public override void InitState() {
        base.InitState();

        GM.LoadEnviroment(Enviroments.Stadium, _environment);
        AudioController.Play("UI_AmbianceLoop_Stadium").FadeIn(0.5f);
        _audioPlayed = false;
        _bar.Reset();
        _modelAnimator = new PoleVaultAnimatorController();
        _modelAnimator.Initialize(_model.Avatar);
        _pole.Reset();
        _runPhase = new RunPhase();
        _powerBar = UI.GetHUD<PowerBarHUD>();

        CountDown();
        _modelAnimator.GoToPrepareMove();
        _pole.GoToPrepareMove();

        ResetCam();
    }

    protected override void StartGame()
    {
        base.StartGame();
        AudioController.Play("Shared_RunLoop1", _model.transform);
        CreatePoleVaultStates();
    }

    public override bool UpdateState() {
        var clipInfo = _modelAnimator.GetCurrentState();

        // Comparing the clip hash stops the sound from firing while a different clip passes the
        // same normalized time.
        if (clipInfo.shortNameHash == _finalAnimationHash && !_audioPlayed && clipInfo.normalizedTime >= _finalAnimationSound) {
            AudioController.Play("Shared_LandOnBed");
            _audioPlayed = true;
        }

        return base.UpdateState();
    }

    public override void FinishState() {
        _runPhase.DisableTaps();
        _powerBar.Hide();
        base.FinishState();

    }
    #endregion

    protected override void UpdateUI() {
        base.UpdateUI();
    }

    protected override void FinishGame() {
        var score = GetScore();
        bool gameWon = score >= WIN_TRESHOLD;

        if (gameWon) {
            _modelAnimator.GoToWin();
            _finalAnimationHash = _modelAnimator.WinHash;
            _finalAnimationSound = 0.13f;
        }
        else {
            _modelAnimator.GoToLose();
            _finalAnimationHash = _modelAnimator.LoseHash;
            _finalAnimationSound = 0.10f;
        }

        base.FinishGame();
    }


    public override float GetScore() {
        // A zero run-up gives zero whatever the timing, because the run-up multiplies the sum of
        // the timing scores. Example: a run-up of 100 with three perfect swipes of 2.0 gives 100 *
        // 6 * 2.5 = 1500. A run-up of 50 with timing scores 1.0, 2.0 and 0 gives 50 * 3 * 2.5 =
        // 375.
        return (_runupScore * (_plantTimingScore + _swingTimingScore + _turnTimingScore)) * 2.5f;
    }


    /// <summary>
    /// Phases run in the order added, and each hands over when its UpdateState returns true. The
    /// run phase ends at the plant trigger's local z.
    /// </summary>
    private void CreatePoleVaultStates() {
        AddNewStateToSequentialSM(new PoleVaultRunPhase(this, _startPlantTrigger.localPosition.z));
        AddNewStateToSequentialSM(new PoleVaultPlantPlayPhase(this, 0.1f));
        AddNewStateToSequentialSM(new PoleVaultSwingPlayPhase(this, 0.1f));
        AddNewStateToSequentialSM(new PoleVaultTurnPlayPhase(this, 0.1f, 4.0f));
        AddNewStateToSequentialSM(new PoleVaultFallPlayPhase(this));
        AddNewStateToSequentialSM(new PoleVaultLandPlayPhase(this));
    }

    /// <summary>
    /// Height is 20 / (1 + e^((triggerX + 10 - cameraX) * 0.03)) above the initial height. At
    /// cameraX = triggerX + 10 it is the initial y + 10. It nears the initial y + 20 as the camera
    /// moves further along +x, and nears the initial y well before that point.
    /// </summary>
    public void UpdateYOfCameraWithLogisticFunction() {
        float newY = ((20.0f) / (1.0f + Mathf.Pow(2.7182817f, ((_startPlantTrigger.transform.position.x + 10.0f- CameraPosition.x) * CAMERA_CLIMB_UP_SLOPE))))
            + _initialCameraPosition.y;

        if (_cameraFollowingAvatar)
            CameraPosition = new Vector3(_initialCameraPosition.x + AvatarPosition.x, newY, _initialCameraPosition.z + AvatarPosition.z);
        else
            CameraPosition = new Vector3(CameraPosition.x, newY, CameraPosition.z);
    }

    public void TriggerBarBehaviour() {
        // The bar drops only for a score that FinishGame would also treat as a loss.
        if (GetScore() < WIN_TRESHOLD) {
            _bar.Fall();
        }
    }

    public Vector3 BarPosition { get { return Vector3.zero; } }

    public void ReportRunupScore(float score) {
        _runupScore = score;
    }

    public void ReportPlantScore(float score) {
        _plantTimingScore = score;
    }

    public void ReportSwingScore(float score) {
        _swingTimingScore = score;
    }

    public void ReportTurnScore(float score) {
        _turnTimingScore = score;
    }

	public override void SetCameraToFollowAvatar(bool follow)
	{
		_cameraFollowingAvatar = follow;
	}

	public void CamFollowAnimatedAvatar()
	{
		_cameraFollowObject.SetTarget (_model.Avatar.transform);
		_cameraFollowObject.SetPositions ();
	}

	/// <summary>
	/// This targets the model root, not the animated avatar child used by CamFollowAnimatedAvatar,
	/// and it turns following back on.
	/// </summary>
	public void ResetCam()
	{
		_cameraFollowObject.SetTarget (_model.transform);
		_cameraFollowObject.SetPositions ();
        _cameraFollowObject.IsFollowing = true;
	}

}
