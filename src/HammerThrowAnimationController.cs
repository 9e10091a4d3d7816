/*
 * Maps the hammer-throw phases onto the avatar's animator. SetGameState selects this game's id,
 * each GoTo method sets a phase value through SetAux, and the spin speed is passed on through
 * Move.
 */
using UnityEngine;
using DG.Tweening;

public class HammerThrowAnimationController : GameAnimatorController
{
    /// <summary>
    /// Game id for the avatar controller; the ids below are aux values for each phase.
    /// </summary>
    private const int HAMMER_THROW_ID = 22;

    private const int BEGIN_SPIN_ID = 1;
    private const int SPIN_FAST_ID = 2;
    private const int THROW_ID = 3;
    private const int WIN_ID = 4;
    private const int LOOSE_ID = 5;

    #region GameAnimatorController implementation

    public override void SetGameState()
    {
        _avatarController.SetGame( HAMMER_THROW_ID );
    }

    #endregion

    public void GoToStartSpin()
    {
        SetAux(BEGIN_SPIN_ID);
    }

    public void GoToSpinFast()
    {
        SetAux(SPIN_FAST_ID);
    }

    public void GoToThrow()
    {
        SetAux(THROW_ID);
    }

    public void GoToLoose()
    {
        SetAux(LOOSE_ID);
    }

    public void GoToWin()
    {
        SetAux(WIN_ID);
    }

    public void SetSpinSpeed(float speed)
    {
        _avatarController.Move(speed);
    }
}
