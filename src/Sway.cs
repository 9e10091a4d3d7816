/*
 * Makes the object drift randomly around a rest local position. Every swayVariationTime seconds
 * ComputeSway adds a random nudge to a target offset. Each frame ApplySway moves the position a
 * deltaTime fraction toward rest plus offset and decays the offset, so motion stays smooth and
 * eases back toward rest.
 */
using UnityEngine;

public class Sway : MonoBehaviour
{

	#region Public members

	public float swayValue = 0.1f;
	public float swayVariationTime = 0.5f;
	public bool startOnAwake;
	public Vector3 axisMask = Vector3.one;

	#endregion
	#region Private members

	Transform _transform;
	float _time;
	bool _run;
	Vector3 _offset;
	Vector3 _initialPosition;

	#endregion
	#region Public methods

	/// <summary>
	/// _offset is kept, so a restart continues from the current drift.
	/// </summary>
	public void StartSway (bool setInitialPosition = false)
	{
		_run = true;
		_time = 0;
		if (setInitialPosition) {
			_initialPosition = _transform.localPosition;
		}
	}

	public void StopSway ()
	{
		_run = false;
	}

	public void ResetPosition ()
	{
		_transform.localPosition = _initialPosition;
	}

	#endregion
	#region Monobehavior methods

	void Awake ()
	{
		_transform = transform;
		_time = 0;
		_initialPosition = _transform.localPosition;

		if (startOnAwake) {
			StartSway ();
		}

	}

	void ComputeSway ()
	{
		if (_time > swayVariationTime) {
			// Subtracting keeps leftover time, so nudges stay on the swayVariationTime period.
			_time -= swayVariationTime;

			_offset.x += Mathf.Clamp (Random.Range (-swayValue, swayValue), -swayValue * 2f, swayValue * 2f);
			_offset.y += Mathf.Clamp (Random.Range (-swayValue, swayValue), -swayValue * 2f, swayValue * 2f);
			_offset.z += Mathf.Clamp (Random.Range (-swayValue, swayValue), -swayValue * 2f, swayValue * 2f);
	
			// Zeroes masked axes; with axisMask (1,0,1) y stays 0.
			_offset.Scale (axisMask);

		}

		_time += Time.deltaTime;
		
	}

	void ApplySway ()
	{
		var pos = _initialPosition + _offset;


		var dif = pos - _transform.localPosition;

		_transform.localPosition += dif * Time.deltaTime;

		_offset -= _offset * Time.deltaTime;
	}

	void Update ()
	{
		if (_run) {
			ComputeSway ();
			ApplySway ();
		}
	}


	#endregion
}
