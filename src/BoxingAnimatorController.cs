/*
 * Drives an avatar's boxing animations by writing numeric codes into the base controller's aux
 * value. GoToPunch and GoToOpponentPunch also fire the aux trigger, and SetGameState selects game
 * 2 on the avatar.
 */
using UnityEngine;

public class BoxingAnimatorController : GameAnimatorController
{
	const int BOXING_GAME_TRIGGER = 2;

	/// <summary>
	/// Each value is the aux code sent by the matching GoTo method below.
	/// </summary>
	const int TO_IDLE = 1;
	const int TO_CHARGE = 2;
	const int TO_PUNCH = 3;
	const int TO_DAMAGED = 4;
	const int TO_CHARGED_PUNCH = 5;
	const int TO_WIN = 6;
	const int TO_LOOSE = 7;
	const int TO_KO = 8;
	const int TO_OPPONENT_PUNCH = 9;

	public override void Initialize(AvatarController avatar)
	{
		base.Initialize(avatar);

	}

	public override void SetGameState()
	{
		_avatarController.SetGame(BOXING_GAME_TRIGGER);
	}

	public void GoToIdle()
	{
		SetAux(TO_IDLE);
	}

	public void GoToCharge()
	{
		SetAux(TO_CHARGE);
	}

	public void GoToPunch()
	{
		SetAux(TO_PUNCH);
		SetAuxTrigger();
	}

	public void GoToChargedPunch()
	{
		SetAux(TO_CHARGED_PUNCH);
	}

	public void GoToDamaged()
	{
		SetAux(TO_DAMAGED);
	}

	public void GoToKO()
	{
		SetAux(TO_KO);
	}

	public void GoToLoose()
	{
		SetAux(TO_LOOSE);
	}

	public void GoToWin()
	{
		SetAux(TO_WIN);
	}

	public void GoToOpponentPunch()
	{
		SetAux(TO_OPPONENT_PUNCH);
		SetAuxTrigger();
	}
}
