/// <summary>
/// Unlocks when HighJump reports a precision of 29.5 or more during compete mode; lower values and
/// results outside compete mode are ignored.
/// </summary>
public class NiceUps : Achievement
{
	private const float PrecissionThreshold = 29.5f;

	public override void RegisterAchievement()
	{
		HighJump.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		HighJump.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(float precission)
	{
		if (!GM.CompeteMode.IsActive)
		{
			return;
		}

		if (precission >= PrecissionThreshold)
		{
			Unlock();
		}
	}
}
