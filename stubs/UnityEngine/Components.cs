// Stand-in for Unity's built-in components and assets (UnityEngine): camera, renderers and
// materials (art is blank: a sprite is a sized box), 2D physics, particles and audio. Nothing is
// drawn or played; each keeps the state that the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float orthographicSize = 5;

        internal Bounds View() => new Bounds(transform.position,
            new Vector3(2 * orthographicSize * Screen.width / Screen.height, 2 * orthographicSize, 0));
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a shader, made on first call and reused after; Unity returns null for
            // a shader it cannot find.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Shader shader;
        public Vector2 mainTextureOffset;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            shader = source.shader;
            mainTextureOffset = source.mainTextureOffset;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out var v) ? v : 0;
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    /// <summary>A blank box of the given size (times the object's scale).</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public Vector2 size = new Vector2(1, 1);
        public Material sharedMaterial;
        [NonSerialized] Material instance;
        [NonSerialized] internal bool seen;

        /// <summary>This renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get => instance ??= new Material(sharedMaterial ?? new Material("Default"));
            set => instance = value;
        }

        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), 0));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    /// <summary>A box collider: size times the object's scale, centred on it.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10;
        public float startLifetime = 1;
        public bool enableEmission = true;
        [NonSerialized] public bool isPlaying;

        public void Play() => isPlaying = true;
        /// <summary>
        /// Does nothing here, unlike Unity, which removes the particles already emitted.
        /// </summary>
        public void Clear() { }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        [NonSerialized] public bool isPlaying;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Ignores the clip here; Unity plays it once over whatever the source is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }
        /// <summary>
        /// Leaves the texture unchanged; Unity copies that rectangle of pixels from the screen or
        /// active render target into it.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }
}
