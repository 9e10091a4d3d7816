// Stand-in for the Unity engine (UnityEngine.Component): not the engine; plain working mechanics
// (the GameObject a component sits on, component look-ups through the hierarchy).
using System.Collections.Generic;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject _gameObject;

        public GameObject gameObject {
            get { return _gameObject; }
        }

        public Transform transform {
            get { return _gameObject._transform; }
        }

        internal override string GetName() {
            return _gameObject.name;
        }

        internal override void SetName(string value) {
            _gameObject.name = value;
        }

        public bool CompareTag(string tag) {
            return _gameObject.tag == tag;
        }

        public T GetComponent<T>() {
            return _gameObject.GetComponent<T>();
        }

        // this object first, then its children depth first; objects active in the hierarchy only
        public T GetComponentInChildren<T>() {
            return FindInChildren<T>(transform);
        }

        private static T FindInChildren<T>(Transform t) {
            if (!t._gameObject.activeInHierarchy) {
                return default(T);
            }
            T found = t._gameObject.GetComponent<T>();
            if (found != null) {
                return found;
            }
            foreach (Transform child in t._children) {
                found = FindInChildren<T>(child);
                if (found != null) {
                    return found;
                }
            }
            return default(T);
        }

        // this object first, then up the parents; objects active in the hierarchy only
        public T GetComponentInParent<T>() {
            for (Transform t = transform; t != null; t = t._parent) {
                if (t._gameObject.activeInHierarchy) {
                    T found = t._gameObject.GetComponent<T>();
                    if (found != null) {
                        return found;
                    }
                }
            }
            return default(T);
        }

        // this object and its children depth first; inactive objects are left out
        public T[] GetComponentsInChildren<T>() {
            List<T> found = new List<T>();
            CollectInChildren(transform, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, List<T> found) {
            if (!t._gameObject.activeInHierarchy) {
                return;
            }
            foreach (Component c in t._gameObject._components) {
                if (c is T match && !c._destroyed) {
                    found.Add(match);
                }
            }
            foreach (Transform child in t._children) {
                CollectInChildren(child, found);
            }
        }
    }
}
