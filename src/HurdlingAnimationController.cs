/*
 * Drives the hurdling avatar animations. Each pose method sets an aux animation id, run speed goes
 * through Move, and jump playback speed goes through MoveLateral. winOffset is static and shared
 * across all instances, so successive GoToWin calls in a race use ids 4, 5, 6 and then 6 again.
 * Any Initialize resets it to 0.
 */
using UnityEngine;

public class HurdlingAnimationController : GameAnimatorController{
    #region AnimationsIds
    /// <summary>
    /// Game id passed to the avatar controller by SetGameState.
    /// </summary>
    const int HURDLING_ID = 13;
    const int ON_YOUR_MARKS_ID = 1;
    const int GET_SET_ID = 2;
    const int JUMP_ID = 3;
    const int WIN_ID = 4;
    const int LOOSE_ID = 7;
    const int RUN_ID = 8;
    #endregion

    static int winOffset = 0;
    public override void Initialize(AvatarController avatar)
    {
        base.Initialize(avatar);
        SetRunSpeed(0);

        winOffset = 0;
    }

    public override void SetGameState()
    {
        _avatarController.SetGame(HURDLING_ID);
    }

    public void GoToOnYourMarks()
    {
        SetAux(ON_YOUR_MARKS_ID);
    }

    public void GoToGetSet()
    {
        SetAux(GET_SET_ID);
    }

    public void GoToWin()
    {
        SetAux(WIN_ID + winOffset);
        winOffset = Mathf.Clamp(winOffset + 1, 0, 2);
    }

    public void GoToLoose()
    {
        SetAux(LOOSE_ID);
    }

    public void GoToJump()
    {
        // Restores full jump speed first, since the previous jump's slowdown may have left it at
        // 0.01.
        SetJumpSpeed(1);
        SetAux(JUMP_ID);
    }

    public void GoToRun()
    {
        SetAux(RUN_ID);
    }

    public void SetRunSpeed(float value)
    {
        _avatarController.Move(value);
    }

    public void SetJumpSpeed(float speed)
    {
        _avatarController.MoveLateral(speed);
    }

}
