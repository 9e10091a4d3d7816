/*
 * On each games-unlocked event, counts entries in DM.Games whose high score is at least 1000 and
 * unlocks once that count reaches GoldMedals, 14 by default; subclasses override the count.
 */
using System;
using System.Linq;

public class Boss : Achievement
{
	protected virtual int GoldMedals
	{
		get
		{
			return 14;
		}
	}

	protected const int _goldThreshold = 1000;

	public override void RegisterAchievement()
	{
		GM.GamesUnlocked += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		GM.GamesUnlocked -= OnCheck;
	}

	protected void OnCheck(object sender, System.EventArgs e)
	{
		var gold = DM.Games.Where(g => g.highScore >= _goldThreshold).ToList().Count;

		if (gold >= GoldMedals)
		{
			Unlock();
		}
	}
}
