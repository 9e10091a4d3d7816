/*
 * Drives the avatar's animator for this game. Each GoTo writes one integer aux value, and the
 * animator graph transitions on it. It also exposes precomputed state hashes, so the phases and
 * PoleVault can query clip progress and match the current state.
 */
using UnityEngine;

public class PoleVaultAnimatorController : GameAnimatorController
{
    private enum AnimationTriggers
    {
        Idle2PrepareMove = 1,
        PrepareMove2Move = 2,
        Move2Jump = 3,
        Jump2BendAndSpring = 4,
        Jump2Win = 5,
        Jump2Lose = 6,
    };

	/// <summary>
	/// SetGameState passes this value to select the pole vault animation set on the shared avatar
	/// controller.
	/// </summary>
	private const int POLEVAULT_GAME_TRIGGER = 16;

	/// <summary>
	/// These hashes are computed once. They are compared with AnimatorStateInfo.shortNameHash and
	/// passed to GetNormTimeOf and GetLoopCountOf.
	/// </summary>
	public readonly int JumpHash = Animator.StringToHash("Jump");
	public readonly int BendAndSpringHash = Animator.StringToHash("BendAndSpring");
	public readonly int WinHash = Animator.StringToHash("Win");
	public readonly int LoseHash = Animator.StringToHash("Lose");

	public override void SetGameState(){
		_avatarController.SetGame(POLEVAULT_GAME_TRIGGER);
	}

	public AnimatorStateInfo GetCurrentState() { return _avatarController.GetCurrentState(); }

    public void GoToIdle() {
        // Zero has no enum entry, so it is written directly as the idle value.
        _avatarController.SetAux(0);
    }

    public void GoToPrepareMove() {
        _avatarController.SetAux((int)AnimationTriggers.Idle2PrepareMove);
    }

    public void GoToMove() {
        _avatarController.SetAux((int)AnimationTriggers.PrepareMove2Move);
    }

    public void GoToJump() {
        _avatarController.SetAux((int)AnimationTriggers.Move2Jump);
    }

	public void GoToBendAndSpring() {
        _avatarController.SetAux((int)AnimationTriggers.Jump2BendAndSpring);
    }

	public void GoToWin() {
        _avatarController.SetAux((int)AnimationTriggers.Jump2Win);
    }

	public void GoToLose() {
        _avatarController.SetAux((int)AnimationTriggers.Jump2Lose);
    }

    public void SetRunSpeed(float value) {
		_avatarController.Move(value);
    }
}
