/// <summary>
/// AverageJoe's challenge-created check, requiring an amount of 5 or more.
/// </summary>
public class SocialButterfly : AverageJoe
{
	protected override int ChallengesStarted
	{
		get
		{
			return 5;
		}
	}
}
