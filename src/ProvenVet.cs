/// <summary>
/// Newbie's level check, requiring profile level 19 or higher.
/// </summary>
public class ProvenVet : Newbie
{
	protected override int ReachedLevel
	{
		get
		{
			return 19;
		}
	}
}
