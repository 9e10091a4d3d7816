// Stand-in for the Unity engine (UnityEngine.WWW): not the engine; file:// URLs are read at once (the
// texture has the PNG's size, pixels blank), any other URL fails as with no network.
using System.IO;

namespace UnityEngine {
    public class WWW {
        private readonly string _error;
        private readonly Texture2D _texture;

        public WWW(string url) {
            const string fileScheme = "file://";
            if (url == null || !url.StartsWith(fileScheme)) {
                _error = "no network";
                return;
            }
            string path = url.Substring(fileScheme.Length);
            if (!File.Exists(path)) {
                _error = "Couldn't open file " + path;
                return;
            }
            int width;
            int height;
            if (!PngSize(File.ReadAllBytes(path), out width, out height)) {
                width = 1;
                height = 1;
            }
            _texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        }

        public string error {
            get { return _error; }
        }

        public Texture2D texture {
            get { return _texture; }
        }

        // width and height from the IHDR chunk that follows the 8-byte signature
        private static bool PngSize(byte[] bytes, out int width, out int height) {
            width = 0;
            height = 0;
            if (bytes.Length < 24 || bytes[0] != 0x89 || bytes[1] != (byte)'P' || bytes[12] != (byte)'I' ||
                bytes[13] != (byte)'H' || bytes[14] != (byte)'D' || bytes[15] != (byte)'R') {
                return false;
            }
            width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
            height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
            return width > 0 && height > 0;
        }
    }
}
