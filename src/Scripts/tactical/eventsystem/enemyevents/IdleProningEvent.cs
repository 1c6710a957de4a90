/*
 * Keeps a scripted soldier in its idle-proning action for a random span, then finishes once that
 * action has stopped. OnEventStart looks up the Soldier2Controller on ObjectToControl, gives the
 * idle-proning action its attack transform and start position, draws the idle time and starts the
 * action. ConditionsFulfilled counts that time down, aborts the action when it runs out and then
 * waits for IsStopped. OnEventEnd stops navigation and the action and deactivates the event
 * object.
 */
using tactical.characters;
using tactical.characters.soldier2;
using tactical.characters.soldier2.actions;
using tactical.characters.soldier2.actions.scripted;
using UnityEngine;

namespace tactical.eventsystem.enemyevents
{
    public class IdleProningEvent : BaseEvent
    {
        [Tooltip("Min time for soldier to fire (using random between min/max)")]
        [SerializeField] private float minIdleTime = 1.5f;

        [Tooltip("Max time for soldier to fire (using random between min/max)")]
        [SerializeField] private float maxIdleTime = 3.0f;

        [Tooltip("Transform to attack")]
        [SerializeField] Transform attackTransform = null;

        // Private, derived-fra-eksterne-parametre
        private float idleTimeLeft;
        private Soldier2Controller soldierController;
        private MovementController movementController;

        public override void OnEventStart()
        {
            gameObject.SetActive(true);
            soldierController = ObjectToControl.GetComponent<Soldier2Controller>();
            movementController = soldierController.MovementControllerComponent;
            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;

            IdleProningAction idleProningAction = scriptedBehaviour.GetAction<IdleProningAction>(ActionType.SCRIPTED_IDLE_PRONING);
            idleProningAction.AttackTransform = attackTransform;
            idleProningAction.StartPosition = StartPosition;

            // Sæt ting vi skal bruge til når vi skal hoppe over!! (da hele OnUpdate ikke køres!!)
            idleTimeLeft = Random.Range(minIdleTime, maxIdleTime);

            scriptedBehaviour.StartAction(ActionType.SCRIPTED_IDLE_PRONING);
            canStartUpdate = true;
        }

        /// <summary>
        /// Navigation is stopped before the action itself, and the event object is deactivated
        /// last, undoing the activation done in OnEventStart.
        /// </summary>
        public override void OnEventEnd()
        {
            soldierController.MovementControllerComponent.StopNavigation();

            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;
            IdleProningAction idleProningAction = scriptedBehaviour.GetAction<IdleProningAction>(ActionType.SCRIPTED_IDLE_PRONING);

            // Stop soldier
            idleProningAction.Stop();

            gameObject.SetActive(false);
        }

        protected override bool ConditionsFulfilled()
        {
            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;
            IdleProningAction idleProningAction = scriptedBehaviour.GetAction<IdleProningAction>(ActionType.SCRIPTED_IDLE_PRONING);
            // With a drawn time of 2.0 s and frames of about 0.0167 s, roughly 120 calls pass
            // before the countdown reaches zero. The call that crosses zero aborts the action but
            // still returns false, so completion can be reported no earlier than the next call,
            // once IsStopped is true. If the drawn time is zero or below, no abort happens here
            // and IsStopped alone decides.
            if (idleTimeLeft > 0)
            {
                idleTimeLeft -= Time.deltaTime;
                if (idleTimeLeft <= 0.0f)
                {
                    idleProningAction.Abort();
                }
                return false;
            }
            return idleProningAction.IsStopped();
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

            Gizmos.color = AttackTargetColor;
            Gizmos.DrawSphere(attackTransform.position, 0.5f);
            Gizmos.DrawLine(StartPosition, attackTransform.position);
        }
    }
}
