// Stand-in for the Unity engine: time, input, saved settings, the log, scene loading, and the
// engine loop that the start drives (frames, timers, physics, destruction, a text picture).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Here every frame lasts exactly 1/60 s; Unity's deltaTime is the measured length of the
        /// last frame.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
        public static float fixedTime => (float)Engine.time;
        public static float timeSinceLevelLoad => (float)(Engine.time - Engine.loadTime);
    }

    public enum KeyCode { Space = 32, Mouse0 = 323 }

    // Each key or button is down, or up, for the one frame in which the start presses or releases it.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity writes these to disk, so they outlast the process; here every run starts empty.
        /// </summary>
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var value) && value is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString());
    }

    public static class Application
    {
        public static void Quit() => Engine.Quitting = true;
    }

    // Not the engine's API: what the start uses to register scenes, feed input and run frames.
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        static readonly Vector2 gravity = new Vector2(0, -9.81f);
        internal static double time, loadTime;
        static long frame, sequence;
        internal static string sceneName, nextScene;
        static bool loading;
        public static bool Quitting;
        public static readonly List<string> Events = new List<string>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
        internal static readonly List<Timer> timers = new List<Timer>();
        static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal class Timer
        {
            public MonoBehaviour owner;
            public double due;
            public float every;
            public long order;
            public string method;
            public IEnumerator routine;
        }

        public static void Register(string name, Action build) => scenes[name] = build;

        // A fresh run: nothing saved, nothing logged, the clock at zero.
        public static void Reset()
        {
            PlayerPrefs.values.Clear();
            Events.Clear();
            Quitting = false;
            time = frame = 0;
        }

        // The old scene's objects are destroyed; the new one's wake once all of them are in.
        public static void Load(string name)
        {
            foreach (var g in objects)
                Mark(g);
            objects.Clear();
            timers.Clear();
            doomed.Clear();
            contacts.Clear();
            sceneName = name;
            nextScene = null;
            loadTime = time;
            Print("scene: " + name);
            loading = true;
            scenes[name]();
            loading = false;
            foreach (var root in objects.Where(g => g.transform.parent is null).ToList())
                Wake(root);
        }

        public static void Add(GameObject root)
        {
            foreach (var g in Tree(root))
            {
                g.inScene = true;
                objects.Add(g);
            }
            if (!loading)
                Wake(root);
        }

        public static void Press(KeyCode key) => Input.down.Add(key);
        public static void Release(KeyCode key) => Input.up.Add(key);

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime) && !Quitting; i++)
                Step();
        }

        // One frame: Start, Update, timers, physics, destruction, then a pending scene load.
        public static void Step()
        {
            time = ++frame / 60.0;
            foreach (var c in Live().Where(c => !c.started))
            {
                c.started = true;
                Call(c, "Start", null);
            }
            foreach (var c in Live().Where(c => c.started))
                if (c.gameObject.activeInHierarchy && !c.destroyed)
                    Call(c, "Update", null);
            RunTimers();
            // Physics runs once per frame, after Update and the timers; Unity steps physics on its
            // fixed timestep, before Update.
            Physics();
            foreach (var g in doomed.ToList())
                Remove(g);
            doomed.Clear();
            if (nextScene != null)
                Load(nextScene);
            Input.down.Clear();
            Input.up.Clear();
        }

        internal static void Print(string line)
        {
            Events.Add(line);
            Console.WriteLine(line);
        }

        internal static IEnumerable<GameObject> Tree(GameObject root) => new[] { root }.Concat(root.transform.children.ToList().SelectMany(t => Tree(t.gameObject)));

        static List<Component> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => c.awoken).ToList();

        internal static T Find<T>() where T : class => objects.Where(g => g.activeInHierarchy && !g.destroyed).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();

        internal static void Wake(GameObject root)
        {
            foreach (var g in Tree(root).Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList())
                {
                    if (!c.awoken)
                    {
                        c.awoken = true;
                        Call(c, "Awake", null);
                    }
                    Call(c, "OnEnable", null);
                }
        }

        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var clone = Copy(original);
            var offset = position - original.transform.position;
            foreach (var g in Tree(clone))
                g.transform.position += offset;
            clone.transform.rotation = rotation;
            clone.transform.parent = parent;
            Add(clone);
            return clone;
        }

        // Components keep their field values; children are copied too.
        static GameObject Copy(GameObject original)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.components.Clear();
            foreach (var c in original.components)
            {
                var clone = c.Clone();
                clone.gameObject = copy;
                clone.awoken = clone.started = false;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject).transform.parent = copy.transform;
            return copy;
        }

        /// <summary>
        /// Only flags are set. No OnDisable or OnDestroy reaches the components, whereas Unity
        /// sends both when an object is destroyed or its scene unloaded.
        /// </summary>
        static void Mark(GameObject g)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
        }

        static void Remove(GameObject root)
        {
            if (root.destroyed)
                return;
            root.transform.parent = null;
            foreach (var g in Tree(root).ToList())
            {
                Mark(g);
                objects.Remove(g);
            }
            timers.RemoveAll(t => t.owner.destroyed);
        }

        // Finds a method by name, private ones too, and calls it; an error is logged and the run goes on.
        internal static object Call(Component target, string name, object argument)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; method is null && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                methods[(type, name)] = method;
            }
            try
            {
                return method?.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Print("error: " + e.InnerException);
                return null;
            }
        }

        internal static void Schedule(MonoBehaviour owner, string method, float delay, float every)
            => timers.Add(new Timer { owner = owner, method = method, due = time + delay, every = every, order = sequence++ });

        // A coroutine waits for its WaitForSeconds, or for the next frame.
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                timers.Add(new Timer { owner = owner, routine = routine, due = time + ((routine.Current as WaitForSeconds)?.seconds ?? FrameTime / 2), order = sequence++ });
        }

        // Whatever has fallen due runs in time order, a repeating call as often as it falls due.
        static void RunTimers()
        {
            for (Timer next; (next = timers.Where(t => t.due <= time + 1e-5).OrderBy(t => t.due).ThenBy(t => t.order).FirstOrDefault()) != null;)
            {
                if (next.owner.destroyed || next.routine != null || next.every <= 0)
                    timers.Remove(next);
                else
                {
                    next.due += next.every;
                    next.order = sequence++;
                }
                if (next.owner.destroyed)
                    continue;
                if (next.routine != null)
                    Resume(next.owner, next.routine);
                else
                    Call(next.owner, next.method, null);
            }
        }

        // Gravity and forces move the bodies; boxes that begin to touch are told once. A body that
        // meets a solid box with no body of its own is pushed back out of it.
        static void Physics()
        {
            var live = Live();
            foreach (var body in live.OfType<Rigidbody2D>())
            {
                body.velocity += (gravity * body.gravityScale + body.force * (1 / body.mass)) * FrameTime;
                body.force = default;
                body.position += body.velocity * FrameTime;
            }
            var colliders = live.OfType<BoxCollider2D>().ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    // Two objects with the same tag never touch: the game's layer settings.
                    if (a.gameObject.tag == b.gameObject.tag || bodyA is null && bodyB is null || doomed.Contains(a.gameObject) || doomed.Contains(b.gameObject))
                        continue;
                    float dx = Overlap(a, b, 0), dy = Overlap(a, b, 1);
                    if (dx < -0.01f || dy < -0.01f)
                        continue;
                    // Two bodies that meet are not separated, only told; Unity would resolve their
                    // contact.
                    if (!a.isTrigger && !b.isTrigger && (bodyA is null || bodyB is null) && dx > 0 && dy > 0)
                        PushOut(bodyA ?? bodyB, (bodyA is null ? a : b).transform.position, dx, dy);
                    touching.Add((a, b));
                    // Only Enter messages are sent here; Unity also sends Stay and Exit messages.
                    if (contacts.Contains((a, b)))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    foreach (var c in a.gameObject.components.ToList())
                        Call(c, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? b : new Collision2D(b.gameObject));
                    foreach (var c in b.gameObject.components.ToList())
                        Call(c, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? a : new Collision2D(a.gameObject));
                }
            contacts = touching;
        }

        // How far two boxes overlap along x (0) or y (1); below zero, the gap between them.
        static float Overlap(BoxCollider2D a, BoxCollider2D b, int axis)
        {
            // Only the object's position and its own scale set the box, so rotation and a parent's
            // scale leave it unchanged, unlike in Unity.
            float Half(BoxCollider2D c) => (axis == 0 ? c.size.x * Mathf.Abs(c.transform.localScale.x) : c.size.y * Mathf.Abs(c.transform.localScale.y)) / 2;
            float Centre(BoxCollider2D c) => axis == 0 ? c.transform.position.x : c.transform.position.y;
            return Half(a) + Half(b) - Mathf.Abs(Centre(a) - Centre(b));
        }

        static void PushOut(Rigidbody2D body, Vector3 solid, float dx, float dy)
        {
            var p = body.position;
            if (dy <= dx)
            {
                p.y += p.y > solid.y ? dy : -dy;
                if (body.velocity.y < 0 == p.y > solid.y)
                    body.velocity.y = 0;
            }
            else
            {
                p.x += p.x > solid.x ? dx : -dx;
                if (body.velocity.x < 0 == p.x > solid.x)
                    body.velocity.x = 0;
            }
            body.position = p;
        }

        // The camera's view as text, each sprite drawn as the first letter of its name (upper case
        // when tinted), then the active UI texts and images.
        public static string Screen(int columns = 64, int rows = 20)
        {
            var camera = Camera.main;
            float height = camera.orthographicSize * 2, width = height * camera.aspect;
            float left = camera.transform.position.x - width / 2, top = camera.transform.position.y + height / 2;
            var cells = Enumerable.Range(0, rows).Select(_ => Enumerable.Repeat(' ', columns).ToArray()).ToArray();
            var live = Live();
            foreach (var sprite in live.OfType<SpriteRenderer>().Where(s => s.sprite != null).OrderBy(s => s.sortingOrder))
            {
                var b = sprite.bounds;
                int c0 = (int)Math.Floor((b.center.x - b.size.x / 2 - left) / width * columns), c1 = (int)Math.Ceiling((b.center.x + b.size.x / 2 - left) / width * columns) - 1;
                int r0 = (int)Math.Floor((top - b.center.y - b.size.y / 2) / height * rows), r1 = (int)Math.Ceiling((top - b.center.y + b.size.y / 2) / height * rows) - 1;
                var tinted = sprite.color.r != 255 || sprite.color.g != 255 || sprite.color.b != 255;
                for (int r = Math.Max(r0, 0); r <= Math.Min(Math.Max(r0, r1), rows - 1); r++)
                    for (int c = Math.Max(c0, 0); c <= Math.Min(Math.Max(c0, c1), columns - 1); c++)
                        cells[r][c] = tinted ? char.ToUpper(sprite.sprite.name[0]) : sprite.sprite.name[0];
            }
            var border = "+" + new string('-', columns) + "+";
            var screen = new StringBuilder($"{sceneName} at {Time.timeSinceLevelLoad:0.00} s\n{border}\n");
            foreach (var row in cells)
                screen.Append('|').Append(row).Append("|\n");
            screen.Append(border).Append('\n');
            screen.Append(string.Join("  ", live.OfType<UI.Text>().Select(t => t.text))).Append('\n');
            return screen.Append(string.Join(" ", live.OfType<UI.Image>().Where(i => i.sprite != null).Select(i => "[" + i.sprite.name + "]"))).ToString();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // The scene is loaded at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}
