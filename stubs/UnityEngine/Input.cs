// Stand-in for the Unity engine (UnityEngine.Input, KeyCode): not the engine; the state the host
// sets through Engine.SetTouch/SetKey/SetAcceleration, taken at each Engine.Step. Touches are known
// by finger id; finger 0 is the mouse (its left button).
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        Escape = 27,
        A = 97,
        D = 100
    }

    public static class Input {
        private static Vector3 _acceleration;
        private static bool _multiTouchEnabled = true;
        // what the host set, what this frame sees, what the frame before saw (a finger keeps its
        // last position once it lifts)
        private static readonly Dictionary<int, Vector3> _positionsSet = new Dictionary<int, Vector3>();
        private static readonly SortedSet<int> _pressedSet = new SortedSet<int>();
        private static Dictionary<int, Vector3> _positions = new Dictionary<int, Vector3>();
        private static SortedSet<int> _pressed = new SortedSet<int>();
        private static SortedSet<int> _pressedBefore = new SortedSet<int>();
        private static readonly HashSet<KeyCode> _keysSet = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _keysBefore = new HashSet<KeyCode>();

        public static Vector3 acceleration {
            get { return _acceleration; }
        }

        public static bool multiTouchEnabled {
            get { return _multiTouchEnabled; }
            set { _multiTouchEnabled = value; }
        }

        public static bool GetKey(KeyCode key) {
            return _keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key) {
            return _keys.Contains(key) && !_keysBefore.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key) {
            return !_keys.Contains(key) && _keysBefore.Contains(key);
        }

        // the left button (0) is finger 0
        public static bool GetMouseButtonDown(int button) {
            return button == 0 && GetTouchDown(0);
        }

        // the fingers down this frame, by id
        internal static IEnumerable<int> touchIds {
            get { return _pressed; }
        }

        internal static bool GetTouchDown(int fingerId) {
            return _pressed.Contains(fingerId) && !_pressedBefore.Contains(fingerId);
        }

        internal static Vector3 GetTouchPosition(int fingerId) {
            Vector3 position;
            return _positions.TryGetValue(fingerId, out position) ? position : new Vector3(0f, 0f, 0f);
        }

        internal static void SetTouch(int fingerId, Vector2 position, bool pressed) {
            _positionsSet[fingerId] = new Vector3(position.x, position.y, 0f);
            if (pressed) {
                _pressedSet.Add(fingerId);
            } else {
                _pressedSet.Remove(fingerId);
            }
        }

        internal static void SetKey(KeyCode key, bool pressed) {
            if (pressed) {
                _keysSet.Add(key);
            } else {
                _keysSet.Remove(key);
            }
        }

        internal static void SetAcceleration(Vector3 acceleration) {
            _acceleration = acceleration;
        }

        // a new frame: what the host set becomes this frame's state
        internal static void NewFrame() {
            _pressedBefore = _pressed;
            _pressed = new SortedSet<int>(_pressedSet);
            _positions = new Dictionary<int, Vector3>(_positionsSet);
            _keysBefore = _keys;
            _keys = new HashSet<KeyCode>(_keysSet);
        }

        internal static void Reset() {
            _acceleration = new Vector3(0f, 0f, 0f);
            _multiTouchEnabled = true;
            _positionsSet.Clear();
            _pressedSet.Clear();
            _positions = new Dictionary<int, Vector3>();
            _pressed = new SortedSet<int>();
            _pressedBefore = new SortedSet<int>();
            _keysSet.Clear();
            _keys = new HashSet<KeyCode>();
            _keysBefore = new HashSet<KeyCode>();
        }
    }
}
