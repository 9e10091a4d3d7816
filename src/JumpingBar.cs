/*
 * A bar that stays kinematic at its starting local pose until Fall hands it to physics; Reset puts
 * it back. Awake records the pose that Reset restores, and the Rigidbody is looked up once and
 * cached. Touching a collider named PadCollider plays a wobble sound.
 */
using UnityEngine;

public class JumpingBar : UnitBehaviour {
    Rigidbody _rb;
    Vector3 _originalLocalPos;
    Vector3 _originalLocalRot;

    public new Rigidbody rigidbody {
        get {
            if (_rb == null) {
                _rb = GetComponent<Rigidbody>();
            }

            return _rb;
        }
    }

	private void Awake () {
        _originalLocalPos = transform.localPosition;
        _originalLocalRot = transform.localEulerAngles;
    }

    public void Fall() {
        rigidbody.useGravity = true;
        rigidbody.isKinematic = false;

        AudioController.Play("Shared_BarThrow");
    }

    public void Reset() {
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;

        transform.localPosition = _originalLocalPos;
        transform.localEulerAngles = _originalLocalRot;
    }

    private void OnCollisionEnter(Collision collision) {
        if (collision.collider.name == "PadCollider") {
            AudioController.Play("Shared_BarWobble");
        }
    }
}
