/*
 * Adds a physics reset to the base player model. The Rigidbody and ConstantForce are looked up on
 * first use and cached. Reset restores the transform through the base, then zeroes the constant
 * force and the linear and angular velocity so the body starts at rest.
 */
using UnityEngine;

public class PlayerModelPhysics : PlayerModel
{
    private Rigidbody _rigidbody;
    private ConstantForce _constForce;

    public Rigidbody rigidbody
    {
        get
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }

            return _rigidbody;
        }
    }

    public ConstantForce ConstForce
    {
        get
        {
            if (_constForce == null)
            {
                _constForce = GetComponent<ConstantForce>();
            }

            return _constForce;
        }
    }

    public override void Reset()
    {
        base.Reset();

        ConstForce.force = Vector3.zero;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }
}
