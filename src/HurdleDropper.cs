/*
 * Tips a hurdle over. Drop uses DOTween to turn _parent to -90 degrees about local z over 0.4
 * seconds, Restart snaps it back to zero rotation, and the getters expose the cached transform's
 * positions and the collider.
 */
using UnityEngine;
using DG.Tweening;

public class HurdleDropper : MonoBehaviour
{
	private const float DROP_ROTATION = -90f;
	private const float DROP_TIME = 0.4f;

	[SerializeField] private Transform _parent;
	[SerializeField] private BoxCollider _collider;

	private Transform _transform;

	public Vector3 localPosition
	{
		get 
		{
			return _transform.localPosition; 
		}
	}

	public Vector3 position
	{
		get 
		{ 
			return _transform.position; 
		}
	}

	void Awake()
	{
		_transform = transform;
	}

	public void Restart()
	{
		_parent.localRotation = Quaternion.Euler(0f, 0f, 0f);
	}

	public void Drop()
	{
		_parent.DOLocalRotate(new Vector3(0f, 0f, DROP_ROTATION), DROP_TIME);
	}

	public BoxCollider GetCollider()
	{ 
		return _collider; 
	}	
}
