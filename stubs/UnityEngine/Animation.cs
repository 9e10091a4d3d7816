// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo, AnimationCurve, Keyframe,
// StateMachineBehaviour): not the engine; nothing is animated. An Animator keeps its parameters
// and the state that Play set, whose normalized time grows with Time.time since then (every state
// lasts 1 s); there are no transitions and no animation events. A curve runs straight between its
// keys.
using System.Collections.Generic;

namespace UnityEngine {
    public class Animator : Behaviour {
        private const float STATE_LENGTH = 1f;

        private Dictionary<int, float> _floats = new Dictionary<int, float>();
        private Dictionary<int, int> _integers = new Dictionary<int, int>();
        private HashSet<int> _triggers = new HashSet<int>();
        private int _stateHash;
        private float _stateStartTime = Time.time;
        private float _stateStartNormalizedTime;

        // a stable hash of the name (FNV-1a over its UTF-16 code units)
        public static int StringToHash(string name) {
            unchecked {
                uint hash = 2166136261;
                foreach (char c in name) {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        public void SetFloat(int id, float value) {
            _floats[id] = value;
        }

        public float GetFloat(int id) {
            float value;
            return _floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(int id, int value) {
            _integers[id] = value;
        }

        public int GetInteger(int id) {
            int value;
            return _integers.TryGetValue(id, out value) ? value : 0;
        }

        // kept set: no transition consumes it
        public void SetTrigger(int id) {
            _triggers.Add(id);
        }

        // every layer is the base layer
        public int GetLayerIndex(string layerName) {
            return 0;
        }

        public void Play(string stateName) {
            Play(StringToHash(stateName), -1, float.NegativeInfinity);
        }

        // normalizedTime: where the state starts (negative infinity: at its beginning)
        public void Play(int stateNameHash, int layer, float normalizedTime) {
            _stateHash = stateNameHash;
            _stateStartTime = Time.time;
            _stateStartNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            float normalizedTime = _stateStartNormalizedTime + (Time.time - _stateStartTime) / STATE_LENGTH;
            return new AnimatorStateInfo(_stateHash, normalizedTime, STATE_LENGTH);
        }

        // there are no transitions, so there is never a next state
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) {
            return new AnimatorStateInfo();
        }
    }

    public struct AnimatorStateInfo {
        private int _shortNameHash;
        private float _normalizedTime;
        private float _length;

        internal AnimatorStateInfo(int shortNameHash, float normalizedTime, float length) {
            _shortNameHash = shortNameHash;
            _normalizedTime = normalizedTime;
            _length = length;
        }

        public int shortNameHash { get { return _shortNameHash; } }
        public float normalizedTime { get { return _normalizedTime; } }
        public float length { get { return _length; } }
    }

    // a curve through its keys, straight between them (tangents are not kept) and flat beyond them;
    // without keys (a blank curve) it evaluates to 0 everywhere
    [System.Serializable]
    public class AnimationCurve {
        [SerializeField]
        private Keyframe[] _keys;

        public AnimationCurve() : this(new Keyframe[0]) {
        }

        public AnimationCurve(params Keyframe[] keys) {
            _keys = keys;
        }

        public float Evaluate(float time) {
            if (_keys.Length == 0) {
                return 0f;
            }
            if (time <= _keys[0].time) {
                return _keys[0].value;
            }
            for (int i = 1; i < _keys.Length; i++) {
                if (time < _keys[i].time) {
                    Keyframe a = _keys[i - 1];
                    Keyframe b = _keys[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return _keys[_keys.Length - 1].value;
        }
    }

    // a key of a curve: its value at that time (keys in increasing time)
    public struct Keyframe {
        internal float time;
        internal float value;

        public Keyframe(float time, float value) {
            this.time = time;
            this.value = value;
        }
    }

    // the engine would call these as its animator enters and updates states; this one never does
    public abstract class StateMachineBehaviour : Object {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        }
    }
}
