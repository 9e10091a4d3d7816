// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): not the engine; plain working
// mechanics (parent and children, local and world position, rotation and scale through the parent
// chain).
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition = new Vector3(0f, 0f, 0f);
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = new Vector3(1f, 1f, 1f);

        protected Transform() {
        }

        public Transform parent {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount {
            get { return _children.Count; }
        }

        public Transform GetChild(int index) {
            // An index out of range throws the list's ArgumentOutOfRangeException here, while
            // Unity throws a UnityException saying the child is out of bounds.
            return _children[index];
        }

        public void SetParent(Transform parent) {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays) {
            if (IsNull(parent)) {
                parent = null;
            }
            if (parent == _parent) {
                return;
            }
            for (Transform t = parent; t != null; t = t._parent) {
                if (ReferenceEquals(t, this)) {
                    Debug.LogError("SetParent: " + name + " cannot be a child of itself");
                    return;
                }
            }
            bool was = _gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale();
            if (_parent != null) {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if (parent != null) {
                parent._children.Add(this);
            }
            if (worldPositionStays) {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.LossyScale();
                _localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y),
                    Div(worldScale.z, parentScale.z));
            }
            bool now = _gameObject.activeInHierarchy;
            if (!was && now) {
                Engine.Activate(_gameObject);
            } else if (was && !now) {
                Engine.Deactivate(_gameObject);
            }
        }

        public Vector3 localPosition {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up {
            get { return rotation * Vector3.up; }
        }

        // a point in this transform's local space, in world space
        public Vector3 TransformPoint(Vector3 position) {
            Vector3 p = _localPosition + _localRotation * Mul(_localScale, position);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        /// <summary>
        /// Internal here, while Unity's InverseTransformPoint is public.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 position) {
            Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
            Vector3 v = Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        public void Rotate(Vector3 eulers) {
            _localRotation = _localRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) {
            Quaternion turn = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self) {
                _localRotation = _localRotation * turn;
            } else {
                rotation = turn * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Transform target) {
            LookAt(target.position);
        }

        // forward towards the point, up as close to the world's up as it can be
        public void LookAt(Vector3 worldPosition) {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f) {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }

        // the world scale as the product of the local scales (rotations ignored)
        private Vector3 LossyScale() {
            // Unity exposes this value as the public lossyScale property; here it is private, and
            // the parents' local scales are simply multiplied as they stand.
            Vector3 scale = _localScale;
            for (Transform t = _parent; t != null; t = t._parent) {
                scale = Mul(scale, t._localScale);
            }
            return scale;
        }

        private static Vector3 Mul(Vector3 a, Vector3 b) {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static float Div(float a, float b) {
            return b == 0f ? 0f : a / b;
        }

        private static Quaternion Inverse(Quaternion q) {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f) {
                return Quaternion.identity;
            }
            return new Quaternion { x = -q.x / n, y = -q.y / n, z = -q.z / n, w = q.w / n };
        }
    }

    public sealed class RectTransform : Transform {
        private Vector2 _anchoredPosition;
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        private RectTransform() {
        }

        public Vector2 anchoredPosition {
            get { return _anchoredPosition; }
            // Setting it only stores the value; in Unity anchoredPosition and localPosition move
            // together, while here localPosition stays as it was.
            set { _anchoredPosition = value; }
        }

        public Vector2 anchorMin {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 sizeDelta {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        // around the centre (pivot 0.5, 0.5), of the size in sizeDelta
        public Rect rect {
            // Unity adds the parent's size times (anchorMax - anchorMin) to sizeDelta and places
            // the rectangle by the pivot property; this stub takes sizeDelta alone, so it differs
            // from Unity whenever the anchors are apart.
            get { return new Rect(-_sizeDelta.x / 2f, -_sizeDelta.y / 2f, _sizeDelta.x, _sizeDelta.y); }
        }
    }
}
