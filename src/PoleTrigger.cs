/*
 * When a collider leaves the gate trigger, reports whether the player's boat passed between the
 * gate's two poles; it also hands the pole-touch callback to both poles.
 */
using UnityEngine;

public class PoleTrigger : MonoBehaviour
{
    public delegate void StateCallback(bool state);
    private StateCallback _stateCallback;

    [SerializeField]
    private PoleOnCollision _pole01;
    [SerializeField]
    private PoleOnCollision _pole02;

    private bool stateExit;

    public void SetStateCallback(StateCallback callback, PoleOnCollision.TouchCallback touchCallback = null)
    {
        _stateCallback = callback;
        _pole01.SetCallback(touchCallback);
        _pole02.SetCallback(touchCallback);
    }

    private void OnTriggerExit(Collider collider)
    {
        stateExit = true;

        var transformBoat = collider.transform;
        var vectorA = _pole01.transform.position - transformBoat.position;
        var vectorB = _pole02.transform.position - transformBoat.position;

        // The vectors to each pole point opposite ways only when the boat is between them: poles
        // at x -2 and 2 with the boat at 0 give dot -4 (passed), and the boat at 3 gives 5
        // (missed).
        var dot = Vector3.Dot(vectorA, vectorB);

        stateExit = dot < 0;

        // Only colliders whose name contains PlayerModel are reported; other colliders leaving are
        // ignored.
        if (_stateCallback != null && collider.name.Contains("PlayerModel"))
        {
            _stateCallback(stateExit);
        }
    }
}
