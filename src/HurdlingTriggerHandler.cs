/*
 * Forwards Unity trigger enter and exit events to assignable callbacks, passing this object's
 * inspector-set id and the other collider cast to BoxCollider, which is null for any other
 * collider type.
 */
using UnityEngine;

public class HurdlingTriggerHandler : MonoBehaviour
{
    public delegate void TriggerDelegate(int id, BoxCollider collider);

    public TriggerDelegate onTriggerEnterCallback;
    public TriggerDelegate onTriggerExitCallback;

    /// <summary>
    /// Hurdling passes this to Jump, so it identifies which opponent the trigger belongs to.
    /// </summary>
    public int id;

    void OnTriggerEnter(Collider c)
    {
        if (onTriggerEnterCallback != null)
        {
            onTriggerEnterCallback(id, c as BoxCollider);
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (onTriggerExitCallback != null)
        {
            onTriggerExitCallback(id, c as BoxCollider);
        }
    }
}
