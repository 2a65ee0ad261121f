/*
 * Handles a falling enemy: it is destroyed below the floor and on any collision. A worm or
 * projectile hit above the floor line scores Points and either plays the death effect or splits
 * into NextStateParts. A lower hit plays an explosion and the Awa clip, angers the worm's head and
 * costs a heart, still splitting if parts exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour
{

    public List<GameObject> NextStateParts;
    public int Points;

    public void Start()
    {
    }

    public void Update()
    {
        if (transform.position.y < LevelManager.Instance.Floor.transform.position.y)
        {
            Destroy(gameObject);
        }
    }

    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Worm" || coll.gameObject.tag == "Projectile")
        {
            // The height tested is the colliding object's, not the enemy's.
            if (coll.transform.position.y > LevelManager.Instance.Floor.transform.position.y + 0.5f)
            {
                LevelManager.Instance.AddScore(Points);

                if (NextStateParts == null || NextStateParts.Count == 0)
                {
                    Instantiate(LevelManager.Instance.EnemyDeathPrefab, transform.position, transform.rotation);
                }
                else
                {
                    Explode();
                }
            }
            else
            {
                Instantiate(LevelManager.Instance.ExplosionPrefab, transform.position, transform.rotation);
                AudioSource.PlayClipAtPoint(LevelManager.Instance.Awa, transform.position);
                WormController.Instance.ReplaceToAngryHead();
                Destroy(gameObject);
                LevelManager.Instance.LoseHeart();

                if (NextStateParts != null && NextStateParts.Count > 0)
                {
                    Explode();
                }
            }
        }

        // Runs for every collision, whatever the tag.
        Destroy(gameObject);
    }

    void Explode()
    {
        for (int i = 0; i < NextStateParts.Count; i++)
        {
            // Parts take the enemy's parent, so under the spawner they count toward the children
            // that delay level completion.
            var part = Instantiate(NextStateParts[i], new Vector2(transform.position.x, transform.position.y + 1), transform.rotation, transform.parent);
            // Integer division fans parts out: i = 0, 1, 2, 3 give x velocities 0, 1, -1, 2, each
            // rising at 10.
            part.GetComponent<Rigidbody2D>().velocity = new Vector2((i + 1) / 2 * (i % 2 != 0 ? 1 : -1), 10);
        }
    }
}
