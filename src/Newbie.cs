/// <summary>
/// On each level-up event, unlocks once GM.Profile.Level is at least ReachedLevel, 4 by default;
/// subclasses override the level.
/// </summary>
public class Newbie : Achievement
{
	protected virtual int ReachedLevel
	{
		get
		{
			return 4;
		}
	}

	public override void RegisterAchievement()
	{
		GM.Profile.LevelUp += OnCheck;
	}

	public override void UnRegisterAchievement()
	{
		GM.Profile.LevelUp -= OnCheck;
	}

	protected void OnCheck(object sender, System.EventArgs e)
	{
		if (GM.Profile.Level >= ReachedLevel)
		{
			Unlock();
		}
	}
}
