// Stand-in for the Unity engine (not Unity itself): rendering, GUI and sound as data only; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds materials, renderers, GUI elements, cameras and audio sources as fields for tests to
    /// read back. Camera works out its screen and world conversions from the fixed screen size.
    /// </summary>
    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
    }

    public class Texture : Object { }

    public class Material : Object
    {
        [NonSerialized] Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Shader shader;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;

        public Material(Shader shader) { this.shader = shader; colors["_Color"] = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            colors = new Dictionary<string, Color>(source.colors);
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public bool HasProperty(string propertyName) { return colors.ContainsKey(propertyName); }
        public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.clear; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        [NonSerialized] bool instanced;

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (shared == null) shared = new Material((Shader)null);
                else if (!instanced) shared = new Material(shared);
                instanced = true;
                return shared;
            }
            set { shared = value; instanced = true; }
        }
        public Material sharedMaterial { get { return shared; } set { shared = value; } }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class GUIElement : Behaviour { }

    public class GUITexture : GUIElement
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture;
        public Rect pixelInset;

        /// <summary>The viewport position times the screen, plus the pixel inset.</summary>
        public Rect GetScreenRect()
        {
            Vector3 p = transform.position;
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
        }
        public bool HitTest(Vector3 screenPosition) { return enabled && gameObject.activeInHierarchy && GetScreenRect().Contains(screenPosition); }
    }

    public class GUIText : GUIElement
    {
        public string text = "";
        public Color color = Color.white;
        Material textMaterial;
        public Material material { get { return textMaterial ?? (textMaterial = new Material((Shader)null)); } set { textMaterial = value; } }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public float time;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Clear() { }
    }

    public class GUIStyle { public int fontSize; }
    public class GUISkin { public GUIStyle label = new GUIStyle(); }

    public static class GUI
    {
        internal static List<string> labels = new List<string>();
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();
        public static void Label(Rect position, string text) { labels.Add(text); }
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = Color.gray;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity = 0.01f;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }

    public class Terrain : Behaviour
    {
        public float detailObjectDensity = 1f;
        /// <summary>The stand-in's terrain is flat.</summary>
        public float SampleHeight(Vector3 worldPosition) { return 0f; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        public AudioClip clip;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Pause() { playing = false; }
        public void Stop() { playing = false; }
        /// <summary>
        /// An empty body in this stub; Unity creates a temporary object that plays the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public enum TransparencySortMode { Default, Perspective, Orthographic }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public TransparencySortMode transparencySortMode;

        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        /// <summary>
        /// Read-only in this stub and fixed by the screen size, while Unity lets aspect be set.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c && c.enabled) return c;
                    }
                return null;
            }
        }

        float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z), w = h * aspect;
            float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
            return transform.position + transform.forward * p.z + transform.right * (nx * w) + transform.up * (ny * h);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z), w = h * aspect;
            return new Vector3((local.x / w + 1f) * 0.5f * Screen.width, (local.y / h + 1f) * 0.5f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic)
            {
                Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, 0f));
                return new Ray(o, transform.forward);
            }
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);
        }
    }
}
