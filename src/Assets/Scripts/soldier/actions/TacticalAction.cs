/*
 * Moves a soldier toward a target position while keeping spacing from same-tagged soldiers and
 * avoiding cover objects; it also declares the cover data types used by steering. Start collects
 * nearby soldiers sharing this soldier's tag and builds CoverPosition entries from the sphere or
 * box colliders on Cover-tagged objects. Each Update blends steering into MovementVector, then
 * adopts SoldierController.targetPosition when it is nonzero and differs from the current one.
 * HandleStateTransition is empty, so this action never starts another on its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tactical.characters.soldier.actions
{
    public class BoxBounds
    {
        public float minX;
        public float maxX;
        public float minZ;
        public float maxZ;
    }

    /// <summary>
    /// Describes one obstacle: sphere and default obstacles use pos and radius, while box obstacles
    /// also carry the collider and four world-space corners in boxBounds.
    /// </summary>
    public class CoverPosition
    {
        public Vector3 pos;
        public float radius;
        public bool occupied;
        public Vector3[] boxBounds;

        public BoxCollider boxCollider;
    }

    public class TacticalAction : BaseAction
    {
        private SoldierController leaderSoldier;
        private List<Transform> squad;
        private List<CoverPosition> coverPoints;


        private float LEADER_BEHIND_DIST;
        private Vector3 behindTarget;

        public Vector3 offset;
        public Vector3 targetPosition;

        private Vector3 ahead;
        private Vector3 ahead2;


        public TacticalProperties Properties;

        [System.Serializable]
        public class TacticalProperties
        {

        }

        [SerializeField]
        private float slowingRadius = 1.0f;
        [SerializeField]
        private float maxVelocity = 0.5f;


        public override void Initialize()
        {
            this.Type = ActionType.ACTION_TACTICAL;
        }

        public override void Start()
        {
            Debug.Log("Soldier: Start Tactical Action");

            squad = new List<Transform>();
            // Starting at the current position gives zero distance and so zero speed, keeping the
            // soldier in place until a target arrives.
            targetPosition = this.SoldierController.transform.position;

            Collider[] agentsInRadius = Physics.OverlapSphere(this.SoldierController.transform.position, 30.0f);

            for (int i = 0; i < agentsInRadius.Length; i++)
            {
                // Membership is by matching tag, so this soldier joins its own list when its
                // collider is in range; Separation skips it by GameObject.
                if (agentsInRadius[i].gameObject.tag == this.SoldierController.gameObject.tag)
                {
                    SoldierController sc = agentsInRadius[i].GetComponent<SoldierController>();
                    if (sc)
                    {
                        squad.Add(sc.transform);
                    }
                }
            }


            GameObject[] coverPointObjs = GameObject.FindGameObjectsWithTag("Cover");
            coverPoints = new List<CoverPosition>();
            for (int i = 0; i < coverPointObjs.Length; i++)
            {
                CoverPosition cp = new CoverPosition();
                cp.pos = coverPointObjs[i].transform.position;

                SphereCollider cpSphereCollider = coverPointObjs[i].GetComponent<SphereCollider>();
                BoxCollider cpBoxCollider = coverPointObjs[i].GetComponent<BoxCollider>();
                // A SphereCollider takes priority over a BoxCollider; objects with neither get
                // radius 0.5 and the circle test.
                if (cpSphereCollider)
                {
                    cp.radius = cpSphereCollider.radius;
                }
                else if (cpBoxCollider)
                {
                    cp.boxCollider = cpBoxCollider;

                    cp.boxBounds = new Vector3[4];
                    // Each corner is the box centre plus or minus half the size, all on the bottom
                    // face, in local order (-x,+z), (+x,+z), (+x,-z), (-x,-z), then moved to world
                    // space, tracing one loop around the rectangle.
                    cp.boxBounds[0] = cpBoxCollider.transform.TransformPoint(cpBoxCollider.center + new Vector3(-cpBoxCollider.size.x, -cpBoxCollider.size.y, cpBoxCollider.size.z) * 0.50f);
                    cp.boxBounds[1] = cpBoxCollider.transform.TransformPoint(cpBoxCollider.center + new Vector3(cpBoxCollider.size.x, -cpBoxCollider.size.y, cpBoxCollider.size.z) * 0.50f);
                    cp.boxBounds[2] = cpBoxCollider.transform.TransformPoint(cpBoxCollider.center + new Vector3(cpBoxCollider.size.x, -cpBoxCollider.size.y, -cpBoxCollider.size.z) * 0.50f);
                    cp.boxBounds[3] = cpBoxCollider.transform.TransformPoint(cpBoxCollider.center + new Vector3(-cpBoxCollider.size.x, -cpBoxCollider.size.y, -cpBoxCollider.size.z) * 0.50f);

                    
                }
                else
                {
                    cp.radius = 0.5f;
                }

                cp.occupied = false;

                coverPoints.Add(cp);
            }
        }

        public override void Stop()
        {
            Debug.Log("Soldier: Stop Squad Action");
        }

        public override void Update()
        {


            Vector3 velocity = SteeringBehaviors.FollowTarget(this.SoldierController.transform, targetPosition, squad, slowingRadius, maxVelocity);
            velocity += SteeringBehaviors.CollisionAvoidance(this.SoldierController.transform, coverPoints, this.SoldierController.MovementVector, maxVelocity);
            velocity.Normalize();

            // Speed scales with distance to the target: with maxVelocity 0.5, a target 6 units
            // away gives 1.5, and arrival gives zero.
            float dist = Vector3.Distance(this.SoldierController.transform.position, targetPosition);
            float speed = maxVelocity * (dist / 2.0f);
            velocity *= speed;
            this.SoldierController.MovementVector = Vector3.Lerp(this.SoldierController.MovementVector, velocity, Time.deltaTime * 1.0f);

            // A zero vector means no target, so a target at the world origin is never adopted; a
            // new target only takes effect on the next Update.
            if( this.SoldierController.targetPosition.sqrMagnitude > 0.0f)
            {
                if( targetPosition != this.SoldierController.targetPosition )
                {
                    targetPosition = this.SoldierController.targetPosition;
                }
            }
        }

        public override void HandleStateTransition()
        {

        }
    }
}
