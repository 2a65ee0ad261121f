/*
 * Builds the level's spawn list from LevelManager, then schedules one enemy per entry at its
 * SpawnAfter time plus a ghost marker 1.2 seconds earlier. Spawn positions are picked up front, so
 * a ghost can mark the spot its enemy later drops from. Enemies and ghosts are both parented under
 * this object, and the level completes once it has no children left.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemiesSpawner : Simpleton<EnemiesSpawner>
{
    public int Level = 0;

    private List<EnemySpawn> enemies;
    private List<Vector3> enemyPositions;
    private int spawnedEnemies;
    private int spawnedGhosts;
    private float timeOfLastSpawn;

    public void Start()
    {
        enemies = LevelManager.Instance.GetLevelEnemies(Level);
        enemyPositions = new List<Vector3>();

        // The list must be non-empty; the last entry holds the latest time because GetLevelEnemies
        // never lowers the clock.
        timeOfLastSpawn = enemies[enemies.Count - 1].SpawnAfter;

        foreach (var enemy in enemies)
        {
            // Each call takes the next entry by counter, which matches the schedule because spawn
            // times never decrease.
            Invoke("SpawnEnemy", enemy.SpawnAfter);
            // An enemy due at 3.0 gets its ghost at 1.8; one due at 0.5 gets it at 0.
            Invoke("SpawnGhost", Mathf.Max(0, enemy.SpawnAfter - 1.2f));
            enemyPositions.Add(Camera.main.ViewportToWorldPoint(new Vector3(Random.Range(0.1f, 0.7f), 1.1f, 10)));
        }
    }

    public void Update()
    {
        // The extra second gives the last enemy time to appear before an empty child list counts
        // as victory.
        if (Time.timeSinceLevelLoad > timeOfLastSpawn + 1 && transform.childCount == 0)
        {
            LevelManager.Instance.LevelComplete();
        }
    }

    void SpawnEnemy()
    {
        var enemy = enemies[spawnedEnemies];
        var enemyGO = Instantiate(enemy.Enemy, enemyPositions[spawnedEnemies], transform.rotation, transform);
        enemyGO.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-0.3f, 0.3f), 0));
        enemyGO.transform.rotation = Quaternion.AngleAxis(Random.Range(-30, 30), Vector3.forward);

        if (enemy.BattleCry != null)
        {
            AudioSource.PlayClipAtPoint(enemy.BattleCry, transform.position);
        }

        spawnedEnemies++;
    }

    void SpawnGhost()
    {
        // Same x as the enemy, at 0.75 of its height: y 8 becomes 6.
        var position = new Vector2(enemyPositions[spawnedGhosts].x, 0.75f * enemyPositions[spawnedGhosts].y);
        spawnedGhosts++;
        // The counter advances first, so the first call makes no ghost but later ghosts stay
        // matched to their positions.
        if (spawnedGhosts > 1)
        {
            Instantiate(LevelManager.Instance.GhostPrefab, position, transform.rotation, transform);
        }
    }
}
