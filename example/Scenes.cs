// The host's part: the placeholder assets and prefabs, the game's scenes with their inspector
// fields set, and the typed commands that become input and frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each scene is a method that Engine.Load runs while it builds the scene. The prefabs below are
/// made once, on first use of the class, and shared by every load. They are never passed to Add, so
/// they stay out of the engine's object list and get no Awake, Update or physics until something
/// clones them.
/// </summary>
public static class Scenes
{
    // Puts the Main scene's WormController in Fire mode.
    public static bool Fire;

    // The world at rest: rings lie on the floor's top, 0.3 above its centre.
    const float FloorY = -1.9f;
    // Strong enough for a held wave to reach a falling powerup, weak enough for the worm to settle.
    const float WaveSpeed = 3000, WaveForwardInflunceSpeed = 3;

    /// <summary>
    /// Ring is used twice: inside RingPrefab and, bare, as the Wave scene's ring.
    /// </summary>
    static readonly Sprite Ring = new Sprite("ring", 0.4f, 0.4f), SelectedRing = new Sprite("selected ring", 0.4f, 0.4f);
    static readonly AudioClip Awa = new AudioClip("Awa", 0.5f), Bzzz = new AudioClip("Bzzz", 0.5f), Banzai = new AudioClip("Banzai", 0.8f);
    static readonly Sprite MusicOn = new Sprite("music on", 0.3f, 0.3f), MusicOff = new Sprite("music off", 0.3f, 0.3f);

    /// <summary>
    /// Every worm part is tagged "Worm", and the engine never lets two objects with one tag touch,
    /// so the rings, head and tail pass through one another.
    /// </summary>
    public static readonly GameObject RingPrefab = Body(Thing("Ring", Ring, "Worm"), 1, 1);
    public static readonly GameObject Head1Prefab = Box(Thing("Head", new Sprite("head", 0.6f, 0.6f), "Worm"));
    /// <summary>
    /// Unlike the first head, this one gets no Box, so it has no collider and takes part in no
    /// contact.
    /// </summary>
    public static readonly GameObject Head2Prefab = Thing("Angry head", new Sprite("angry head", 0.6f, 0.6f), "Worm");
    public static readonly GameObject TailPrefab = Box(Thing("Tail", new Sprite("tail", 0.4f, 0.4f), "Worm"));
    public static readonly GameObject FireWormPrefab = Box(Thing("Fire worm", new Sprite("cannon", 0.8f, 0.8f), "Worm"));
    /// <summary>
    /// A gravity scale of 0 keeps the projectile on a straight line, since gravity times zero adds
    /// nothing to its velocity.
    /// </summary>
    public static readonly GameObject ProjectilePrefab = With<DestroyAfter>(Body(Thing("Projectile", new Sprite("missile", 0.15f, 0.15f), "Projectile"), 1, 0), d => d.Seconds = 3);
    public static readonly GameObject BugPrefab = Enemy("Bug", new Sprite("bug", 0.35f, 0.35f), 10);
    /// <summary>
    /// BugPrefab must stay declared above this line: static fields initialise in text order, so a
    /// later one would still be null when the wasp's NextStateParts list is made.
    /// </summary>
    public static readonly GameObject WaspPrefab = Enemy("Wasp", new Sprite("wasp", 0.45f, 0.45f), 30, BugPrefab, BugPrefab);
    public static readonly GameObject GhostPrefab = With<DestroyAfter>(Thing("Ghost", new Sprite("ghost", 0.35f, 0.35f)), d => d.Seconds = 1);
    public static readonly GameObject DeathPrefab = With<DestroyAfter>(Thing("Death", new Sprite("dust", 0.4f, 0.4f)), d => d.Seconds = 1);
    public static readonly GameObject ExplosionPrefab = With<AutoDestory>(With<ParticleSystem>(Thing("Explosion", new Sprite("explosion", 0.6f, 0.6f)), p => p.duration = 0.5f), a => a.delaytime = 0.25f);
    /// <summary>
    /// With no SpriteRenderer, a heart is not drawn in Screen's grid; it appears only in the line
    /// of active images, as [heart].
    /// </summary>
    public static readonly GameObject HeartPrefab = With<Image>(new GameObject("Heart"), i => i.sprite = new Sprite("heart", 0.3f, 0.3f));
    /// <summary>
    /// A null setter is allowed: With skips it, so the component keeps its own defaults.
    /// </summary>
    public static readonly GameObject PowerupPrefab = With<PowerupController>(Body(Thing("Powerup", new Sprite("+ heart", 0.35f, 0.35f), "Powerup"), 1, 0.25f), null);

