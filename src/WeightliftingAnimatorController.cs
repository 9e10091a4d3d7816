/*
 * Steps the weightlifting avatar through its lift animations by sending trigger ids through the
 * avatar controller's SetAux and tracking the state reached. GoToNextState walks from Idle to
 * StartLifting, LiftPosition01 and LiftPosition02, and does nothing after that. GoToWin and
 * GoToLose work from any state.
 */
using UnityEngine;

public class WeightliftingAnimatorController : GameAnimatorController {

	private const int WEIGHTLIFTING_GAME_TRIGGER = 3;

	private enum AnimationState {
		None, Idle, StartLifting, LiftPosition01, LiftPosition02, Win, Lose
	}

	private enum AnimationTriggers {
		IdleToStart = 1,
		StartToPosition01 = 2,
		Position01ToPosition02 = 3,
		ThrowDownToWin = 4, 
		ThrowDownToLose = 5
	}

	private AnimationState _state;

	/// <summary>
	/// Must run before GoToNextState, since only this sets Idle; a fresh instance otherwise sits at
	/// None, which GoToNextState ignores.
	/// </summary>
	public override void Initialize (AvatarController avatar) {
		base.Initialize(avatar);
		_state = AnimationState.Idle;
	}

	public override void SetGameState () {
		_avatarController.SetGame(WEIGHTLIFTING_GAME_TRIGGER);
	}

	public void GoToNextState () {
		switch(_state) {
			case AnimationState.Idle:
				_avatarController.SetAux((int) AnimationTriggers.IdleToStart);
				_state = AnimationState.StartLifting;
				break;
			case AnimationState.StartLifting:
				_avatarController.SetAux((int) AnimationTriggers.StartToPosition01);
				_state = AnimationState.LiftPosition01;
				break;
			case AnimationState.LiftPosition01:
				_avatarController.SetAux((int) AnimationTriggers.Position01ToPosition02);
				_state = AnimationState.LiftPosition02;
				break;
		}
	}

	public void GoToWin () {
		_avatarController.SetAux((int) AnimationTriggers.ThrowDownToWin);
		_state = AnimationState.Win;
	}

	public void GoToLose () {
		_avatarController.SetAux((int) AnimationTriggers.ThrowDownToLose);
		_state = AnimationState.Lose;
	}
}
