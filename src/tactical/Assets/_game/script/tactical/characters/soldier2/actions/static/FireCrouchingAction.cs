/*
 * Turns a soldier toward the danger position, crouches, fires while down and stands back up,
 * driven by a seven-step state machine that Update advances. Steps that wait on animation poll the
 * animator's base layer for StandToCrouch or CrouchToStand, first for entry and then for exit.
 * While down, the soldier gets up on Abort, on losing both target and perception, or when a random
 * crouch timer runs out. That reason is kept in terminationState, and HandleStateTransition reads
 * it only once the soldier is fully up.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.@static
{
    public class FireCrouchingAction : BaseAction
    {
        [SerializeField]
        public FireCrouchingProperties Properties;
        /// <summary>
        /// Start replaces this value with CROUCH_TURN, so the turn step always runs first.
        /// </summary>
        private CrouchState currentState = CrouchState.CROUCH_WAIT_DOWN;
        /// <summary>
        /// Start does not reset this. Every path to CROUCH_IS_UP goes through UpdateIsDownState,
        /// which assigns it next to each StopCrouch call, so the value read belongs to the current
        /// run.
        /// </summary>
        private TerminationState terminationState;
        /// <summary>
        /// Counts down only in CROUCH_IS_DOWN, so time spent turning and getting down does not
        /// count.
        /// </summary>
        private float timeLeftToStand;
        /// <summary>
        /// Checked only in the fully-down step. An Abort during the turn or the get-down animation
        /// therefore takes effect once the soldier is down.
        /// </summary>
        private bool isAborted = false;

        /// <summary>
        /// Saved in Start and restored in Stop, so the movement types the crouch sets do not
        /// outlive the action.
        /// </summary>
        private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;

        public FireCrouchingAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.STATIC_FIRE_CROUCHING;
        }

        public override bool CanFireRifle()
        {
            // Firing is allowed only in the two settled poses, never during the turn or either
            // animation.
            return (currentState == CrouchState.CROUCH_IS_UP || currentState == CrouchState.CROUCH_IS_DOWN);
        }

        public override bool IsStopped()
        {
            // Together with Abort, this lets outside code request a stand-up and poll until the
            // stand-up animation has finished.
            return (currentState == CrouchState.CROUCH_IS_UP);
        }

        public override void Abort()
        {
            isAborted = true;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();

            movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);

            isAborted = false;
            // Clearing the flag keeps an Abort from a previous run from ending this crouch early.
            currentState = CrouchState.CROUCH_TURN;
        }

        public override void Stop()
        {
            // Undoes everything the crouch set, even when the action is interrupted mid-animation:
            // standing aim layer, halted navigation, the saved movement type and both crouch
            // flags.
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);

            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            SoldierController.IsCrouching = false;
        }

        private void UpdateTurnState()
        {
            if (SoldierController.MovementControllerComponent.IsTurningStanding() == false)
            {
                SoldierController.MovementControllerComponent.StopNavigation();

                // Setting the bool starts the stand-to-crouch animation that the next two steps
                // wait for.
                SoldierController.AnimatorComponent.SetBool("IsCrouching", true);
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
                currentState = CrouchState.CROUCH_WAIT_DOWN;

                SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);

                // When standing fire is disallowed, no timer is drawn. The crouch then lasts until
                // Abort or until both target and perception are lost.
                if (Properties.CanEnterFireStanding == true)
                {
                    timeLeftToStand = UnityEngine.Random.Range(Properties.MinCrouchTime, Properties.MaxCrouchTime);
                }

                SoldierController.IsCrouching = true;
            }
        }

        private void UpdateWaitDownState()
        {
            // Entry is awaited first, because a test for exit alone would pass before the
            // transition has started.
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch") == true)
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
                currentState = CrouchState.CROUCH_GET_DOWN;
            }
        }

        private void UpdateGetDownState()
        {
            // Leaving StandToCrouch means the soldier is fully down. The blend call then takes
            // true, as it does after each finished animation here.
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch") == false)
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, true);
                currentState = CrouchState.CROUCH_IS_DOWN;
            }
        }

        private void UpdateIsDownState()
        {
            // Abort is checked before the other exits and is recorded as a stand termination.
            // HandleStateTransition does not act on it while the flag stays set.
            if (isAborted == true)
            {
                StopCrouch();
                terminationState = TerminationState.TERMINATE_STAND;
                return;
            }
            else if (SoldierController.HasTarget == false && SoldierController.PerceptedPlayer == false)
            {
                // Reached only when the soldier has neither a target nor a perceived player;
                // either one alone keeps it crouched.
                terminationState = TerminationState.TERMINATE_NO_TARGET;
                StopCrouch();
                return;
            }

            if (Properties.CanEnterFireStanding == true)
            {
                // For example, a draw of 7 seconds at 60 frames per second reaches zero after
                // about 420 frames in this step.
                timeLeftToStand -= Time.deltaTime;

                if (timeLeftToStand <= 0.0f)
                {
                    terminationState = TerminationState.TERMINATE_STAND;
                    StopCrouch();
                }
            }
        }

        private void UpdateWaitUpState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand") == true)
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = CrouchState.CROUCH_GET_UP;
            }
        }

        private void UpdateGetUpState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand") == false)
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
                currentState = CrouchState.CROUCH_IS_UP;
            }
        }

        private void UpdateIsUpState()
        {

        }

        private void StopCrouch()
        {
            // Clearing the bool starts the crouch-to-stand animation. CanFireRifle stays false
            // until CROUCH_IS_UP is reached.
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            currentState = CrouchState.CROUCH_WAIT_UP;
        }

        public override void Update()
        {
            switch (currentState)
            {
                case CrouchState.CROUCH_TURN:
                    UpdateTurnState();
                    break;

                case CrouchState.CROUCH_WAIT_DOWN:
                    UpdateWaitDownState();
                    break;

                case CrouchState.CROUCH_GET_DOWN:
                    UpdateGetDownState();
                    break;

                case CrouchState.CROUCH_IS_DOWN:
                    UpdateIsDownState();
                    break;

                case CrouchState.CROUCH_WAIT_UP:
                    UpdateWaitUpState();
                    break;

                case CrouchState.CROUCH_GET_UP:
                    UpdateGetUpState();
                    break;

                case CrouchState.CROUCH_IS_UP:
                    UpdateIsUpState();
                    break;
            }
        }

        public override void HandleStateTransition()
        {
            // While aborted, no next action is started, and the code that called Abort can poll
            // IsStopped.
            if (isAborted == true)
            {
                return;
            }

            // No switch happens before the stand-up animation has finished, so the soldier never
            // leaves this action while crouched.
            if (currentState != CrouchState.CROUCH_IS_UP)
            {
                return;
            }
            else if (terminationState == TerminationState.TERMINATE_STAND)
            {
                SoldierController.StartAction(tactical.characters.soldier2.actions.ActionType.STATIC_FIRE_STANDING);
            }
            else if(terminationState == TerminationState.TERMINATE_NO_TARGET)
            {
                SoldierController.StartAction(ActionType.STATIC_IDLE);
            }
        }

        [System.Serializable]
        public class FireCrouchingProperties
        {
            public bool CanEnterFireStanding = true;
            public float MinCrouchTime = 5.0f;
            public float MaxCrouchTime = 10.0f;
        }

        private enum CrouchState
        {
            CROUCH_TURN = 0,
            CROUCH_WAIT_DOWN,
            CROUCH_GET_DOWN,
            CROUCH_IS_DOWN,
            CROUCH_WAIT_UP,
            CROUCH_GET_UP,
            CROUCH_IS_UP
        }

        private enum TerminationState
        {
            TERMINATE_STAND = 0,
            TERMINATE_NO_TARGET
        }
    }
}
