/// <summary>
/// Unlocks when Trampoline reports exactly 3 triple strikes during compete mode; other values and
/// rounds outside compete mode are ignored.
/// </summary>
public class Flipper : Achievement
{
	private const int RequiredStrikes = 3;

	public override void RegisterAchievement()
	{
		Trampoline.PrecissionResult += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		Trampoline.PrecissionResult -= OnCheck;
	}

	protected void OnCheck(int tripleStrikes)
	{
		if (!GM.CompeteMode.IsActive)
		{
			return;
		}

		if (tripleStrikes == RequiredStrikes)
		{
			Unlock();
		}
	}
}
