/*
 * Drives the avatar's animator through a fixed triple-jump sequence by sending numbered triggers.
 * GoToNextState steps along one chain: Idle, Move, three jump states, then LandState, sending one
 * trigger per step. GoToWin and GoToLose jump straight to an end state. _state only records which
 * trigger to send next; TripleJump reads the live animator state through GetCurrentState and
 * LandStateHash.
 */
using UnityEngine;

public class TripleJumpAnimatorController : GameAnimatorController
{
    private enum AnimationTriggers
    {
        /// <summary>
        /// Triggers are numbered from 1, so they run from 1 to 7 and match the values passed to
        /// SetAux.
        /// </summary>
        IdleToMove = 1,
        MoveToJumpState01,
        JumpState01ToJumpState02,
        JumpState02ToJumpState03,
        JumpState03ToLandState,
        LandStateToWin,
		LandStateToLose,
    }

    private enum AnimationState
    {
        Idle,
        Move,
        JumpState01,
        JumpState02,
        JumpState03,
        LandState,
        Win,
        Lose
    }

    private const int TRIPLE_JUMP_GAME_TRIGGER = 21;

    public readonly int LandStateHash = Animator.StringToHash("LandState");
    /// <summary>
    /// Per-state clip lengths in seconds; TripleJump divides the time since each hop began by
    /// times[hop] to get that hop's progress.
    /// </summary>
    public readonly float[] times = new float[]{ 1.2f, 1.2f, 0.567f, 0.933f};

    private AnimationState _state;

    public override void Initialize(AvatarController avatar)
    {
        base.Initialize(avatar);
        _state = AnimationState.Idle;
    }

    public AnimatorStateInfo GetCurrentState()
    {
        return _avatarController.GetCurrentState();
    }

    public AnimatorStateInfo GetNextState()
    {
        return _avatarController.GetNextState();
    }

    public override void SetGameState()
    {
        // Selects the triple-jump set of animations on the avatar with game id 21.
        _avatarController.SetGame(TRIPLE_JUMP_GAME_TRIGGER);
    }

    public void GoToNextState()
    {
        // From LandState, Win or Lose no case matches, so extra calls send no trigger and leave
        // _state unchanged.
        switch (_state)
        {
            case AnimationState.Idle:
                _avatarController.SetAux((int)AnimationTriggers.IdleToMove);
                _state = AnimationState.Move;
                break;
            case AnimationState.Move:
                _avatarController.SetAux((int)AnimationTriggers.MoveToJumpState01);
                _state = AnimationState.JumpState01;
                break;
            case AnimationState.JumpState01:
                _avatarController.SetAux((int)AnimationTriggers.JumpState01ToJumpState02);
                _state = AnimationState.JumpState02;
                break;
            case AnimationState.JumpState02:
                _avatarController.SetAux((int)AnimationTriggers.JumpState02ToJumpState03);
                _state = AnimationState.JumpState03;
                break;
            case AnimationState.JumpState03:
                _avatarController.SetAux((int)AnimationTriggers.JumpState03ToLandState);
                _state = AnimationState.LandState;
                break;
        }
    }

    public void GoToWin()
    {
        // Sent without checking _state, so the caller must call it only once the landing has
        // played.
        _avatarController.SetAux((int)AnimationTriggers.LandStateToWin);
        _state = AnimationState.Win;
    }

    public void GoToLose()
    {
        _avatarController.SetAux((int)AnimationTriggers.LandStateToLose);
        _state = AnimationState.Lose;
    }
}
