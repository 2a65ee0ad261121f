// Stand-in for the Unity engine: 2D bodies moved by gravity and forces, and box colliders.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1, gravityScale = 1;
        internal Vector2 force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // Acts over the next physics step.
        public void AddForce(Vector2 force) => this.force += force;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    // What the other object of a contact was.
    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        internal Collision2D(GameObject other) { gameObject = other; }
    }
}
