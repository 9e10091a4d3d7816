/// <summary>
/// Boss's gold check, requiring 28 games scoring 1000 or more.
/// </summary>
public class Hero : Boss
{
	protected override int GoldMedals
	{
		get
		{
			return 28;
		}
	}
}
