/*
 * Keeps a patrolling soldier standing still for a while between waypoints. Start takes the wait
 * from IdleTimeOverride when one was set, otherwise from a random range, and then consumes the
 * override. In HandleStateTransition a pending investigation takes priority over everything. Once
 * the wait is over, the patrol action is stepped to its next waypoint and patrolling resumes
 * unless that waypoint counts as already reached.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.patrol
{
    public class IdleAction : BaseAction
    {
        [Serializable]
        public class IdleProperties
        {

            public float MinIdleTime = 1.0f;
            public float MaxIdleTime = 1.1f;
        }

        public IdleProperties Properties;

        float idleTimeLeft = -1;

        public IdleAction()
        {
        }

        /// <summary>
        /// A one-time wait in seconds for the next Start; any negative value means none is set.
        /// </summary>
        public float IdleTimeOverride { get; set; }

        public override void Initialize()
        {
            // Starts negative so the first Start uses the random range.
            IdleTimeOverride = -1;
            Type = ActionType.PATROL_IDLE;
        }

        public override void Start(ActionType previousActionType)
        {
            if (IdleTimeOverride >= 0f)
            {
                idleTimeLeft = IdleTimeOverride;
            }
            else
            {
                idleTimeLeft = UnityEngine.Random.Range(Properties.MinIdleTime, Properties.MaxIdleTime);
            }
            // Reset after use, so later idles go back to the random range.
            IdleTimeOverride = -1;
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
            idleTimeLeft -= Time.deltaTime;
        }

        public override void HandleStateTransition()
        {
            // Checked before the timer, so an investigation can interrupt the wait at any time;
            // the flag is cleared after the new action has started.
            if (SoldierController.ShouldInvestigate)
            {
                SoldierController.StartAction(ActionType.PATROL_INVESTIGATE);
                SoldierController.ShouldInvestigate = false;
                return;
            }

            if (idleTimeLeft <= 0f &&
                SoldierBehaviour.GetAction<PatrolAction>(ActionType.PATROL_PATROL).HasWaypoint())
            {
                SoldierBehaviour.GetAction<PatrolAction>(ActionType.PATROL_PATROL).StepWaypoint();
                // If the stepped waypoint is already reached the soldier stays idle, and because
                // the timer is still at or below zero, the next call steps again.
                if (!SoldierBehaviour.GetAction<PatrolAction>(ActionType.PATROL_PATROL).WaypointReached())
                {
                    SoldierController.StartAction(ActionType.PATROL_PATROL);
                }

                return;
            }
        }
    }
}
