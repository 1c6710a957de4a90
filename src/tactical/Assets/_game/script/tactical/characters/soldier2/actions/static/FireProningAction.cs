/*
 * Turns a soldier toward the danger position, goes prone and fires while down. Once it has neither
 * a target nor a perceived player, it stands back up and starts STATIC_IDLE. A seven-step state
 * machine in Update waits on the animator's base layer, first for entry into StandToProne or
 * ProneToStand and then for exit. Start saves the movement type, and Stop restores it along with
 * the standing aim layer and cleared prone flags.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.@static
{
    public class FireProningAction : BaseAction
    {
        [SerializeField]
        public FireProningProperties Properties;
        /// <summary>
        /// Start replaces this value with PRONE_TURN, so the turn step always runs first.
        /// </summary>
        private ProneState currentState = ProneState.PRONE_WAIT_DOWN;
        private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;

        public FireProningAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.STATIC_FIRE_PRONING;
        }

        public override bool CanFireRifle()
        {
            // Firing is allowed only in the settled prone or standing pose, not during the turn or
            // either animation.
            return (currentState == ProneState.PRONE_IS_UP || currentState == ProneState.PRONE_IS_DOWN);
        }

        public override void Start(ActionType previousActionType)
        {
            // Navigation is halted so that no walk goes on underneath the in-place turn.
            SoldierController.MovementControllerComponent.StopNavigation();

            movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);

            currentState = ProneState.PRONE_TURN;
        }

        public override void Stop()
        {
            // Runs on any exit, including one in the middle of an animation, so the prone flags
            // and movement type are not left set after the action ends.
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);

            SoldierController.AnimatorComponent.SetBool("IsProning", false);
            SoldierController.IsProning = false;
        }

        private void UpdateTurnState()
        {
            if (SoldierController.MovementControllerComponent.IsTurningStanding() == false)
            {
                SoldierController.MovementControllerComponent.StopNavigation();

                // Setting the bool starts the stand-to-prone animation that the next two steps
                // wait for. MOVEMENT_6 replaces the MOVEMENT_3 used during the turn.
                SoldierController.AnimatorComponent.SetBool("IsProning", true);
                SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_6);
                SoldierController.IsProning = true;
                currentState = ProneState.PRONE_WAIT_DOWN;
            }
        }

        private void UpdateWaitDownState()
        {
            // Entry is awaited first, because a test for exit alone would pass before the
            // transition had begun.
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne") == true)
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false);
                currentState = ProneState.PRONE_GET_DOWN;
            }
        }

        private void UpdateGetDownState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne") == false)
            {
                // This flag was already set in the turn step, and it is set again once the soldier
                // is fully down.
                SoldierController.IsProning = true;
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, true);
                currentState = ProneState.PRONE_IS_DOWN;
            }
        }

        private void UpdateIsDownState()
        {
            // There is no timer or Abort here. The soldier stays down as long as either a target
            // or a perceived player remains.
            if (SoldierController.HasTarget == false && SoldierController.PerceptedPlayer == false)
            {
                StopProne();
            }
        }

        private void UpdateWaitUpState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand") == true)
            {
                // The flag is cleared as soon as the stand-up animation begins, not when it ends.
                SoldierController.IsProning = false;
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = ProneState.PRONE_GET_UP;
            }
        }

        private void UpdateGetUpState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand") == false)
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
                currentState = ProneState.PRONE_IS_UP;
            }
        }

        private void UpdateIsUpState()
        {

        }

        private void StopProne()
        {
            // Clearing the bool starts ProneToStand, and CanFireRifle stays false until
            // PRONE_IS_UP.
            SoldierController.AnimatorComponent.SetBool("IsProning", false);
            currentState = ProneState.PRONE_WAIT_UP;
        }

        public override void Update()
        {
            switch (currentState)
            {
                case ProneState.PRONE_TURN:
                    UpdateTurnState();
                    break;

                case ProneState.PRONE_WAIT_DOWN:
                    UpdateWaitDownState();
                    break;

                case ProneState.PRONE_GET_DOWN:
                    UpdateGetDownState();
                    break;

                case ProneState.PRONE_IS_DOWN:
                    UpdateIsDownState();
                    break;

                case ProneState.PRONE_WAIT_UP:
                    UpdateWaitUpState();
                    break;

                case ProneState.PRONE_GET_UP:
                    UpdateGetUpState();
                    break;

                case ProneState.PRONE_IS_UP:
                    UpdateIsUpState();
                    break;
            }
        }

        public override void HandleStateTransition()
        {
            // The next action starts only once the soldier is fully standing, and STATIC_IDLE is
            // the only exit chosen here.
            if (currentState != ProneState.PRONE_IS_UP)
            {
                return;
            }
            else
            {
                SoldierController.StartAction(ActionType.STATIC_IDLE);
            }
        }

        [System.Serializable]
        public class FireProningProperties
        {
        }

        private enum ProneState
        {
            PRONE_TURN = 0,
            PRONE_WAIT_DOWN,
            PRONE_GET_DOWN,
            PRONE_IS_DOWN,
            PRONE_WAIT_UP,
            PRONE_GET_UP,
            PRONE_IS_UP
        }
    }
}
