// Part of the Unity engine stand-in, with no Unity type of its own: the device's message loop,
// through which the platform services' stand-ins (Social, Facebook) answer. A callback handed in
// during a frame runs in a later frame's Update, never during the call, as on the device.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    internal static class PlatformCallbacks {
        private static readonly List<Action> _pending = new List<Action>();
        private static Runner _runner;

        static PlatformCallbacks() {
            Engine.Resetting += () => {
                _pending.Clear();
                _runner = null;
            };
        }

        internal static void Later(Action callback) {
            if (_runner == null) {
                _runner = new GameObject("PlatformCallbacks").AddComponent<Runner>();
            }
            _pending.Add(callback);
        }

        private class Runner : MonoBehaviour {
            private void Update() {
                Action[] callbacks = _pending.ToArray();
                _pending.Clear();
                foreach (Action callback in callbacks) {
                    callback();
                }
            }
        }
    }
}
