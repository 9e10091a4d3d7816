using UnityEngine;

/// <summary>
/// Moves this transform by the target's displacement since SetPositions, scaled per axis by
/// AxisToFollow; a 0 on an axis keeps this object's own position there.
/// </summary>
public class FollowObject : MonoBehaviour
{
    private Transform _transform;
    [SerializeField]
    private Transform _objectToFollow;

    private Vector3 _objectInitialPosition;
    private Vector3 _thisInitialPosition;

    /// <summary>
    /// A value such as 0.5 on an axis makes this object move half as far as the target.
    /// </summary>
    public Vector3 AxisToFollow = Vector3.one; // FOLLOW ALL AXIS
    public Vector3 offset = Vector3.zero;
	public bool SetPositionsOnAwake = false;
	
	[SerializeField]
	private bool 	_followObject = true; // SET TO FALSE IF YOU DONT WANT THIS TO FOLLOW

    public void GoToObject()
    {
        float newX = _transform.position.x;
        float newY = _transform.position.y;
        float newZ = _transform.position.z;

        if (AxisToFollow.x != 0)
        {
            newX = _objectToFollow.position.x;
        }

        if (AxisToFollow.y != 0)
        {
            newY = _objectToFollow.position.y;
        }

        if (AxisToFollow.z != 0)
        {
            newZ = _objectToFollow.position.z;
        }

        // Snaps to the target at once, then rebases, so LateUpdate follows from this new spot.
        _transform.position = new Vector3(newX, newY, newZ) + offset;
        SetPositions();
    }

    public void SetPositions()
    {
        _objectInitialPosition = _objectToFollow.position;
        _thisInitialPosition = _transform.position;
        // Rebasing always turns following back on.
        _followObject = true;
    }
	
	public void SetTarget(Transform newObjectToFollow)
	{
		_objectToFollow = newObjectToFollow;
	}

	public bool IsFollowing
	{
		get
		{
			return _followObject;
		}
		set
		{
			_followObject = value;
		}
	}

    void Awake()
    {
        _transform = GetComponent<Transform>();

        if (SetPositionsOnAwake && _objectToFollow != null)
		{
			SetPositions();
		}
    }

    /// <summary>
    /// Needs SetPositions to have run first; otherwise the initial positions are zero and the
    /// target's absolute position is followed. Works out the position even when not following,
    /// and does nothing while there is no target.
    /// </summary>
    void LateUpdate()
    {
        if (_objectToFollow == null)
        {
            return;
        }

        float newX = _transform.position.x;
        float newY = _transform.position.y;
        float newZ = _transform.position.z;

        if (AxisToFollow.x != 0)
        {
            newX = _thisInitialPosition.x + ((_objectToFollow.position.x - _objectInitialPosition.x) * AxisToFollow.x);
        }

        if (AxisToFollow.y != 0)
        {
            newY = _thisInitialPosition.y + ((_objectToFollow.position.y - _objectInitialPosition.y) * AxisToFollow.y);
        }

        if (AxisToFollow.z != 0)
        {
            newZ = _thisInitialPosition.z + ((_objectToFollow.position.z - _objectInitialPosition.z) * AxisToFollow.z);
        }

		if (_followObject)
		{
			_transform.position = new Vector3(newX, newY, newZ);
		}
    }
}
