// Each test opens one of the example's scenes and plays it through the stand-in's frames and input.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Engine and PlayerPrefs state is static and only reset by Open, so the assembly attribute above
/// runs tests one at a time.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Prefs and the fire flag are set before Load, so the scene's components see them as they
    /// start. Seeding Random with 1 makes spawn plans and positions repeat between runs.
    /// </summary>
    static void Open(string scene, int level = 0, int score = 0, bool fire = false)
    {
        Engine.Reset();
        Random.InitState(1);
        PlayerPrefs.SetInt("CurrentLevel", level);
        PlayerPrefs.SetInt("Score", score);
        Scenes.Fire = fire;
        Scenes.Register();
        Engine.Load(scene);
    }

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static string Active => SceneManager.GetActiveScene().name;
    static int Hearts => Find<LevelManager>().HealthBar.transform.childCount;
    static int Said(string line) => Engine.Events.Count(e => e == line);
    static void NoSpawner() => Object.Destroy(Find<EnemiesSpawner>().gameObject);
    static GameObject Put(GameObject prefab, float x, float y) => Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity);

    // As if the player hit every enemy the moment it appeared.
    static void RunClearing(float seconds)
    {
        // One Step per sixtieth of a second. Enemies are destroyed before each step, so none
        // survives long enough to reach the worm.
        for (int i = 0; i < seconds * 60; i++)
        {
            foreach (var enemy in Find<EnemiesSpawner>().GetComponentsInChildren<EnemyController>())
                Object.Destroy(enemy.gameObject);
            Engine.Step();
        }
    }

    [Fact]
    public void MenuStartsAFreshRunPlaysAndQuits()
    {
        Open("Menu", level: 1, score: 50);
        PlayerPrefs.SetString("Music", "Off");
        Scenes.Do("space");
        // Space on the menu starts a fresh run: level and score back to 0, music back to On, and
        // the scene stays Menu.
        Assert.Equal((0, 0, "On"), (PlayerPrefs.GetInt("CurrentLevel"), PlayerPrefs.GetInt("Score"), PlayerPrefs.GetString("Music")));
        Assert.Equal("Menu", Active);
        Scenes.Do("play");
        Assert.Equal("Main", Active);
        Open("Menu");
        Scenes.Do("quit");
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void GameOverIgnoresAdvancingForItsFirstSecond()
    {
        Open("GameOver");
        Scenes.Do("space");
        Assert.Equal("GameOver", Active);
        // The space above fell in the first second and was ignored. Only after waiting does a
        // click advance.
        Scenes.Do("wait 1");
        Scenes.Do("click");
        Assert.Equal("Menu", Active);
    }

    [Fact]
    public void LevelStartShowsTextsHeartsOneByOneAndPowerups()
    {
        Open("Main", level: 1, score: 40);
        // Level index 1 is shown as Level 2, so the display is one-based.
        Assert.Contains("Level 2  Score: 40", Engine.Screen());
        RunClearing(0.2f);
        Assert.Equal(1, Hearts);
        RunClearing(0.2f);
        Assert.Equal(2, Hearts);
        RunClearing(1);
        Assert.Equal(3, Hearts);
        // At 7.9 s in total there is still no powerup. By 8.1 s one has appeared.
        RunClearing(6.5f);
        Assert.Null(Find<PowerupController>());
        RunClearing(0.2f);
        Assert.NotNull(Find<PowerupController>());
    }

    [Fact]
    public void LevelPlanBecomesSpawnsWithGhostsAndBattleCries()
    {
        Open("Main");
        var plan = Find<LevelManager>().GetLevelEnemies(0);
        // Level 0 spawns three Bugs at 0, 2 and 4 s, then two Wasps at 6 and 9 s.
        Assert.Equal(new[] { 0f, 2, 4, 6, 9 }, plan.Select(e => e.SpawnAfter));
        Assert.Equal(new[] { "Bug", "Bug", "Bug", "Wasp", "Wasp" }, plan.Select(e => e.Enemy.name));
        var spawner = Find<EnemiesSpawner>();
        Engine.Step();
        Assert.Single(spawner.GetComponentsInChildren<EnemyController>());
        Assert.Empty(spawner.GetComponentsInChildren<DestroyAfter>());
        // The spawn at time 0 comes without a ghost but with its battle cry.
        Assert.Equal(1, Said("sound: Bzzz"));
        Engine.Run(0.8f);
        // At 0.8 s the ghost of the enemy due at 2 s is already showing.
        var ghost = spawner.GetComponentInChildren<DestroyAfter>().transform.position;
        Engine.Run(1.2f);
        var second = spawner.GetComponentsInChildren<EnemyController>().Last().transform.position;
        Assert.Equal(ghost.x, second.x, 2);
        // The ghost sits at the enemy's x and at three quarters of its y.
        Assert.Equal(ghost.y, 0.75f * second.y, 1);
        Assert.Equal(2, Said("sound: Bzzz"));
    }

    [Fact]
    public void EnemyHitAboveTheFloorScoresAndDiesOrSplits()
    {
        Open("Main");
        var spawner = Find<EnemiesSpawner>().transform;
        // Parented under the spawner so it counts among the spawner's enemies.
        Object.Instantiate(Scenes.WaspPrefab, new Vector3(0, 0), Quaternion.identity, spawner);
        Put(Scenes.ProjectilePrefab, 0, -0.1f);
        Engine.Step();
        // A Wasp hit is worth 30 and splits into two parts moving at (0, 10) and (1, 10). A Bug
        // adds 10 more, giving 40.
        Assert.Equal(30, PlayerPrefs.GetInt("Score"));
        var parts = spawner.GetComponentsInChildren<EnemyController>().Where(e => e.transform.position.y < 2).ToArray();
        Assert.Equal(new[] { (0f, 10f), (1f, 10f) }, parts.Select(p => (p.GetComponent<Rigidbody2D>().velocity.x, p.GetComponent<Rigidbody2D>().velocity.y)));
        Put(Scenes.BugPrefab, 2, 0);
        Put(Scenes.ProjectilePrefab, 2, -0.1f);
        Engine.Step();
        Assert.Contains("Score: 40", Engine.Screen());
        Assert.Contains("dd", Engine.Screen());
    }

    [Fact]
    public void EnemyAtGroundLevelCostsAHeartAndTheLastEndsTheGame()
    {
        Open("Main");
        NoSpawner();
        Engine.Run(0.7f);
        var worm = Find<WormController>();
        var ring = worm.GetComponentInChildren<Rigidbody2D>().transform.position;
        // A bug 0.35 above a ring counts as reaching the worm: one heart lost, the Awa sound, and
        // an angry head for about a second.
        Put(Scenes.BugPrefab, ring.x, ring.y + 0.35f);
        Engine.Step();
        Assert.Equal((2, 1), (Hearts, Said("sound: Awa")));
        Assert.Contains("eee", Engine.Screen());
        string Head() => worm.GetComponentsInChildren<SpriteRenderer>().Last().sprite.name;
        Assert.Equal("angry head", Head());
        Engine.Run(1);
        Assert.Equal("head", Head());
        // A bug well below the worm is removed without costing a heart.
        var below = Put(Scenes.BugPrefab, 3, -2.5f);
        Engine.Step();
        Assert.True(below == null);
        Assert.Equal(2, Hearts);
        // Two more hits take the last two hearts and end the game with a single Nooo.
        for (int i = 0; i < 2; i++)
        {
            Put(Scenes.BugPrefab, ring.x, ring.y + 0.35f);
            Engine.Run(0.1f);
        }
        Assert.Equal("GameOver", Active);
        Assert.Equal(1, Said("sound: Nooo"));
    }

    [Fact]
    public void LevelCompleteWrapsToTheFirstLevelAndKeepsTheScore()
    {
        Open("Main", level: 1, score: 70);
        // Level index 1 completes between 10.4 and 10.6 s. The level wraps to index 0 and the
        // score of 70 is kept.
        RunClearing(10.4f);
        Assert.Equal(0, Said("sound: Yay"));
        RunClearing(0.2f);
        Assert.Equal(1, Said("sound: Yay"));
        Assert.Contains("Level complete!", Engine.Screen());
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentLevel"));
        RunClearing(2);
        // One load at the start, and one reload after the completion message.
        Assert.Equal(2, Said("scene: Main"));
        Assert.Contains("Level 1  Score: 70", Engine.Screen());
    }

    [Fact]
    public void PowerupAddsAHeartUpToTheCapAndVanishesNearTheFloor()
    {
        Open("Main");
        NoSpawner();
        Engine.Run(0.7f);
        // Two hearts left. The first powerup restores the third, and the second must not go past
        // that cap of 3.
        Find<LevelManager>().LoseHeart();
        for (int i = 0; i < 2; i++)
        {
            Put(Scenes.PowerupPrefab, 0, 1.5f);
            Put(Scenes.ProjectilePrefab, 0, 1.4f);
            Engine.Step();
            Assert.Equal(3, Hearts);
        }
        // Left unhit at y 1, the powerup vanishes by itself.
        Put(Scenes.PowerupPrefab, 0, 1);
        Engine.Step();
        Assert.Null(Find<PowerupController>());
    }

    static Rigidbody2D[] Bodies(Component worm) => worm.GetComponentsInChildren<Rigidbody2D>();

    [Fact]
    public void WormHighlightSweepsAndAHeldReleasePushesTheWave()
    {
        Open("Main");
        NoSpawner();
        Engine.Run(1.2f);
        var rings = Bodies(Find<WormController>());
        int Selected() => System.Array.FindIndex(rings, r => r.GetComponent<SpriteRenderer>().sprite.name == "selected ring");
        Assert.Equal(10, rings.Length);
        // The highlight sweeps 10 rings every 5 s: index = floor(10 * (t mod 5) / 5), which is
        // ring 2 at t = 1.2.
        Assert.Equal((int)(10 * (Time.fixedTime % 5) / 5), Selected());
        Scenes.Do("hold 0.5");
        // The push lands three rings ahead of the highlight. A 0.5 s hold gives 12 to 14 upward,
        // and a 2 s hold gives 28 to 31.
        var pushed = Selected() + 3;
        Assert.InRange(rings[pushed].velocity.y, 12, 14);
        Scenes.Do("wait 0.4");
        Assert.True(rings[pushed - 2].position.y > -1.4f && rings[pushed + 2].position.y > -1.4f);
        Scenes.Do("wait 2");
        Scenes.Do("hold 2");
        // Min keeps the index on the last ring, 9, when the highlight is near the end.
        Assert.InRange(rings[System.Math.Min(Selected() + 3, 9)].velocity.y, 28, 31);
    }

    [Fact]
    public void GunSwingsBetweenLimitsAndFiresAlongItsAim()
    {
        Open("Main", fire: true);
        NoSpawner();
        Engine.Run(1.2f);
        // The gun's angle is printed as whole degrees. It swings between -45 and 45.
        var angles = Engine.Events.Where(e => int.TryParse(e, out _)).Select(int.Parse).ToList();
        Assert.Equal((-45, 45), (angles.Min(), angles.Max()));
        var worm = Find<WormController>();
        // The shot goes along CurrentAngle plus 90 degrees, measured from +x.
        var aim = worm.CurrentAngle + 90;
        Scenes.Do("space");
        var velocity = Bodies(worm).Single().velocity;
        Assert.Equal(aim, System.MathF.Atan2(velocity.y, velocity.x) * 180 / Mathf.PI, 1);
    }

    [Fact]
    public void SecondWormShowsATintedHighlightAndItsWave()
    {
        Open("Worm2");
        Engine.Run(1.2f);
        var worm = Find<WormController2>();
        var rings = Bodies(worm);
        var tinted = rings.Where(r => r.GetComponent<SpriteRenderer>().color.g != 255).ToArray();
        // The second worm sweeps its 10 rings every 3 s, with exactly one ring tinted.
        Assert.Equal(rings[(int)(10 * (Time.fixedTime % 3) / 3)], Assert.Single(tinted));
        Assert.Equal(worm.LuncableRingColor.g, tinted[0].GetComponent<SpriteRenderer>().color.g);
        Scenes.Do("hold 0.5");
        var pushed = System.Array.FindIndex(rings, r => r.GetComponent<SpriteRenderer>().color.g != 255) + 3;
        Assert.InRange(rings[pushed].velocity.y, 12, 14);
    }

    /// <summary>
    /// A fresh Wave scene for each call, so results from different calls can be compared.
    /// </summary>
    static float[] WaveAfter(params string[] commands)
    {
        Open("Wave");
        Engine.Step();
        foreach (var command in commands)
            Scenes.Do(command);
        return Find<WaveController>().GetComponentsInChildren<SpriteRenderer>().Select(r => r.transform.position.y).ToArray();
    }

    [Fact]
    public void WavePulseRunsAlongTheRingsAndWaitsForTheStartToClear()
    {
        int Peak(float[] ys) => System.Array.IndexOf(ys, ys.Max());
        var early = WaveAfter("space", "wait 0.1");
        var later = WaveAfter("space", "wait 0.3");
        Assert.InRange(early.Max() - WaveAfter().Max(), 1.5f, 2);
        Assert.True(Peak(later) > Peak(early));
        // A second press 0.05 s after the first changes nothing. After 0.5 s it does.
        Assert.Equal(WaveAfter("space", "wait 0.05", "wait 0.0334"), WaveAfter("space", "wait 0.05", "space"));
        Assert.NotEqual(WaveAfter("space", "wait 0.5", "wait 0.0334"), WaveAfter("space", "wait 0.5", "space"));
    }

    [Fact]
    public void PushWormDownTurnsWhateverEntersDownward()
    {
        Open("Main");
        NoSpawner();
        var ring = Put(Scenes.RingPrefab, 3, 1.5f).GetComponent<Rigidbody2D>();
        ring.velocity = new Vector2(2, 5);
        Engine.Run(0.1f);
        // The push zone zeroes the horizontal speed and turns the ring downward, faster than 1.8.
        Assert.Equal(0, ring.velocity.x);
        Assert.True(ring.velocity.y < -1.8f);
    }

    [Fact]
    public void BackgroundTilesScrollLeftAndWrapAround()
    {
        Open("Main");
        NoSpawner();
        Engine.Step();
        var tiles = Find<ScrollingBackground>().GetComponentsInChildren<SpriteRenderer>().Select(r => r.transform).ToArray();
        // Tiles are 2.98 apart. Adding 0.5/60 undoes one step of scrolling at 0.5 units per
        // second.
        Assert.Equal(new[] { -1.49f, 1.49f, 4.47f }, tiles.Select(t => System.MathF.Round(t.position.x + 0.5f / 60, 2)));
        Engine.Run(6);
        // By 6 s the first tile has wrapped to the right end.
        Assert.InRange(tiles[0].position.x, 4, 4.47f);
        // 6.0167 s is the 6 s run plus the first step of 1/60 s.
        Assert.Equal(1.49f - 0.5f * 6.0167f, tiles[1].position.x, 2);
    }

    [Fact]
    public void MusicPlaysTracksInTurnAndTheButtonTogglesIt()
    {
        Open("Menu");
        Scenes.Do("music");
        Scenes.Do("music");
        var playing = Find<MusicPlayer>().GetComponents<AudioSource>().Single(a => a.isPlaying);
        // Running past the clip's end starts the other track, so two different tracks are printed.
        Engine.Run(playing.clip.length + 0.5f);
        var tracks = Engine.Events.Where(e => e.StartsWith("sound: track")).ToArray();
        Assert.Equal(2, tracks.Length);
        Assert.NotEqual(tracks[0], tracks[1]);
        for (int i = 0; i < 3; i++)
        {
            Scenes.Do("music");
            Assert.Equal(("Off", "music on"), (PlayerPrefs.GetString("Music"), Find<MusicPlayer>().MusicButton.sprite.name));
            // Switching off keeps the track playing at volume 0.
            Assert.Equal(0, Find<MusicPlayer>().GetComponents<AudioSource>().Single(a => a.isPlaying).volume);
            Scenes.Do("music");
            Assert.Equal(("On", "music off"), (PlayerPrefs.GetString("Music"), Find<MusicPlayer>().MusicButton.sprite.name));
        }
    }

    [Fact]
    public void FinishedEffectsDeactivateAndDestroyAfterRemoves()
    {
        Open("Main");
        NoSpawner();
        var explosion = Put(Scenes.ExplosionPrefab, 0, 0);
        var dust = Put(Scenes.DeathPrefab, 1, 0);
        // The explosion is still active at 0.4 s and inactive by 0.8 s. The dust goes between 0.8
        // and 1.05 s.
        Engine.Run(0.4f);
        Assert.True(explosion.activeInHierarchy);
        Engine.Run(0.4f);
        Assert.False(explosion.activeInHierarchy);
        Assert.True(dust != null);
        Engine.Run(0.25f);
        Assert.True(dust == null);
    }
}
