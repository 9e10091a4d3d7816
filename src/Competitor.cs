/// <summary>
/// Amateur's challenge-won check, with the threshold set to 5 wins.
/// </summary>
public class Competitor : Amateur 
{
	protected override int ChallengesWon
	{
		get
		{
			return 5;
		}
	}
}
