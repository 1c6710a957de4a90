/*
 * Walks the soldier to StartPosition at a fixed movement type while looking at an aim target. Once
 * the destination is reached, it keeps turning on the spot to face that target. The movement
 * controller is cached in Initialize and used by Start and Update, so Initialize must run first.
 */
using UnityEngine;
using tactical.characters.soldier2.actions;

namespace tactical.characters.soldier2.actions.scripted
{
    public class WaitTriggerAction : BaseAction
    {
        [SerializeField]
        public WaitTriggerProperties Properties;

        public Transform AimTargetTransform;
        public Vector3 StartPosition;
        public GameObject TriggerObject;

        private MovementController movementController;

        public WaitTriggerAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.SCRIPTED_WAIT_TRIGGER;
            // Start and Update dereference this reference without checking it, so calling either
            // before Initialize fails.
            movementController = SoldierController.MovementControllerComponent;
        }

        public override void Start(ActionType previousActionType)
        {
            movementController.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
            movementController.WalkToPosition(StartPosition, 1.0f);
            movementController.SetLookAtPosition(AimTargetTransform.position);
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
            // Before arrival the look-at point set in Start stays fixed. After arrival the aim
            // target's position is read again each frame, so a moving target is followed.
            if (movementController.DestinationReached)
            {
                movementController.TurnTowardsPositionStanding(AimTargetTransform.position);
            }
        }

        public override void HandleStateTransition()
        {
        }

        [System.Serializable]
        public class WaitTriggerProperties
        {
        }
    }
}
