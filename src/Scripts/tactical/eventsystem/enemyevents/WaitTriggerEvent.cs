/*
 * Keeps the controlled soldier in a scripted wait-trigger action until triggerObject either enters
 * boxTrigger or becomes inactive after having been active. OnEventStart passes the aim target,
 * start position and trigger object to the action and starts it. OnUpdate records whether the
 * trigger object has ever been active in the hierarchy. ConditionsFulfilled combines that record
 * with a bounds test to latch isTriggered.
 */
using tactical.characters;
using tactical.characters.soldier2;
using tactical.characters.soldier2.actions;
using tactical.characters.soldier2.actions.scripted;
using tactical.misc;
using UnityEngine;

namespace tactical.eventsystem.enemyevents
{
    public class WaitTriggerEvent : BaseEvent
    {
        [Tooltip("Transform that soldier will aim towards")]
        [SerializeField] Transform aimTargetTransform = null;

        [Tooltip("BoxCollider representing trigger")]
        [SerializeField] BoxCollider boxTrigger = null;

        [Tooltip("GameObject that we are waiting for to hit trigger")]
        [SerializeField] GameObject triggerObject = null;

        // Private, derived-fra-eksterne-parametre
        private Soldier2Controller soldierController;
        private MovementController movementController;
        
        private bool isTriggered;
        /// <summary>
        /// Lets a later deactivation of the trigger object count as a trigger, while an object that
        /// has never been active does not.
        /// </summary>
        private bool triggerObjectHasBeenActive;

        public override void OnUpdate()
        {
            if (!triggerObjectHasBeenActive && (triggerObject != null) && triggerObject.activeInHierarchy)
            {
                triggerObjectHasBeenActive = true;
            }
        }

        public override void OnEventStart()
        {
            gameObject.SetActive(true);

            isTriggered = false;

            soldierController = ObjectToControl.GetComponent<Soldier2Controller>();
            movementController = soldierController.MovementControllerComponent;

            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;
            WaitTriggerAction waitTriggerAction = scriptedBehaviour.GetAction<WaitTriggerAction>(ActionType.SCRIPTED_WAIT_TRIGGER);
            waitTriggerAction.AimTargetTransform = aimTargetTransform;
            waitTriggerAction.StartPosition = StartPosition;
            waitTriggerAction.TriggerObject = triggerObject;

            scriptedBehaviour.StartAction(ActionType.SCRIPTED_WAIT_TRIGGER);
            canStartUpdate = true;
        }

        public override void OnEventEnd()
        {
            soldierController.MovementControllerComponent.StopNavigation();
            gameObject.SetActive(false);
        }

        protected override bool ConditionsFulfilled()
        {
            // There are two ways to trigger: the trigger object was active and is now inactive in
            // the hierarchy, or its position lies inside boxTrigger according to
            // MathHelpers.PointInOrientedBounds. The bounds test runs only while the event is
            // still untriggered. Once set, isTriggered stays true until OnEventStart resets it.
            if (!triggerObject.activeInHierarchy && triggerObjectHasBeenActive)
            {
                isTriggered = true;
            }

            if (!isTriggered)
            {
                if (MathHelpers.PointInOrientedBounds(triggerObject.transform.position, boxTrigger))
                {
                    isTriggered = true;
                }
            }
            return isTriggered;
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

            Gizmos.color = AimTargetColor;
            Gizmos.DrawSphere(aimTargetTransform.position, 0.5f);
            Gizmos.DrawLine(StartPosition, aimTargetTransform.position);

            // The yellow line links the trigger object to the box trigger and is drawn only when a
            // trigger object is assigned.
            if (triggerObject != null)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(triggerObject.transform.position, boxTrigger.transform.position);
            }
        }
    }
}
