// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): not the engine; text assets are
// read from the Resources folder next to the binaries, other assets are blanks (no art here).
using System;
using System.IO;

namespace UnityEngine {
    public static class Resources {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes" };

        // a TextAsset from Resources/<path>.json, .txt or .bytes (null if none); any other type blank
        public static T Load<T>(string path) where T : Object {
            if (typeof(T) == typeof(TextAsset)) {
                foreach (string extension in TextExtensions) {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                    if (File.Exists(file)) {
                        TextAsset asset = new TextAsset(File.ReadAllText(file));
                        asset.name = Path.GetFileName(path);
                        return (T)(Object)asset;
                    }
                }
                return null;
            }
            T blank = (T)Activator.CreateInstance(typeof(T), true);
            blank.name = Path.GetFileName(path);
            return blank;
        }

        public static void UnloadUnusedAssets() {
        }
    }

    public class TextAsset : Object {
        private readonly string _text;

        public TextAsset() : this(string.Empty) {
        }

        internal TextAsset(string text) {
            _text = text;
        }

        public string text {
            get { return _text; }
        }
    }
}
