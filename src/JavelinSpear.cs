/*
 * A rigidbody spear that hangs from the avatar's hand until thrown. During flight it turns to face
 * its velocity, and on a collision while Javelin is in Flight it reports the landing and freezes
 * in place. Awake stores its original local pose and parent, which Reset and ResetParent restore.
 */
using UnityEngine;

public class JavelinSpear : UnitBehaviour
{
    [SerializeField]
    private Javelin _javelinGame;

    [SerializeField]
    private TrailRenderer _javelinTrail;

    [SerializeField]
    private ParticleSystem _grassParticles;

    private Rigidbody _rb;
    private Vector3 _originalPos;
    private Vector3 _originalRot;
    private Transform _originalParent;
    /// <summary>
    /// Position recorded each LateUpdate until landing. After _endMovement is set, it holds the
    /// spear in place.
    /// </summary>
    private Vector3 _lastPos;
    private bool _endMovement;
    private bool _updateRot = true;

    public Vector3 LocalPosition
    {
        get
        {
            return transform.localPosition;
        }
        set
        {
            transform.localPosition = value;
        }
    }

    public Quaternion LocalRotation
    {
        set
        {
            transform.localRotation = value;
        }
    }

    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
    }

    private void Awake()
    {
        _rb = GetComponent<Rigidbody>();
        _originalPos = transform.localPosition;
        _originalRot = transform.localEulerAngles;
        _originalParent = transform.parent;
    }

    /// <summary>
    /// Only acts while the game is in Flight. TriggerResultPhase switches the game to Result, so
    /// only the first landing collision counts.
    /// </summary>
    private void OnCollisionEnter(Collision col)
    {
        if(_javelinGame.CanTriggerResults())
        {
            _javelinTrail.enabled = false;
            TriggerResultPhase();
            StopMove();
            _endMovement = true;
            _grassParticles.Emit(10);
        }
    }

    /// <summary>
    /// The velocity's y and z are swapped and negated before LookRotation, so (0, 2, 5) becomes (0,
    /// -5, -2). While rising, 180 is added to the z angle, and the x angle is negated. A zero
    /// velocity is skipped because it gives no direction.
    /// </summary>
    public void UpdateSpearEndPointing()
    {
        if (_updateRot && _rb.velocity != Vector3.zero)
        {
            Vector3 correctedVel = _rb.velocity;
            var aux = correctedVel.y;
            correctedVel.y = -correctedVel.z;
            correctedVel.z = -aux;
            Vector3 newRot = Quaternion.LookRotation(correctedVel).eulerAngles;
            if(_rb.velocity.y >= 0)
            {
                newRot.z += 180;
            }
            newRot.x *= -1;
            transform.localEulerAngles = newRot;
        }
    }

    public void ThrowWithForce(Vector3 force)
    {
        // Reset turns gravity off while the spear is held, so it has to be re-enabled at release.
        _rb.useGravity = true;

        _rb.AddForce(force);
        _updateRot = true;
        
        // Returns the spear to its original parent while keeping its world pose, so it leaves the
        // hand carrying the force.
        ResetParent();
    }

    private void StopMove()
    {
        _rb.velocity = Vector2.zero;
        _rb.angularVelocity = Vector3.zero;
        _updateRot = false;
    }

    public void Reset()
    {
        StopMove();

        _rb.useGravity = false;
        transform.localPosition = _originalPos;
        transform.localEulerAngles = _originalRot;
        ResetParent();
        _endMovement = false;
    }

    private void ResetParent()
    {
        if (_originalParent != null)
        {
            transform.SetParent(_originalParent, true);
        }
    }

    private void TriggerResultPhase()
    {
        _javelinGame.TriggerFinalAnimationPhase();

        AudioController.Play("Shared_BounceOnGrass");
    }

    /// <summary>
    /// Runs after physics and animation each frame. After landing it keeps resetting the spear to
    /// its last recorded position.
    /// </summary>
    private void LateUpdate()
    {
        if(_endMovement)
        {
            transform.localPosition = _lastPos;
        }
        else
        {
            _lastPos = transform.localPosition;
        }
    }
}
