/*
 * Unlocks on the first friends-invited event from GM.Social, with no further condition.
 */
using System;

public class Wallflower : Achievement
{
	public override void RegisterAchievement()
	{
		GM.Social.FriendsInvited += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		GM.Social.FriendsInvited -= OnCheck;
	}

	protected void OnCheck(object sender, System.EventArgs e)
	{
		Unlock();
	}
}
