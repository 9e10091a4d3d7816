// Stand-in for the Unity engine (UnityEngine.Behaviour, MonoBehaviour, Coroutine, WaitForSeconds,
// YieldInstruction): not the engine; plain working mechanics (enabled flag, messages, coroutines).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Behaviour : Component {
        internal bool _enabled = true;
        // Awake has run
        internal bool _awoken;
        // OnEnable has run and OnDisable not since
        internal bool _live;
        // Start has run
        internal bool _started;

        public bool enabled {
            get { return _enabled; }
            set {
                if (_enabled == value) {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour behaviour && _awoken && !_destroyed && _gameObject.activeInHierarchy) {
                    if (value) {
                        Engine.Enable(behaviour);
                    } else {
                        Engine.Disable(behaviour);
                    }
                }
            }
        }

        internal bool isActiveAndEnabled {
            get { return _enabled && !_destroyed && _gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) {
            return Engine.StartCoroutine(this, routine);
        }

        // by name the engine stops only coroutines started by name, and this stand-in starts none
        // that way, so nothing stops
        public void StopCoroutine(string methodName) {
        }
    }

    public class YieldInstruction {
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) {
            _seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour _owner;
        // the routine and the nested enumerators it yielded, innermost on top
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        // what it waits for before the next step
        internal int _resumeFrame;
        internal float _resumeTime;
        internal Coroutine _waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            _owner = owner;
            _stack.Push(routine);
        }
    }
}
