/*
 * Routes physics events to callbacks. A buoy's inner trigger reports its own fixed state flag to
 * its parent BuoysTrigger when a boat player model enters it. ColliderCollision forwards collision
 * enter and exit events to callbacks set from code.
 */
using UnityEngine;
using System;



public class BuoysInternalTrigger : MonoBehaviour
{
    [SerializeField]
    BuoysTrigger _father = null;
    public bool state = false;

    void OnTriggerEnter(Collider collider)
    {
        // Only colliders whose name contains BoatPlayerModel count, and each entry reports this
        // trigger's state field.
        if (collider.name.Contains("BoatPlayerModel"))
        {
                _father.OnCollider(state);
        }
    }

}

public class BuoysTrigger : MonoBehaviour
{
    public delegate void StateCallback(bool state);
    /// <summary>
    /// Holds a single callback; setting a new one replaces the old, and reports are dropped while
    /// it is null.
    /// </summary>
    StateCallback _stateCallback;

    public void SetStateCallback(StateCallback callback)
    {
        _stateCallback = callback;
    }

    public void OnCollider(bool state)
    {
        if (_stateCallback != null)
        {
            _stateCallback(state);
        }
    }

}

public class ColliderCollision : MonoBehaviour
{
    public delegate void ParameterCallback(Collision collision = null);

    protected ParameterCallback _enterTriggerParameter;
    protected ParameterCallback _exitTriggerParameter;

    protected string _name;

    public void SetCallback(ParameterCallback enterCallback, ParameterCallback exitCallback, string name = "none")
    {
        _enterTriggerParameter = enterCallback;
        _exitTriggerParameter = exitCallback;
        _name = name;
    }

    public void DisableCallbacks()
    {
        _enterTriggerParameter = null;
        _exitTriggerParameter = null;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (_enterTriggerParameter != null)
        {
            // With the default name "none", every collision is forwarded. Otherwise, collisions
            // are forwarded only when the name passed to SetCallback equals this object's own
            // name, not the other collider's.
            if (_name == "none" || _name == this.name)
            {
                _enterTriggerParameter(collision);
            }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (_exitTriggerParameter != null)
        {
            if (_name == "none" || _name == this.name)
            {
                _exitTriggerParameter(collision);
            }
        }
    }

    void OnDisable()
    {
        // Callbacks are cleared on disable, so SetCallback must be called again after the object
        // is re-enabled.
        DisableCallbacks();
    }
}
