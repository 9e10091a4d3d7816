/*
 * Steps a gymnastics avatar through the animation sequence idle, move, jump and then a perfect,
 * good or wrong ending by setting the avatar controller's aux parameter to trigger codes. A
 * private enum records which step was last requested. The public hashes let callers compare
 * against the state returned by `GetCurrentState`.
 */
using UnityEngine;

public class GymnasticAnimatorController : GameAnimatorController {
    private const int GYMNASTIC_GAME_TRIGGER = 6;

	public readonly int PerfectTrick = Animator.StringToHash("Perfect");
	public readonly int GoodTrick = Animator.StringToHash("Good");
	public readonly int BadTrick = Animator.StringToHash("Wrong");

	enum AnimationState{
		Idle,
		Move,
		Jump,
		Perfect,
		Good,
		Wrong
	}

	/// <summary>
	/// The trigger values start at 1 and are passed as aux codes, so each transition has its own
	/// nonzero value.
	/// </summary>
	enum AnimationTriggers{
		IdleToMove = 1,
		MoveToJump,
		JumpToPerfect,
		JumpToGood,
		JumpToWrong
	}

	private AnimationState _state;
	public override void Initialize (AvatarController avatar) {
        base.Initialize(avatar);

		_state = AnimationState.Idle;
	}

    public override void SetGameState () {
        _avatarController.SetGame(GYMNASTIC_GAME_TRIGGER);
    }

	public AnimatorStateInfo GetCurrentState() {
		return _avatarController.GetCurrentState();
	}

	/// <summary>
	/// Advances only from Idle to Move and from Move to Jump. Calls in any later state do nothing.
	/// </summary>
	public void GoToNextState()
	{
		switch (_state) {
		case AnimationState.Idle:
			_avatarController.SetAux ((int)AnimationTriggers.IdleToMove);
			_state = AnimationState.Move;
			break;
		case AnimationState.Move:
			_avatarController.SetAux ((int)AnimationTriggers.MoveToJump);
			_state = AnimationState.Jump;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// The ending methods set their trigger whatever the recorded state is, so callers must order
	/// them after the jump themselves.
	/// </summary>
	public void GoToPerfect()
	{
		_avatarController.SetAux ((int)AnimationTriggers.JumpToPerfect);
		_state = AnimationState.Perfect;
	}

	public void GoToGood()
	{
		_avatarController.SetAux ((int)AnimationTriggers.JumpToGood);
		_state = AnimationState.Good;
	}

	public void GotoWrong()
	{
		_avatarController.SetAux ((int)AnimationTriggers.JumpToWrong);
		_state = AnimationState.Wrong;
	}
}
