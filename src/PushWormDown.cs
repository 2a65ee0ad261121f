/*
 * Pushes anything entering the trigger down: velocity resets to one unit downward, plus a
 * frame-scaled PushDownForce.
 */
using UnityEngine;

public class PushWormDown : MonoBehaviour {

    public float PushDownForce;

	void Start ()
	{
	}
	
	void Update ()
	{
	}

    public void OnTriggerEnter2D(Collider2D collision)
    {
        collision.attachedRigidbody.velocity = -Vector2.up;
        collision.attachedRigidbody.AddForce(Vector2.up * -(PushDownForce * Time.deltaTime));
    }
}
