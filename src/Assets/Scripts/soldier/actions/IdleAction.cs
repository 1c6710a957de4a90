/*
 * Keeps the soldier standing still for a random time, then advances the waypoint and hands control
 * to the patrol action. Start picks the duration and zeroes movement, Update counts it down, and
 * HandleStateTransition acts once it runs out.
 */
using UnityEngine;

namespace tactical.characters.soldier.actions
{
    public class IdleAction : BaseAction
    {
        public IdleProperties Properties;

        [System.Serializable]
        public class IdleProperties
        {
            public float MinIdleTime = 1.0f;
            public float MaxIdleTime = 2.0f;
        }

        private float idleTimeLeft;

        public override void Initialize()
        {
            this.Type = ActionType.ACTION_IDLE;
        }

        public override void Start()
        {
            Debug.Log("Soldier: Start Idle Action");
            // Random.Range with floats includes both ends, so with the defaults the wait lasts
            // between 1 and 2 seconds.
            this.idleTimeLeft = Random.Range(this.Properties.MinIdleTime, this.Properties.MaxIdleTime);

            this.SoldierController.MovementVector = Vector3.zero;
        }

        public override void Stop()
        {
            Debug.Log("Soldier: Stop Idle Action");
        }

        public override void Update()
        {
            this.idleTimeLeft -= Time.deltaTime;
        }

        public override void HandleStateTransition()
        {
            if( this.idleTimeLeft <= 0.0f )
            {
                this.SoldierController.StepWaypoint();
                this.SoldierController.StartAction(ActionType.ACTION_PATROL);
                return;
            }
        }
    }
}
