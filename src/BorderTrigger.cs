/*
 * Calls the enter callback with this object's own collider whenever a collider tagged with
 * BorderTag enters.
 */
using UnityEngine;

public class BorderTrigger : ColliderTrigger {

	Collider _collider;
	public string BorderTag = "Border";    

	void Awake()
	{
		_collider = GetComponent<Collider>();
	}

	void OnTriggerEnter(Collider collider)
	{
		if (_enterTriggerParameter != null)
		{
			if (collider.CompareTag (BorderTag))
				_enterTriggerParameter (_collider);
		}
	}
	
}
