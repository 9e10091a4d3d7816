// Stand-in for the Unity engine (UnityEngine.Application): not the engine; the data folder comes from
// GAME_DATA_DIR (else ~/.local/share/Game), URLs and Quit go to the log.
using System;
using System.IO;

namespace UnityEngine {
    public static class Application {
        private static int _targetFrameRate = -1;

        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path)) {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                        ".local", "share", "Game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int targetFrameRate {
            get { return _targetFrameRate; }
            set { _targetFrameRate = value; }
        }

        // the engine's default identifier of a project
        public static string bundleIdentifier {
            get { return "com.Company.ProductName"; }
        }

        public static void OpenURL(string url) {
            Debug.Log("OpenURL: " + url);
        }

        // the host reads Engine.QuitRequested
        public static void Quit() {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }
}
