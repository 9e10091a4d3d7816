/// <summary>
/// Unlocks when Hurdling reports its all-tripped flag as true, and only during compete mode.
/// </summary>
public class Hoarder : Achievement
{
	public override void RegisterAchievement()
	{
		Hurdling.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		Hurdling.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(bool allTriped)
	{
		if (!GM.CompeteMode.IsActive)
		{
			return;
		}

		if (allTriped)
		{
			Unlock();
		}
	}
}
