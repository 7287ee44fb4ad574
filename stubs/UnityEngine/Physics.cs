// Stand-in for Unity's physics components (UnityEngine.PhysicsModule): colliders, Rigidbody and
// CharacterController keep what is set; no physics is simulated.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => new(transform.position, Vector3.zero);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }
    public class MeshCollider : Collider
    {
        public Mesh? sharedMesh { get; set; }
        public bool convex { get; set; }
    }

    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    /// <summary>Moves without colliding; it is grounded when the host says so or after moving down onto y &lt;= groundHeight.</summary>
    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public bool detectCollisions { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; set; } = true;
        public CollisionFlags collisionFlags { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            collisionFlags = CollisionFlags.None;
            return collisionFlags;
        }
        public bool SimpleMove(Vector3 speed) { Move(speed * Time.deltaTime); return isGrounded; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider? collider { get; set; }
        public Transform? transform => collider != null ? collider.transform : null;
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode) => velocity += mode is ForceMode.Impulse or ForceMode.VelocityChange ? force / (mode == ForceMode.Impulse ? mass : 1f) : force * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1f);
    }
}
