/*
 * Sets the pole Animator's "Aux" integer and "Move" float parameters. The aux values match the
 * avatar controller's numbering, so both animate in step. Init must run before any other call,
 * because every setter uses _animator.
 */
using UnityEngine;

public class PoleVaultPoleAnimator
{
	private enum AnimTrigger
	{
		Idle = 0,
		Idle2PrepareMove = 1,
		PrepareMove2Move = 2,
		Move2Jump = 3,
		Jump2BendAndSpring = 4
	};

	Animator _animator;

	readonly int _auxHash = Animator.StringToHash("Aux");
	readonly int _moveHash = Animator.StringToHash("Move");

	public void Init(Animator animator)
	{
		_animator = animator;
	}

	public void GoToIdle() { SetAux((int)AnimTrigger.Idle); }

	public void GoToPrepareMove() { SetAux((int)AnimTrigger.Idle2PrepareMove); }

	public void GoToMove() { SetAux((int)AnimTrigger.PrepareMove2Move); }

	public void GoToJump() { SetAux((int)AnimTrigger.Move2Jump); }

	public void GoToBendAndSpring() { SetAux((int)AnimTrigger.Jump2BendAndSpring); }

	public void SetMoveSpeed(float speed)
	{
		_animator.SetFloat(_moveHash, speed);
	}

	private void SetAux(int value)
	{
		_animator.SetInteger(_auxHash, value);
	}
}
