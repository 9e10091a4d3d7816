/// <summary>
/// Unlocks when Badminton reports a combo of exactly 10 while compete mode is active; results
/// outside compete mode are ignored.
/// </summary>
public class ComboCrush : Achievement
{
	private const int RequiredCombo = 10;

	public override void RegisterAchievement()
	{
		Badminton.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		Badminton.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(int combo)
	{
		if (!GM.CompeteMode.IsActive)
		{
			return;
		}

		if (combo == RequiredCombo)
		{
			Unlock();
		}
	}
}
