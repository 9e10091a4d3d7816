/*
 * On each games-unlocked event, counts entries in DM.Games that are not locked and unlocks once
 * the count reaches GamesUnlocked, 14 by default; subclasses such as BuiltToPerform raise it.
 */
using System;
using System.Linq;

public class OnwardToGlory : Achievement
{
	protected virtual int GamesUnlocked
	{
		get
		{
			return 14;
		}
	}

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
		var unlocked = DM.Games.Where(g => !g.locked).ToList().Count;

		if (unlocked >= GamesUnlocked)
		{
			Unlock();
		}
	}
}
