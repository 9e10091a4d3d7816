/// <summary>
/// Unlocks when Canoeing reports a clear run during compete mode; any other result is ignored.
/// </summary>
public class DodgeThis : Achievement
{
	public override void RegisterAchievement()
	{
		Canoeing.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		Canoeing.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(bool clearRun)
	{
		if (!GM.CompeteMode.IsActive)
		{
			return;
		}

		if (clearRun)
		{
			Unlock();
		}
	}
}
