// Stand-in for UnityEngine.AI (Unity's navigation, not rebuilt): an agent that walks straight to its destination at its speed each frame.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 sim, dest, vel, desired;
        bool simSet, pathSet, stopped;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool autoBraking { get; set; } = true;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isOnNavMesh => true;
        public bool isOnOffMeshLink => false;
        public bool pathPending => false;
        public bool hasPath => pathSet;
        public bool isStopped { get => stopped; set => stopped = value; }
        public void Stop() => stopped = true;
        public void Resume() => stopped = false;

        Vector3 Sim { get { if (!simSet) { sim = transform.position; simSet = true; } return sim; } set { sim = value; simSet = true; } }
        public Vector3 nextPosition { get => Sim; set { Sim = value; if (updatePosition) transform.position = value; } }
        public Vector3 destination { get => pathSet ? dest : Sim; set => SetDestination(value); }
        public Vector3 velocity { get => vel; set => vel = value; }
        public Vector3 desiredVelocity => desired;
        public float remainingDistance => pathSet ? Vector3.Distance(Sim, dest) : 0f;
        public NavMeshPath path { get { var p = new NavMeshPath(); if (pathSet) NavMesh.CalculatePath(Sim, dest, areaMask, p); return p; } }

        /// <summary>
        /// Keeps the target as given and sets the path at once, so pathPending stays false; Unity
        /// snaps the target to the mesh and can compute the path over later frames.
        /// </summary>
        public bool SetDestination(Vector3 target) { dest = target; pathSet = true; return true; }
        public bool CalculatePath(Vector3 target, NavMeshPath p) => NavMesh.CalculatePath(Sim, target, areaMask, p);
        public void ResetPath() { pathSet = false; vel = desired = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { Sim = newPosition; transform.position = newPosition; ResetPath(); return true; }
        public void Move(Vector3 offset) { nextPosition = Sim + offset; }

        /// <summary>
        /// Ignores acceleration and autoBraking: the velocity is full speed at once and zero inside
        /// stoppingDistance, where Unity speeds up and slows down gradually.
        /// </summary>
        void Update()
        {
            float dt = Time.deltaTime;
            if (updatePosition) Sim = transform.position;
            Vector3 to = pathSet ? dest - Sim : Vector3.zero;
            float dist = to.magnitude;
            desired = pathSet && dist > stoppingDistance && dist > 1e-4f ? to / dist * speed : Vector3.zero;
            if (stopped || desired == Vector3.zero || dt <= 0f) { vel = Vector3.zero; return; }
            float step = Mathf.Min(speed * dt, dist);
            vel = to / dist * (step / dt);
            Sim += to / dist * step;
            if (updatePosition) transform.position = Sim;
            Vector3 flat = new Vector3(vel.x, 0f, vel.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }
}
