/*
 * Drives the player through its Rigidbody instead of the transform. Awake caches the Rigidbody and
 * Collider and records only the body's position and rotation, without calling the base Awake.
 * Reset writes those back and zeroes the speed, and Move uses MovePosition so the step goes
 * through the physics engine.
 */
using UnityEngine;

public class PlayerModelKinematic : PlayerModel
{
    private Rigidbody _rigidbody;
    private Collider _collider;

    public Rigidbody rigidbody
    {
        get
        {
            return _rigidbody;
        }
    }

    public Collider collider
    {
        get
        {
            return _collider;
        }
    }

    protected override void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _collider = GetComponent<Collider>();

        _initialPosition = _rigidbody.position;
        _initialRotation = _rigidbody.rotation;
    }

    public override void Reset()
    {
        _rigidbody.position = _initialPosition;
        _rigidbody.rotation = _initialRotation;

        _movement.speed = Vector3.zero;
    }

    public override void Move()
    {
        _rigidbody.MovePosition(_rigidbody.position + _movement.speed*Time.deltaTime);
    }
}
