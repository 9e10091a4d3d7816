/*
 * Maps canoe actions to aux animation ids on one avatar, taking the front-seat id (odd) or
 * rear-seat id (even) from the seat chosen at initialization.
 */
using UnityEngine;

public class CanoeingAnimationController : GameAnimatorController
{
    /// <summary>
    /// Game id sent to the avatar controller by SetGameState.
    /// </summary>
    private const int GAME_ID = 17;
    private const int FRONT_IDLE_ID = 1;
    private const int FRONT_ROW_ID = 3;
    private const int FRONT_WIN_ID = 5;
    private const int FRONT_LOOSE_ID = 7;
    private const int REAR_IDLE_ID = 2;
    private const int REAR_ROW_ID = 4;
    private const int REAR_WIN_ID = 6;
    private const int REAR_LOOSE_ID = 8;

    private bool _isFront;

    /// <summary>
    /// State name hashes that Canoeing compares against to time the paddle splashes.
    /// </summary>
    public int RowFrontHash = Animator.StringToHash("RowingFront");
    public int RowRearHash = Animator.StringToHash("RowingRear");

    public void Initialize(AvatarController avatar, bool isFront)
    {
        // The seat is stored first because GoToIdle picks its seat-specific idle id from it.
        _isFront = isFront;
        Initialize(avatar);
        GoToIdle();
    }

    public override void SetGameState()
    {
        _avatarController.SetGame(GAME_ID);
    }

    public void GoToIdle()
    {
        SetAux(_isFront ? FRONT_IDLE_ID : REAR_IDLE_ID);
    }

    public void GoToRowing()
    {
        SetAux(_isFront ? FRONT_ROW_ID : REAR_ROW_ID);
    }

    public void GoToHitWall()
    {
        // The hit animation uses the aux trigger and is the same for both seats.
        SetAuxTrigger();
    }

    public void GoToWin()
    {
        SetAux(_isFront ? FRONT_WIN_ID : REAR_WIN_ID);
    }

    public void GoToLoose()
    {
        SetAux(_isFront ? FRONT_LOOSE_ID : REAR_LOOSE_ID);
    }

    public void SetAnimationSpeed(float speed)
    {
        _avatarController.Move(speed);
    }

    public AnimatorStateInfo GetCurrentState()
    {
        return _avatarController.GetCurrentState();
    }
}
