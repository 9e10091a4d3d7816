/// <summary>
/// FiftyFifty's check, requiring 29 unlocked achievements.
/// </summary>
public class GoldenGod : FiftyFifty
{
	protected override int UnlockedAchievements
	{
		get
		{
			return 29;
		}
	}
}
