// Stand-in for Unity's physics components (PhysicsModule): colliders and CharacterController keep what is set.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }
    public class MeshCollider : Collider
    {
        public Mesh? sharedMesh { get; set; }
    }

    /// <summary>Moves without colliding; whether it stands on ground is set by whoever moves it.</summary>
    public class CharacterController : Collider
    {
        public bool isGrounded { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public void Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider? collider { get; set; }
    }
}
