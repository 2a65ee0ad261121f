/*
 * Holds per-scene game state reached through Instance: hearts, score, level text, powerup drops
 * and level flow. Level index and score live in PlayerPrefs under CurrentLevel and Score, so they
 * survive the scene reloads that advance levels or end the game. Awake fills the heart bar
 * gradually, LoseHeart loads GameOver when none remain, and LevelComplete advances the index and
 * reloads Main after two seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelManager : Simpleton<LevelManager>
{
    public GameObject ExplosionPrefab;
    public GameObject EnemyDeathPrefab;
    public GameObject GhostPrefab;

    public List<EnemyGroup> Enemies;
    public GameObject Floor;

    public GameObject LevelCompletePanel;
    bool levelCompleteWasCalled;
    public AudioClip LevelCompleteSound;

    public AudioClip Awa;

    public int InitialHearts;
    public GameObject HealthBar;
    public GameObject HeartPrefab;

    private List<GameObject> hearts;

    public Text LevelText;
    public Text ScoreText;

    public GameObject PowerupPrefab;
    public int PowerupEvery;

    public List<Level> Levels;

    public void Awake()
    {
        InitializeHearts();
        // The stored index is zero-based, so 0 displays as Level 1.
        LevelText.text = "Level " + (PlayerPrefs.GetInt("CurrentLevel") + 1);
        ScoreText.text = "Score: " + PlayerPrefs.GetInt("Score");
        InvokeRepeating("DropPowerup", PowerupEvery, PowerupEvery);
    }

    void InitializeHearts()
    {
        hearts = new List<GameObject>();

        for (int i = 0; i < InitialHearts; i++)
        {
            // Hearts appear 0.2 seconds apart: three hearts arrive at 0.2, 0.4 and 0.6 seconds.
            Invoke("InstantiateHeart", 0.2f * (i + 1));
        }
    }

    public void InstantiateHeart()
    {
        // Keeps powerup pickups from raising the bar above InitialHearts.
        if (hearts.Count < InitialHearts)
        {
            var instance = Instantiate(HeartPrefab, HealthBar.transform, false);
            hearts.Add(instance);
        }
    }

    void DropPowerup()
    {
        Instantiate(PowerupPrefab, Camera.main.ViewportToWorldPoint(new Vector3(Random.Range(0.1f, 0.7f), 1.1f, 10)), transform.rotation);
    }

    public void LoseHeart()
    {
        // Hearts are removed oldest first.
        Destroy(hearts[0]);
        hearts.RemoveAt(0);

        if (hearts.Count == 0)
        {
            GameOver();
        }
    }

    public List<EnemySpawn> GetLevelEnemies(int levelIndex)
    {
        var enemies = new List<EnemySpawn>();
        float currentTime = 0;

        // Each wave adds Count random enemies from its group, SpawnEvery apart, and the clock
        // carries across waves: waves of 2 and 3 with SpawnEvery 1 and 2 give times 0, 1, 2, 4, 6.
        foreach (var wave in Levels[PlayerPrefs.GetInt("CurrentLevel", 0)].Waves)
        {
            var group = Enemies[wave.EnemyIndex];

            for (int i = 0; i < wave.Count; i++)
            {
                var enemy = group.Enemies[Random.Range(0, group.Enemies.Count)];
                enemies.Add(new EnemySpawn(enemy, wave.BattleCry, currentTime));
                currentTime += wave.SpawnEvery;
            }
        }

        return enemies;
    }

    void GameOver()
    {
        SceneManager.LoadScene("GameOver");
    }

    public void LevelComplete()
    {
        // The spawner calls this every frame once the level is empty; only the first call acts.
        if (levelCompleteWasCalled)
        {
            return;
        }
        levelCompleteWasCalled = true;

        // Wraps after the last level: with 3 levels, index 2 becomes 0.
        PlayerPrefs.SetInt("CurrentLevel", (PlayerPrefs.GetInt("CurrentLevel") + 1) % LevelManager.Instance.Levels.Count);

        LevelCompletePanel.SetActive(true);
        AudioSource.PlayClipAtPoint(LevelCompleteSound, transform.position);
        Invoke("GoToNextLevel", 2);
    }

    void GoToNextLevel()
    {
        SceneManager.LoadScene("Main");
    }

    public void AddScore(int points)
    {
        // Reading and writing PlayerPrefs keeps the score across levels.
        var score = PlayerPrefs.GetInt("Score");
        var currentScore = score + points;
        ScoreText.text = "Score: " + currentScore;
        PlayerPrefs.SetInt("Score", currentScore);
    }
}
