/*
 * Static steering helpers that turn agent and target positions into force vectors for the soldier
 * actions. Arrive, Flee and Evade seek or avoid points, Hide picks a spot behind cover, and
 * Separation, Alignment and Cohesion form flocking terms on the XZ plane. CollisionAvoidance
 * builds two look-ahead points from the current movement, asks FindMostThreateningObstacle for the
 * nearest obstacle they touch, and returns a large push away from it. FollowTarget and
 * FollowLeader sum these pieces for TacticalAction and SquadAction.
 */
using System.Collections.Generic;
using tactical.gamemode;
using UnityEngine;

namespace tactical.characters.soldier.actions
{
    public class SteeringBehaviors
    {
        /// <summary>
        /// Returns a vector toward the target with length maxVelocity; inside slowingRadius the
        /// length becomes maxVelocity times squared distance over slowingRadius, so with radius 1
        /// and maxVelocity 0.5 a target 0.5 away gives 0.5 × 0.25 = 0.125.
        /// </summary>
        public static Vector3 Arrive(Transform agent, Vector3 target, float slowingRadius, float maxVelocity)
        {
            Vector3 toTarget = target - agent.position;
            float sqMag = toTarget.sqrMagnitude;

            if (sqMag < slowingRadius * slowingRadius)
            {
                toTarget = toTarget.normalized * maxVelocity * (sqMag / slowingRadius);
            }
            else
            {
                toTarget = toTarget.normalized * maxVelocity;
            }

            return toTarget;
        }

        /// <summary>
        /// Used for Squad Action.
        /// </summary>
        public static Vector3 Evade(Transform agent, Vector3 target, Vector3 targetVel, float maxVelocity)
        {
            Vector3 dist = target - agent.position;
            // Predicts where the target will be after the time needed to cover the gap at
            // maxVelocity: 4 units at 0.5 gives 8, so the target is projected 8 times its velocity
            // ahead.
            float timePrediction = dist.magnitude / maxVelocity;

            Vector3 projectedTargetPos = target + targetVel * timePrediction;
            return Flee(agent, projectedTargetPos);
        }

        public static Vector3 Flee(Transform agent, Vector3 target)
        {
            // Unit vector pointing away from the target; zero when both positions coincide.
            return (agent.position - target).normalized;
        }


        public static Vector3 Hide(Transform agent, Vector3 enemy, List<CoverPosition> coverPoints, float slowingRadius, float maxVelocity)
        {
            // dist starts at float.MaxValue so the first candidate replaces it; it stays there
            // only when coverPoints is empty, and then no force is returned.
            float dist = float.MaxValue;
            Vector3 bestHidingSpot;
            bestHidingSpot = new Vector3();
            for (int i = 0; i < coverPoints.Count; i++)
            {
                Vector3 hidingSpot = GetHidingPosition(coverPoints[i].pos, coverPoints[i].radius, enemy);
                float hidingSpotSqrMagnitude = (hidingSpot - agent.position).sqrMagnitude;
                if (hidingSpotSqrMagnitude < dist)
                {
                    dist = hidingSpotSqrMagnitude;
                    bestHidingSpot = hidingSpot;
                }
            }

            if (dist == float.MaxValue)
            {
                return Vector3.zero;
            }

            return Arrive(agent, bestHidingSpot, slowingRadius, maxVelocity);
        }

        public static Vector3 GetHidingPosition(Vector3 pos, float radius, Vector3 enemy)
        {
            // The spot lies on the far side of the obstacle from the enemy, radius plus 1 from its
            // centre: an obstacle at the origin with radius 0.5 and an enemy at (-5,0,0) gives
            // (1.5,0,0).
            float distFromRadius = 1;
            float distAway = radius + distFromRadius;
            Vector3 toObstacle = (pos - enemy).normalized;
            return toObstacle * distAway + pos;
        }


        public static Vector3 CollisionAvoidance(Transform agent, List<CoverPosition> coverPoints, Vector3 movementVector, float maxVelocity)
        {
            float force = 100000.0f;
            // Look-ahead length is speed over maxVelocity, capped at 5; with movement of length
            // 0.25 and maxVelocity 0.5, ahead sits 0.5 units forward and ahead2 0.25, both raised
            // one unit.
            float dist = movementVector.magnitude / maxVelocity;
            dist = Mathf.Clamp(dist, 0.0f, 5.0f);

            Vector3 ahead = agent.position + movementVector.normalized * dist + Vector3.up;
            Vector3 ahead2 = agent.transform.position + movementVector.normalized * dist * 0.5f + Vector3.up;

            Vector3 agentRight = agent.right * 0.3f;

            // Debug.DrawLine only shows the probe lines in the Scene view and does not affect the
            // result.
            Debug.DrawLine(agent.position + Vector3.up, ahead);
            Debug.DrawLine(agent.position + agentRight + Vector3.up, ahead + agentRight);
            Debug.DrawLine(agent.position - agentRight + Vector3.up, ahead - agentRight);

            Debug.DrawLine(agent.position + Vector3.up, ahead2 + agentRight * 2);
            Debug.DrawLine(agent.position + Vector3.up, ahead2 - agentRight * 2);

            CoverPosition mostThreatening = FindMostThreateningObstacle(agent, coverPoints, ahead, ahead2, movementVector);
            Vector3 avoidance = new Vector3(0.0f, 0.0f, 0.0f);

            if (mostThreatening != null)
            {
                // The push is horizontal, from the obstacle centre toward the look-ahead point,
                // and scaled to 100000 so it outweighs other forces once the caller normalizes the
                // sum.
                avoidance.x = ahead.x - mostThreatening.pos.x;
                avoidance.z = ahead.z - mostThreatening.pos.z;

                avoidance.Normalize();
                avoidance *= force;
            }

            return avoidance;
        }

