/// <summary>
/// Unlocks when a boxing precision result reports no hit while compete mode is active.
/// </summary>
public class ArtfulDodger : Achievement
{
	public override void RegisterAchievement()
	{
		Boxing.PrecissionResult += OnCheck;
	}
	
	public override void UnRegisterAchievement()
	{
		Boxing.PrecissionResult -= OnCheck;
	}
	
	protected void OnCheck(bool notHit)
	{
		if(!GM.CompeteMode.IsActive)
			return;

		if(notHit)
			Unlock();
    }
}
