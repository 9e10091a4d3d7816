// Stand-in for the Unity engine (UnityEngine.Camera, Light, Renderer, Material, Texture,
// Texture2D, RenderTexture, Graphics, Sprite, Gizmos, Canvas, CanvasGroup, ...): not the engine;
// nothing is drawn. Cameras project with a plain pinhole model, textures hold blank pixels, and
// Texture2D.EncodeToPNG writes those pixels as a real PNG file.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
    public enum LightShadows {
        None = 0,
        Hard = 1
    }

    public enum TextureFormat {
        RGB24 = 3
    }

    // only passed on from one texture to another: no format is named
    public enum RenderTextureFormat {
    }

    public enum FilterMode {
        Bilinear = 1
    }

    public class Camera : Behaviour {
        private float _fieldOfView = 60f;
        private RenderTexture _targetTexture;

        // the vertical field of view, in degrees
        public float fieldOfView {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public RenderTexture targetTexture {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        // draws nothing
        public void Render() {
        }

        /// <summary>
        /// The ray starts at the camera's position, whereas Unity starts it on the camera's near
        /// clip plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) {
            return new Ray(transform.position, transform.rotation * ViewDirection(position));
        }

        // position.z is the distance in front of the camera, along its forward axis
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return transform.position + transform.rotation * (ViewDirection(position) * position.z);
        }

        // z of the result is the distance in front of the camera
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (local.z == 0f) {
                return new Vector3(PixelWidth * 0.5f, PixelHeight * 0.5f, 0f);
            }
            float tan = HalfHeightTan();
            float aspect = PixelWidth / PixelHeight;
            float nx = local.x / (local.z * tan * aspect);
            float ny = local.y / (local.z * tan);
            return new Vector3((nx + 1f) * 0.5f * PixelWidth, (ny + 1f) * 0.5f * PixelHeight, local.z);
        }

        /// <summary>
        /// Always the screen's size, even with a target texture set, where Unity would use the
        /// texture's size.
        /// </summary>
        private float PixelWidth { get { return Math.Max(1, Screen.width); } }
        private float PixelHeight { get { return Math.Max(1, Screen.height); } }

        private float HalfHeightTan() {
            return (float)Math.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        // in camera space, with z = 1
        private Vector3 ViewDirection(Vector3 screen) {
            float tan = HalfHeightTan();
            float aspect = PixelWidth / PixelHeight;
            float nx = screen.x / PixelWidth * 2f - 1f;
            float ny = screen.y / PixelHeight * 2f - 1f;
            return new Vector3(nx * tan * aspect, ny * tan, 1f);
        }
    }

    public class Light : Behaviour {
        private LightShadows _shadows;

        public LightShadows shadows {
            get { return _shadows; }
            set { _shadows = value; }
        }
    }

    public class Material : Object {
        private Vector2 _mainTextureOffset;

        internal Material() {
        }

        /// <summary>
        /// Only the texture offset is copied, unlike Unity, which copies every property of the
        /// source material.
        /// </summary>
        public Material(Material source) {
            if (source != null) {
                _mainTextureOffset = source._mainTextureOffset;
            }
        }

        public Vector2 mainTextureOffset {
            get { return _mainTextureOffset; }
            set { _mainTextureOffset = value; }
        }

        // nothing is drawn, so a property's value goes nowhere
        public void SetColor(string name, Color value) {
        }

        public void SetTexture(string name, Texture value) {
        }

        public void SetVector(string name, Vector4 value) {
        }
    }

    public class Renderer : Component {
        private bool _enabled = true;
        private Material _sharedMaterial;
        private bool _instanced;

        public bool enabled {
            get { return _enabled; }
            set { _enabled = value; }
        }

        // the material shared with other renderers (a blank one until set)
        public Material sharedMaterial {
            // With none set this gives a new blank material, where Unity gives null.
            get {
                if (_sharedMaterial == null) {
                    _sharedMaterial = new Material();
                }
                return _sharedMaterial;
            }
            set {
                _sharedMaterial = value;
                _instanced = false;
            }
        }

        // this renderer's own copy of its material, made on first access
        public Material material {
            get {
                if (!_instanced) {
                    _sharedMaterial = new Material(sharedMaterial);
                    _instanced = true;
                }
                return _sharedMaterial;
            }
            set {
                _sharedMaterial = value;
                _instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer {
    }

    public class SkinnedMeshRenderer : Renderer {
        // there is no mesh to deform
        public void SetBlendShapeWeight(int index, float value) {
        }
    }

    public class TrailRenderer : Renderer {
    }

    public class Texture : Object {
        internal Texture() {
        }
    }

    public class Texture2D : Texture {
        private int _width;
        private int _height;

        // a blank placeholder, as the scene builder makes
        internal Texture2D() : this(2, 2, TextureFormat.RGB24, false) {
        }

        /// <summary>
        /// The format and mipmap flag are ignored and no pixel data is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
            _width = width;
            _height = height;
        }

        public int width { get { return _width; } }
        public int height { get { return _height; } }

        // nothing was drawn, so the pixels stay blank
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) {
        }

        public void Apply() {
        }

        // the (blank, black) pixels as an RGB PNG file
        public byte[] EncodeToPNG() {
            using (MemoryStream png = new MemoryStream()) {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                byte[] header = new byte[13];
                WriteBigEndian(header, 0, (uint)_width);
                WriteBigEndian(header, 4, (uint)_height);
                header[8] = 8; // bits per channel
                header[9] = 2; // RGB
                WriteChunk(png, "IHDR", header);
                using (MemoryStream data = new MemoryStream()) {
                    using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true)) {
                        // each row: filter type 0, then 3 bytes a pixel
                        byte[] row = new byte[1 + _width * 3];
                        for (int y = 0; y < _height; y++) {
                            zlib.Write(row, 0, row.Length);
                        }
                    }
                    WriteChunk(png, "IDAT", data.ToArray());
                }
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void WriteChunk(Stream stream, string type, byte[] data) {
            byte[] bytes = new byte[12 + data.Length];
            WriteBigEndian(bytes, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) {
                bytes[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, bytes, 8, data.Length);
            WriteBigEndian(bytes, 8 + data.Length, Crc32(bytes, 4, 4 + data.Length));
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteBigEndian(byte[] bytes, int offset, uint value) {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        // the CRC-32 of PNG chunks (reflected polynomial 0xEDB88320)
        private static uint Crc32(byte[] bytes, int offset, int count) {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++) {
                crc ^= bytes[i];
                for (int k = 0; k < 8; k++) {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }

    public class RenderTexture : Texture {
        private static RenderTexture _active;

        private int _width;
        private int _height;
        private RenderTextureFormat _format;
        private FilterMode _filterMode;

        // a blank placeholder, as the scene builder makes
        internal RenderTexture() : this(256, 256, 24) {
        }

        /// <summary>
        /// The depth is ignored and the format stays at the enum's default value.
        /// </summary>
        public RenderTexture(int width, int height, int depth) {
            _width = width;
            _height = height;
        }

        // the render texture that ReadPixels reads from
        public static RenderTexture active {
            get { return _active; }
            set { _active = value; }
        }

        public int width { get { return _width; } }
        public int height { get { return _height; } }
        public RenderTextureFormat format { get { return _format; } }

        public FilterMode filterMode {
            get { return _filterMode; }
            set { _filterMode = value; }
        }

        /// <summary>
        /// Each call makes a new texture, where Unity hands out pooled ones.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) {
            RenderTexture texture = new RenderTexture(width, height, depthBuffer);
            texture._format = format;
            return texture;
        }

        /// <summary>
        /// Releasing does nothing here, unlike Unity, which returns the texture to its pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) {
        }

        public void DiscardContents() {
        }
    }

    // draws nothing
    public static class Graphics {
        public static void Blit(Texture source, RenderTexture dest) {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) {
        }
    }

    public class Sprite : Object {
        internal Sprite() {
        }
    }

    // draws nothing
    public static class Gizmos {
        private static Color _color = Color.white;

        public static Color color {
            get { return _color; }
            set { _color = value; }
        }

        public static void DrawSphere(Vector3 center, float radius) {
        }
    }

    public class Canvas : Behaviour {
        private Camera _worldCamera;

        public Camera worldCamera {
            get { return _worldCamera; }
            set { _worldCamera = value; }
        }
    }

    public class CanvasGroup : Behaviour {
        private float _alpha = 1f;

        public float alpha {
            get { return _alpha; }
            set { _alpha = value; }
        }
    }
}
