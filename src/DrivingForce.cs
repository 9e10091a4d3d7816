/// <summary>
/// Newbie's level check, requiring profile level 14 or higher to unlock.
/// </summary>
public class DrivingForce : Newbie
{
	protected override int ReachedLevel
	{
		get
		{
			return 14;
		}
	}
}
