/*
 * A scene-wide singleton hub where swim-player code raises jump and turn events. Each On* method
 * passes the player model to its event only when at least one handler is subscribed.
 */
using UnityEngine;

public class GameEvents : Singleton<GameEvents>
{
	public delegate void GameEventHandler(PlayerModel model);

	public event GameEventHandler SwimPlayerStartJumping;

	public event GameEventHandler SwimPlayerStartTurning;
	public event GameEventHandler SwimPlayerEndTurning;

	public void OnSwimPlayerStartJumping(PlayerModel model)
	{
		if (SwimPlayerStartJumping != null)
		{
			SwimPlayerStartJumping(model);
		}
	}

	public void OnSwimPlayerStartTurning(PlayerModel model)
	{
		if (SwimPlayerStartTurning != null)
		{
			SwimPlayerStartTurning(model);
		}
	}

	public void OnSwimPlayerEndTurning(PlayerModel model)
	{
		if (SwimPlayerEndTurning != null)
		{
			SwimPlayerEndTurning(model);
		}
	}
}
