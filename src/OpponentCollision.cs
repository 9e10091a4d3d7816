/*
 * Makes a rider react when its trigger meets a rider ahead in the same lane. If that rider is the
 * player model, this rider drops to 1.2 times the player's lap duration; otherwise the callback
 * may move it to another lane, and if not, the rider ahead becomes _reference, whose duration
 * Update copies into Duration and MinDuration until it changes lane or leaves the trigger.
 */
using UnityEngine;

public class OpponentCollision : MonoBehaviour
{
    private PlayerModelCycling _playerModel;
    private PlayerModelCycling _reference;

    private CollisionCallback _callback;

    #region Unity Engine

    public void Reset()
    {
        if (_playerModel == null)
        {
            _playerModel = GetComponent<PlayerModelCycling>();
        }
        _reference = null;

    }

    public void SetCallback(CollisionCallback cb)
    {
        _callback = cb;
    }

    public void RemoveCallback()
    {
        _callback = null;
    }

    private void Awake()
    {
        Reset();
    }

    private void OnTriggerEnter(Collider collider)
    {
        // Only looks for a new rider when none is tracked or the tracked one has left this lane.
        if (_reference == null || _reference.CurrentLane != _playerModel.CurrentLane)
        {
            var other = collider.GetComponent<PlayerModelCycling>();

            if (other != null && other.Progress > _playerModel.Progress)
            {
                if (other.CurrentLane == _playerModel.CurrentLane)
                {
                    if (other.name.Contains(PlayerModel.NameTypes.Model.ToString()))
                    {
                        // Example: a player lap of 8 seconds gives this rider 9.6, a slower lap.
                        _playerModel.Duration = other.Duration * 1.2f;
                        return;
                    }


                    bool changedLane = false;
                    if (_callback != null)
                        changedLane = _callback(_playerModel);


                    if (!changedLane)
                        _reference = other;
                }
            }
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (_reference != null && _reference.name.Contains(collider.name))
        {
            _reference = null;
        }
    }

    private void Update()
    {
        if (_reference != null && _reference.CurrentLane == _playerModel.CurrentLane)
        {
            _playerModel.Duration = _reference.Duration;
            _playerModel.MinDuration = _reference.Duration;
        }
        else
        {
            // -1 means no floor; for the player, Cycling.UpdateState swaps it for MIN_TIME.
            _playerModel.MinDuration = -1;
            _reference = null;
        }

    }
    #endregion

    public delegate bool CollisionCallback(PlayerModelCycling rider);
}
