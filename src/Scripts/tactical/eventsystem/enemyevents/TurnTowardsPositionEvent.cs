/*
 * Turns the controlled soldier toward aimTarget with a scripted action and holds that direction
 * for a random time. OnEventStart gives the action its target, fixes an absolute end time, sets
 * the movement type to MOVEMENT_3 and starts the action. ConditionsFulfilled compares the clock
 * with that end time. OnEventEnd stops navigation and deactivates the event object.
 */
using tactical.characters;
using tactical.characters.soldier2;
using tactical.characters.soldier2.actions;
using tactical.characters.soldier2.actions.scripted;
using UnityEngine;

namespace tactical.eventsystem.enemyevents
{
    public class TurnTowardsPositionEvent : BaseEvent
    {
        [Tooltip("Min time to stay in this direction")]
        [SerializeField] float minTimeToAim = 2.0f;

        [Tooltip("Max time to stay in this direction")]
        [SerializeField] float maxTimeToAim = 4.0f;

        [Tooltip("Transform of position to turn towards")]
        [SerializeField] Transform aimTarget = null;

        // Private, derived-fra-eksterne-parametre
        private Soldier2Controller soldierController;
        private float aimEndTime;

        public override void OnEventStart()
        {
            soldierController = ObjectToControl.GetComponent<Soldier2Controller>();

            gameObject.SetActive(true);

            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;
            TurnTowardsPositionAction turnTowardsPositionAction = scriptedBehaviour.GetAction<TurnTowardsPositionAction>(ActionType.SCRIPTED_TURN_TOWARDS_POSITION);
            turnTowardsPositionAction.AimTarget = aimTarget;

            // Stores an absolute deadline rather than a countdown. Starting at Time.time 10 with a
            // draw of 3.0 gives an end time of 13, and the condition becomes true on the first
            // check at or after that moment, however often checks happen.
            aimEndTime = Time.time + Random.Range(minTimeToAim, maxTimeToAim);

            soldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);

            scriptedBehaviour.StartAction(ActionType.SCRIPTED_TURN_TOWARDS_POSITION);
            canStartUpdate = true;
        }

        public override void OnEventEnd()
        {
            soldierController.MovementControllerComponent.StopNavigation();
            gameObject.SetActive(false);
        }

        protected override bool ConditionsFulfilled()
        {
            return Time.time >= aimEndTime;
        }

        protected override void FireEvent()
        {
        }

        public override void DebugDraw()
        {
            Gizmos.color = DestinationPositionColor;
            Gizmos.DrawCube(StartPosition, new Vector3(0.5f, 0.5f, 0.5f));

            Gizmos.color = AimTargetColor;
            Gizmos.DrawSphere(aimTarget.position, 0.5f);
            Gizmos.DrawLine(StartPosition, aimTarget.position);
        }
    }
}
