/// <summary>
/// Newbie's level check, requiring profile level 9 or higher.
/// </summary>
public class RisingStar : Newbie
{
	protected override int ReachedLevel
	{
		get
		{
			return 9;
		}
	}
}
