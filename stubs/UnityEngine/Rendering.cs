// Stand-in for the Unity engine's renderer-side types (UnityEngine.Shader, Material, Texture2D,
// ImageConversion, Sprite, Font, Mesh, BoneWeight, Renderer, MeshRenderer, SkinnedMeshRenderer,
// TrailRenderer, Camera, Canvas, Animator, ParticleSystem, UnityEngine.Rendering and
// UnityEngine.UI). Nothing is drawn: these objects only hold what src/ gives them. Every shader
// that is asked for exists, as it does in the host game, and has every property.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderMode { ScreenSpaceOverlay }
    public enum TextAnchor { UpperCenter }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width, height;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }

        /// <summary>
        /// Each channel is cut toward zero and not clamped first, unlike Unity's conversion, which
        /// clamps to 0..1 and rounds. For example, r = 0.999 gives 254 here but 255 in Unity, and
        /// values outside 0..1 overflow the byte.
        /// </summary>
        public void SetPixel(int x, int y, Color c) =>
            pixels[y * width + x] = new Color32((byte)(c.r * 255), (byte)(c.g * 255), (byte)(c.b * 255), (byte)(c.a * 255));

        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        internal void Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; }
    }

    public static class ImageConversion
    {
        /// <summary>Takes the size from a PNG's header; the pixels are not decoded.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only PNG is accepted, checked by bytes 1 to 3 of the signature. JPEG data, which
            // Unity's LoadImage also loads, gives false here. Width and height are then read as
            // big-endian ints at offsets 16 and 20.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            int Be(int o) => data[o] << 24 | data[o + 1] << 16 | data[o + 2] << 8 | data[o + 3];
            tex.Resize(Be(16), Be(20));
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Font : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader;
        public Texture mainTexture;
        public Color color;
        public bool doubleSidedGI;
        public int renderQueue;

        public Material(Shader shader) { this.shader = shader; }
        public bool HasProperty(string name) => shader != null;
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices, normals;
        public Vector2[] uv;
        public BoneWeight[] boneWeights;
        public Matrix4x4[] bindposes;
        public int[] triangles;
        public void RecalculateBounds() { }
        public void RecalculateTangents() { }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones;
        public Transform rootBone;
        public bool updateWhenOffscreen;
    }

    public class TrailRenderer : Renderer
    {
        public float time, minVertexDistance;
        public int numCapVertices;
        public AnimationCurve widthCurve;
        public Color startColor, endColor;
        public bool emitting = true;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        /// <summary>Perspective projection: x and y from 0 to 1 across the view, z the depth.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float w = h * Screen.width / Screen.height;
            return new Vector3(0.5f + 0.5f * l.x / (l.z * w), 0.5f + 0.5f * l.y / (l.z * h), l.z);
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class Animator : Behaviour
    {
        public bool applyRootMotion = true;
    }

    public class ParticleSystem : Component
    {
        public int timesPlayed;
        public void Play() { timesPlayed++; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => gameObject.ToRectTransform();
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public string text;
    }
}
