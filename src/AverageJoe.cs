/// <summary>
/// Unlocks once a challenge-created event reports an amount of at least ChallengesStarted, 1 here;
/// subclasses raise the threshold by overriding it.
/// </summary>
public class AverageJoe : Achievement
{
	protected virtual int ChallengesStarted
	{
		get
		{
			return 1;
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
		if (e.amount >= ChallengesStarted)
		{
			Unlock();
		}
	}
}
