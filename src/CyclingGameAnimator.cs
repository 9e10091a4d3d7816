/*
 * Drives a cycling avatar through its avatar controller: selects game 19 for the animator and
 * writes one aux value per action, keeping the last one written in State. PlayerModelCycling reads
 * State and the two lane-switch state hashes to know when a switch animation is under way.
 */
using UnityEngine;

public class CyclingGameAnimator : GameAnimatorController
{
    #region enums
    const int CYCLING_GAME_TRIGGER = 19;
    public enum AnimationTriggers
    {
        Move = 0,
        Win = 1,
        Lose = 2,
        Left = 3,
        Right = 4
    }
    #endregion

    /// <summary>
    /// Last aux value written, not the animator's actual state; starts as Move after Initialize.
    /// </summary>
    AnimationTriggers _state;
    public AnimationTriggers State { get { return _state; } }

    #region Animation States
    /// <summary>
    /// Compared with shortNameHash of the current state, so they must match the animator state
    /// names.
    /// </summary>
    public int LeftHash = Animator.StringToHash("SwitchLaneLeft");
    public int RightHash = Animator.StringToHash("SwitchLaneRight");
    #endregion

    public override void Initialize(AvatarController avatar)
    {
        base.Initialize(avatar);
        _state = AnimationTriggers.Move;
    }

    public override void SetGameState()
    {
        _avatarController.SetGame(CYCLING_GAME_TRIGGER);
    }

    public void SetWin()
    {
        _avatarController.SetAux((int)AnimationTriggers.Win);
        _state = AnimationTriggers.Win;
    }

    public void SetLose()
    {
        _avatarController.SetAux((int)AnimationTriggers.Lose);
        _state = AnimationTriggers.Lose;
    }

    public void SwitchLeft()
    {
        _avatarController.SetAux((int)AnimationTriggers.Left);
        _state = AnimationTriggers.Left;
    }

    public void SwitchRight()
    {
        _avatarController.SetAux((int)AnimationTriggers.Right);
        _state = AnimationTriggers.Right;
    }

    public void ResetAux()
    {
        _avatarController.SetAux((int)AnimationTriggers.Move);
        _state = AnimationTriggers.Move;
    }

    public AnimatorStateInfo GetCurrentState()
    {
        return _avatarController.GetCurrentState();
    }
}
