/*
 * Walks the soldier toward one waypoint at a time from a serialized array and switches to the idle
 * action on arrival. Update steers toward the current waypoint, HandleStateTransition checks the
 * distance, and StepWaypoint moves the index forward with wraparound.
 */
using UnityEngine;

namespace tactical.characters.soldier.actions
{
    public class PatrolAction : BaseAction
    {
        [System.Serializable]
        public class PatrolProperties
        {
            public Transform[] waypointArray;
        }

        public PatrolProperties Properties;

        private int currentWaypointIndex = 0;

        public override void Initialize()
        {
            this.Type = ActionType.ACTION_PATROL;
        }

        public override void Start()
        {
            Debug.Log("Soldier: Start Patrol Action");
        }

        public override void Stop()
        {
            Debug.Log("Soldier: Stop Patrol Action");
        }

        /// <summary>
        /// Wraps to index 0 past the end, so with three waypoints the index runs 0, 1, 2, 0.
        /// </summary>
        public void StepWaypoint()
        {
            this.currentWaypointIndex++;
            if (this.currentWaypointIndex >= this.Properties.waypointArray.Length)
            {
                this.currentWaypointIndex = 0;
            }
        }

        public override void Update()
        {
            // Normalizing before scaling makes the speed WalkVelocity at any distance; an empty
            // waypoint array makes this indexing throw.
            var direction = this.Properties.waypointArray[this.currentWaypointIndex].position - this.SoldierController.transform.position;
            direction.Normalize();
            direction *= this.SoldierController.WalkVelocity;

            this.SoldierController.MovementVector = direction;
        }

        private bool WaypointReached()
        {
            // Arrival is a 3D distance of 1 unit or less, so height differences count too.
            if((this.Properties.waypointArray[this.currentWaypointIndex].position - this.SoldierController.transform.position).magnitude <= 1.0f)
            {
                return true;
            }

            return false;
        }

        public override void HandleStateTransition()
        {
            if(this.WaypointReached())
            {
                this.SoldierController.StartAction(ActionType.ACTION_IDLE);
                return;
            }
        }
    }
}
