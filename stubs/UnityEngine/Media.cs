// Stand-in for the Unity engine: blank sprites, renderers, the camera, particles, sound and UI.
using System.Linq;

namespace UnityEngine
{
    // A blank placeholder: a name and a size in world units.
    public class Sprite : Object
    {
        public Vector2 size;
        public Sprite(string name, float width, float height) { this.name = name; size = new Vector2(width, height); }
    }

    public class Renderer : Component
    {
        public Bounds bounds
        {
            get
            {
                var sprite = (this as SpriteRenderer)?.sprite;
                var size = sprite is null ? default : sprite.size;
                return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(transform.localScale.x), size.y * Mathf.Abs(transform.localScale.y)));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public int sortingOrder;
        public Color32 color = new Color32(255, 255, 255, 255);
    }

    // An orthographic camera looking along +z.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5, aspect = 16f / 9;

        /// <summary>
        /// Takes the first camera found whatever its tag, unlike Unity, which takes the one tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Engine.Find<Camera>();

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (position.y - 0.5f) * 2 * orthographicSize, c.z + position.z);
        }
    }

    // Alive for duration seconds after it is enabled.
    public class ParticleSystem : Component
    {
        public float duration = 1;
        double endsAt;

        void OnEnable() => endsAt = Engine.time + duration;

        public bool IsAlive(bool withChildren = true) => (withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }).Any(p => Engine.time < p.endsAt);
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    // Sounds are printed by name as they start.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        double endsAt = -1;

        public bool isPlaying => Engine.time < endsAt;

        public void Play()
        {
            endsAt = Engine.time + clip.length;
            Engine.Print("sound: " + clip.name);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Engine.Print("sound: " + clip.name);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
