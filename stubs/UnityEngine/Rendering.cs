// Stand-in for Unity's rendering types: Screen, Camera, renderers, materials, GL, textures, sprites, GUI, sound and effects (the engine is not available here; nothing is drawn or played).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }

    /// <summary>An orthographic camera: world and screen map through its position, orthographicSize and the screen size.</summary>
    public partial class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        public static Camera main => Engine.FindObjects<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float UnitsPerPixel => orthographicSize * 2f / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (s.x - Screen.width / 2f) * UnitsPerPixel, c.y + (s.y - Screen.height / 2f) * UnitsPerPixel, c.z + s.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        /// <summary>A ray from the near plane along +z through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), Vector3.forward);
    }

    public partial class Renderer : Component
    {
        Material mMaterial;
        [NonSerialized] bool mOwnMaterial;

        public bool enabled { get; set; } = true;

        /// <summary>Reading it gives this renderer its own copy of the material, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!mOwnMaterial)
                {
                    mMaterial = mMaterial == null ? new Material((Shader)null) : new Material(mMaterial);
                    mOwnMaterial = true;
                }
                return mMaterial;
            }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's local bounds placed by the transform's world position and lossy scale.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Bounds local = sprite.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public partial class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Nothing is drawn: a material only has a shader and a name.</summary>
    public partial class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
        }

        public Shader shader { get; set; }

        public void SetInt(string name, int value) { }
        public void SetFloat(string name, float value) { }
        public bool SetPass(int pass) => true;
    }

    /// <summary>Immediate-mode drawing: does nothing.</summary>
    public static partial class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public enum TextureFormat { RGBA32 = 4, BGRA32 = 14 }

    public partial class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A real pixel array (row 0 at the bottom, as in Unity), allocated on first use.</summary>
    public partial class Texture2D : Texture
    {
        Color[] mPixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        Color[] Pixels => mPixels ?? (mPixels = new Color[width * height]);

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                Pixels[y * width + x] = c;
            }
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, Pixels, Pixels.Length);
        }

        public void Apply() { }

        /// <summary>PNG bytes through the BigGustave encoder (PNG rows run top-down).</summary>
        public byte[] EncodeToPNG()
        {
            BigGustave.PngBuilder png = BigGustave.PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = Pixels[y * width + x];
                    png.SetPixel(new BigGustave.Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
                }
            }
            using (MemoryStream ms = new MemoryStream())
            {
                png.Save(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Reads a PNG file (used by Resources for art that exists on disk).</summary>
        internal static Texture2D FromPngFile(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                BigGustave.Png png = BigGustave.Png.Open(fs);
                Texture2D tex = new Texture2D(png.Width, png.Height);
                for (int y = 0; y < png.Height; y++)
                {
                    for (int x = 0; x < png.Width; x++)
                    {
                        BigGustave.Pixel p = png.GetPixel(x, png.Height - 1 - y);
                        tex.Pixels[y * png.Width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
                }
                return tex;
            }
        }
    }

    public partial class Sprite : Object
    {
        Vector2 mPivot;
        float mPixelsPerUnit;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>The pivot is given as a fraction of the rect (0.5, 0.5 = centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                mPivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                mPixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : "",
            };
        }

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 center = new Vector3((rect.width / 2f - mPivot.x) / mPixelsPerUnit, (rect.height / 2f - mPivot.y) / mPixelsPerUnit, 0);
                return new Bounds(center, new Vector3(rect.width / mPixelsPerUnit, rect.height / mPixelsPerUnit, 0.2f));
            }
        }
    }

    /// <summary>Nothing is drawn, so a screenshot is a blank screen-sized PNG, written relative to ProjectRoot.</summary>
    public static partial class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            Texture2D screen = new Texture2D(Screen.width, Screen.height);
            File.WriteAllBytes(Path.Combine(EngineHost.ProjectRoot, filename), screen.EncodeToPNG());
        }
    }

    /// <summary>Legacy GUI: GUI.Button is true when this frame's pointer click landed in its rect (GUI y runs top-down).</summary>
    public static partial class GUI
    {
        public static bool Button(Rect position, string text)
        {
            if (!Input.sUp)
            {
                return false;
            }
            Vector3 m = Input.sMousePosition;
            return position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }

    public partial class GUITexture : Behaviour
    {
        public Rect GetScreenRect() => new Rect(0, 0, 0, 0);
    }

    /// <summary>Legacy animation: plays nothing.</summary>
    public partial class Animation : Behaviour
    {
        public bool Play() => true;
        public void Stop() { }
    }

    public partial class ParticleSystem : Component
    {
        public void Play(bool withChildren) { }
        public void Stop(bool withChildren) { }
    }

    public partial class AudioClip : Object { }

    /// <summary>Keeps its state; plays nothing.</summary>
    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, OneMinusDstColor = 4 }
    public enum CullMode { Off = 0 }
    public enum CompareFunction { Always = 8 }
}
