/*
 * Starts BendAndSpring on avatar and pole, then opens a timed swipe. The phase ends at 42.7% of
 * that clip, reporting the swing score. The fall and turn phases later wait on the same clip, at
 * 96% and 79%.
 */
using UnityEngine;

public class PoleVaultSwingPlayPhase : PoleVaultTimedPlayPhase {
    public PoleVaultSwingPlayPhase(PoleVault gameState, float cameraXSpeed) : base(gameState, cameraXSpeed) {}
    

	public override void InitState()
	{
		_poleVaultGameState.ModelAnimator.GoToBendAndSpring();
		_poleVaultGameState.Pole.GoToBendAndSpring();
        base.InitState();
    }

	public override bool UpdateState()
	{
		base.UpdateState();
		
        if (_poleVaultGameState.ModelAnimator.GetNormTimeOf(_poleVaultGameState.ModelAnimator.BendAndSpringHash) >= 0.427f)
        {
            _poleVaultGameState.ReportSwingScore(_score);
            return true;
        }
		else
        	return false;
	}

	public override void FinishState()
	{
        base.FinishState();
    }
}
