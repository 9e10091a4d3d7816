/*
 * Shows a countdown marker. While running, Update spins the background at 30 degrees a second and
 * shrinks the timer from full size to zero over _timeOut seconds, then hides the marker. Show
 * restarts the countdown, and Init resets the timeout to one second, so SetTimeOut only lasts if
 * it is called after Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetIndicator : PanelBase {

	private const float TIMER_START_SCALE = 1f;
	private const float ROTATION_SPEED = 30f;

	[SerializeField]
	private Transform _timerTransform;
	[SerializeField]
	private Transform _backgroundTransform;
	
	private float _timer;
	private bool _isRunning;

	private float _timeOut = 1.0f;

	public override void Init ()
	{
		base.Init ();
		_timeOut = 1.0f;
	}

	public override void Show (){
		base.Show ();
		_isRunning = true;
		_timer = 0;
		_timerTransform.localScale = new Vector3 (TIMER_START_SCALE, TIMER_START_SCALE, TIMER_START_SCALE);
	}

	public override void Hide (){
		_isRunning = false;
		base.Hide ();
	}

	public void SetTimeOut(float timeOut){
		_timeOut = timeOut;
	}

	public bool IsRunning(){
		return _isRunning;
	}

	private void Update(){

		if (_isRunning) {
			Vector3 rotation = _backgroundTransform.localRotation.eulerAngles;
			rotation.z += Time.deltaTime * ROTATION_SPEED;
			if(rotation.z > 360)
				rotation.z -= 360;
			_backgroundTransform.localRotation = Quaternion.Euler(rotation);
			
			// With _timeOut 2 and 0.5 s elapsed, the scale is 1 − 0.25 = 0.75.
			float normalized = _timer / _timeOut;
			float scale = 1 - normalized;
			_timerTransform.localScale = new Vector3(scale, scale, scale);
		
			_timer += Time.deltaTime;
			
			if(_timer > _timeOut){
				Hide();
			}
		}
	}
}
