/*
 * Wraps an avatar controller for the trampoline minigame, turning each pose request from
 * Trampoline into an integer on its aux parameter; the two trick poses also fire the aux trigger.
 * GetFinalAnimationTime lets Trampoline poll how far the named win or lose state has played.
 */
using UnityEngine;

public class TrampolineAnimatorController : GameAnimatorController
{
	/// <summary>
	/// Passed to SetGame, a different call from the SetAux codes below.
	/// </summary>
	private const int TRAMPOLINE_GAME_TRIGGER = 8;
	private const int ANIM_IDLE = 0;
	private const int ANIM_LAND_PERFECT = 1;
	private const int ANIM_LAND_CHEST = 2;
	private const int ANIM_LAND_BACK = 3;
	private const int ANIM_LAND_GOOD_FRONT = 4;
	private const int ANIM_LAND_GOOD_BACK = 5;
	private const int ANIM_TRICK1 = 6;
    private const int ANIM_TRICK2 = 7;
    private const int ANIM_WIN = 8;
    private const int ANIM_LOSE = 9;

	public override void Initialize(AvatarController avatar)
	{
		base.Initialize(avatar);
	}

	public override void SetGameState()
	{
		_avatarController.SetGame(TRAMPOLINE_GAME_TRIGGER);
	}

	public void SetIdle()
	{
		_avatarController.SetAux(ANIM_IDLE);
	}

	public void Trick1()
	{
        // Unlike the landing and end poses, tricks also fire the aux trigger.
        _avatarController.SetAux(ANIM_TRICK1);
        _avatarController.SetAuxTrigger();
	}

    public void Trick2()
    {
        _avatarController.SetAux(ANIM_TRICK2);
        _avatarController.SetAuxTrigger();
    }

	public void LandingPerfect()
	{
		_avatarController.SetAux(ANIM_LAND_PERFECT);
	}

	public void LandingChest()
	{
		_avatarController.SetAux(ANIM_LAND_CHEST);
	}

	public void LandingBack()
	{
		_avatarController.SetAux(ANIM_LAND_BACK);
	}

	public void LandingGoodFront()
	{
		_avatarController.SetAux(ANIM_LAND_GOOD_FRONT);
	}

	public void LandingGoodBack()
	{
		_avatarController.SetAux(ANIM_LAND_GOOD_BACK);
	}

	public void Win()
	{
		_avatarController.SetAux(ANIM_WIN);
	}

	public void Lose()
	{
		_avatarController.SetAux(ANIM_LOSE);
	}

	public float GetFinalAnimationTime(string endAnimName)
	{
		// Returns -1 when neither the current nor the next animator state matches the name; the
		// next state is checked last, so during a transition its progress wins.
		float endAnimationPercentage = -1;

		AnimatorStateInfo actualState = _avatarController.GetCurrentState();
		AnimatorStateInfo nextState = _avatarController.GetNextState();

		var selectedAnimHash = Animator.StringToHash(endAnimName);

		if(actualState.shortNameHash == selectedAnimHash)
		{
			endAnimationPercentage = actualState.normalizedTime;
		}
		if(nextState.shortNameHash == selectedAnimHash)
		{
			endAnimationPercentage = nextState.normalizedTime;
		}

		return endAnimationPercentage;
	}
}
