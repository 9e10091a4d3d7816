/*
 * Drives a diving animation through an avatar controller. Each GoTo method sends an integer
 * trigger through SetAux and records which animation it requested. GoToNextState uses that record
 * to step through the tricks one at a time. Callers read the animator state and compare its
 * shortNameHash with the hashes in states.
 */
using UnityEngine;

public class DivingGameController : GameAnimatorController
{
    private const int DIVING_GAME_CONTROLLER = 14;

    private enum AnimationState
    {
        Idle,
        Jump,
        Trick01,
        Trick02,
        Trick03,
        EntryWater,
        Win,
        Lose
    }

    private enum AnimationTriggers
    {
        /// <summary>
        /// Trigger values start at 1, so JumpToTrick01 is 2 and Lose is 7.
        /// </summary>
        IdleToJump = 1,
        JumpToTrick01,
        Trick01ToTrick02,
        Trick02ToTrick03,
        ToEntryWater,
        Win,
        Lose
    }

    public enum States
    {
        Jump,
        WaterEntry
    }
    /// <summary>
    /// Kept in the same order as States, because callers index it with (int)States.
    /// </summary>
    public readonly int[] states = {
        Animator.StringToHash("Jump"),
        Animator.StringToHash("WaterEntry")
    };

    AnimationState _state;

    public override void Initialize(AvatarController avatar)
    {
        base.Initialize(avatar);
        _state = AnimationState.Idle;
    }

    public override void SetGameState()
    {
		_avatarController.SetGame(DIVING_GAME_CONTROLLER);
    }

    public AnimatorStateInfo GetCurrentState()
    {
        return _avatarController.GetCurrentState();
    }

    public AnimatorStateInfo GetNextState()
    {
        return _avatarController.GetNextState();
    }

	public void GoToJump(){
		_avatarController.SetAux ((int)AnimationTriggers.IdleToJump);
		_state = AnimationState.Jump;
	}

	public void GoToWin(){
		_avatarController.SetAux ((int)AnimationTriggers.Win);
		_state = AnimationState.Win;
	}
	public void GoToLose(){
		_avatarController.SetAux ((int)AnimationTriggers.Lose);
		_state = AnimationState.Lose;
	}

    /// <summary>
    /// Each call advances one trick: Jump, then Trick01, Trick02, Trick03. From Trick03, Idle, Win
    /// or Lose it sends nothing, so extra calls are ignored.
    /// </summary>
    public void GoToNextState()
    {
        switch (_state)
        {
            case AnimationState.Jump:
                _avatarController.SetAux((int)AnimationTriggers.JumpToTrick01);
                _state = AnimationState.Trick01;
                break;
            case AnimationState.Trick01:
                _avatarController.SetAux((int)AnimationTriggers.Trick01ToTrick02);
                _state = AnimationState.Trick02;
                break;
            case AnimationState.Trick02:
                _avatarController.SetAux((int)AnimationTriggers.Trick02ToTrick03);
                _state = AnimationState.Trick03;
                break;
        }
    }

    public void SetAnimStateTime(float normTime)
    {
        // Plays WaterEntry from a normalized point in its clip; for example, 0.5 starts it halfway
        // through.
        _avatarController.PlayAnimationPerFrame(states[(int)States.WaterEntry], normTime);
    }
}
