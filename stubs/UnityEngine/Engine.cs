// Stand-in for the Unity engine (the player loop, the scene loader and Instantiate): not the engine;
// a host-driven frame loop (each fixed step: FixedUpdate, then Physics.Step), a scene-object builder,
// and the objects of the one running scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        // how deep the builder goes making placeholder children for component fields
        private const int MaxBuildDepth = 4;
        // how deep Instantiate copies nested plain [Serializable] objects
        private const int MaxCopyDepth = 10;

        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<Component> _components = new List<Component>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<Type, Messages> _messages = new Dictionary<Type, Messages>();
        private static double _fixedTimeOwed;
        // while above zero (building or cloning), no Awake/OnEnable: they come when it is done
        private static int _suspended;
        // while above zero, new GameObjects are prefab assets
        private static int _buildingPrefab;

        internal static event Action Resetting;

        // Application.Quit was called
        public static bool QuitRequested { get; internal set; }

        #region Host API

        public static void Step(float deltaTime) {
            Time.Advance(deltaTime);
            Input.NewFrame();

            foreach (MonoBehaviour b in _behaviours.ToArray()) {
                if (!b._started && b._awoken && b.isActiveAndEnabled) {
                    b._started = true;
                    Send(b, MessagesOf(b).Start, null);
                }
            }

            _fixedTimeOwed += Time.deltaTime;
            while (_fixedTimeOwed >= Time.fixedDeltaTime) {
                _fixedTimeOwed -= Time.fixedDeltaTime;
                Time._inFixedUpdate = true;
                try {
                    Pass(m => m.FixedUpdate);
                    Physics.Step(Time.fixedDeltaTime);
                } finally {
                    Time._inFixedUpdate = false;
                }
            }

            Pass(m => m.Update);
            RunCoroutines();
            Pass(m => m.LateUpdate);
            DestroyPending();
        }

        public static void Reset() {
            // the scene unloads: OnDisable and OnDestroy as objects go
            foreach (GameObject go in _gameObjects.ToArray()) {
                if (!go._destroyed && go._transform._parent == null) {
                    DestroyGameObject(go);
                }
            }
            foreach (GameObject go in _gameObjects) {
                go._destroyed = true;
            }
            foreach (Component c in _components) {
                c._destroyed = true;
            }
            foreach (Object o in _pendingDestroy) {
                o._destroyed = true;
            }
            _gameObjects.Clear();
            _components.Clear();
            _behaviours.Clear();
            _pendingDestroy.Clear();
            _coroutines.Clear();
            _fixedTimeOwed = 0;
            _suspended = 0;
            _buildingPrefab = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Resetting?.Invoke();
        }

        public static GameObject Build(string name, params Type[] components) {
            return BuildObject(name, components, false);
        }

        // the same, as a prefab asset: out of the scene (no messages, not found, never updated)
        // until Object.Instantiate clones it into the scene
        public static GameObject BuildPrefab(string name, params Type[] components) {
            return BuildObject(name, components, true);
        }

        private static GameObject BuildObject(string name, Type[] components, bool prefab) {
            GameObject go;
            _suspended++;
            if (prefab) {
                _buildingPrefab++;
            }
            try {
                go = new GameObject(name ?? "GameObject");
                foreach (Type type in components) {
                    go.AddComponent(type);
                }
                foreach (Component c in go._components.ToArray()) {
                    List<Type> chain = new List<Type> { c.GetType() };
                    Fill(c, c.GetType(), go, chain, 0);
                }
            } finally {
                _suspended--;
                if (prefab) {
                    _buildingPrefab--;
                }
            }
            if (!prefab) {
                Activate(go);
            }
            return go;
        }

        // finger 0 is the mouse (its left button)
        public static void SetTouch(int fingerId, Vector2 position, bool pressed) {
            Input.SetTouch(fingerId, position, pressed);
        }

        public static void SetAcceleration(Vector3 acceleration) {
            Input.SetAcceleration(acceleration);
        }

        public static void SetKey(KeyCode key, bool pressed) {
            Input.SetKey(key, pressed);
        }

        public static void ApplicationPause(bool paused) {
            object[] args = { paused };
            foreach (MonoBehaviour b in _behaviours.ToArray()) {
                if (!b._destroyed) {
                    Send(b, MessagesOf(b).OnApplicationPause, args);
                }
            }
        }

        // a physics message to every behaviour on the object, enabled or not, as the engine sends them
        internal static void SendPhysics(GameObject go, Func<Messages, MethodInfo> message, object other) {
            object[] args = { other };
            foreach (Component c in go._components.ToArray()) {
                if (c is MonoBehaviour b && !b._destroyed) {
                    Send(b, message(MessagesOf(b)), args);
                }
            }
        }

        public static List<T> FindAll<T>() {
            List<T> found = new List<T>();
            foreach (Component c in _components) {
                if (c is T match && !c._destroyed) {
                    found.Add(match);
                }
            }
            return found;
        }

        #endregion

        #region Registry

        internal static bool BuildingPrefab {
            get { return _buildingPrefab > 0; }
        }

        // prefab assets stay out of the scene's lists
        internal static void Register(GameObject go) {
            if (!go._isPrefab) {
                _gameObjects.Add(go);
            }
        }

        internal static void Register(Component component) {
            if (component._gameObject._isPrefab) {
                return;
            }
            _components.Add(component);
            if (component is MonoBehaviour behaviour) {
                _behaviours.Add(behaviour);
            }
        }

        // destroyed objects leave the lists here, at the end of the frame (readers skip them before)
        private static void Compact() {
            _gameObjects.RemoveAll(go => go._destroyed);
            _components.RemoveAll(c => c._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
        }

        internal static List<GameObject> GameObjects() {
            return _gameObjects;
        }

        internal static Object FindObjectOfType(Type type) {
            foreach (Component c in _components) {
                if (type.IsInstanceOfType(c) && !c._destroyed && c._gameObject.activeInHierarchy) {
                    return c;
                }
            }
            return null;
        }

        #endregion

        #region Messages

        internal sealed class Messages {
            internal MethodInfo Awake;
            internal MethodInfo OnEnable;
            internal MethodInfo Start;
            internal MethodInfo FixedUpdate;
            internal MethodInfo Update;
            internal MethodInfo LateUpdate;
            internal MethodInfo OnDisable;
            internal MethodInfo OnDestroy;
            internal MethodInfo OnApplicationPause;
            internal MethodInfo OnTriggerEnter;
            internal MethodInfo OnTriggerExit;
            internal MethodInfo OnCollisionEnter;
            internal MethodInfo OnCollisionExit;
        }

        private static Messages MessagesOf(MonoBehaviour b) {
            Type type = b.GetType();
            Messages m;
            if (!_messages.TryGetValue(type, out m)) {
                m = new Messages {
                    Awake = FindMessage(type, "Awake", Type.EmptyTypes),
                    OnEnable = FindMessage(type, "OnEnable", Type.EmptyTypes),
                    Start = FindMessage(type, "Start", Type.EmptyTypes),
                    FixedUpdate = FindMessage(type, "FixedUpdate", Type.EmptyTypes),
                    Update = FindMessage(type, "Update", Type.EmptyTypes),
                    LateUpdate = FindMessage(type, "LateUpdate", Type.EmptyTypes),
                    OnDisable = FindMessage(type, "OnDisable", Type.EmptyTypes),
                    OnDestroy = FindMessage(type, "OnDestroy", Type.EmptyTypes),
                    OnApplicationPause = FindMessage(type, "OnApplicationPause", new[] { typeof(bool) }),
                    OnTriggerEnter = FindMessage(type, "OnTriggerEnter", new[] { typeof(Collider) }),
                    OnTriggerExit = FindMessage(type, "OnTriggerExit", new[] { typeof(Collider) }),
                    OnCollisionEnter = FindMessage(type, "OnCollisionEnter", new[] { typeof(Collision) }),
                    OnCollisionExit = FindMessage(type, "OnCollisionExit", new[] { typeof(Collision) })
                };
                _messages[type] = m;
            }
            return m;
        }

        // declared in the class or a base class, any visibility; the most derived one
        private static MethodInfo FindMessage(Type type, string name, Type[] parameters) {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                MethodInfo method = t.GetMethod(name, flags, null, parameters, null);
                if (method != null) {
                    return method;
                }
            }
            return null;
        }

        // an exception in a message is logged and the frame goes on
        private static void Send(MonoBehaviour b, MethodInfo method, object[] args) {
            if (method == null) {
                return;
            }
            try {
                object result = method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (method.Name == "Start" && result is IEnumerator routine) {
                    StartCoroutine(b, routine);
                }
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }

        // FixedUpdate, Update or LateUpdate of every started, enabled behaviour on an active object
        private static void Pass(Func<Messages, MethodInfo> message) {
            foreach (MonoBehaviour b in _behaviours.ToArray()) {
                if (b._started && b.isActiveAndEnabled) {
                    Send(b, message(MessagesOf(b)), null);
                }
            }
        }

        // the object became active in the hierarchy: Awake (once) and OnEnable for it and its
        // active children
        internal static void Activate(GameObject go) {
            if (_suspended > 0) {
                return;
            }
            List<GameObject> objects = new List<GameObject>();
            CollectActive(go._transform, objects);
            foreach (GameObject o in objects) {
                foreach (Component c in o._components.ToArray()) {
                    if (c is MonoBehaviour b && !b._destroyed && o.activeInHierarchy) {
                        AwakeAndEnable(b);
                    }
                }
            }
        }

        // the object, then depth first its children that are active themselves
        private static void CollectActive(Transform t, List<GameObject> objects) {
            objects.Add(t._gameObject);
            foreach (Transform child in t._children) {
                if (child._gameObject._activeSelf) {
                    CollectActive(child, objects);
                }
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour b) {
            if (_suspended > 0) {
                return;
            }
            if (!b._awoken) {
                b._awoken = true;
                Send(b, MessagesOf(b).Awake, null);
            }
            if (b.isActiveAndEnabled) {
                Enable(b);
            }
        }

        // the object stopped being active in the hierarchy: OnDisable for it and its children that
        // were, and their coroutines stop
        internal static void Deactivate(GameObject go) {
            List<GameObject> objects = new List<GameObject>();
            CollectActive(go._transform, objects);
            foreach (GameObject o in objects) {
                foreach (Component c in o._components.ToArray()) {
                    if (c is MonoBehaviour b) {
                        Disable(b);
                        StopCoroutines(b);
                    }
                }
            }
        }

        internal static void Enable(MonoBehaviour b) {
            if (!b._live) {
                b._live = true;
                Send(b, MessagesOf(b).OnEnable, null);
            }
        }

        internal static void Disable(MonoBehaviour b) {
            if (b._live) {
                b._live = false;
                Send(b, MessagesOf(b).OnDisable, null);
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (!owner._gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name +
                    "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void StopCoroutines(MonoBehaviour owner) {
            foreach (Coroutine co in _coroutines) {
                if (ReferenceEquals(co._owner, owner)) {
                    co._done = true;
                }
            }
        }

        // runs the coroutine to its next yield and notes what it waits for
        private static void Advance(Coroutine co) {
            co._waitFor = null;
            while (!co._done) {
                if (co._stack.Count == 0) {
                    co._done = true;
                    // a routine waiting on this one goes on in the same frame
                    foreach (Coroutine waiting in _coroutines.ToArray()) {
                        if (waiting._waitFor == co && !waiting._done) {
                            Advance(waiting);
                        }
                    }
                    return;
                }
                IEnumerator top = co._stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    co._done = true;
                    return;
                }
                if (co._done) {
                    return;
                }
                if (!moved) {
                    // a nested routine ended: the one that yielded it goes on
                    co._stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested) {
                    co._stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other) {
                    co._waitFor = other;
                    return;
                }
                // null, WWW (finished at once) or anything else: the next frame
                co._resumeFrame = Time.frameCount + 1;
                co._resumeTime = yielded is WaitForSeconds wait ? Time.time + wait._seconds : float.MinValue;
                return;
            }
        }

        private static void RunCoroutines() {
            foreach (Coroutine co in _coroutines.ToArray()) {
                if (co._done) {
                    continue;
                }
                if (co._waitFor != null) {
                    if (!co._waitFor._done) {
                        continue;
                    }
                } else if (Time.frameCount < co._resumeFrame || Time.time < co._resumeTime) {
                    continue;
                }
                Advance(co);
            }
            _coroutines.RemoveAll(co => co._done);
        }

        #endregion

        #region Destroy

        internal static void Destroy(Object obj) {
            if (Object.IsNull(obj) || obj._destroyPending) {
                return;
            }
            obj._destroyPending = true;
            _pendingDestroy.Add(obj);
        }

        private static void DestroyPending() {
            // OnDestroy may destroy more: those go in the same pass
            for (int i = 0; i < _pendingDestroy.Count; i++) {
                Object obj = _pendingDestroy[i];
                if (obj._destroyed) {
                    continue;
                }
                if (obj is GameObject go) {
                    DestroyGameObject(go);
                } else if (obj is Transform) {
                    obj._destroyPending = false;
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                } else if (obj is Component c) {
                    DestroyComponent(c);
                } else {
                    obj._destroyed = true;
                }
            }
            if (_pendingDestroy.Count > 0) {
                _pendingDestroy.Clear();
                Compact();
            }
        }

        // the object and all its children: OnDisable, OnDestroy, then gone
        private static void DestroyGameObject(GameObject go) {
            if (go.activeInHierarchy) {
                Deactivate(go);
            }
            List<GameObject> all = new List<GameObject>();
            CollectAll(go._transform, all);
            foreach (GameObject o in all) {
                foreach (Component c in o._components.ToArray()) {
                    if (c is MonoBehaviour b) {
                        StopCoroutines(b);
                        if (b._awoken && !b._destroyed) {
                            Send(b, MessagesOf(b).OnDestroy, null);
                        }
                    }
                }
            }
            foreach (GameObject o in all) {
                foreach (Component c in o._components) {
                    c._destroyed = true;
                }
                o._destroyed = true;
            }
            Transform t = go._transform;
            if (t._parent != null) {
                t._parent._children.Remove(t);
                t._parent = null;
            }
        }

        private static void CollectAll(Transform t, List<GameObject> objects) {
            objects.Add(t._gameObject);
            foreach (Transform child in t._children) {
                CollectAll(child, objects);
            }
        }

        private static void DestroyComponent(Component c) {
            if (c is MonoBehaviour b) {
                Disable(b);
                StopCoroutines(b);
                if (b._awoken) {
                    Send(b, MessagesOf(b).OnDestroy, null);
                }
            }
            c._gameObject._components.Remove(c);
            c._destroyed = true;
        }

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original) {
            if (Object.IsNull(original)) {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go) {
                return CloneHierarchy(go, new Dictionary<Object, Object>());
            }
            if (original is Component component) {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                CloneHierarchy(component._gameObject, map);
                return map[component];
            }
            Object copy = original.CloneAsset();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // the hierarchy with its components and their serialized fields; references into the
        // hierarchy point at the clones
        private static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map) {
            GameObject root;
            _suspended++;
            try {
                root = CloneObject(original, null, map);
                root.name = original.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map)) {
                    if (pair.Key is Component from) {
                        CopyComponent(from, (Component)pair.Value, map);
                    }
                }
                // the clone stands where the original stands in the world
                root._transform._localPosition = original._transform.position;
                root._transform._localRotation = original._transform.rotation;
            } finally {
                _suspended--;
            }
            if (root.activeInHierarchy) {
                Activate(root);
            }
            return root;
        }

        private static GameObject CloneObject(GameObject original, Transform parent, Dictionary<Object, Object> map) {
            GameObject go = new GameObject(original.name);
            go._activeSelf = original._activeSelf;
            go.tag = original.tag;
            go.layer = original.layer;
            if (original._transform is RectTransform) {
                go.AddComponent(typeof(RectTransform));
            }
            if (parent != null) {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            map[original] = go;
            foreach (Component c in original._components) {
                if (c._destroyed) {
                    continue;
                }
                map[c] = c is Transform ? go._transform : go.AddComponentOnly(c.GetType());
            }
            foreach (Transform child in original._transform._children) {
                CloneObject(child._gameObject, go._transform, map);
            }
            return go;
        }

        private static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map) {
            if (from is Behaviour b) {
                ((Behaviour)to)._enabled = b._enabled;
            }
            if (from is Transform t) {
                Transform copy = (Transform)to;
                copy._localPosition = t._localPosition;
                copy._localRotation = t._localRotation;
                copy._localScale = t._localScale;
            }
            foreach (FieldInfo f in Serialization.Fields(from.GetType(), true)) {
                if (Serialization.IsSerializableType(f.FieldType, true)) {
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
                }
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth) {
            if (value == null) {
                return null;
            }
            if (value is Object o) {
                Object clone;
                return map.TryGetValue(o, out clone) ? clone : o;
            }
            if (type.IsArray) {
                Array from = (Array)value;
                Type element = type.GetElementType();
                Array to = Array.CreateInstance(element, from.Length);
                for (int i = 0; i < from.Length; i++) {
                    to.SetValue(CopyValue(from.GetValue(i), element, map, depth + 1), i);
                }
                return to;
            }
            if (Serialization.IsList(type)) {
                Type element = type.GetGenericArguments()[0];
                IList to = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) {
                    to.Add(CopyValue(item, element, map, depth + 1));
                }
                return to;
            }
            if (type.IsValueType || type == typeof(string)) {
                return value;
            }
            // a plain [Serializable] class: a new one, as the engine's serializer makes
            if (depth > MaxCopyDepth) {
                return null;
            }
            object copy = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in Serialization.Fields(type, false)) {
                if (Serialization.IsSerializableType(f.FieldType, true)) {
                    f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
                }
            }
            return copy;
        }

        #endregion

        #region Scene builder

        // every serialized field still null gets what a scene would give it
        private static void Fill(object target, Type type, GameObject owner, List<Type> chain, int depth) {
            foreach (FieldInfo f in Serialization.Fields(type, false)) {
                if (f.FieldType.IsValueType || f.GetValue(target) != null) {
                    continue;
                }
                object value = Blank(f.FieldType, f.Name, owner, chain, depth);
                if (value != null) {
                    f.SetValue(target, value);
                }
            }
        }

        private static object Blank(Type type, string name, GameObject owner, List<Type> chain, int depth) {
            if (type == typeof(string)) {
                return string.Empty;
            }
            if (type.IsArray) {
                return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
            }
            if (Serialization.IsList(type)) {
                return Activator.CreateInstance(type);
            }
            if (type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type)) {
                return null;
            }
            // A GameObject field left null gets a new child object named after the field. In a
            // Unity scene, an unassigned object reference stays null.
            if (type == typeof(GameObject)) {
                return NewChild(owner, name);
            }
            // A component field left null likewise gets a new child carrying that component, where
            // Unity would leave the reference null. The child's own null fields are filled in
            // turn, one level deeper. The field is left null instead when its type is Component,
            // Behaviour or MonoBehaviour, when the type is already in the chain, or when depth has
            // reached MaxBuildDepth.
            if (typeof(Component).IsAssignableFrom(type)) {
                if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) ||
                    depth >= MaxBuildDepth || chain.Contains(type)) {
                    return null;
                }
                GameObject child = NewChild(owner, name);
                Component component = child.AddComponent(type);
                chain.Add(type);
                foreach (Component c in child._components.ToArray()) {
                    Fill(c, c.GetType(), child, chain, depth + 1);
                }
                chain.RemoveAt(chain.Count - 1);
                return component;
            }
            // Any other engine object type gets a new instance named after the field, where Unity
            // leaves the field null. This needs a parameterless constructor; without one the field
            // stays null.
            if (typeof(Object).IsAssignableFrom(type)) {
                if (type == typeof(Object)) {
                    return null;
                }
                try {
                    Object blank = (Object)Activator.CreateInstance(type, true);
                    blank.name = name;
                    return blank;
                } catch (MissingMethodException) {
                    return null;
                }
            }
            if (!type.IsValueType && Serialization.IsSerializableType(type, false) && !chain.Contains(type)) {
                object plain = Activator.CreateInstance(type, true);
                chain.Add(type);
                Fill(plain, type, owner, chain, depth);
                chain.RemoveAt(chain.Count - 1);
                return plain;
            }
            return null;
        }

        private static GameObject NewChild(GameObject owner, string name) {
            GameObject child = new GameObject(name);
            child._transform._parent = owner._transform;
            owner._transform._children.Add(child._transform);
            return child;
        }

        #endregion
    }

    // the engine serializer's rules, shared by Instantiate, the scene builder and JsonUtility
    internal static class Serialization {
        private static readonly Dictionary<Type, List<FieldInfo>> _unityFields = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Dictionary<Type, List<FieldInfo>> _allFields = new Dictionary<Type, List<FieldInfo>>();

        // public or [SerializeField], not static, const, readonly, [NonSerialized] or a delegate;
        // with allOfStandIns, every such field of the engine's own component classes (their state
        // is serialized natively), bases first, down to the engine's base classes
        internal static List<FieldInfo> Fields(Type type, bool allOfStandIns) {
            Dictionary<Type, List<FieldInfo>> cache = allOfStandIns ? _allFields : _unityFields;
            List<FieldInfo> fields;
            lock (cache) {
                if (cache.TryGetValue(type, out fields)) {
                    return fields;
                }
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType) {
                chain.Insert(0, t);
            }
            fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                BindingFlags.DeclaredOnly;
            foreach (Type t in chain) {
                foreach (FieldInfo f in t.GetFields(flags)) {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) ||
                        typeof(Delegate).IsAssignableFrom(f.FieldType)) {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || (allOfStandIns && IsStandIn(t))) {
                        fields.Add(f);
                    }
                }
            }
            lock (cache) {
                cache[type] = fields;
            }
            return fields;
        }

        private static bool IsEngineBase(Type t) {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
                t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        private static bool IsStandIn(Type t) {
            return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine."));
        }

        // the runtime's own types ([Serializable] or not) are not the engine's to serialize
        private static bool IsSystem(Type t) {
            return t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));
        }

        internal static bool IsList(Type t) {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        // a type the serializer keeps: primitive, enum, string, struct, [Serializable] class of the
        // game, a reference to an engine object (when objects), or a one-dimensional array or List
        // of those
        internal static bool IsSerializableType(Type t, bool objects) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t)) {
                return false;
            }
            if (typeof(Object).IsAssignableFrom(t)) {
                return objects;
            }
            if (t.IsArray || IsList(t)) {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                if (t.IsArray && t.GetArrayRank() != 1) {
                    return false;
                }
                return !element.IsArray && !IsList(element) && IsSerializableType(element, objects);
            }
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || IsSystem(t)) {
                return false;
            }
            if (t.IsValueType) {
                return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
    }
}
