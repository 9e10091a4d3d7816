/// <summary>
/// Counts every challenge-created event in DM.TotalChallenges, ignoring the event's own amount, and
/// unlocks once that running total reaches TotalChallenges, 15 by default.
/// </summary>
public class EpicInfluencer : Achievement
{
	protected virtual int TotalChallenges
	{
		get
		{
			return 15;
		}
	}

	public override void RegisterAchievement()
	{
		GM.Social.ChallengeCreated += OnCheck;

	}

	public override void UnRegisterAchievement()
	{
		GM.Social.ChallengeCreated -= OnCheck;
	}

	protected void OnCheck(object sender, SocialManager.ChallengeArgs e)
	{
		DM.TotalChallenges++;
		if (DM.TotalChallenges >= TotalChallenges)
		{
			Unlock();
		}
	}
}
