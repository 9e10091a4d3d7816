using UnityEngine;

/// <summary>
/// Invokes callbacks given by other scripts on Enter and Exit of collisions with 3D Colliders only
/// </summary>
public class ColliderTrigger : MonoBehaviour
{
	public delegate void ParameterCallback(Collider collider = null);
	
	protected ParameterCallback _enterTriggerParameter;
	protected ParameterCallback _exitTriggerParameter;
	
	/// <summary>
	/// Replaces both callbacks together; passing null silences that event.
	/// </summary>
	public void SetCallback(ParameterCallback enterCallback, ParameterCallback exitCallback = null)
	{
		_enterTriggerParameter = enterCallback;
		_exitTriggerParameter = exitCallback;
	}
	
	public void DisableCallbacks()
	{
		_enterTriggerParameter = null;
		_exitTriggerParameter = null;
	}
	
	// Collider
	private void OnTriggerEnter(Collider collider)
	{
		if (_enterTriggerParameter != null)
		_enterTriggerParameter(collider);
	}
	
	private void OnTriggerExit(Collider collider)
	{
		if (_exitTriggerParameter != null)
		_exitTriggerParameter(collider);
	}
	
	/// <summary>
	/// Disabling drops the callbacks, so after re-enabling SetCallback must be called again.
	/// </summary>
	private void OnDisable()
	{
		DisableCallbacks();
	}
}