    /// <summary>
    /// Must run before the first Engine.Load, which looks the name up in this table; these are the
    /// scene names used in this file and on the command line.
    /// </summary>
    public static void Register()
    {
        Engine.Register("Menu", Menu);
        Engine.Register("Main", MainScene);
        Engine.Register("GameOver", GameOver);
        Engine.Register("Worm2", Worm2);
        Engine.Register("Wave", Wave);
    }

    // One typed command: input and frames, a look at the screen, or a button of the open scene.
    public static void Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture reads "0.5" the same on every machine. A missing or unreadable
        // number gives 0, so "wait" alone runs no frame, while "hold" alone still lasts one.
        float seconds = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 0;
        // An empty line has no first word, gives null, and falls to the help text.
        switch (words.FirstOrDefault())
        {
            case "space": Press(KeyCode.Space, 0); break;
            case "hold": Press(KeyCode.Space, seconds); break;
            case "click": Press(KeyCode.Mouse0, 0); break;
            case "wait": Engine.Run(seconds); break;
            case "look": Console.WriteLine(Engine.Screen()); break;
            case "play": Button<MenuManager>(m => m.LoadLevel("Main")); break;
            case "quit": Button<MenuManager>(m => m.ExitGame()); break;
            case "music": Button<MusicPlayer>(m => m.PlayControl()); break;
            default: Console.WriteLine("commands: space, hold S, click, wait S, look, play, quit, music"); break;
        }
    }

    /// <summary>
    /// Input has only down and up, so a hold is the gap between them. "hold 0.5" sets the key down
    /// and runs round(0.5 × 60) = 30 frames, with GetKeyDown true only in the first because Step
    /// clears the sets. A 31st frame then has GetKeyUp true.
    /// </summary>
    static void Press(KeyCode key, float seconds)
    {
        Engine.Press(key);
        Engine.Run(Math.Max(seconds, Engine.FrameTime));
        Engine.Release(key);
        Engine.Step();
    }

    // A click is handled in a frame, so after the scene's Start.
    static void Button<T>(Action<T> press) where T : UnityEngine.Object
    {
        Engine.Step();
        // GameOver holds no MusicPlayer, so "music" there finds nothing and prints the message
        // instead.
        var target = UnityEngine.Object.FindObjectOfType<T>();
        if (target == null)
            Console.WriteLine("that button is not in this scene");
        else
        {
            press(target);
            // The extra frame lets a scene change that the button asked for take place, since Step
            // loads a pending scene only at its end.
            Engine.Step();
        }
    }

    static void Menu()
    {
        Camera();
        Add(With<MenuManager>(new GameObject("Menu"), m => m.NextScene = "Main"));
        Text("Title", "Menu: play, music or quit");
        Music();
    }

    static void MainScene()
    {
        Camera();
        var floor = Floor();
        Add(With<LevelManager>(new GameObject("Level"), l =>
        {
            l.ExplosionPrefab = ExplosionPrefab;
            l.EnemyDeathPrefab = DeathPrefab;
            l.GhostPrefab = GhostPrefab;
            // The group names "Bugs" and "Wasps" are the names that the waves in Levels below use.
            l.Enemies = new List<EnemyGroup> { new EnemyGroup("Bugs", new List<GameObject> { BugPrefab }), new EnemyGroup("Wasps", new List<GameObject> { WaspPrefab }) };
            l.Floor = floor;
            // The panel is built active and then switched off while the scene is still loading.
            // Wake only visits objects active in the hierarchy, so the wake after loading passes
            // over it.
            l.LevelCompletePanel = Text("Level complete", "Level complete!");
            l.LevelCompletePanel.SetActive(false);
            l.LevelCompleteSound = new AudioClip("Yay", 1.5f);
            l.Awa = Awa;
            l.InitialHearts = 3;
            l.HealthBar = Add(new GameObject("Health bar"));
            l.HeartPrefab = HeartPrefab;
            l.LevelText = Text("Level", "").GetComponent<Text>();
            l.ScoreText = Text("Score", "").GetComponent<Text>();
            l.PowerupPrefab = PowerupPrefab;
            l.PowerupEvery = 8;
            l.Levels = new List<Level>
            {
                new Level(new List<Wave> { new Wave("Bugs", 0, 3, 2, Bzzz), new Wave("Wasps", 1, 2, 3, Banzai) }),
                new Level(new List<Wave> { new Wave("Wasps", 1, 2, 2.5f, Banzai), new Wave("Bugs", 0, 4, 1.5f, Bzzz) }),
            };
        }));
        Add(With<EnemiesSpawner>(new GameObject("Enemies"), null));
        Add(With<WormController>(new GameObject("Worm"), w =>
        {
            // Read when the scene is built, so Fire holds for every load of Main, not only the
            // first.
            w.GameMode = Fire ? WormController.Mode.Fire : WormController.Mode.Wave;
            w.Head1Prefab = Head1Prefab;
            w.Head2Prefab = Head2Prefab;
            w.RingPrefab = RingPrefab;
            w.TailPrefab = TailPrefab;
            w.SelectedWormTexture = SelectedRing;
            w.NumRings = 10;
            w.WaveSpeed = WaveSpeed;
            w.WaveForwardInflunceSpeed = WaveForwardInflunceSpeed;
            w.MinWaveHeight = 0.3f;
            w.FireWormPrefab = FireWormPrefab;
            w.ProjectilePrefab = ProjectilePrefab;
        }));
        var background = With<ScrollingBackground>(new GameObject("Background"), b => b.ScrollSpeed = 0.5f);
        // Screen draws in order of sortingOrder, so with -10 the background is covered by anything
        // else drawn on the same cell. Each layer is drawn as its name's first character.
        foreach (var name in new[] { "^ hills", "- plain", "* rocks" })
            Thing(name, new Sprite(name, 3, 0.5f), order: -10).transform.parent = background.transform;
        // The children are parented before Add, so Add's walk over the tree puts them in the scene
        // with it.
        Add(background);
        // Across the top, so that nothing flies off the screen.
        Add(With<PushWormDown>(Box(new GameObject("Push down"), 8, 0.4f, true), p => p.PushDownForce = 3000)).transform.position = new Vector3(0, 2);
        Music();
    }

    static void GameOver()
    {
        Camera();
        Add(With<GameOverManager>(new GameObject("Game over"), g => g.Nooo = new AudioClip("Nooo", 1)));
        Add(With<MenuManager>(new GameObject("Menu"), m => m.NextScene = "Menu"));
        Text("Title", "Game over: space or click for the menu");
    }

    static void Worm2()
    {
        Camera();
        Floor();
        Add(With<WormController2>(new GameObject("Worm"), w =>
        {
            w.Head1Prefab = Head1Prefab;
            w.Head2Prefab = Head2Prefab;
            w.RingPrefab = RingPrefab;
            w.TailPrefab = TailPrefab;
            w.NumRings = 10;
            w.WaveSpeed = WaveSpeed;
            w.WaveForwardInflunceSpeed = WaveForwardInflunceSpeed;
            w.MinWaveHeight = 0.3f;
        }));
    }

    static void Wave()
    {
        Camera();
        Add(With<WaveController>(new GameObject("Wave"), w =>
        {
            w.RingPrefab = Thing("Ring", Ring);
            w.NumRings = 20;
            w.TotalPoints = 100;
            w.WaveLength = 20;
            w.MaxHeight = 0.5f;
        }));
    }

    /// <summary>
    /// Orthographic size 2 makes the view 4 units high; the camera sits at z = -10.
    /// </summary>
    static void Camera() => Add(With<Camera>(new GameObject("Main Camera"), c => c.orthographicSize = 2)).transform.position = new Vector3(0, 0, -10);

    static GameObject Floor()
    {
        // The box is 40 wide though the sprite is 7.2, so bodies past the drawn floor still land.
        // Having no Rigidbody2D, it is a solid that the engine pushes bodies out of.
        var floor = Add(Box(Thing("Floor", new Sprite("= floor", 7.2f, 0.2f)), 40, 0.2f));
        floor.transform.position = new Vector3(0, FloorY);
        return floor;
    }

    // Two tracks and the button that shows their state.
    static void Music()
    {
        // The button is added to the scene inside the setter, ahead of the player itself; during
        // loading, neither wakes until the scene is complete.
        var player = With<MusicPlayer>(new GameObject("Music"), m =>
        {
            m.MusicButton = Add(With<Image>(new GameObject("Music button"), null)).GetComponent<Image>();
            m.MusicOnSprite = MusicOn;
            m.MusicOffSprite = MusicOff;
        });
        // Two AudioSources on one object, each with its own clip.
        With<AudioSource>(player, a => a.clip = new AudioClip("track A", 20));
        With<AudioSource>(player, a => a.clip = new AudioClip("track B", 15));
        Add(player);
    }

    static GameObject Text(string name, string text) => Add(With<Text>(new GameObject(name), t => t.text = text));

    /// <summary>
    /// During a load this only registers the tree, and its Awake and OnEnable come after the scene
    /// builder returns. Outside a load, Engine.Add wakes it at once.
    /// </summary>
    static GameObject Add(GameObject root)
    {
        Engine.Add(root);
        return root;
    }

    static GameObject Thing(string name, Sprite sprite, string tag = "Untagged", int order = 0)
        => With<SpriteRenderer>(new GameObject(name) { tag = tag }, r => { r.sprite = sprite; r.sortingOrder = order; });

    static GameObject Enemy(string name, Sprite sprite, int points, params GameObject[] parts)
        => With<EnemyController>(Body(Thing(name, sprite, "Enemy"), 1, 0.25f), e => { e.Points = points; e.NextStateParts = parts.ToList(); });

    static GameObject Body(GameObject thing, float mass, float gravityScale)
        => With<Rigidbody2D>(Box(thing), b => { b.mass = mass; b.gravityScale = gravityScale; });

    // A solid box the size of the sprite, unless a size is given.
    static GameObject Box(GameObject thing, float width = 0, float height = 0, bool trigger = false)
    {
        // Without a SpriteRenderer the size is (0, 0), which is why the Push down box passes its
        // own width and height.
        var size = thing.GetComponent<SpriteRenderer>()?.sprite.size ?? default;
        // Height is used only when width is positive, so Box(thing, 0, 5) keeps the sprite's size.
        return With<BoxCollider2D>(thing, b => { b.size = width > 0 ? new Vector2(width, height) : size; b.isTrigger = trigger; });
    }

    /// <summary>
    /// Returns the object rather than the component so that calls nest, as in
    /// With&lt;A&gt;(With&lt;B&gt;(thing, ...), ...).
    /// </summary>
    static GameObject With<T>(GameObject thing, Action<T> set) where T : Component, new()
    {
        var component = thing.AddComponent<T>();
        set?.Invoke(component);
        return thing;
    }
}
