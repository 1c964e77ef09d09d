// Stand-in for the Unity engine: cameras, renderers, animator, particles, audio, GUI, gizmos and assets.
// Nothing is drawn or played: each keeps what it was last given, so the host side can read it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        public static Camera main => Object.FindObjectsOfType<Camera>()
            .FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        private readonly HashSet<string> _triggers = new HashSet<string>();
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) => _triggers.Add(name);

        public void ResetTrigger(string name) => _triggers.Remove(name);

        /// <summary>Stand-in only: whether the trigger is set and not reset since.</summary>
        public bool GetTrigger(string name) => _triggers.Contains(name);

        public void SetBool(string name, bool value) => _bools[name] = value;

        public bool GetBool(string name) => _bools.TryGetValue(name, out var value) && value;
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: every clip this source was given to play, in order; the host side may empty it.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();

        public AudioClip clip;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            Played.Add(clip);
        }

        public void PlayOneShot(AudioClip oneShot) => Played.Add(oneShot);
    }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public static class GUI
    {
        public static int depth { get; set; }

        /// <summary>Stand-in only: the last label drawn.</summary>
        public static string LastLabel { get; private set; }

        public static void Label(Rect position, string text)
        {
            LastLabel = text;
        }
    }

    public static class Gizmos
    {
        /// <summary>Stand-in only: the shapes drawn by the last Host.DrawGizmos.</summary>
        public static readonly List<(string Shape, Vector3 Center, float Size, Color Color)> Drawn =
            new List<(string, Vector3, float, Color)>();

        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size) => Drawn.Add(("cube", center, size.x, color));

        public static void DrawWireSphere(Vector3 center, float radius) => Drawn.Add(("sphere", center, radius, color));
    }

    public static class Graphics
    {
        /// <summary>Stand-in only: what the last Blit was given.</summary>
        public static (Texture Source, RenderTexture Destination, Material Material) LastBlit { get; private set; }

        public static void Blit(Texture source, RenderTexture dest, Material mat) => LastBlit = (source, dest, mat);
    }
}
