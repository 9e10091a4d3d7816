// Stand-in for the Unity engine (UnityEngine.AndroidJavaClass, AndroidJavaObject): not the engine;
// no Java here: a call chain ending in "android_id" answers an id of this machine, anything else
// gives a further chain object or the default value.
using System;
using System.IO;

namespace UnityEngine {
    public class AndroidJavaObject : IDisposable {
        internal AndroidJavaObject() {
        }

        public T Call<T>(string methodName, params object[] args) {
            return Answer<T>();
        }

        public T Get<T>(string fieldName) {
            return Answer<T>();
        }

        public void Dispose() {
        }

        internal static T Answer<T>() {
            if (typeof(T) == typeof(AndroidJavaObject)) {
                return (T)(object)new AndroidJavaObject();
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) {
        }

        public T CallStatic<T>(string methodName, params object[] args) {
            if (typeof(T) == typeof(string) && Array.IndexOf(args, "android_id") >= 0) {
                return (T)(object)DeviceId();
            }
            return Answer<T>();
        }

        public T GetStatic<T>(string fieldName) {
            return Answer<T>();
        }

        private static string DeviceId() {
            const string machineId = "/etc/machine-id";
            if (File.Exists(machineId)) {
                string id = File.ReadAllText(machineId).Trim();
                if (id.Length > 0) {
                    return id;
                }
            }
            return Environment.MachineName;
        }
    }
}
