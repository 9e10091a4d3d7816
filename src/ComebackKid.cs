/// <summary>
/// Unlocks when Sprint100m reports position 1 while its started flag is set, and only during
/// compete mode.
/// </summary>
public class ComebackKid : Achievement
{
	public override void RegisterAchievement()
	{
		Sprint100m.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		Sprint100m.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(int position)
	{
		if (!GM.CompeteMode.IsActive)
		{
			return;
		}

		if (Sprint100m.started && position == 1)
		{
			Unlock();
		}
	}
}
