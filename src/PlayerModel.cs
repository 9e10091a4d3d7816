/*
 * Wraps a player object's transform. Awake records its starting local position, scale and world
 * rotation, Reset restores them and zeroes the speed, and Move advances the local position by
 * speed times frame time. Init parents an avatar under this object without keeping its world
 * position, caches its AvatarController and resets. Subclasses override Awake, Reset and Move to
 * drive a Rigidbody instead.
 */
using UnityEngine;

public class PlayerModel : UnitBehaviour
{
    public enum NameTypes
    {
        Model,
        Opponent
    }

    private AvatarController _avatarController;
    public Movement _movement;
    protected Vector3 _initialPosition = Vector3.zero;
    protected Vector3 _initialScale = Vector3.one;
    protected Quaternion _initialRotation = Quaternion.identity;

    public AvatarController Avatar
    {
        get
        {
            if (_avatarController == null)
            {
                _avatarController = GetComponentInChildren<AvatarController>();
            }

            return _avatarController;
        }
    }

    public struct Movement
    {
        public Vector3 speed;
    }

    public void Init(Transform avatar)
    {
        avatar.SetParent(transform, false);
        _avatarController = avatar.GetComponent<AvatarController>();

        Reset();
    }

    public virtual void Reset()
    {
        transform.localPosition = _initialPosition;
        transform.localScale = _initialScale;
        transform.rotation = _initialRotation;

        _movement.speed = Vector3.zero;
    }

    public virtual void Move()
    {
        transform.localPosition += _movement.speed*Time.deltaTime;
    }

    protected virtual void Awake()
    {
        _initialPosition = transform.localPosition;
        _initialScale = transform.localScale;
        _initialRotation = transform.rotation;
    }

    /// <summary>
    /// Dropping the cached controller makes the next Avatar access search the children again.
    /// </summary>
    private void OnDisable()
    {
        _avatarController = null;
    }
}
