/*
 * Calls the registered touch callback on each collision with this pole, if a callback is set.
 */
using UnityEngine;

public class PoleOnCollision : MonoBehaviour
{
    public delegate void TouchCallback();
    private TouchCallback _touchCallback;

    public void SetCallback(TouchCallback callback)
    {
        _touchCallback = callback;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (_touchCallback != null)
        {
            _touchCallback();
        }
    }
}
