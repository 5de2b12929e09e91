// Stand-in for UnityEngine.AI: an enabled NavMeshAgent walks straight toward its destination on
// each fixed step, with no navigation mesh.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, acceleration = 8, stoppingDistance;
        public Vector3 velocity { get; private set; }
        bool hasPath;
        Vector3 target;

        /// <summary>Where it walks to; its own position until one is set.</summary>
        public Vector3 destination
        {
            get => hasPath ? target : transform.position;
            set { target = value; hasPath = true; }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal void Step(float dt)
        {
            velocity = Vector3.zero;
            if (!enabled || !hasPath) return;
            Vector3 to = target - transform.position;
            float distance = to.magnitude - stoppingDistance;
            if (distance <= 0) return;
            Vector3 move = to.normalized * System.Math.Min(speed * dt, distance);
            transform.position += move;
            velocity = move / dt;
        }
    }
}
