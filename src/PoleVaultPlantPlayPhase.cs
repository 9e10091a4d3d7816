/*
 * Starts the jump on avatar and pole, moves the camera to its end travelling, and opens a timed
 * swipe prompt through the base class. The phase ends when the Jump clip has looped once, not when
 * the swipe is done, and it reports whatever plant score the swipe has produced by then.
 */
using UnityEngine;

public class PoleVaultPlantPlayPhase : PoleVaultTimedPlayPhase {
    public PoleVaultPlantPlayPhase(PoleVault gameState, float cameraXSpeed) : base(gameState, cameraXSpeed) {}
    
    public override void InitState() {
        _poleVaultGameState.ModelAnimator.GoToJump();
        _poleVaultGameState.Pole.GoToJump();
        _poleVaultGameState.StartCameraEndTravelling();
        base.InitState();
    }

    public override bool UpdateState() {
        // The base result is ignored, so a missing swipe does not hold the phase open.
        base.UpdateState();

        if (_poleVaultGameState.ModelAnimator.GetLoopCountOf(_poleVaultGameState.ModelAnimator.JumpHash) >= 1) {
            _poleVaultGameState.ReportPlantScore(_score);

            return true;
        }
        else
            return false;
    }

    public override void FinishState() {

        _poleVaultGameState.PowerBar.Hide();
        base.FinishState();
    }
}
