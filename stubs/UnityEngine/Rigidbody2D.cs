// Part of the engine stand-in: 2D rigid body settings (physics steps treat every body as dynamic).
namespace UnityEngine
{
    public enum CollisionDetectionMode2D { Discrete, Continuous }
    public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }

    public class Rigidbody2D : Component
    {
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;
        public float gravityScale = 1;
        public bool freezeRotation;
        public bool simulated = true;
    }
}
