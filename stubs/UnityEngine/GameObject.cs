// Stand-in for the Unity engine (UnityEngine.GameObject): not the engine; plain working mechanics
// (components, active flags, tags, layers).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        private string _tag = "Untagged";
        private int _layer;
        // built by Engine.BuildPrefab: an asset, never active in the scene
        internal readonly bool _isPrefab;

        public GameObject(string name) {
            _isPrefab = Engine.BuildingPrefab;
            SetName(name);
            _transform = (Transform)Activator.CreateInstance(typeof(Transform), true);
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Register(this);
            Engine.Register(_transform);
        }

        public Transform transform {
            get { return _transform; }
        }

        public bool activeSelf {
            get { return _activeSelf; }
        }

        /// <summary>
        /// activeInHierarchy is internal here, while Unity makes GameObject.activeInHierarchy
        /// public.
        /// </summary>
        internal bool activeInHierarchy {
            get {
                if (_destroyed || _isPrefab) {
                    return false;
                }
                for (Transform t = _transform; t != null; t = t._parent) {
                    if (!t._gameObject._activeSelf) {
                        return false;
                    }
                }
                return true;
            }
        }

        public string tag {
            get { return _tag; }
            // Any string is taken as a tag here, unlike Unity, which rejects a tag that is not
            // defined in the project's tags.
            set { _tag = value; }
        }

        // which raycasts hit it (Physics.Raycast's layer mask)
        public int layer {
            get { return _layer; }
            set { _layer = value; }
        }

        public void SetActive(bool value) {
            if (_activeSelf == value) {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) {
                Engine.Activate(this);
            } else if (was && !now) {
                Engine.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type) {
            if (type == typeof(Transform)) {
                return _transform;
            }
            if (type == typeof(RectTransform)) {
                return _transform as RectTransform ?? ReplaceTransform();
            }
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) {
                Debug.LogError("AddComponent: " + type.Name + " cannot be added");
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (GetComponent(require._type) == null) {
                    AddComponent(require._type);
                }
            }
            return AddComponentOnly(type);
        }

        // without the components it requires (Instantiate adds those in their own order)
        internal Component AddComponentOnly(Type type) {
            Component component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            Engine.Register(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy) {
                Engine.AwakeAndEnable(behaviour);
            }
            return component;
        }

        // AddComponent<RectTransform>(): the same place in the hierarchy, the same local values
        private RectTransform ReplaceTransform() {
            Transform old = _transform;
            RectTransform rect = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rect._gameObject = this;
            rect._localPosition = old._localPosition;
            rect._localRotation = old._localRotation;
            rect._localScale = old._localScale;
            rect._parent = old._parent;
            if (old._parent != null) {
                old._parent._children[old._parent._children.IndexOf(old)] = rect;
            }
            rect._children.AddRange(old._children);
            foreach (Transform child in rect._children) {
                child._parent = rect;
            }
            old._children.Clear();
            old._parent = null;
            _components[_components.IndexOf(old)] = rect;
            _transform = rect;
            old._destroyed = true;
            Engine.Register(rect);
            return rect;
        }

        public T GetComponent<T>() {
            foreach (Component c in _components) {
                if (c is T found && !c._destroyed) {
                    return found;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type) {
            foreach (Component c in _components) {
                if (type.IsInstanceOfType(c) && !c._destroyed) {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) {
            foreach (GameObject go in Engine.GameObjects()) {
                if (go._tag == tag && go.activeInHierarchy) {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) {
            return FindGameObjectWithTag(tag);
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Engine.GameObjects()) {
                if (go._tag == tag && go.activeInHierarchy) {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }
}
