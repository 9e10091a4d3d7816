/*
 * Handles the tap-driven run-up. RunPhase turns taps into speed, this phase moves the avatar along
 * -z at that speed and updates the animations, power bar and particles. The phase ends once the
 * avatar reaches the plant trigger, and the final speed becomes the run-up score.
 */
using UnityEngine;

public class PoleVaultRunPhase : PoleVaultPlayPhase {
    private float _touchDelta;
    private float _finishStateTrigger_AvatarZ;

    private Tap _tapUI;

    public PoleVaultRunPhase(PoleVault gameState, float finishStateTrigger_AvatarZ) : base(gameState) {
        _finishStateTrigger_AvatarZ = finishStateTrigger_AvatarZ;

        // The tap gesture HUD is captured once, when the phase is built.
        _tapUI = _poleVaultGameState.UI.GetHUD<GesturesHUD>().GetGesture<Tap>();
    }

    #region StateMachine overrides
    public override void InitState() {
        _poleVaultGameState.RunPhase.StartRun();

        _poleVaultGameState.PowerBar.Show();
        _poleVaultGameState.PowerBar.UpdateBar(0.0f);
        _poleVaultGameState.DirtyParticles.Play();
        _poleVaultGameState.SpeedLinesParticles.Play();

        _tapUI.Init();
        _tapUI.SetSpeed(0.1f);

        _poleVaultGameState.ModelAnimator.GoToMove();
        _poleVaultGameState.Pole.GoToMove();
    }

    public override bool UpdateState() {
        UpdatePlayerMove();
        UpdateUI();

        // The avatar runs toward negative z, so the phase ends when z drops to or below the
        // trigger.
        if(_poleVaultGameState.AvatarPosition.z <= _finishStateTrigger_AvatarZ) {
            return true;
        }
        else {
            return false;
        }
    }

    public override void FinishState() {
		_poleVaultGameState.RunPhase.DisableTaps ();
        _poleVaultGameState.DirtyParticles.Stop();
        _poleVaultGameState.SpeedLinesParticles.Stop();

        _tapUI.Finish();

        // The score comes from the speed before the next line clears it. For example, speed 12
        // gives (12 - 7.5) / 8.5 * 100 ≈ 52.9, and speeds below 7.5 go negative.
        _poleVaultGameState.ReportRunupScore(this.NormalisedAvatarZSpeed * 100);
        _poleVaultGameState.AvatarSpeed = Vector3.zero;
        _poleVaultGameState.PowerBar.Lock(true);
    }
    #endregion
    
    #region private methods
    private void UpdatePlayerMove() {
        // RunPhase receives the current speed as a magnitude. Its result is negated because the
        // avatar moves along -z.
        _poleVaultGameState.RunPhase.UpdateRun(Mathf.Abs(_poleVaultGameState.AvatarSpeedZ));

        _poleVaultGameState.AvatarSpeedZ = _poleVaultGameState.RunPhase.Values.speed * -1;
        _poleVaultGameState.ModelAnimator.SetRunSpeed(_poleVaultGameState.RunPhase.Values.normalizedSpeed);
        _poleVaultGameState.Pole.SetMoveSpeed(_poleVaultGameState.RunPhase.Values.normalizedSpeed);

        var emission = _poleVaultGameState.SpeedLinesParticles.emission;
        var rate = emission.rate;
        // The emission rate grows linearly with normalized speed. For example, 0.5 gives 0.5 * 5 +
        // 1 = 3.5.
        var value = _poleVaultGameState.RunPhase.Values.normalizedSpeed * 5.0f + 1.0f;
        rate.constantMin = value;
        rate.constantMax = value;
        emission.rate = rate;
    }

    private void UpdateUI() {
        _poleVaultGameState.PowerBar.UpdateBar(_poleVaultGameState.RunPhase.Values.normalizedSpeed);
    }

    private float NormalisedAvatarZSpeed {
        get {
            return (Mathf.Abs(_poleVaultGameState.AvatarSpeedZ) - 7.5f) / (8.5f);
        }
    }
    #endregion
}
