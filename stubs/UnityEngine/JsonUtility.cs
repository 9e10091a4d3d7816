// Stand-in for the Unity engine (UnityEngine.JsonUtility): not the engine; the engine serializer's
// field rules handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {
    public static class JsonUtility {
        private static readonly JsonSerializerSettings _writing = new JsonSerializerSettings {
            ContractResolver = new FieldsResolver(true)
        };
        private static readonly JsonSerializerSettings _reading = new JsonSerializerSettings {
            ContractResolver = new FieldsResolver(false)
        };

        // a null string is written "", a null list or array [], a null [Serializable] object as a
        // new one; enums as numbers
        public static string ToJson(object obj) {
            if (obj == null) {
                return string.Empty;
            }
            return JsonConvert.SerializeObject(obj, _writing);
        }

        // only the fields in the JSON change; lists and arrays are replaced, objects filled in place
        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            // Unlike Unity, which returns without changing anything when the JSON is null or
            // empty, this stub hands such a string straight to Newtonsoft.Json's PopulateObject,
            // which throws instead.
            JsonConvert.PopulateObject(json, objectToOverwrite, _reading);
        }

        // public and [SerializeField] fields (inherited too) of serializable types, no properties
        private sealed class FieldsResolver : DefaultContractResolver {
            private readonly bool _writing;

            internal FieldsResolver(bool writing) {
                _writing = writing;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType) {
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (FieldInfo f in Serialization.Fields(objectType, false)) {
                    if (Serialization.IsSerializableType(f.FieldType, false)) {
                        members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                Type type = ((FieldInfo)member).FieldType;
                property.Readable = true;
                property.Writable = true;
                if (type.IsArray || Serialization.IsList(type)) {
                    property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                }
                if (_writing) {
                    property.ValueProvider = new NullAsEmpty(property.ValueProvider, type);
                }
                return property;
            }
        }

        private sealed class NullAsEmpty : IValueProvider {
            private readonly IValueProvider _inner;
            private readonly Type _type;

            internal NullAsEmpty(IValueProvider inner, Type type) {
                _inner = inner;
                _type = type;
            }

            public void SetValue(object target, object value) {
                _inner.SetValue(target, value);
            }

            public object GetValue(object target) {
                object value = _inner.GetValue(target);
                if (value != null) {
                    return value;
                }
                if (_type == typeof(string)) {
                    return string.Empty;
                }
                if (_type.IsArray) {
                    return Array.CreateInstance(_type.GetElementType(), 0);
                }
                return Activator.CreateInstance(_type, true);
            }
        }
    }
}
