/// <summary>
/// Amateur's challenge-won check, with the threshold set to 20 wins.
/// </summary>
public class Legend : Amateur 
{
	protected override int ChallengesWon
	{
		get
		{
			return 20;
		}
	}
}
