// Stand-in for the Unity engine (UnityEngine.Object): not the engine; plain working mechanics
// (Unity null semantics, deferred Destroy, Instantiate of a GameObject hierarchy, FindObjectOfType).
using System;

namespace UnityEngine {
    public class Object {
        private string _name = string.Empty;
        // really gone: from here on the object compares equal to null
        internal bool _destroyed;
        // Destroy was called and the end of the frame will remove the object
        internal bool _destroyPending;

        public string name {
            get { return GetName(); }
            set { SetName(value); }
        }

        // a component's name is its GameObject's name
        internal virtual string GetName() {
            return _name;
        }

        internal virtual void SetName(string value) {
            _name = value;
        }

        internal static bool IsNull(Object o) {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object x, Object y) {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull) {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) {
            return !(x == y);
        }

        // GameObjects and components go at the end of the frame (after LateUpdate), as in the engine
        public static void Destroy(Object obj) {
            Engine.Destroy(obj);
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)Engine.Instantiate(original);
        }

        // the first live component of that type on an object active in the hierarchy
        public static Object FindObjectOfType(Type type) {
            return Engine.FindObjectOfType(type);
        }

        // a copy of a non-GameObject, non-component object (an asset), for Instantiate
        internal Object CloneAsset() {
            Object copy = (Object)MemberwiseClone();
            copy._destroyPending = false;
            return copy;
        }

        public override string ToString() {
            return GetName() + " (" + GetType().FullName + ")";
        }
    }
}
