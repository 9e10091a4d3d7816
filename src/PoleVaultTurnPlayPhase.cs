/*
 * The last swipe step. The turn score is reported only on frames where the swipe is complete or
 * has timed out. The phase itself ends when BendAndSpring reaches 79%. On exit it lets PoleVault
 * decide whether the bar falls, before the base restores normal time.
 */
using UnityEngine;

public class PoleVaultTurnPlayPhase : PoleVaultTimedPlayPhase 
{
    public PoleVaultTurnPlayPhase(PoleVault gameState, float cameraXSpeed, float avatarTravelXdistance) : base(gameState, cameraXSpeed) {}

	public override void InitState()
	{
        base.InitState();
    }

	public override bool UpdateState()
	{
		if (base.UpdateState()){
            _poleVaultGameState.ReportTurnScore(_score);
        }

        return _poleVaultGameState.ModelAnimator.GetNormTimeOf(_poleVaultGameState.ModelAnimator.BendAndSpringHash) >= 0.79f;
	}

	public override void FinishState()
	{
        _poleVaultGameState.TriggerBarBehaviour();
        base.FinishState();
    }
}
