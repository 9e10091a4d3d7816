/*
 * Whenever an achievement unlocks, reads the size of DM.UnlockedAchievements and unlocks itself
 * once that count reaches UnlockedAchievements, 15 by default; subclasses raise the count by
 * overriding it.
 */
using System;

public class FiftyFifty : Achievement
{
	protected virtual int UnlockedAchievements
	{
		get
		{
			return 15;
		}
	}

	public override void RegisterAchievement()
	{
		GM.Achievements.AchievementUnlocked += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		GM.Achievements.AchievementUnlocked -= OnCheck;
	}

	protected void OnCheck(object sender, System.EventArgs e)
	{
		int unlocked = DM.UnlockedAchievements.Count;

		if (unlocked >= UnlockedAchievements)
		{
			Unlock();
		}
	}
}
