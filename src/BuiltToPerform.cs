/// <summary>
/// Same games-unlocked check as its base, with the required number of unlocked games raised to 28.
/// </summary>
public class BuiltToPerform : OnwardToGlory 
{
	protected override int GamesUnlocked
	{
		get
		{
			return 28;
		}
	}
}
