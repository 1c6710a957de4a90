/*
 * Walks a sneaking soldier forwards to a destination transform and starts SNEAK_IDLE once the
 * movement controller reports arrival.
 */
using System;
using UnityEngine;
using tactical.characters.soldier2.actions;

namespace tactical.characters.soldier2.actions.sneak
{
    public class MoveToPositionAction : BaseAction
    {
        [SerializeField]
        public MoveToPositionProperties Properties;
        public Transform destinationTransform;

        public MoveToPositionAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.SNEAK_MOVE_TO_POSITION;
        }

        public override void Start(ActionType previousActionType)
        {
            // The destination's position is sampled once here, so later moves of the transform are
            // not followed.
            SoldierController.MovementControllerComponent.WalkToPosition(destinationTransform.position, 1.0f);
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
        }

        public override void HandleStateTransition()
        {
            // Checked on each transition call. As long as the controller reports the destination
            // unreached, the action stays active.
            if(SoldierController.MovementControllerComponent.DestinationReached == true)
            {
                SoldierController.StartAction(tactical.characters.soldier2.actions.ActionType.SNEAK_IDLE);
                return;
            }
        }

        [System.Serializable]
        public class MoveToPositionProperties
        {
        }
    }
}