        public static CoverPosition FindMostThreateningObstacle(Transform agent, List<CoverPosition> coverPoints, Vector3 ahead, Vector3 ahead2, Vector3 movementVector)
        {
            CoverPosition mostThreatening = null;

            // Among obstacles the probes touch, the one whose centre is nearest the agent wins;
            // null means nothing is in the way.
            for (int i = 0; i < coverPoints.Count; i++)
            {
                CoverPosition obstacle = coverPoints[i];
                bool collision = false;

                // Box obstacles need boxBounds, which TacticalAction fills whenever it stores a
                // boxCollider; entries without a collider use the radius test.
                if (obstacle.boxCollider != null)
                {
                    collision = LineIntersectsBox(agent, movementVector, ahead, ahead2, obstacle);
                }
                else
                {
                    collision = LineIntersectsCircle(agent, movementVector, ahead, ahead2, obstacle);
                }


                if (collision)
                {
                    if (mostThreatening == null || Vector3.Distance(agent.position, obstacle.pos) < Vector3.Distance(agent.position, mostThreatening.pos))
                    {
                        mostThreatening = obstacle;
                    }
                }
            }

            return mostThreatening;
        }


        public static bool LineIntersectsCircle(Transform agent, Vector3 movementVector, Vector3 ahead, Vector3 ahead2, CoverPosition obstacle)
        {
            // The obstacle radius grows by half the movement length, and three probes are tested,
            // the raised agent position, ahead and ahead2, all as 3D distances to the obstacle
            // position.
            float dist = movementVector.magnitude;
            float radiusWithDist = obstacle.radius + dist * 0.5f;

            return (Vector3.Distance(obstacle.pos, agent.position + Vector3.up) <= radiusWithDist || Vector3.Distance(obstacle.pos, ahead) <= radiusWithDist || Vector3.Distance(obstacle.pos, ahead2) <= radiusWithDist);
        }

