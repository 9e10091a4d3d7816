/// <summary>
/// Enables multi-touch input and calls UI.Light(true) on Init; Finish reverses both.
/// </summary>
public class GameHUD : PanelBase
{
	public override void Init()
	{
		base.Init ();
		UnityEngine.Input.multiTouchEnabled = true;
		UI.Light(true);
	}

	public override void Finish()
	{
		base.Finish ();
		UnityEngine.Input.multiTouchEnabled = false;
		UI.Light(false);
	}
}
