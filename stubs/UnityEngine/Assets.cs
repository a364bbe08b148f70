// Stand-in for Unity's assets, drawing and sound components (UnityEngine: TextAsset, AudioClip, Material,
// Texture2D with real pixels, Sprite, SpriteRenderer, LineRenderer, Gradient, AnimationCurve, Animator,
// AnimationEvent, AudioSource, Camera, Halo). Nothing is drawn or heard; what the scripts set is kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept: lengthSamples, channels, frequency and stream are ignored, so the
        /// clip holds no sample data, unlike Unity, which creates a clip of that length.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class Material : Object { }

    public enum TextureFormat
    {
        ARGB32
    }

    public enum FilterMode
    {
        Point
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    /// <summary>Pixels run row by row from the bottom left.</summary>
    public class Texture2D : Object
    {
        readonly Color[] pixels;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(colors, row * blockWidth, pixels, (y + row) * width + x, blockWidth);
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);

        /// <summary>Nothing to upload: the pixels set are the texture's pixels.</summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// In this stub, rect, pivot and pixelsPerUnit are ignored and only the texture is kept,
        /// unlike Unity, which stores them on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        GradientAlphaKey[] keys = new GradientAlphaKey[0];

        /// <summary>Read and written as copies, as in the engine.</summary>
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])keys.Clone(); set => keys = (GradientAlphaKey[])value.Clone(); }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        Gradient gradient = new Gradient();
        public float startWidth;
        public float endWidth;

        /// <summary>Read and written as copies, as in the engine.</summary>
        public Gradient colorGradient
        {
            get => new Gradient { alphaKeys = gradient.alphaKeys };
            set => gradient = new Gradient { alphaKeys = value.alphaKeys };
        }

        public int numPositions { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPositions(Vector3[] newPositions) => Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
        public Vector3 GetPosition(int index) => positions[index];
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Straight lines between the keys, held flat beyond the first and the last.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>Every state lasts 0 s.</summary>
        public float length => 0;
    }

    /// <summary>Records the triggers and booleans set; plays nothing.</summary>
    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
        /// <summary>
        /// The layer index is ignored and a default state comes back, unlike Unity, which reports
        /// the playing state of that layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing here ever sets isPlaying back to false, unlike Unity, where it turns false when
        /// a non-looping clip ends or the source is stopped.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    /// <summary>
    /// ScreenToWorldPoint below returns its input unchanged, unlike Unity, which maps screen pixels
    /// through the camera's projection.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>The camera tagged MainCamera.</summary>
        public static Camera main =>
            Engine.objects.FirstOrDefault(go => go.CompareTag("MainCamera") && go.activeInHierarchy)?.GetComponent<Camera>();

        /// <summary>A screen unit is a world unit here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>Public here, so that GetComponent("Halo") finds it.</summary>
    public class Halo : Behaviour { }
}
