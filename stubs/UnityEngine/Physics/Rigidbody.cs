// Stand-in for UnityEngine (the Unity engine, not rebuilt): Rigidbody, moved by its velocity, gravity and forces each physics step (collisions only for continuous detection).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        Vector3 v, w, force, torque, dv, dw;
        Vector3? movePos; Quaternion? moveRot;
        bool asleep;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;
        /// <summary>
        /// Defaults to the local origin and stays there unless set, whereas Unity computes it from
        /// the attached colliders.
        /// </summary>
        public Vector3 centerOfMass { get; set; }
        /// <summary>
        /// Only stored: this stub never interpolates the transform between physics steps, unlike
        /// Unity.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public Vector3 velocity { get => v; set { v = value; asleep = false; } }
        public Vector3 angularVelocity { get => w; set { w = value; asleep = false; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void Sleep() { asleep = true; v = w = force = torque = dv = dw = Vector3.zero; }
        public void WakeUp() => asleep = false;
        public bool IsSleeping() => asleep;

        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            asleep = false;
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: dv += f / mass; break;
                default: dv += f; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddForceAtPosition(Vector3 f, Vector3 pos, ForceMode mode = ForceMode.Force)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(pos - worldCenterOfMass, f), mode);
        }
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            asleep = false;
            switch (mode)
            {
                // ForceMode.Force and Impulse divide the torque by mass here, whereas Unity scales
                // torque by the body's inertia tensor.
                case ForceMode.Force: torque += t / mass; break;
                case ForceMode.Acceleration: torque += t; break;
                case ForceMode.Impulse: dw += t / mass; break;
                default: dw += t; break;
            }
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);

        // pushes away from the explosion, weaker with distance (nothing beyond the radius; radius 0 reaches everything)
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 c = worldCenterOfMass, from = explosionPosition - Vector3.up * upwardsModifier, d = c - from;
            float dist = (c - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float k = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up) * (explosionForce * k), mode);
        }

        public void MovePosition(Vector3 p) { movePos = p; }
        public void MoveRotation(Quaternion r) { moveRot = r; }

        // continuous collision detection: a body with its own collider that would pass into another collider this step stops at it and
        // both get OnCollisionEnter (once per contact; discrete bodies are not simulated)
        Collider touching;
        bool Sweep(Vector3 step)
        {
            var own = GetComponent<Collider>();
            if (own == null || !own.enabled || step.sqrMagnitude == 0f) return false;
            RaycastHit? first = null;
            foreach (var h in Physics.RaycastAll(transform.position, step.normalized, step.magnitude, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                if (h.collider.attachedRigidbody != this && (first == null || h.distance < first.Value.distance)) first = h;
            if (first == null) { touching = null; return false; }
            var hit = first.Value;
            transform.position = hit.point;
            bool enter = hit.collider != touching;
            touching = hit.collider;
            Vector3 rel = v;
            v = Vector3.zero;
            if (enter)
            {
                gameObject.SendMessage("OnCollisionEnter", new Collision(hit.collider, hit.point, hit.normal, rel), SendMessageOptions.DontRequireReceiver);
                hit.collider.gameObject.SendMessage("OnCollisionEnter", new Collision(own, hit.point, -hit.normal, -rel), SendMessageOptions.DontRequireReceiver);
            }
            return true;
        }

        // the engine's physics step, run with the fixed steps
        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            if (movePos.HasValue) { transform.position = movePos.Value; movePos = null; }
            if (moveRot.HasValue) { transform.rotation = moveRot.Value; moveRot = null; }
            if (isKinematic || asleep || dt <= 0f) { force = torque = dv = dw = Vector3.zero; return; }
            var k = constraints;
            v += (force + (useGravity ? Physics.gravity : Vector3.zero)) * dt + dv;
            v *= Mathf.Clamp01(1f - drag * dt);
            if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            w += torque * dt + dw;
            w *= Mathf.Clamp01(1f - angularDrag * dt);
            if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            w = Vector3.ClampMagnitude(w, maxAngularVelocity);
            force = torque = dv = dw = Vector3.zero;
            // The sweep is a single ray cast from the transform's position along the step. Unity
            // sweeps the whole collider shape, so a wide body here can still pass partly into thin
            // geometry.
            if (collisionDetectionMode != CollisionDetectionMode.Discrete && detectCollisions && Sweep(v * dt)) return;
            transform.position += v * dt;
            float ang = w.magnitude * dt * Mathf.Rad2Deg;
            if (ang > 0f) transform.rotation = Quaternion.AngleAxis(ang, w) * transform.rotation;
        }
    }
}
