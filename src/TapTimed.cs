/*
 * Treats a Swipe and a Tap panel as one prompt, forwarding lifecycle and setup calls to both;
 * Finish tears the children down before its own base.
 */
using DG.Tweening;
using UnityEngine;

public class TapTimed : PanelBase {

	[SerializeField]
	Swipe _swipeHud;

	[SerializeField]
	Tap _tapHud;


	public TapTimed(){
	}

	public override void Init() {
		base.Init ();
		_swipeHud.Init ();
		_tapHud.Init ();
	}

	public override void Finish() {
		_swipeHud.Finish ();
		_tapHud.Finish ();
		base.Finish ();
	}

	public override void Show () {
		base.Show ();

		_tapHud.Show ();
		_swipeHud.Show ();
	}

	/// <summary>
	/// Restarts the tap sequence with the caller's loop and fade choices, replacing the run that
	/// Init started.
	/// </summary>
	public void Show(bool tapHashToLoop, bool tapHashToFade) {
		Show ();
		_tapHud.StartAnimation (tapHashToLoop, tapHashToFade);
	}

	public void SetTimeout(float timeout){
		_swipeHud.SetTimeout (timeout);
	}

	public void SetSpeed(float speed){
		_tapHud.SetSpeed (speed);
	}

}
