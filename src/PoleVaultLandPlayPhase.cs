/*
 * Ends on its first update. Its FinishState then reports game over to PoleVault, which closes the
 * round.
 */
using UnityEngine;

public class PoleVaultLandPlayPhase : PoleVaultPlayPhase {
    public PoleVaultLandPlayPhase(PoleVault gameState) : base(gameState) {}
    
    public override void InitState() {
    }

    public override bool UpdateState() {        
		return true;
    }

    public override void FinishState() {
		_poleVaultGameState.ReportGameOver();
    }
}
