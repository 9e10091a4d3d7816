/*
 * Wraps the avatar controller for the high jump. SetGameState selects the game by a fixed number,
 * and the GoTo methods send enum values through SetAux. The getters read the normalized time or
 * loop count of three animator states found by name hash.
 */
using UnityEngine;

public class HighJumpAnimatorController : GameAnimatorController
{
	private const int HIGHJUMP_GAME_TRIGGER = 12;

	/// <summary>
	/// The values are the integers sent to SetAux, not the declaration order; GoToWin and GoToLose
	/// both send Flop2End.
	/// </summary>
	private enum AnimationTriggers
	{
		//Game Idle
		Idle2Move = 4,

		Move2Jump = 1,

		Jump2JumpPerfect = 2,
		
		Jump2JumpFail = 3,
		
		Flop2End = 5
	}

	public readonly int JumpHash = Animator.StringToHash("Jump");
	/// <summary>
	/// FlopFail hashes the state named Lose and FlopPerfect the one named JumpPerfect; HighJump
	/// compares these with the current state's shortNameHash.
	/// </summary>
	public readonly int FlopFail = Animator.StringToHash("Lose");
	public readonly int FlopPerfect = Animator.StringToHash("JumpPerfect");

	public override void Initialize(AvatarController avatar)
	{
		base.Initialize(avatar);
	}

	public override void SetGameState()
	{
		_avatarController.SetGame(HIGHJUMP_GAME_TRIGGER);
	}

	public AnimatorStateInfo GetCurrentState()
	{
		return _avatarController.GetCurrentState();
	}

	public void GoToRun()
	{
		_avatarController.SetAux((int)AnimationTriggers.Idle2Move);
	}

	public void GoToJump()
	{
		_avatarController.SetAux((int)AnimationTriggers.Move2Jump);
	}

	public void GoToWin()
	{
		_avatarController.SetAux((int)AnimationTriggers.Flop2End);
	}

	public void GoToLose()
	{
		_avatarController.SetAux((int)AnimationTriggers.Flop2End);
	}

	public void GoToJumpPerfect()
	{
		_avatarController.SetAux((int)AnimationTriggers.Jump2JumpPerfect);
	}

	public void GoToJumpFail()
	{
		_avatarController.SetAux((int)AnimationTriggers.Jump2JumpFail);
	}

	public void SetRunSpeed(float value)
	{
		_avatarController.Move(value);
	}

	public float GetJumpNormTime()
	{
		return GetNormTimeOf(JumpHash);
	}

	public int GetJumpLoopCount()
	{
		return GetLoopCountOf(JumpHash);
	}

	public float GetJumpFailNormTime()
	{
		return GetNormTimeOf(FlopFail);
	}

	public int GetJumpFailLoopCount()
	{
		return GetLoopCountOf(FlopFail);
	}

	public float GetFlopPerfectNormTime()
	{
		return GetNormTimeOf(FlopPerfect);
	}

	public int GetFlopPerfectLoopCount()
	{
		return GetLoopCountOf(FlopPerfect);
	}
}
