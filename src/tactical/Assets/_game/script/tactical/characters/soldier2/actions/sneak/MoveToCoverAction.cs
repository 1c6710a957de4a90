/*
 * Walks a sneaking soldier to a destination transform, forwards or backwards depending on
 * walkBackwards. It starts SNEAK_IDLE once the movement controller reports the destination
 * reached.
 */
using System;
using UnityEngine;
using tactical.characters.soldier2.actions;

namespace tactical.characters.soldier2.actions.sneak
{
    public class MoveToCoverAction : BaseAction
    {
        [SerializeField]
        public MoveToCoverProperties Properties;
        /// <summary>
        /// Must be assigned before Start. Its position is read only once there, so moving the
        /// transform afterwards does not redirect the walk.
        /// </summary>
        public Transform destinationTransform;
        public bool walkBackwards;

        public MoveToCoverAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.SNEAK_MOVE_TO_COVER;
        }

        public override void Start(ActionType previousActionType)
        {
            // Read only at Start, so changing it in the middle of a walk has no effect until the
            // action starts again.
            if (walkBackwards == true)
            {
                SoldierController.MovementControllerComponent.WalkBackToPosition(destinationTransform.position, 1.0f);
            }
            else
            {
                SoldierController.MovementControllerComponent.WalkToPosition(destinationTransform.position, 1.0f);
            }
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
        }

        public override void HandleStateTransition()
        {
            // Returning right after StartAction keeps this method from doing more work for the
            // action being replaced.
            if (SoldierController.MovementControllerComponent.DestinationReached == true)
            {
                SoldierController.StartAction(tactical.characters.soldier2.actions.ActionType.SNEAK_IDLE);
                return;
            }
        }

        [System.Serializable]
        public class MoveToCoverProperties
        {
        }
    }
}
