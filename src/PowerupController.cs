/*
 * A falling powerup: touching the worm or a projectile adds a heart up to the cap and plays the
 * death effect. It is removed once within three units of the floor.
 */
using UnityEngine;

public class PowerupController : MonoBehaviour
{

    public void Start()
    {
    }

    public void Update()
    {
        if (transform.position.y < LevelManager.Instance.Floor.transform.position.y + 3)
        {
            Destroy(gameObject);
        }
    }

    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Worm" || coll.gameObject.tag == "Projectile")
        {
            LevelManager.Instance.InstantiateHeart();
            Instantiate(LevelManager.Instance.EnemyDeathPrefab, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }
}
