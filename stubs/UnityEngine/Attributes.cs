// Stand-in for the Unity engine (UnityEngine.SerializeField, HideInInspector, ExecuteInEditMode,
// RequireComponent): not the engine; SerializeField counts for Instantiate, the scene builder and
// JsonUtility, RequireComponent for AddComponent.
using System;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute {
        internal readonly Type _type;

        public RequireComponent(Type requiredComponent) {
            _type = requiredComponent;
        }
    }
}
