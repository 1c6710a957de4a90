/*
 * Holds a stationary soldier facing forward with rifle fire disallowed. It moves to
 * STATIC_LOOK_AROUND when the controller reports a perceived player, an imminent perception or a
 * target.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.@static
{
    public class IdleAction : BaseAction
    {
        [SerializeField]
        public IdleProperties Properties;

        public IdleAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.STATIC_IDLE;
        }

        public override void Start(ActionType previousActionType)
        {
            // Resets DangerPosition to one unit ahead of the aim origin along the body's forward
            // axis. The turn therefore keeps the current heading, and later actions aim there
            // until the position changes.
            SoldierController.DangerPosition = (SoldierController.AimFromTransform.position + SoldierController.transform.forward);
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
        }

        public override void Stop()
        {
        }

        public override bool CanFireRifle()
        {
            return false;
        }

        public override void Update()
        {
        }

        public override void HandleStateTransition()
        {
            // The perception checks come first, and a target alone leads to the same action.
            if (SoldierController.AboutToPerceptPlayer || SoldierController.PerceptedPlayer == true)
            {
                SoldierController.StartAction(ActionType.STATIC_LOOK_AROUND);
                return;
            }
            else if (SoldierController.HasTarget == true)
            {
                SoldierController.StartAction(ActionType.STATIC_LOOK_AROUND);
                return;
            }
        }

        [System.Serializable]
        public class IdleProperties
        {
        }
    }
}
