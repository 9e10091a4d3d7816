/// <summary>
/// Unlocks when Archery reports exactly 3 hits during compete mode; other counts and results
/// outside compete mode do nothing.
/// </summary>
public class EagleEye : Achievement
{
	private const int RequiredHits = 3;

	public override void RegisterAchievement()
	{
		Archery.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		Archery.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(int hits)
	{
		if (!GM.CompeteMode.IsActive)
		{
			return;
		}
		if (hits == RequiredHits)
		{
			Unlock();
		}
	}
}
