/*
 * Drives the golf avatar's animations through the shared avatar controller, selecting the golf
 * game and setting an aux parameter to a fixed code for idle, backswing, hit, win and lose. `Golf`
 * scrubs the backswing and swing-hit clips by value and polls `SwingAnimationTime` to know when
 * the ball should leave the tee.
 */
using UnityEngine;

public class GolfAnimatorController : GameAnimatorController {
    private const int GOLF_GAME_TRIGGER = 18;

    private readonly int _swingHitHash = Animator.StringToHash ("Swing Hit");
    private readonly int _swingBackHash = Animator.StringToHash ("Swing Back");

	public override void Initialize (AvatarController avatar) {
		base.Initialize (avatar);
	}
    public override void SetGameState () {
        _avatarController.SetGame (GOLF_GAME_TRIGGER);
    }

	public void SetIdle() {
		_avatarController.SetAux (0);
	}

	public void Win() {
		_avatarController.SetAux (3);
	}

	public void Lose() {
		_avatarController.SetAux (4);
	}

    /// <summary>
    /// Returns -1 when "Swing Hit" is neither the current nor the next state. During a transition
    /// into it, the next state's normalized time is used.
    /// </summary>
    public float SwingAnimationTime() {
        float timeValue = -1;
		AnimatorStateInfo currentState = _avatarController.GetCurrentState();
        AnimatorStateInfo nextState = _avatarController.GetNextState();
        if (currentState.shortNameHash == _swingHitHash) {
            timeValue = currentState.normalizedTime;
        }
        if (nextState.shortNameHash == _swingHitHash) {
			timeValue = nextState.normalizedTime;
        }
        return timeValue;
    }

    /// <summary>
    /// Scrubs the backswing clip to `value` and then sets the aux code 1. `Golf` calls this each
    /// frame with the fraction of the backswing drawn.
    /// </summary>
    public void PlaySwingBack(float value) {
		_avatarController.PlayAnimationPerFrame(_swingBackHash, value);
		_avatarController.SetAux (1);
    }

    public void PlaySwingHit(float value) {
		_avatarController.PlayAnimationPerFrame(_swingHitHash, value);
		_avatarController.SetAux (2);
    }
}
