/*
 * Runs a timing meter: a dial bounces between -300 and 300 while a target zone sits at a random
 * height. ShowBar picks a new target, resets the dial to the bottom and sets its speed.
 * UpdateMoveDial must be called every frame to move the dial and to fire the callbacks from
 * SetCallbacks when the dial enters or leaves the zone.
 */
using UnityEngine;
using UnityEngine.UI;


public class TapMeterHUD : PanelBase {
	
	public delegate void ParameterCallback();
	protected ParameterCallback _enterWindowParameter;
	protected ParameterCallback _exitWindowParameter;

	private const float MAX_Y = 300f;
	private float _dialSpeed;
	private float _targetYPosition;
	private bool _entered;
	private bool _dialMovingUp = true;

	[SerializeField]
	private RectTransform _dial;
	[SerializeField]
	private RectTransform _greenArea;
	[SerializeField]
	private GameObject _bar;

	public void HideBar(){
		_bar.SetActive (false);
	}

	public void ShowBar(float reactionTime){
		SetNewRandomTarget ();
		_bar.SetActive (true);
		if(reactionTime > 0f){
			// reactionTime 1 gives 1275 units a second, a little over two full 600-unit sweeps;
			// zero or negative time leaves the dial still.
			_dialSpeed = 1275f / reactionTime;
		}
		else{
			_dialSpeed = 0f;
		}
		_entered = false;
	}

	public void UpdateMoveDial(){
		if(Time.timeScale > 0f){
			float positionY = _dial.anchoredPosition.y;
			
			if(_dialMovingUp){
				// deltaTime / timeScale gives unscaled time, so slow motion does not slow the
				// dial; the timeScale > 0 check guards this division.
				positionY +=  _dialSpeed * (Time.deltaTime / Time.timeScale);
				if(positionY > MAX_Y){
					_dialMovingUp = false;
					positionY = MAX_Y;
				}

			}

			else{
				positionY += -( _dialSpeed * (Time.deltaTime / Time.timeScale));
				if(positionY < -MAX_Y){
					_dialMovingUp = true;
					positionY = -MAX_Y;
				}
				
			}

			_dial.anchoredPosition = new Vector2(0f,positionY);

			// The zone is ±120 units around the target. Enter fires once per visit; _entered is
			// set only when an enter callback exists, so exit fires only after an enter.
			if(Mathf.Abs(_dial.anchoredPosition.y - _targetYPosition) <= 120){
				if(_enterWindowParameter != null && !_entered){
					_enterWindowParameter();
					_entered = true;
				}
			}

			else{
				if(_entered){
					_entered = false;
					if(_exitWindowParameter != null){
						_exitWindowParameter();
					}
				}
			}
		}
	}


	public float NormalisedDialToTargetDistance {
		get{
			// Returns 1 when the dial sits on the target and drops by 1/600 for each unit of gap;
			// a target at 100 with the dial at -200 gives (600 − 300) / 600 = 0.5.
			return (2f * MAX_Y - Mathf.Abs(_targetYPosition- _dial.localPosition.y)) / (2 * MAX_Y);
		}
	}

	public bool IsBarVisible {
		get{ return _bar.activeSelf;}
	} 

	private void OnEnable(){
		ShowBar (0);
	}

	private void SetNewRandomTarget(){
		// The target lies between -150 and 300, so it never falls in the lowest stretch of the
		// bar, where the dial starts.
		_targetYPosition = Random.Range(-150f, MAX_Y);
		_greenArea.anchoredPosition = new Vector2 (0f, _targetYPosition);
		_dial.anchoredPosition = new Vector2(0f,-MAX_Y);
	}

	public void SetCallbacks(ParameterCallback enterCallback, ParameterCallback exitCallback){
		_enterWindowParameter = enterCallback;
		_exitWindowParameter = exitCallback;
	}
}
