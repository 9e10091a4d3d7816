/*
 * Drives a swimmer's animator by sending integer trigger values to the avatar controller:
 * GoToNextState steps from Idle to swimming and then to the turn, while GoToWin and GotToLose
 * switch to an ending.
 */
using UnityEngine;

public class SwimmingGameController : GameAnimatorController
{
	private enum AnimationTriggers
	{
		IdleToSwim = 1,
		SwimToTurn,
		SwimToWin,
		SwimToLose
	}

	private enum AnimationState
	{
		Idle,
		Swimm1,
		Swimm2,
		Win,
		Lose
	}

	public readonly int SWIMMING_HASH = Animator.StringToHash("Swimming");

	public readonly int SWIMMING2_HASH = Animator.StringToHash("Swimming2");

	private const int SWIMMING_GAME_CONTROLLER = 11;

	private AnimationState _state;

	public override void Initialize(AvatarController avatar)
	{
		base.Initialize(avatar);
		_state = AnimationState.Idle;
	}

	public float GetNextAnimationLength()
	{
		return _avatarController.GetNextStateLenght();
	}

	public AnimatorStateInfo GetCurrentState()
	{
		return _avatarController.GetCurrentState();
	}

	public override void SetGameState()
	{
		_avatarController.SetGame(SWIMMING_GAME_CONTROLLER);

    }

	public void GoToNextState()
	{
		// Only the first two calls have any effect; from Swimm2, Win or Lose it does nothing, so
		// repeated turn-collider hits cannot trigger the turn again.
		switch (_state)
		{
		case AnimationState.Idle:
			_avatarController.SetAux((int)AnimationTriggers.IdleToSwim);
			_state = AnimationState.Swimm1;
			break;
		case AnimationState.Swimm1:
			_avatarController.SetAux((int)AnimationTriggers.SwimToTurn);
			_state = AnimationState.Swimm2;
			break;
		}
	}

	public void GoToWin()
	{
		_avatarController.SetAux((int)AnimationTriggers.SwimToWin);
		_state = AnimationState.Win;
	}

	public void GotToLose()
	{
		_avatarController.SetAux((int)AnimationTriggers.SwimToLose);
		_state = AnimationState.Lose;
	}
}
