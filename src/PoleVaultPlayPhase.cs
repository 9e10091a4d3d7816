using UnityEngine;

/// <summary>
/// Base for every vault phase; each keeps a back-reference to the owning game for shared state.
/// </summary>
public abstract class PoleVaultPlayPhase : IState {
    protected PoleVault _poleVaultGameState;
    
    public abstract void InitState();
    public abstract bool UpdateState();
    public abstract void FinishState();

    public PoleVaultPlayPhase(PoleVault gameState) {
        _poleVaultGameState = gameState;
    }

}
