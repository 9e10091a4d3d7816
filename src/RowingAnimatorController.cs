/*
 * Drives one rower avatar for this game. SetGameState selects the game's animation set by id, the
 * GoTo methods pass a per-state id through SetAux, and the Play...Frame methods hold the Row or
 * Retract animation at a given normalized frame.
 */
using UnityEngine;

public class RowingAnimatorController : GameAnimatorController
{
    const int ROWING_GAME_ID = 26;

    /// <summary>
    /// These ids are passed to SetAux; RowingCanoe uses its own, different numbering for the canoe
    /// animator.
    /// </summary>
    const int IDLE_ID = 1;
    const int ROW_ID = 2;
    const int RETRACT_ID = 3;
    const int WIN_ID = 4;
    const int LOOSE_ID = 5;

    readonly int _AvatarRowState = Animator.StringToHash("Row");
    readonly int _AvatarRetractState = Animator.StringToHash("Retract");

    public override void SetGameState()
    {
        _avatarController.SetGame(ROWING_GAME_ID);
    }

    public void GoToIdle()
    {
        SetAux(IDLE_ID);
    }

    public void GoToRowing()
    {
        SetAux(ROW_ID);
    }

    public void GoToRetract()
    {
        SetAux(RETRACT_ID);
    }

    /// <summary>
    /// frame is a normalized position in the Row state, supplied from the stroke progress.
    /// </summary>
    public void PlayRowingFrame(float frame)
    {
        _avatarController.PlayAnimationPerFrame(_AvatarRowState, frame);
    }

    public void PlayRetractFrame(float frame)
    {
        _avatarController.PlayAnimationPerFrame(_AvatarRetractState, frame);
    }

    public void GoToWin()
    {
        SetAux(WIN_ID);
    }

    public void GoToLoose()
    {
        SetAux(LOOSE_ID);
    }
}
