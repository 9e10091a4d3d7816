// Stand-in for the Unity engine (UnityEngine.Input, KeyCode): not the engine; the state the host
// sets through Engine.SetPointer/SetKey/SetAcceleration, taken at each Engine.Step.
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
        // what the host set, what this frame sees, what the frame before saw
        private static Vector3 _pointerSet;
        private static bool _pressedSet;
        private static Vector3 _mousePosition;
        private static bool _pressed;
        private static bool _pressedBefore;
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

        // the one touch is the left button (0)
        public static bool GetMouseButtonDown(int button) {
            return button == 0 && _pressed && !_pressedBefore;
        }

        internal static Vector3 mousePosition {
            get { return _mousePosition; }
        }

        internal static bool GetMouseButton(int button) {
            return button == 0 && _pressed;
        }

        internal static bool GetMouseButtonUp(int button) {
            return button == 0 && !_pressed && _pressedBefore;
        }

        internal static void SetPointer(Vector2 position, bool pressed) {
            _pointerSet = new Vector3(position.x, position.y, 0f);
            _pressedSet = pressed;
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
            _pressed = _pressedSet;
            _mousePosition = _pointerSet;
            _keysBefore = _keys;
            _keys = new HashSet<KeyCode>(_keysSet);
        }

        internal static void Reset() {
            _acceleration = new Vector3(0f, 0f, 0f);
            _multiTouchEnabled = true;
            _pointerSet = new Vector3(0f, 0f, 0f);
            _pressedSet = false;
            _mousePosition = new Vector3(0f, 0f, 0f);
            _pressed = false;
            _pressedBefore = false;
            _keysSet.Clear();
            _keys = new HashSet<KeyCode>();
            _keysBefore = new HashSet<KeyCode>();
        }
    }
}
