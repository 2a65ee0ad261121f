/*
 * Shared helpers: a component that destroys its object after Seconds, a cached singleton lookup,
 * and serializable data for enemy groups, levels and waves, plus the EnemySpawn records built from
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyAfter : MonoBehaviour
{
    public int Seconds;

    public void Start()
    {
        // Seconds is an int, so delays are whole seconds.
        Invoke("Destroy", Seconds);
    }

    void Destroy()
    {
        Destroy(gameObject);
    }
}

/// <summary>
/// Instance finds an active object of type T on first access and caches it; once that object is
/// destroyed, Unity's null comparison makes the next access search again.
/// </summary>
public abstract class Simpleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }

            return instance;
        }
    }
}

[System.Serializable]
public class EnemyGroup
{
    public string Name;
    public List<GameObject> Enemies;

    public EnemyGroup(string name, List<GameObject> enemies)
    {
        this.Name = name;
        this.Enemies = enemies;
    }
}

[System.Serializable]
public class Level
{
    public List<Wave> Waves;

    public Level(List<Wave> waves)
    {
        this.Waves = waves;
    }
}

[System.Serializable]
public class Wave
{
    public string Name;
    /// <summary>
    /// Index into LevelManager.Enemies choosing the group enemies are drawn from.
    /// </summary>
    public int EnemyIndex;
    public int Count;
    /// <summary>
    /// Seconds added to the spawn clock after each enemy of this wave.
    /// </summary>
    public float SpawnEvery;
    public AudioClip BattleCry;

    public Wave(string name, int enemyIndex, int count, float spawnEvery, AudioClip battleCry)
    {
        this.Name = name;
        this.EnemyIndex = enemyIndex;
        this.Count = count;
        this.SpawnEvery = spawnEvery;
        this.BattleCry = battleCry;
    }
}

public class EnemySpawn
{
    public GameObject Enemy { get; private set; }
    public AudioClip BattleCry { get; private set; }
    /// <summary>
    /// Delay handed to Invoke when the spawner starts.
    /// </summary>
    public float SpawnAfter { get; private set; }

    public EnemySpawn(GameObject enemy, AudioClip battleCry, float spawnAfter)
    {
        this.Enemy = enemy;
        this.BattleCry = battleCry;
        this.SpawnAfter = spawnAfter;
    }
}
