/*
 * Caches its own GameObject and Transform, lets callers toggle or reparent it at a fixed offset,
 * and raises OnHammerCollide whenever any collider enters its trigger.
 */
using UnityEngine;

public class HammerColliderTrigger : MonoBehaviour
{
	public System.Action OnHammerCollide;

	private Transform _transform;
	public Transform hammerTransform{get{return _transform;}}
	private GameObject _gameObject;
	public GameObject hammerGameObject{get{return _gameObject;}}

	private void Awake()
	{
		_gameObject = gameObject;
		_transform = transform;
	}

	public void Activate(bool activate)
	{
		_gameObject.SetActive(activate);
	}

	public void SetParent(Transform parent){
		_transform.SetParent(parent);
		// Fixed local pose under the new parent.
		_transform.localPosition = new Vector3(0f, -1.314f, 0f);
		_transform.localRotation = Quaternion.Euler (Vector3.zero);
	}

	private void OnTriggerEnter(Collider c)
	{
		if(OnHammerCollide != null)
			OnHammerCollide();
	}
}
