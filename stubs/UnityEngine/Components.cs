// Stand-in for the Unity engine: components that hold values only. Nothing is drawn or heard here;
// the host prints what they hold and tests read it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        [System.NonSerialized] public List<AudioClip> played = new List<AudioClip>();

        public void Play() { played.Add(clip); }
    }

    public class AnimatorControllerParameter
    {
        public string name;
    }

    public class Animator : Behaviour
    {
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { values[name] = value; }
        public bool GetBool(string name) => values.TryGetValue(name, out object v) && (bool)v;
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetTrigger(string name) { values[name] = true; }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        [System.NonSerialized] public bool isPlaying;

        public void Play() { isPlaying = true; }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, name = "Sprite" };
    }

    public enum FilterMode { Bilinear, Point }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture2D : Object
    {
        public readonly int width, height;
        readonly Color[] pixels;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;

        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void Apply() { }
    }

    public class Light : Behaviour { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class GUIText : Behaviour
    {
        public Material material = new Material();
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    // Named by a using in Monster.cs; nothing in it is called.
    public static class SceneManager { }
}
