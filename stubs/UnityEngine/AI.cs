// Stand-in for UnityEngine.AI (UnityEngine.AIModule): agents keep what is set; no navigation mesh is baked or walked.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
        public Vector3 destination { get; set; }
        public bool SetDestination(Vector3 target) { destination = target; return true; }
        public void Warp(Vector3 newPosition) => transform.position = newPosition;
    }
}
