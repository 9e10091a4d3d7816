/*
 * Moves its object along a BezierSpline2 while active. Each frame progress advances by deltaTime
 * over duration and is then clamped, wrapped or reflected according to the mode. A lane switch
 * blends the position from the current spline toward the same progress point on a target spline,
 * and afterwards adopts the target spline. With look-forward on, yaw is interpolated across two
 * fixed progress windows, one of which wraps past 1.
 */
using UnityEngine;

public class SplineWalker : MonoBehaviour
{
	private Transform _transform;

	private const float Curve01_MinValue = 0.31f;
	private const float Curve01_MaxValue = 0.67f;

	private const float Curve02_MaxValue = 0.17f;
	private const float Curve02_MinValue = 0.81f;

    #region Variables to define in Inspector.

    [SerializeField]
    private SplineWalkerMode _mode;

    [SerializeField]
    private float _duration;

    [SerializeField]
    private bool _lookForward;

	[SerializeField]
	private bool _active;
	
    [SerializeField]
    private BezierSpline2 _spline;

    #endregion

    // ------------
    // Overrides
    // ------------

    public Transform transform
	{
		get
		{
			if (_transform == null)
			{
				// The Transform is looked up once and cached; this property hides the inherited
				// transform member.
				_transform = GetComponent<Transform>();
			}
			return _transform;
		}
	}



	public bool IsActive
	{
		get
		{
			return _active;
		}
	}

    // ------------
    // Methods
    // ------------

	public enum SplineWalkerMode
	{
		Once,
		Loop,
		PingPong
	}

	private const float ANIM_SPEED = 1.5f;
	private const float SWITCH_TIME = 0.77800006f;

	private bool _goingForward = true;
    private float _progress = 0;
	private float _totalProgress = 0;

	private bool _switching = false;
	private float _switchTime = 0;
	private BezierSpline2 _lineToGo = null;



	public void SwitchLane(BezierSpline2 lineToGo)
	{
		_switching = true;
		// Switch timing is measured against Time.time from this call.
		_switchTime = Time.time;

		_lineToGo = lineToGo;
	}

	public float Duration
	{
		get
		{
			return _duration;
		}
		set
		{
			_duration = value;
		}
	}

	public float Progress
	{
		get
		{
			return _progress;
		}
		set
		{
			_progress = value;
		}
	}

	public float TotalProgress
	{
		get
		{
			return _totalProgress;
		}
		set
		{
			_totalProgress = value;
		}
	}

	public BezierSpline2 Spline
	{
		get
		{
			return _spline;
		}
		set
		{
			_spline = value;
		}
	}

	public SplineWalkerMode Mode
	{
		get
		{
			return _mode;
		}
		set
		{
			_mode = value;
		}
	}
	

	public bool LookForward
	{
		get
		{
			return _lookForward;
		}
		set
		{
			_lookForward = value;
		}
	}

	public void Init()
	{
		_active = true;
	}

	public void Finish()
	{
		_active = false;
	}


    // ------------
    // Loop
    // ------------

    void Update()
    {
        if (_active)
		{
			if (_goingForward)
			{
				_progress += Time.deltaTime / _duration;
				// Total progress is never wrapped, so it keeps counting forward: 2.5 after two and
				// a half passes.
				_totalProgress += Time.deltaTime / _duration;

				if (_progress > 1f)
				{
					if (_mode == SplineWalkerMode.Once)
					{
						_progress = 1f;
					}
					else if (_mode == SplineWalkerMode.Loop)
					{
						_progress -= 1f;
					}
					else
					{
						// PingPong reflects the overshoot, so 1.1 becomes 0.9 and the direction
						// reverses.
						_progress = 2f - _progress;
						_goingForward = false;
					}
				}
			}
			else
			{
				_progress -= Time.deltaTime / _duration;
				
				if (_progress < 0f)
				{
					_progress = -_progress;
					_goingForward = true;
				}
			}

			
			if (_switching)
			{
				float elapsed = Time.time - _switchTime;
				float blend = 0;

				if (elapsed < SWITCH_TIME)
				{
					// Blend reaches 1 at SWITCH_TIME / ANIM_SPEED, about 0.52 s. Vector3.Lerp
					// clamps it, so the object rests on the target lane until the switch completes
					// at SWITCH_TIME.
					blend = elapsed / (SWITCH_TIME / ANIM_SPEED);
				}
				else
				{
					blend = 1;
					_switching = false;

					// From here _spline and _lineToGo are the same spline, so the lerp below
					// yields the target point.
					_spline = _lineToGo;
				}

				Vector3 currentLanePoint = _spline.GetPoint(_progress);
				Vector3 targetLanePoint = _lineToGo.GetPoint(_progress);

				transform.position = Vector3.Lerp(currentLanePoint,targetLanePoint,blend);

			}
			else
			{
				transform.position = _spline.GetPoint(_progress);
			}

			

			if (_lookForward)
			{

				// Outside both windows (0.17–0.31 and 0.67–0.81) the rotation is not updated and
				// keeps its last value.
				if (_progress >= Curve01_MinValue && _progress <= Curve01_MaxValue)
				{
					float value = Utils.Map(_progress, Curve01_MinValue, Curve01_MaxValue, 0, 1);
					transform.localEulerAngles = Vector3.Lerp(new Vector3(0,90,0), new Vector3(0,-90,0), value);
				}
				else if ((_progress <= Curve02_MaxValue || _progress >= Curve02_MinValue ))
				{
					float curveProgress = 0;
					if (_progress <= Curve02_MaxValue)
					{
						 // Adding 1 makes the window continuous from 0.81 to 1.17 across the wrap,
						 // so a progress of 0.1 is treated as 1.1.
						 curveProgress = _progress + 1;
					}
					else if (_progress >= Curve02_MinValue)
					{
						curveProgress = _progress;
					}

					// Yaw runs from 270 to 90 over that 0.81–1.17 span.
					float value = Utils.Map(curveProgress, Curve02_MinValue, Curve02_MaxValue + 1, 0, 1);
					transform.localEulerAngles = Vector3.Lerp(new Vector3(0,270,0), new Vector3(0,90,0), value);
				}
			}
		}
    }
}
