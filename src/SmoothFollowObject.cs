/*
 * Keeps this object trailing a target transform in one of two modes. In normal-follow mode it
 * copies the target's per-frame displacement, masked per axis by followAxis. Otherwise, once
 * StartFollowing sets the follow flag, it steps toward target position plus offset at
 * traslationSpeed and may turn toward the target. Awake and StartFollowing capture the position
 * and rotation offsets from the current layout, and every path reads _objectToFollow, so it must
 * be assigned first.
 */
using UnityEngine;

public class SmoothFollowObject : MonoBehaviour
{

	#region Public members


	public float traslationSpeed = 1;
	public Vector3 followAxis = new Vector3(1, 1, 1);
	public float lookAtSpeed = 1;
	public Vector3 rotationAxis = new Vector3(1, 0, 1);
	public bool lookAt = false;

	public bool automaticPositionOffset = true;
	public bool automaticRotationOffset = true;
	public Vector3 offset = Vector3.zero;
	public Quaternion _rotationOffset = new Quaternion();

	#endregion
	#region Private members


	[SerializeField]
	Transform _objectToFollow;
	[SerializeField]
	bool _follow;

	/// <summary>
	/// Target position seen on the previous normal-follow frame; Update moves this object by the
	/// difference.
	/// </summary>
	Vector3 _lastObjectPosition;
	bool _normalFollow;
	Transform _transform;

	#endregion
	#region Public properties


	public bool NormalFollow {
		get { return _normalFollow; }
		set {
			// Taking the target's position now means the first normal-follow frame moves only by
			// displacement since this call.
			if (value)
				_lastObjectPosition = _objectToFollow.position;

			_normalFollow = value;
		}
	}

	#endregion
	#region Public methods

	public void SetFollowObject (Transform objectToFollow)
	{
		_objectToFollow = objectToFollow;
	}

	public void StartFollowing (bool setPositionOffset, bool setRotationOffset)
	{
		if (setPositionOffset) {
			SetOffsetFromCurrentPosition ();
		}

		if (setRotationOffset) {
			SetRotationOffsetForCurrentPosition ();
		}
			
		_lastObjectPosition = _objectToFollow.position;
		_follow = true;
	}

	public void StopFollowing ()
	{
		_follow = false;
		// Clearing both flags leaves Update with nothing to do.
		_normalFollow = false;
	}

	public void SetOffsetFromCurrentPosition ()
	{
		offset = _transform.position - _objectToFollow.position;
	}

	/// <summary>
	/// Stores the rotation that maps the direction to the target onto this object's current
	/// forward, both taken on the rotationAxis axes only, so LookAt keeps the starting angle.
	/// </summary>
	public void SetRotationOffsetForCurrentPosition ()
	{
		var targetDirection = (_objectToFollow.position - _transform.position);
		var forward = _transform.forward;
		forward.Scale (rotationAxis);
		targetDirection.Scale (rotationAxis);
		_rotationOffset = Quaternion.FromToRotation (targetDirection, forward);
	}

	#endregion
	#region Monobehavior methods

	void Awake ()
	{
		_transform = transform;

		if (automaticPositionOffset) {
			SetOffsetFromCurrentPosition ();
		}

		if (automaticRotationOffset) {
			SetRotationOffsetForCurrentPosition ();
		}
	}

	void Update ()
	{
		// Normal follow takes precedence over _follow when both are set.
		if (_normalFollow) {
			var objMovement = _objectToFollow.position - _lastObjectPosition;
			// Example: the target moves (2,1,0) and followAxis is (1,0,1), so this object moves
			// (2,0,0).
			_transform.position += new Vector3 (objMovement.x * followAxis.x, objMovement.y * followAxis.y, objMovement.z * followAxis.z);
			_lastObjectPosition = _objectToFollow.position;
		} else if (_follow) {
			var directionToObj = (_objectToFollow.position - _transform.position);

			if (lookAt) {

				var targetRotation = _rotationOffset * Quaternion.LookRotation (directionToObj);
				// The Lerp factor is deltaTime times lookAtSpeed, so at 60 fps with speed 1 each
				// frame closes about a sixtieth of the remaining angle.
				_transform.rotation = Quaternion.Lerp (_transform.rotation, targetRotation, Time.deltaTime* lookAtSpeed);

			}


			// Now the vector from this object to target plus offset, the spot it settles on.
			directionToObj += offset;
			var dist = directionToObj.magnitude;

			// Snaps when within one step: with traslationSpeed 1 the object lands exactly once it
			// is 0.05 units away.
			if (Mathf.Approximately (dist, 0) || dist <= 0.05 * traslationSpeed) {

				_transform.position = _objectToFollow.position + offset;
			} else {

				// Unit direction masked by followAxis, so masked axes never close and the step is
				// at most traslationSpeed units per second.
				directionToObj /= dist;
				directionToObj.Scale (followAxis);
				_transform.position += directionToObj * traslationSpeed * Time.deltaTime;
			}
		}
	}


	#endregion
}
