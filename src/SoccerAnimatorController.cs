/*
 * Wraps an avatar controller in named soccer actions, each of which writes an aux animation index;
 * the two kick actions also fire the aux trigger. SetGameState selects the soccer game id.
 * GetWinTime and GetLoseTime report the Win or Lose state's normalized progress, returning -1
 * while the animator is neither in nor entering it.
 */
using UnityEngine;

public class SoccerAnimatorController : GameAnimatorController
{
    private const int SOCCER_ID = 24;

    private const int ANIM_GK_IDLE = 1;
    private const int ANIM_GK_JUMP_LEFT = 2;
    private const int ANIM_GK_JUMP_RIGHT = 3;
    private const int ANIM_PL_LEFT_KICK = 4;
    private const int ANIM_PL_RIGHT_KICK = 5;
    private const int ANIM_WIN = 6;
    private const int ANIM_LOSE = 7;

    /// <summary>
    /// Soccer.WaitForReset compares these with the current state's short name hash so a new kick
    /// waits for a dive to finish.
    /// </summary>
    public readonly int JumpRightHash = Animator.StringToHash("GK Jump Right");
    public readonly int JumpLeftHash = Animator.StringToHash("GK Jump Left");

    private readonly int _winHash = Animator.StringToHash("Win");
    private readonly int _loseHash = Animator.StringToHash("Lose");

    // INITILIZATION
    #region INITIALIZATION
    public override void Initialize( AvatarController avatar )
    {
        base.Initialize(avatar);
    }

    public override void SetGameState()
    {
        _avatarController.SetGame(SOCCER_ID);
    }
    #endregion
    //

    // ACTIONS
    #region ACTIONS
    public void Idle()
    {
        _avatarController.SetAux( ANIM_GK_IDLE );
    }
    public void JumpLeft()
    {
        _avatarController.SetAux( ANIM_GK_JUMP_LEFT );
    }
    public void JumpRight()
    {
        _avatarController.SetAux( ANIM_GK_JUMP_RIGHT );
    }
    /// <summary>
    /// Unlike the keeper actions, the kicks also fire the aux trigger after setting the value.
    /// </summary>
    public void KickLeft()
    {
        _avatarController.SetAux( ANIM_PL_LEFT_KICK );
        _avatarController.SetAuxTrigger();
    }
    public void KickRight()
    {
        _avatarController.SetAux( ANIM_PL_RIGHT_KICK );
        _avatarController.SetAuxTrigger();
    }
    public void Win()
    {
        _avatarController.SetAux( ANIM_WIN );
    }
    public void Lose()
    {
        _avatarController.SetAux( ANIM_LOSE );
    }
    public AnimatorStateInfo GetCurrentState()
    {
        return _avatarController.GetCurrentState();

    }
    #endregion

    public float GetWinTime()
    {
        return AnimationTime(_winHash);
    }

    public float GetLoseTime()
    {
        return AnimationTime(_loseHash);
    }

    /// <summary>
    /// The next state is checked last, so during a transition into the wanted state its progress
    /// wins; Soccer.PlayEndAnimations finishes once this reaches 1.
    /// </summary>
    private float AnimationTime(int hash)
    {
        float time = -1f;
        var currState = _avatarController.GetCurrentState();
        var nextState = _avatarController.GetNextState();

        if (currState.shortNameHash == hash)
        {
            time = currState.normalizedTime;
        }

        if (nextState.shortNameHash == hash)
        {
            time = nextState.normalizedTime;
        }

        return time;
    }
}
