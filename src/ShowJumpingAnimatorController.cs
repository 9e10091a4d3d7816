/*
 * Animates the rider avatar for show jumping. SetGameState selects game 28 on the avatar
 * controller, the named methods send aux values 1 to 5 for idle, run, jump, win and lose, and
 * SetRunSpeed passes the blend value to Move; Initialize only calls the base.
 */
using UnityEngine;

public class ShowJumpingAnimatorController : GameAnimatorController 
{
    private const int SHOW_JUMPING_ID = 28;
    private const int ANIM_IDLE = 1;
    private const int ANIM_RUN = 2;
    private const int ANIM_JUMP = 3;
    private const int ANIM_WIN = 4;
    private const int ANIM_LOSE = 5;

    public override void Initialize(AvatarController avatar)
    {
        base.Initialize(avatar);    
    }

    public override void SetGameState() 
    {
        _avatarController.SetGame(SHOW_JUMPING_ID);
    }

    public void SecondIdle()
    {
        _avatarController.SetAux(ANIM_IDLE);
    }

    public void Run()
    {
        _avatarController.SetAux(ANIM_RUN);
    }

    public void Jump()
    {
        _avatarController.SetAux(ANIM_JUMP);
    }

    public void Win()
    {
        _avatarController.SetAux(ANIM_WIN);
    }

    public void Lose()
    {
        _avatarController.SetAux(ANIM_LOSE);
    }

    public void SetRunSpeed(float value)
    {
        _avatarController.Move(value);
    }
}
