/*
 * Unlocks once enough completed challenges have a score at least equal to the opponent's. The
 * count is checked each time the challenges menu opens, and subclasses can raise the default of
 * one by overriding ChallengesWon.
 */
using System.Linq;

public class Amateur : Achievement
{
	protected virtual int ChallengesWon{ get{ return 1; }}

	public override void RegisterAchievement()
	{
		MainMenu.OpenChallenges += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		MainMenu.OpenChallenges -= OnCheck;
	}

	protected void OnCheck (object sender, System.EventArgs e)
	{
		// Stays zero when there is no challenge list.
		var currentWins = 0;
		// the performed match was specified as the better option
		if (DM.CompletedChallenges != null)
			currentWins = DM.CompletedChallenges.Where(c => c.score >= c.opponentScore).ToList().Count;
		
		if (currentWins >= ChallengesWon)
			Unlock();
	}
}
