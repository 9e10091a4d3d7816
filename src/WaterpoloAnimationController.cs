/*
 * Waterpolo animation front end. Each GoTo method sends one integer id through the inherited
 * SetAux, and SetGameState selects game 23 on the avatar controller. The remaining methods pass a
 * leg speed, a per-frame value for the Charge hash, or the Defend hash to the avatar controller or
 * the inherited GetTimeOf, or read the current animator state.
 */
using UnityEngine;

public class WaterpoloAnimationController : GameAnimatorController {

	private const int WATERPOLO_ID = 23;

	public const int PLAYER_IDLE_ID = 1;
	public const int OPPONENT_IDLE_ID = 2;
	public const int PLAYER_JUMP_ID = 3;
	public const int PLAYER_SHOOT_ID = 4;
	public const int OPPONENT_DEFEND_ID = 5;
	public const int WIN_ID = 6;
	public const int LOOSE_ID = 7;

	private readonly int _defendHash = Animator.StringToHash("Defend");
	private int _chargeHash = Animator.StringToHash("Charge");

	#region Animations

	public override void SetGameState () {
		_avatarController.SetGame(WATERPOLO_ID);
	}

	/// <summary>
	/// Idle has separate ids for the opponent (2) and the player (1).
	/// </summary>
	public void GoToIdle (bool isOpponent) {
		SetAux(isOpponent ? OPPONENT_IDLE_ID : PLAYER_IDLE_ID);
	}

	public void GoToJump () {
		SetAux(PLAYER_JUMP_ID);
	}

	public void GoToShoot () {
		SetAux(PLAYER_SHOOT_ID);
	}

	public void GoToDefend () {
		SetAux(OPPONENT_DEFEND_ID);
	}

	public void GoToWin () {
		SetAux(WIN_ID);
	}

	public void GoToLoose () {
		SetAux(LOOSE_ID);
	}

	public void PlayCharge (float value) {
		_avatarController.PlayAnimationPerFrame(_chargeHash, value);
	}

	public void SetLegsSpeed (float speed) {
		_avatarController.Move(speed);
	}

	public AnimatorStateInfo GetAnimationState () {
		return _avatarController.GetCurrentState();
	}


	public float GetDefendProgress () {
		return GetTimeOf(_defendHash);
	}

	#endregion
}
