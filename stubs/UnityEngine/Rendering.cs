// Stand-in for Unity's rendering and drawing, written from the callers in src/ and not from
// Unity's source. Nothing is rendered: a camera's image is its background colour, Graphics.Blit
// copies pixels (a material's shader is not run, its values are only kept), renderers hold their
// values, and Gizmos record what is drawn in EngineHost.Drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 }

    public enum TextureFormat { RGBA32 }

    public struct RenderTextureDescriptor
    {
        public int width;
        public int height;
    }

    public class Texture : Object
    {
        private Color[] _pixels;

        public int width { get; protected set; }
        public int height { get; protected set; }

        internal Color[] Pixels => _pixels ?? (_pixels = new Color[width * height]);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// The depth and format arguments are ignored and not kept, whereas Unity stores them on
        /// the texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public RenderTexture(RenderTextureDescriptor descriptor) : this(descriptor.width, descriptor.height, 0, RenderTextureFormat.ARGB32)
        {
        }

        public RenderTextureDescriptor descriptor => new RenderTextureDescriptor { width = width, height = height };

        /// <summary>
        /// Does nothing, so the pixels stay readable after release, whereas Unity frees the
        /// texture's memory and its contents are lost.
        /// </summary>
        public void Release()
        {
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Indexes the pixel array directly, so a coordinate outside the texture throws or reads a
        /// neighbouring row, whereas Unity clamps or repeats it by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixels[y * width + x];

        public void SetPixel(int x, int y, Color color) => Pixels[y * width + x] = color;

        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, RenderTexture.active.Pixels[((int)source.y + y) * RenderTexture.active.width + (int)source.x + x]);
            }
        }

        /// <summary>
        /// Empty, because pixels set here are seen at once by every reader, whereas Unity only
        /// uploads them to the GPU on Apply.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Texture3D : Texture
    {
        /// <summary>
        /// The depth is dropped and only width by height pixels exist, unlike Unity's Texture3D.
        /// </summary>
        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        /// <summary>
        /// Always gives a new shader, whereas Unity gives null when no shader of that name is
        /// found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
                _ids[name] = id = _ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _values;

        public Material(Shader shader)
        {
            this.shader = shader;
            _values = new Dictionary<string, object>();
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            _values = new Dictionary<string, object>(source._values);
        }

        public Shader shader { get; set; }

        internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };

        private T Get<T>(string name) => _values.TryGetValue(name, out object value) ? (T)value : default;

        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(name);
        public void SetColor(string name, Color value) => _values[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetMatrix(string name, Matrix4x4 value) => _values[name] = value;
        public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(name);
        public void SetTexture(string name, Texture value) => _values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> Values = new Dictionary<int, object>();

        private T Get<T>(int id) => Values.TryGetValue(id, out object value) ? (T)value : default;

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => Values[nameID] = value;
        public Vector4 GetVector(string name) => Get<Vector4>(Shader.PropertyToID(name));
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Values[nameID] = value;
        public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies the source's pixels into the destination, scaled by nearest pixel; a null
        /// destination is the screen, which keeps nothing.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat = null)
        {
            if (dest == null || source == null)
                return;
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                    dest.Pixels[y * dest.width + x] = source.Pixels[y * source.height / dest.height * source.width + x * source.width / dest.width];
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public Color backgroundColor = Color.black;

        public Matrix4x4 cameraToWorldMatrix => Matrix4x4.TR(transform.position, transform.rotation);

        /// <summary>
        /// The image is the background colour; it goes through OnRenderImage of the camera's
        /// enabled scripts where they have one, else straight to the target.
        /// </summary>
        public void Render()
        {
            RenderTexture image = new RenderTexture(targetTexture ? targetTexture.width : Screen.width, targetTexture ? targetTexture.height : Screen.height, 24, RenderTextureFormat.ARGB32);
            for (int i = 0; i < image.Pixels.Length; i++)
                image.Pixels[i] = backgroundColor;
            bool handled = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                if (mb.isActiveAndEnabled)
                    handled |= EngineHost.Send(mb, "OnRenderImage", image, targetTexture);
            }
            if (!handled)
                Graphics.Blit(image, targetTexture);
        }
    }

    public class Renderer : Component
    {
        private Dictionary<int, object> _propertyBlock = new Dictionary<int, object>();

        public bool enabled = true;
        public Bounds bounds;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.Values = new Dictionary<int, object>(_propertyBlock);

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _propertyBlock = new Dictionary<int, object>(properties.Values);
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public static class SortingLayer
    {
        public static int NameToID(string name) => name == "Default" ? 0 : Animator.StringToHash(name);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            EngineHost.Drawn.Add(new Drawing { Kind = "Line", From = from, To = to, Color = color });
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            EngineHost.Drawn.Add(new Drawing { Kind = "WireSphere", From = center, Radius = radius, Color = color });
        }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public class GUIContent
    {
    }
}
