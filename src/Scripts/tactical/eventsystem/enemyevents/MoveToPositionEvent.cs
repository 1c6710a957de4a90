/*
 * Sends the controlled soldier to destinationTransform using scripted move-to-position behaviour
 * and finishes when the soldier is close enough. The inspector fields set movement type, speed,
 * aim-target priority and blocker handling. OnEventStart copies all of these, plus the destination
 * and aim targets, onto the soldier's move-to-position action and then starts it.
 * ConditionsFulfilled polls the distance to the destination, and OnEventEnd stops navigation and
 * deactivates the event object.
 */
using tactical.characters;
using tactical.characters.soldier2;
using tactical.characters.soldier2.actions;
using tactical.characters.soldier2.actions.scripted;
using tactical.misc;
using UnityEngine;
using System;

namespace tactical.eventsystem.enemyevents
{
    public class MoveToPositionEvent : BaseEvent
    {
        [Tooltip("Type of movement for the soldier")]
        [SerializeField] MoveToPositionAction.MovementState movementState = MoveToPositionAction.MovementState.MOVEMENT_ALERTED_180_AIM;

        [Tooltip("Speed of movement (walk or run)")]
        [SerializeField] MoveToPositionAction.MovementSpeed movementSpeed;

        [Tooltip("Strategy for how to prioritize aim-targets (only closest supported yet)")]
        [SerializeField] MoveToPositionAction.TargetPriorityState targetPriority;

        [Tooltip("If activated, aim-target will be ignored if soldier doesn't have line-of-sight to it")]
        [SerializeField] bool handleAimBlockers = true;

        [Tooltip("If activated, soldier will keep aiming at target if target is blocked")]
        [SerializeField] bool keepBlockedTargets = true;

        [Tooltip("Min time soldier will keep a new aim-target")]
        [SerializeField] float minTimeToKeepTarget = 0.75f;

        [Tooltip("Transform representing destination of movement")]
        [SerializeField] Transform destinationTransform = null;

        [Tooltip("Array of aim-target(s) to handle while moving")]
        [SerializeField] Transform[] aimTargetArray = null;

        // Private, derived-fra-eksterne-parametre
        private Soldier2Controller soldierController;
        private MovementController movementController;

        /// <summary>
        /// Reads the transform on every call, so a destination moved at runtime is reported at its
        /// current position.
        /// </summary>
        public override Vector3 GetDestinationPosition()
        {
            return destinationTransform.position;
        }

        public override void OnEventStart()
        {
            gameObject.SetActive(true);

            soldierController = ObjectToControl.GetComponent<Soldier2Controller>();
            movementController = soldierController.MovementControllerComponent;

            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;
            MoveToPositionAction moveToPositionAction = scriptedBehaviour.GetAction<MoveToPositionAction>(ActionType.SCRIPTED_MOVE_TO_POSITION);
            moveToPositionAction.TypeOfMovement = movementState;
            moveToPositionAction.MoveSpeed = movementSpeed;
            moveToPositionAction.TargetPriority = targetPriority;
            moveToPositionAction.HandleAimBlockers = handleAimBlockers;
            moveToPositionAction.KeepBlockedTargets = keepBlockedTargets;
            moveToPositionAction.MinTimeToKeepTarget = minTimeToKeepTarget;

            // The action receives the Transform references themselves, not snapshots of their
            // positions.
            moveToPositionAction.DestinationTransform = destinationTransform;
            moveToPositionAction.SetTargetArray(aimTargetArray);
            
            // Every setting is assigned before StartAction, so the action already carries this
            // event's values when it is started.
            scriptedBehaviour.StartAction(ActionType.SCRIPTED_MOVE_TO_POSITION);
            canStartUpdate = true;
        }

        public override void OnEventEnd()
        {
            soldierController.MovementControllerComponent.StopNavigation();
            gameObject.SetActive(false);
        }

        protected override bool ConditionsFulfilled()
        {
            // Compares the squared distance with 1, which equals a radius of 1 unit without taking
            // a square root. An offset of (0.6, 0, 0.8) gives 0.36 + 0.64 = 1.0 and counts as
            // arrived, while (0.8, 0, 0.8) gives 1.28 and does not. Height differences count too,
            // because all three axes are used.
            return (soldierController.transform.position - destinationTransform.position).sqrMagnitude <= 1;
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
            Gizmos.color = StartPositionColor;
            Gizmos.DrawCube(StartPosition, new Vector3(0.5f, 0.5f, 0.5f));

            Gizmos.color = DestinationPositionColor;
            Gizmos.DrawCube(destinationTransform.position, new Vector3(0.5f, 0.5f, 0.5f));

            Gizmos.color = MovementColor;
            Gizmos.DrawLine(StartPosition, destinationTransform.position);

            Gizmos.color = AimTargetColor;
            // For each aim target, draws a sphere and a line from the point that GetClosestPoint
            // returns on the start-to-destination path. This shows which part of the route each
            // target is linked to.
            for (int a = 0; a < aimTargetArray.Length; a++)
            {
                Gizmos.DrawSphere(aimTargetArray[a].position, 0.5f);

                Vector3 closestPoint = MathHelpers.GetClosestPoint(StartPosition, destinationTransform.position, aimTargetArray[a].position, true);
                Gizmos.DrawLine(closestPoint, aimTargetArray[a].position);
            }
        }
    }
}
