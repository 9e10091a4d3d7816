// Stand-in for the Unity engine (UnityEngine.SystemInfo): not the engine; this machine's OS.
using System.Runtime.InteropServices;

namespace UnityEngine {
    public static class SystemInfo {
        public static string operatingSystem {
            get { return RuntimeInformation.OSDescription; }
        }
    }
}