        public static bool LineIntersectsBox(Transform agent, Vector3 movementVector, Vector3 ahead, Vector3 ahead2, CoverPosition obstacle)
        {
            bool collision = false;

            // Probe offsets are 0.35 to each side near the body and at ahead, and four times that
            // (1.4) at ahead2 and at the two side probes.
            float dist = 0.35f;
            
            
            
            Vector3 agentLeftChecker = ahead + agent.right * dist;
            Vector3 agentRightChecker = ahead - agent.right * dist;

            Vector3 agentLeftChecker2 = ahead2 + agent.right * dist * 4;
            Vector3 agentRightChecker2 = ahead2 - agent.right * dist * 4;

            
            // Side probes sit one unit along the movement direction plus one unit along the
            // agent's facing, so boxes beside the path are tested as well as those in front.
            Vector3 agentSideChecker1 = agent.transform.position + movementVector.normalized + agent.forward + agent.right * dist * 4;
            Vector3 agentSideChecker2 = agent.transform.position + movementVector.normalized + agent.forward - agent.right * dist * 4;
            
            Debug.DrawLine(agent.position, agentSideChecker2);
            Debug.DrawLine(agent.position, agentSideChecker1);
            

            // Eleven sample points are tested against the box corners; any one inside counts as a
            // collision.
            if ( TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agent.position + agent.forward * 0.1f) ||
                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agent.position + agent.forward * 0.1f + agent.right * dist) ||
                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agent.position + agent.forward * 0.1f - agent.right * dist) ||

                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, ahead) ||
                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agentLeftChecker) ||
                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agentRightChecker) ||
                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, ahead2) ||
                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agentLeftChecker2) ||
                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agentRightChecker2) ||

                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agentSideChecker1) ||
                TacticalGameMode.OrientedRectangleContains(obstacle.boxBounds, agentSideChecker2))
            {
                collision = true;
            }

            return collision;
        }

        public static Vector3 FollowTarget(Transform agent, Vector3 target, List<Transform> otherAgents, float slowingRadius, float maxVelocity)
        {
            // Sums an arrive force toward the target and a separation force that pushes away from
            // agents closer than 1 unit; the caller normalizes the result.
            Vector3 force = new Vector3();

            force += Arrive(agent, target, slowingRadius, maxVelocity);
            force += Separation(agent, otherAgents, 1);


            return force;
        }

        public static Vector3 FollowLeader(Transform agent, Transform targetAgent, Vector3 targetMovementVector, List<Transform> otherAgents, float slowingRadius, float maxVelocity)
        {
            Vector3 targetVelocity = targetMovementVector;
            Vector3 force = new Vector3();
            targetVelocity.Normalize();

            // ahead is one unit in front of the leader; if this agent is within 3 units of it or
            // of the leader itself, a doubled evade force pushes it out of the leader's path.
            Vector3 ahead = targetAgent.position + targetAgent.forward;


            float followDistance = 3.0f;
            Vector3 position2 = targetAgent.position - targetAgent.forward * followDistance;

            position2 = targetAgent.position;
            
            if (IsInAgentSight(agent, targetAgent, ahead))
            {
                force += Evade(agent, targetAgent.position, targetMovementVector, maxVelocity) * 2.0f;
            }

            force += Arrive(agent, position2, slowingRadius, maxVelocity);
            force += Separation(agent, otherAgents, 1);


            return force;
        }

        
        public static bool IsInAgentSight(Transform agent, Transform targetAgent, Vector3 ahead)
        {
            // Sight here is purely distance: within 3 units of the look-ahead point or of the
            // target agent, whatever the facing.
            float agentRadius = 3.0f;
            float agentAheadDist = Vector3.Distance(ahead, agent.position);
            float agentTargetDist = Vector3.Distance(targetAgent.position, agent.position);
            bool isInSight = agentAheadDist <= agentRadius || agentTargetDist <= agentRadius;

            return isInSight;
        }
        
        

        public static Vector3 Separation(Transform agent, List<Transform> otherAgents, float minDist)
        {
            // Averages the XZ offsets to agents closer than minDist, then negates and normalizes
            // them; one neighbour 0.5 units toward +x gives (-1,0,0). No close neighbour returns
            // zero.
            Vector3 avg = new Vector3();

            int total = 0;

            for (int i = 0; i < otherAgents.Count; i++)
            {
                Transform otherAgent = otherAgents[i];


                // The agent's own transform may be in the list, so it is skipped by GameObject.
                if (otherAgent.gameObject == agent.gameObject)
                {
                    continue;
                }

                float distance = Vector3.Distance(agent.position, otherAgent.position);
                if (distance < minDist)
                {
                    avg.x += otherAgent.position.x - agent.position.x;
                    avg.z += otherAgent.position.z - agent.position.z;
                    total++;
                }
            }

            if (total == 0)
            {
                return avg;
            }


            avg.x = avg.x / total;
            avg.z = avg.z / total;
            avg *= -1;

            return avg.normalized;
        }

        public static Vector3 Alignment(Transform agent, List<SoldierController> soldiers)
        {
            // Average heading of soldiers within 50 units, from their normalized MovementVector on
            // XZ, returned as a unit vector or as zero when none qualify.
            Vector3 avg = new Vector3();

            int total = 0;

            for (int i = 0; i < soldiers.Count; i++)
            {
                SoldierController soldier = soldiers[i];

                if (soldier.gameObject == agent.gameObject)
                {
                    continue;
                }

                if (Vector3.Distance(agent.position, soldier.transform.position) < 50.0f)
                {
                    Vector3 direction = soldier.MovementVector.normalized;
                    avg.x += direction.x;
                    avg.z += direction.z;
                    total++;
                }
            }

            if (total == 0)
            {
                return avg;
            }

            avg.x = avg.x / total;
            avg.z = avg.z / total;

            avg.Normalize();

            return avg;
        }

        public static Vector3 Cohesion(Transform agent, List<Transform> otherAgents)
        {
            // Points toward the XZ centre of agents within 30 units as a unit vector; neighbours
            // at (2,0,0) and (4,0,0) with the agent at the origin give (1,0,0).
            Vector3 avg = new Vector3();

            int total = 0;

            for (int i = 0; i < otherAgents.Count; i++)
            {
                Transform otherAgent = otherAgents[i];

                if (otherAgent.gameObject == agent.gameObject)
                {
                    continue;
                }

                if (Vector3.Distance(agent.position, otherAgent.position) < 30.0f)
                {
                    avg.x += otherAgent.position.x;
                    avg.z += otherAgent.position.z;
                    total++;
                }
            }

            if (total == 0)
            {
                return avg;
            }

            avg.x = avg.x / total - agent.position.x;
            avg.z = avg.z / total - agent.position.z;

            avg.Normalize();

            return avg;

        }



    }
}
