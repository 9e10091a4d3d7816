// Stand-in for the Adobe Mobile Services plug-in for Unity (com.adobe.mobile.ADBMobile): not the
// service and no network; every call writes what it would track to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adobe.mobile {
    public static class ADBMobile {
        public static void SetContext() {
            Debug.Log("ADBMobile: set context");
        }

        public static void SetDebugLogging(bool enabled) {
            Debug.Log("ADBMobile: debug logging " + (enabled ? "on" : "off"));
        }

        public static void CollectLifecycleData() {
            Debug.Log("ADBMobile: collect lifecycle data");
        }

        public static void PauseCollectingLifecycleData() {
            Debug.Log("ADBMobile: pause collecting lifecycle data");
        }

        public static void TrackState(string state, Dictionary<string, object> cdata) {
            Debug.Log("ADBMobile: state " + state + Format(cdata));
        }

        public static void TrackAction(string action, Dictionary<string, object> cdata) {
            Debug.Log("ADBMobile: action " + action + Format(cdata));
        }

        private static string Format(Dictionary<string, object> cdata) {
            if (cdata == null) {
                return string.Empty;
            }
            return " {" + string.Join(", ", cdata.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
