// Stand-in for the Unity engine (UnityEngine.Rigidbody, Collider, BoxCollider, Collision,
// ContactPoint, ConstantForce, ForceMode, Space): not the engine; bodies keep their values, there
// is no simulation, and collisions never happen.
namespace UnityEngine {
    public enum ForceMode {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum Space {
        Self = 1
    }

    public class Rigidbody : Component {
        // one fixed step, for a continuous force on a body of mass 1
        private const float FIXED_STEP = 0.02f;

        private Vector3 _velocity;
        private Vector3 _angularVelocity;
        private bool _isKinematic;
        private bool _useGravity = true;

        public Vector3 velocity {
            get { return _velocity; }
            set { _velocity = value; }
        }

        public Vector3 angularVelocity {
            get { return _angularVelocity; }
            set { _angularVelocity = value; }
        }

        public bool isKinematic {
            get { return _isKinematic; }
            set { _isKinematic = value; }
        }

        public bool useGravity {
            get { return _useGravity; }
            set { _useGravity = value; }
        }

        // the body's pose is its transform's
        public Vector3 position {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position) {
            transform.position = position;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            _velocity += VelocityChange(force, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            _velocity += VelocityChange(transform.rotation * force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            _angularVelocity += VelocityChange(torque, mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            _angularVelocity += VelocityChange(transform.rotation * torque, mode);
        }

        private static Vector3 VelocityChange(Vector3 force, ForceMode mode) {
            return mode == ForceMode.Force ? force * FIXED_STEP : force;
        }
    }

    public class Collider : Component {
        private bool _enabled = true;

        public bool enabled {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }

    public class BoxCollider : Collider {
        private Vector3 _center;

        public Vector3 center {
            get { return _center; }
            set { _center = value; }
        }
    }

    // what a collision message carries; none is ever sent
    public class Collision {
        private Collider _collider;
        private ContactPoint[] _contacts = new ContactPoint[0];

        public Collider collider { get { return _collider; } }
        public ContactPoint[] contacts { get { return _contacts; } }
    }

    public struct ContactPoint {
        private Collider _otherCollider;

        public Collider otherCollider { get { return _otherCollider; } }
    }

    public class ConstantForce : Behaviour {
        private Vector3 _force;

        public Vector3 force {
            get { return _force; }
            set { _force = value; }
        }
    }
}
