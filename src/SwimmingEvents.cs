/*
 * Relays animator state entries to GameEvents so the swimming game can react to animation timing;
 * the inspector-set _currentState picks the event.
 */
using UnityEngine;

public class SwimmingEvents : StateMachineBehaviour
{
	private string _jumping = "Jumping";

	private string _turningEvent = "Turning";

	private string _swimming2 = "Swimming2";

	[SerializeField]
	private string _currentState = string.Empty;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Jumping raises start-jumping, Turning start-turning and Swimming2 end-turning; any other
		// value raises nothing.
		if (_currentState == _jumping)
		{
			Singleton<GameEvents>.Instance.OnSwimPlayerStartJumping(animator.GetComponentInParent<PlayerModel>());
		}
		else if (_currentState == _turningEvent)
		{
			Singleton<GameEvents>.Instance.OnSwimPlayerStartTurning(animator.GetComponentInParent<PlayerModel>());
		}
		else if (_currentState == _swimming2)
		{
			Singleton<GameEvents>.Instance.OnSwimPlayerEndTurning(animator.GetComponentInParent<PlayerModel>());
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
}
