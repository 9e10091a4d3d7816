/*
 * Maps the archery bow states onto numbered aux triggers of the shared avatar controller and
 * exposes hashed state names that Archery uses to read pull, release and idle progress.
 */
using UnityEngine;

public class ArcheryAnimatorController : GameAnimatorController
{
	private enum AnimationTriggers
	{
		Idle2Pull = 1,
		Pull2Release = 2,
		Release2Idle = 3,
		Any2Lose = 4,
		Any2Win  = 5,
	}

	/// <summary>
	/// Selects the archery set of animations on the avatar controller before any aux trigger is
	/// sent.
	/// </summary>
	private const int ARCHERY_GAME_TRIGGER = 20;

	public readonly int ReleaseHash = Animator.StringToHash("Release");
	public readonly int PullHash = Animator.StringToHash("Pull");
	public readonly int IdleHash = Animator.StringToHash("Idle");

	public override void SetGameState() { _avatarController.SetGame(ARCHERY_GAME_TRIGGER); }

	public AnimatorStateInfo GetCurrentState()
	{
		return _avatarController.GetCurrentState();
	}

	public void GoToIdle() { _avatarController.SetAux((int)AnimationTriggers.Release2Idle); }
	public void GoToPull() { _avatarController.SetAux((int)AnimationTriggers.Idle2Pull); }
	public void GoToRelease() { _avatarController.SetAux((int)AnimationTriggers.Pull2Release); }
	public void GoToWin() { _avatarController.SetAux((int) AnimationTriggers.Any2Win); }
	public void GoToLose() { _avatarController.SetAux((int)AnimationTriggers.Any2Lose);  }
}
