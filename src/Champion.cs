/// <summary>
/// Amateur's challenge-won check, with the threshold set to 10 wins.
/// </summary>
public class Champion : Amateur 
{
	protected override int ChallengesWon
	{
		get
		{
			return 10;
		}
	}
}
