// Part of the engine stand-in: what a 2D collision message carries, and the 3D Collision type.
namespace UnityEngine
{
    /// <summary>The other side of a contact: gameObject/transform are its body's object, else its collider's.</summary>
    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public GameObject gameObject;
        public Transform transform;
    }

    /// <summary>3D collision: only named by the game (no 3D simulation).</summary>
    public class Collision { }
}
