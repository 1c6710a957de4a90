// Stand-in for UnityEngine (the Unity engine, not rebuilt): the collision data a collision message carries (sent by a test, not simulated).
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
        public float separation { get; set; }
    }

    public class Collision
    {
        public Collision() { contacts = new ContactPoint[0]; }
        public Collision(Collider other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
        {
            collider = other; this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint { point = point, normal = normal, otherCollider = other } };
        }
        public Collider collider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public ContactPoint GetContact(int index) => contacts[index];
        public int contactCount => contacts.Length;
        /// <summary>
        /// Unity reports the total impulse applied to resolve the collision; this stub always gives
        /// zero.
        /// </summary>
        public Vector3 impulse => Vector3.zero;
    }
}
