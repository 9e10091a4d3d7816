/*
 * Waits until the BendAndSpring clip is 96% through and then hands over to the landing phase. It
 * sets nothing up and cleans nothing up.
 */
using UnityEngine;

public class PoleVaultFallPlayPhase : PoleVaultPlayPhase 
{
    public PoleVaultFallPlayPhase(PoleVault gameState) : base(gameState) {}
    
    public override void InitState() {
    }

    public override bool UpdateState() {
        return _poleVaultGameState.ModelAnimator.GetNormTimeOf(_poleVaultGameState.ModelAnimator.BendAndSpringHash) >= 0.96f;
    }
	
	public override void FinishState()
	{
	}
}
