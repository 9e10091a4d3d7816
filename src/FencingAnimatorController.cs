/*
 * Adapts the shared game animator to fencing. It selects the fencing mode on the avatar controller
 * and plays animations by passing AnimationTriggers values as integer aux parameters.
 */
using UnityEngine;

public class FencingAnimatorController : GameAnimatorController
{
    private const int FENCING_GAME_TRIGGER = 9;

    /// <summary>
    /// The numbers are sent unchanged through SetAux, so renumbering a member changes which
    /// animation it triggers.
    /// </summary>
    public enum AnimationTriggers
    {
        Idle = 1,
        AttackHigh = 2,
        AttackMid = 3,
        AttackLow = 4,
        DefendHigh = 5,
        DefendMid = 6,
        DefendLow = 7,
        CounterHigh = 8,
        CounterMid = 9,
        CounterLow = 10,
        Win = 11,
        Loose = 12,
        FastIdle = 13
    }

    #region Overriden methods
    public override void SetGameState()
    {
        _avatarController.SetGame(FENCING_GAME_TRIGGER);    
    }
    #endregion

    public void GoToAnimation(AnimationTriggers anim)
    {
        SetAux((int)anim);
    }

    /// <summary>
    /// Forwards the value to the avatar controller's Move call.
    /// </summary>
    public void SetSpeedMultiplier(float value)
    {
        _avatarController.Move(value);
    }

    public AnimatorStateInfo GetState()
    {
        return _avatarController.GetCurrentState();
    }
}
