/*
 * Turns badminton animation requests into numbered aux triggers on the avatar's animator
 * controller. SetGameState selects game number 7, and a smash request also plays the swing sound.
 */
using UnityEngine;
public class BadmintonAnimationController : GameAnimatorController {
	private const int GAME_TRIGGER = 7;

	public enum AnimationTriggers {
		GoToPul = 5,
		GoToSmash = 1,
		GoToIdle = 2,
		GoToWin = 3,
		GoToLoose = 4
	}

	private AnimationState _state;

	public override void SetGameState() {
		_avatarController.SetGame(GAME_TRIGGER);
	}

	public void GoToIdle() {
		SetAux((int)AnimationTriggers.GoToIdle);
	}

	public void GoToPul() {
		SetAux((int)AnimationTriggers.GoToPul);
	}

	public void GoToSmash() {
		// Both the player's and the opponent's smashes, serves included, pass through here and
		// play the swing sound.
		AudioController.Play("Shared_Swing");
		SetAux((int)AnimationTriggers.GoToSmash);
	}

	public void GoToWin() {
		SetAux((int)AnimationTriggers.GoToWin);
	}

	public void GoToLoose() {
		SetAux((int)AnimationTriggers.GoToLoose);
	}

	public void GoToAnimation(AnimationTriggers anim) {
		SetAux((int)anim);
	}
}
