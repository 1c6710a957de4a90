/*
 * Makes a soldier follow a squad leader found nearby, steering around cover points while keeping
 * spacing from squad mates. Start scans a 30-unit sphere for colliders tagged Enemy that carry a
 * SoldierController, remembers a leader among them and builds the cover list from objects tagged
 * Cover. Update rescans once the leader's health reaches zero and blends a follow-plus-avoidance
 * steering vector into the soldier's MovementVector. When no leader is found, this soldier marks
 * itself leader and HandleStateTransition starts the idle action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tactical.characters.soldier.actions
{
    public class SquadAction : BaseAction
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


        public SquadProperties Properties;

        [System.Serializable]
        public class SquadProperties
        {

        }

        [SerializeField]
        private float slowingRadius = 1.0f;
        [SerializeField]
        private float maxVelocity = 0.5f;


        public override void Initialize()
        {
            this.Type = ActionType.ACTION_SQUAD;
        }

        public override void Start()
        {
            Debug.Log("Soldier: Start Squad Action");

            squad = new List<Transform>();
            Collider[] agentsInRadius = Physics.OverlapSphere(this.SoldierController.transform.position, 30.0f);
            for (int i = 0; i < agentsInRadius.Length; i++)
            {
                if (agentsInRadius[i].gameObject.tag == "Enemy")
                {
                    SoldierController sc = agentsInRadius[i].GetComponent<SoldierController>();
                    if (sc)
                    {
                        // If several leaders are in range, the last one returned wins; every
                        // soldier found, the leader included, goes into the squad list.
                        if (sc.isLeader)
                        {
                            leaderSoldier = sc;
                        }
                        squad.Add(sc.transform);
                    }
                }
            }

            // With no leader in range the soldier promotes itself, which makes
            // HandleStateTransition leave for idle on its next check.
            if (!leaderSoldier)
            {
                SoldierController.isLeader = true;
            }
            else
            {
                behindTarget = (this.SoldierController.transform.position - leaderSoldier.transform.position).normalized;

                LEADER_BEHIND_DIST = (this.SoldierController.transform.position - leaderSoldier.transform.position).magnitude;
            }


            GameObject[] coverPointObjs = GameObject.FindGameObjectsWithTag("Cover");
            coverPoints = new List<CoverPosition>();
            for (int i = 0; i < coverPointObjs.Length; i++)
            {
                CoverPosition cp = new CoverPosition();
                cp.pos = coverPointObjs[i].transform.position;

                SphereCollider cpSphereCollider = coverPointObjs[i].GetComponent<SphereCollider>();
                // Only the radius is filled in here, so boxCollider stays null and every obstacle
                // for this action uses the circle test; objects without a SphereCollider get 0.5.
                if (cpSphereCollider)
                {
                    cp.radius = cpSphereCollider.radius;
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
            // A dead leader triggers the same 30-unit scan, this time accepting only a leader with
            // health above zero.
            if (leaderSoldier != null && leaderSoldier.currentHealth <= 0)
            {
                leaderSoldier = null;
                this.squad.Clear();
                Collider[] agentsInRadius = Physics.OverlapSphere(this.SoldierController.transform.position, 30.0f);
                for (int i = 0; i < agentsInRadius.Length; i++)
                {
                    if (agentsInRadius[i].gameObject.tag == "Enemy")
                    {
                        SoldierController sc = agentsInRadius[i].GetComponent<SoldierController>();
                        if (sc)
                        {
                            if (sc.isLeader && sc.currentHealth > 0)
                            {
                                leaderSoldier = sc;
                            }
                            squad.Add(sc.transform);
                        }
                    }
                }

                if (!leaderSoldier)
                {
                    SoldierController.isLeader = true;
                }
            }

            if (leaderSoldier)
            {
                // Follow and avoidance forces are summed and then normalized, so only direction
                // survives; avoidance is scaled to 100000, so a threatening obstacle dominates
                // that direction.
                Vector3 velocity = SteeringBehaviors.FollowLeader(this.SoldierController.transform, leaderSoldier.transform, leaderSoldier.MovementVector, squad, slowingRadius, maxVelocity);
                velocity += SteeringBehaviors.CollisionAvoidance(this.SoldierController.transform, coverPoints, this.SoldierController.MovementVector, maxVelocity);
                velocity.Normalize();

                float dist = Vector3.Distance(this.SoldierController.transform.position, leaderSoldier.transform.position);
                // Speed grows with distance to the leader: with maxVelocity 0.5, a leader 4 units
                // away gives 1.0 and one 1 unit away gives 0.25.
                float speed = maxVelocity * (dist / 2.0f);
                velocity *= speed;
                // Lerp by Time.deltaTime closes only a fraction of the gap each frame, about a
                // sixtieth at 60 frames per second, which smooths changes of direction.
                this.SoldierController.MovementVector = Vector3.Lerp(this.SoldierController.MovementVector, velocity, Time.deltaTime * 1.0f);
            }

        }

        public override void HandleStateTransition()
        {
            if (this.SoldierController.isLeader)
            {
                this.SoldierController.StartAction(ActionType.ACTION_IDLE);
                return;
            }
        }
    }
}
