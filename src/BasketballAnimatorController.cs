/*
 * Drives avatar animations for the basketball game by setting integer aux codes on the avatar
 * controller, one per action. Shot also pulls the aux trigger. ShotAnimationTime reports the
 * progress of the "Shot" state, which Basketball polls to release the ball.
 */
using UnityEngine;

public class BasketballAnimatorController : GameAnimatorController
{
	private const int BASKETBALL_GAME_TRIGGER = 4;

	private const int ANIM_IDLE = 0;
	private const int ANIM_PREPARE_SHOT = 1;
	private const int ANIM_SHOT = 2;
	private const int ANIM_MOVETOPLAYER = 3;
	private const int ANIM_DISTURB = 4;
	private const int ANIM_DEFEND = 5;
	private const int ANIM_WIN = 6;
	private const int ANIM_LOSE = 7;

	readonly int _shotHash = Animator.StringToHash("Shot");


	public BasketballAnimatorController () {}

	public override void Initialize (AvatarController avatar)
	{
		base.Initialize (avatar);
	}

	public override void SetGameState ()
	{
		_avatarController.SetGame (BASKETBALL_GAME_TRIGGER);
	}

	public void SetIdle()
	{
		_avatarController.SetAux(ANIM_IDLE);
	}

	public void SetPrepareShot ()
	{
		_avatarController.SetAux(ANIM_PREPARE_SHOT);
	}

	public void Shot ()
	{
		_avatarController.SetAux(ANIM_SHOT);
		_avatarController.SetAuxTrigger();
	}

	public void MoveToPlayer()
	{
		_avatarController.SetAux(ANIM_MOVETOPLAYER);
		_avatarController.Move(0.1f);
	}

	public void DisturbPlayer ()
	{
		_avatarController.SetAux (ANIM_DISTURB);
	}

	public void DefendPlayer ()
	{
		_avatarController.SetAux(ANIM_DEFEND);
	}

	public void Win ()
	{
		_avatarController.SetAux(ANIM_WIN);
	}

	public void Lose ()
	{
		_avatarController.SetAux(ANIM_LOSE);
	}

	public float ShotAnimationTime ()
	{
		// Returns the normalized time of the Shot state whether it is the current state or the one
		// being blended into, with the next state taking precedence. It returns -1 when neither is
		// Shot.
		float animTime = -1f;
		AnimatorStateInfo stateInfo = _avatarController.GetCurrentState();
		AnimatorStateInfo nextStateInfo = _avatarController.GetNextState();

		if (stateInfo.shortNameHash == _shotHash)
		{
			animTime = stateInfo.normalizedTime;
		}
		if (nextStateInfo.shortNameHash == _shotHash)
		{
			animTime = nextStateInfo.normalizedTime;
		}

		return animTime;
	}
}
