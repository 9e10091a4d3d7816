/*
 * Translates the javelin game's animation requests into avatar controller calls. SetGame selects
 * the game, SetAux sends a transition value and Move drives the run blend.
 */
using UnityEngine;

public class JavelinAnimatorController : GameAnimatorController
{
    private const int JAVELIN_GAME_TRIGGER = 5;

    private enum AnimationState
    {
        Idle = 0,
        Run,
        Throw,
        Win,
        Lose
    }

    private enum AnimationTriggers
    {
        Throw2Win = 1,
        Throw2Lose = 2,
        Move2Throw = 3,
        Idle2Move = 4
    }

    /// <summary>
    /// Javelin uses this with GetNormTimeOf to read the throw animation's progress.
    /// </summary>
    public readonly int ThrowHash = Animator.StringToHash("Throw");

    public override void Initialize(AvatarController avatar)
    {
        base.Initialize(avatar);
    }

    public override void SetGameState()
    {
        _avatarController.SetGame(JAVELIN_GAME_TRIGGER);
    }

    public void GoToRun()
    {
        _avatarController.SetAux((int)AnimationTriggers.Idle2Move);
    }

    /// <summary>
    /// Idle sends AnimationState.Idle (0), while the other transitions send AnimationTriggers
    /// values 1–4 through the same SetAux call.
    /// </summary>
    public void GoToIdle()
    {
        _avatarController.SetAux((int)AnimationState.Idle);
    }

    public void GoToThrow()
    {
        _avatarController.SetAux((int)AnimationTriggers.Move2Throw);
    }

    public void GoToWin()
    {
        _avatarController.SetAux((int)AnimationTriggers.Throw2Win);
    }

    public void GoToLose()
    {
        _avatarController.SetAux((int)AnimationTriggers.Throw2Lose);
    }

    public void SetRunSpeed(float value)
    {
        _avatarController.Move(value);
    }
}
