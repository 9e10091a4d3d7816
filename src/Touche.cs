/// <summary>
/// Unlocks when Fencing reports its all-countered flag as true, and only during compete mode.
/// </summary>
public class Touche : Achievement
{
	public override void RegisterAchievement()
	{
		Fencing.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		Fencing.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(bool allCountered)
	{
		if (!GM.CompeteMode.IsActive)
		{
			return;
		}

		if (allCountered)
		{
			Unlock();
		}
	}
}
