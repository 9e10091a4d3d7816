// Stand-in for the Unity engine (UnityEngine.Physics, Rigidbody, Collider, BoxCollider, Collision,
// ContactPoint, ConstantForce, ForceMode, Space): not the engine; the plainest physics that lets the
// games run. Each fixed step, after FixedUpdate, a body that is not kinematic takes its
// ConstantForce, the forces and torques added since the last step, gravity where useGravity, and
// its drag, and its velocities move its transform (turning inertia taken as its mass). Box
// colliders are their world-space bounds; when two begin or stop overlapping, one of them on a
// body, both objects get OnTriggerEnter/Exit (either is a trigger) or OnCollisionEnter/Exit (a
// body that is not kinematic); bodies pass through each other. Raycasts hit boxes, nearest first.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public enum ForceMode {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum Space {
        Self = 1
    }

    public static class Physics {
        private static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        // pairs of colliders overlapping since the last step, the earlier built first
        private static HashSet<(Collider, Collider)> _overlaps = new HashSet<(Collider, Collider)>();

        // the nearest enabled box on an active object of the mask's layers that the ray enters
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = new RaycastHit();
            float nearest = maxDistance;
            foreach (BoxCollider box in Live()) {
                float distance;
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && box.Enters(ray, out distance) &&
                    distance <= nearest) {
                    nearest = distance;
                    hitInfo = new RaycastHit(box, ray.origin + ray.direction * distance);
                }
            }
            return hitInfo.collider != null;
        }

        private static List<BoxCollider> Live() {
            return Engine.FindAll<BoxCollider>().FindAll(box => box.enabled && box.gameObject.activeInHierarchy);
        }

        // one fixed step: bodies move, then overlaps that began or ended send their messages
        internal static void Step(float deltaTime) {
            foreach (Rigidbody body in Engine.FindAll<Rigidbody>()) {
                if (body.gameObject.activeInHierarchy) {
                    body.Step(deltaTime, Gravity);
                }
            }
            List<BoxCollider> boxes = Live();
            HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++) {
                for (int j = i + 1; j < boxes.Count; j++) {
                    if (boxes[i].Meets(boxes[j])) {
                        overlaps.Add((boxes[i], boxes[j]));
                    }
                }
            }
            foreach ((Collider a, Collider b) in overlaps) {
                if (!_overlaps.Contains((a, b))) {
                    Send(a, b, true);
                }
            }
            foreach ((Collider a, Collider b) in _overlaps) {
                if (!overlaps.Contains((a, b)) && boxes.Contains((BoxCollider)a) && boxes.Contains((BoxCollider)b)) {
                    Send(a, b, false);
                }
            }
            _overlaps = overlaps;
        }

        // trigger messages when either is a trigger and one is on a body; collision messages when
        // neither is and one is on a body that is not kinematic
        private static void Send(Collider a, Collider b, bool enter) {
            Rigidbody bodyA = a.GetComponentInParent<Rigidbody>();
            Rigidbody bodyB = b.GetComponentInParent<Rigidbody>();
            if (bodyA == null && bodyB == null || bodyA == bodyB) {
                return;
            }
            if (a.isTrigger || b.isTrigger) {
                Func<Engine.Messages, MethodInfo> message = enter ? m => m.OnTriggerEnter : m => m.OnTriggerExit;
                Engine.SendPhysics(a.gameObject, message, b);
                Engine.SendPhysics(b.gameObject, message, a);
            } else if (bodyA != null && !bodyA.isKinematic || bodyB != null && !bodyB.isKinematic) {
                Func<Engine.Messages, MethodInfo> message = enter ? m => m.OnCollisionEnter : m => m.OnCollisionExit;
                Engine.SendPhysics(a.gameObject, message, new Collision(b));
                Engine.SendPhysics(b.gameObject, message, new Collision(a));
            }
        }

        internal static void Reset() {
            _overlaps.Clear();
        }
    }

    public class Rigidbody : Component {
        private Vector3 _velocity;
        private Vector3 _angularVelocity;
        private bool _isKinematic;
        private bool _useGravity = true;
        private float _mass = 1f;
        private float _drag;
        private float _angularDrag = 0.05f;
        // velocity changes of the forces and torques added since the last step
        private Vector3 _addedVelocity;
        private Vector3 _addedAngularVelocity;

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

        public float mass {
            get { return _mass; }
            set { _mass = value; }
        }

        public float drag {
            get { return _drag; }
            set { _drag = value; }
        }

        public float angularDrag {
            get { return _angularDrag; }
            set { _angularDrag = value; }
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
            _addedVelocity += VelocityChange(force, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            _addedVelocity += VelocityChange(transform.rotation * force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            _addedAngularVelocity += VelocityChange(torque, mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            _addedAngularVelocity += VelocityChange(transform.rotation * torque, mode);
        }

        private Vector3 VelocityChange(Vector3 force, ForceMode mode) {
            if (mode == ForceMode.VelocityChange) {
                return force;
            }
            return force * ((mode == ForceMode.Force ? Time.fixedDeltaTime : 1f) / _mass);
        }

        internal void Step(float deltaTime, Vector3 gravity) {
            Vector3 added = _addedVelocity;
            Vector3 addedAngular = _addedAngularVelocity;
            _addedVelocity = Vector3.zero;
            _addedAngularVelocity = Vector3.zero;
            if (_isKinematic) {
                return;
            }
            ConstantForce constant = GetComponent<ConstantForce>();
            if (constant != null && constant.enabled) {
                added += VelocityChange(constant.force, ForceMode.Force);
            }
            if (_useGravity) {
                added += gravity * deltaTime;
            }
            _velocity = (_velocity + added) * Mathf.Clamp01(1f - _drag * deltaTime);
            _angularVelocity = (_angularVelocity + addedAngular) * Mathf.Clamp01(1f - _angularDrag * deltaTime);
            if (_velocity != Vector3.zero) {
                transform.position += _velocity * deltaTime;
            }
            if (_angularVelocity != Vector3.zero) {
                float degrees = _angularVelocity.magnitude * deltaTime * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(degrees, _angularVelocity) * transform.rotation;
            }
        }
    }

    public class Collider : Component {
        private bool _enabled = true;
        private bool _isTrigger;

        public bool enabled {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isTrigger {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }
    }

    public class BoxCollider : Collider {
        private Vector3 _center;
        private Vector3 _size = Vector3.one;

        public Vector3 center {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size {
            get { return _size; }
            set { _size = value; }
        }

        // the world-space bounds of the box's eight corners, as x, y, z lows then highs
        private float[] Bounds() {
            float[] b = { float.MaxValue, float.MaxValue, float.MaxValue, float.MinValue, float.MinValue, float.MinValue };
            for (int i = 0; i < 8; i++) {
                Vector3 corner = new Vector3(((i & 1) - 0.5f) * _size.x, ((i >> 1 & 1) - 0.5f) * _size.y,
                    ((i >> 2 & 1) - 0.5f) * _size.z);
                float[] p = Axes(transform.TransformPoint(_center + corner));
                for (int axis = 0; axis < 3; axis++) {
                    b[axis] = Math.Min(b[axis], p[axis]);
                    b[axis + 3] = Math.Max(b[axis + 3], p[axis]);
                }
            }
            return b;
        }

        private static float[] Axes(Vector3 v) {
            return new[] { v.x, v.y, v.z };
        }

        internal bool Meets(BoxCollider other) {
            float[] a = Bounds();
            float[] b = other.Bounds();
            for (int axis = 0; axis < 3; axis++) {
                if (a[axis] > b[axis + 3] || b[axis] > a[axis + 3]) {
                    return false;
                }
            }
            return true;
        }

        // how far along the ray it enters the box, from outside
        internal bool Enters(Ray ray, out float distance) {
            float[] b = Bounds();
            float[] o = Axes(ray.origin);
            float[] d = Axes(ray.direction);
            float near = 0f;
            float far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++) {
                if (d[axis] == 0f) {
                    if (o[axis] < b[axis] || o[axis] > b[axis + 3]) {
                        far = -1f;
                    }
                    continue;
                }
                float t1 = (b[axis] - o[axis]) / d[axis];
                float t2 = (b[axis + 3] - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far && near > 0f;
        }
    }

    // what a collision message carries: the other collider, touched at one contact
    public class Collision {
        private Collider _collider;
        private ContactPoint[] _contacts = new ContactPoint[0];

        internal Collision(Collider other) {
            _collider = other;
            _contacts = new[] { new ContactPoint(other) };
        }

        public Collider collider { get { return _collider; } }
        public ContactPoint[] contacts { get { return _contacts; } }
    }

    public struct ContactPoint {
        private Collider _otherCollider;

        internal ContactPoint(Collider other) {
            _otherCollider = other;
        }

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
