/*
 * Maps the volleyball moves onto the shared avatar controller by setting an aux value and firing
 * the aux trigger. Win and lose only set the value, without a trigger.
 */
using UnityEngine;

public class BeachVolleyballAnimationController : GameAnimatorController
{

	/// <summary>
	/// Game identifier that SetGameState passes to the avatar controller.
	/// </summary>
	private const int BEACHVOLLEYBALL_GAME_TRIGGER = 27;

	private enum AnimationTriggers{
		Idle2Spike = 2,
		Idle2Jump = 1,
		Idle2Lose = 3,
		Idle2Win = 4,
		Idle2ReceiveLow = 5,
		Idle2ReceiveHigh = 6

	}
	
	public override void SetGameState()
	{
		_avatarController.SetGame(BEACHVOLLEYBALL_GAME_TRIGGER);
	}

	public AnimatorStateInfo GetCurrentState()
	{
		return _avatarController.GetCurrentState();
	}

	public void GoToSpike()
	{
		_avatarController.SetAux((int)AnimationTriggers.Idle2Spike);
		_avatarController.SetAuxTrigger();
	}

	public void GoToJump()
	{
		_avatarController.SetAux((int)AnimationTriggers.Idle2Jump);		
		_avatarController.SetAuxTrigger();
	}

	public void GoToLose()
	{
		_avatarController.SetAux((int)AnimationTriggers.Idle2Lose);
	}

	public void GoToWin()
	{
		_avatarController.SetAux((int)AnimationTriggers.Idle2Win);
	}

	public void GoToReceiveLow()
	{
		_avatarController.SetAux((int)AnimationTriggers.Idle2ReceiveLow);
		_avatarController.SetAuxTrigger();
	}

	public void GoToReceiveHigh()
	{
		_avatarController.SetAux((int)AnimationTriggers.Idle2ReceiveHigh);
		_avatarController.SetAuxTrigger();
	}

	/// <summary>
	/// Speed goes through the controller's Move; Reset uses this to restore speed 1.
	/// </summary>
	public void SetAnimSpeed(float speed) {
		_avatarController.Move(speed);
	}
	
	public void Reset(){
		SetAnimSpeed(1);
	}
	
	public void DerefAvatar(){
		_avatarController = null;
	}

}
