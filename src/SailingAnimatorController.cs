/*
 * Animates the player avatar and the boat together for sailing. SetBoatController has to be called
 * before SetAnimStateTime, GoToWin or GoToLose, since they also drive the boat. SetAnimStateTime
 * scrubs both steering animations to one normalized time, and GoToWin or GoToLose send aux 1 or 2
 * to both.
 */
using UnityEngine;

public class SailingAnimatorController : GameAnimatorController
{
    private const int SAILING_GAME_CONTROLLER = 25;

    private enum AnimationTriggers
    {
        Win = 1,
        Lose
    }

    private AvatarController _boatController;
    private int _steeringHash = Animator.StringToHash("Steering");
    private int _boatSteeringHash = Animator.StringToHash("Steering_Boat");

    public void SetBoatController(AvatarController boatController)
    {
        _boatController = boatController;
    }

    public override void SetGameState()
    {
        _avatarController.SetGame(SAILING_GAME_CONTROLLER);
    }

    /// <summary>
    /// Both avatars get the same normalized time so the rider's lean and the boat's lean stay in
    /// step; Sailing passes values from 0 to 1.
    /// </summary>
    public void SetAnimStateTime( float normTime )
    {
        _avatarController.PlayAnimationPerFrame(_steeringHash, normTime);
        _boatController.PlayAnimationPerFrame(_boatSteeringHash, normTime);
    }

    public void GoToWin()
    {
        _avatarController.SetAux((int)AnimationTriggers.Win);
        _boatController.SetAux((int)AnimationTriggers.Win);
    }

    public void GoToLose()
    {
        _avatarController.SetAux((int)AnimationTriggers.Lose);
        _boatController.SetAux((int)AnimationTriggers.Lose);
    }

}
