/*
 * Starts a scripted look-around on the controlled soldier, aimed at aimTarget. OnEventStart clears
 * IsDone, activates the event object, gives the action its aim target and starts it. OnEventEnd
 * stops navigation and deactivates the object again.
 */
using tactical.characters.soldier2;
using tactical.characters.soldier2.actions;
using tactical.characters.soldier2.actions.scripted;
using UnityEngine;

namespace tactical.eventsystem.enemyevents
{
    public class LookAroundEvent : BaseEvent
    {
        [SerializeField] Transform aimTarget = null;

        private Soldier2Controller soldierController;

        public override void OnEventStart()
        {
            soldierController = ObjectToControl.GetComponent<Soldier2Controller>();
            IsDone = false;

            gameObject.SetActive(true);

            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;
            LookAroundAction lookAroundAction = scriptedBehaviour.GetAction<LookAroundAction>(ActionType.SCRIPTED_LOOK_AROUND);
            lookAroundAction.AimTarget = aimTarget;
            scriptedBehaviour.StartAction(ActionType.SCRIPTED_LOOK_AROUND);
            canStartUpdate = true;
        }

        public override void OnEventEnd()
        {
            soldierController.MovementControllerComponent.StopNavigation();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns false on every call, so this event never reports its conditions as met; it only
        /// ends when OnEventEnd is called.
        /// </summary>
        protected override bool ConditionsFulfilled()
        {
            return false;
        }

        protected override void FireEvent()
        {
        }

        private void OnDrawGizmosSelected()
        {
            DebugDraw();
        }

        public override void DebugDraw()
        {
            Gizmos.color = DestinationPositionColor;
            Gizmos.DrawCube(StartPosition, new Vector3(0.5f, 0.5f, 0.5f));

            // Draws the aim target as a sphere and links it to the start position with a line.
            Gizmos.color = AimTargetColor;
            Gizmos.DrawSphere(aimTarget.position, 0.5f);
            Gizmos.DrawLine(StartPosition, aimTarget.position);
        }
    }
}
