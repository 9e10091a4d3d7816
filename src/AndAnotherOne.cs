/// <summary>
/// Unlocks when a basketball precision result reports at least five strikes while compete mode is
/// active; other results are ignored.
/// </summary>
public class AndAnotherOne : Achievement
{
	const int RequiredStrikes = 5;

	public override void RegisterAchievement()
	{
		Basketball.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		Basketball.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(int strikes)
	{
		if(!GM.CompeteMode.IsActive)
			return;

		if(strikes >= RequiredStrikes)
			Unlock();
    }
}
