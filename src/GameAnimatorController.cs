/*
 * Wraps an AvatarController to drive a character's animator. Initialize stores the avatar, resets
 * the aux value to 0 and then runs the subclass's SetGameState, so it must be called before any
 * other member is used. Movement inputs are clamped to [-1, 1] before they are forwarded. The
 * three query methods look up an animation by its short-name hash in both the current and the next
 * animator state, and they return -1 when neither state matches.
 */
using UnityEngine;

public abstract class GameAnimatorController
{
	protected AvatarController _avatarController = null;
	
	public abstract void SetGameState();

	public virtual void Initialize(AvatarController avatar)
	{
		_avatarController = avatar;
		// The aux value is reset before SetGameState runs, so a subclass can set its own value
		// there without it being overwritten.
		SetAux(0);
		SetGameState();
	}

	public void SetAux(int value)
	{
		_avatarController.SetAux(value);
	}

	public void SetAuxTrigger()
	{
		_avatarController.SetAuxTrigger();
	}

	public virtual void GoTo(float forward, float lateral)
	{
		_avatarController.Move(Mathf.Clamp(forward, -1f, 1f));
		_avatarController.MoveLateral(Mathf.Clamp(lateral, -1f, 1f));
	}

	public virtual void GoForward(float forward)
	{
		_avatarController.Move(Mathf.Clamp(forward, -1f, 1f));
	}

	public virtual void GoLateral(float lateral)
	{
		_avatarController.MoveLateral(Mathf.Clamp(lateral, -1f, 1f));
	}

	public float GetTimeOf(int animHash)
	{
		float time = -1f;

		AnimatorStateInfo currentState = _avatarController.GetCurrentState();
		AnimatorStateInfo nextState = _avatarController.GetNextState();

		if (currentState.shortNameHash == animHash)
		{
			time = currentState.normalizedTime;
		}
		
		// The next state is checked second, so during a transition into the same hash its value
		// wins over the current state's.
		if (nextState.shortNameHash == animHash)
		{
			time = nextState.normalizedTime;
		}

		return time;
	}

	public float GetNormTimeOf(int animHash)
	{
		float time = -1f;
		
		AnimatorStateInfo currentState = _avatarController.GetCurrentState();
		AnimatorStateInfo nextState = _avatarController.GetNextState();

        //% 1 removes the loop count
		if (currentState.shortNameHash == animHash)
        {
            time = currentState.normalizedTime % 1;
		}
		
		if (nextState.shortNameHash == animHash)
        {
			time = nextState.normalizedTime % 1;
		}

        return time;
	}

    public int GetLoopCountOf(int animHash)
    {
        int loopCount = -1;

        AnimatorStateInfo currentState = _avatarController.GetCurrentState();
        AnimatorStateInfo nextState = _avatarController.GetNextState();

        if (currentState.shortNameHash == animHash)
        {
            // Flooring normalizedTime counts completed loops: 2.4 gives 2 and 0.7 gives 0.
            loopCount = (int)Mathf.Floor(currentState.normalizedTime);
        }

        if (nextState.shortNameHash == animHash)
        {
            loopCount = (int)Mathf.Floor(nextState.normalizedTime);
        }

        return loopCount;
    }
}
