/*
 * Crouches the soldier to fire from cover for a random time, then stands it back up and moves on
 * to the exit-from-cover-fire action. Update drives a six-stage state machine. Two stages follow
 * the animator into the stand-to-crouch clip and out of it, a crouched stage counts down the fire
 * time or reacts to Abort, and two more stages follow the crouch-to-stand clip to the final
 * upright stage. CanFireRifle allows firing only in the settled crouched and upright stages, and
 * IsStopped reports the upright one. Start saves the movement type that Stop later restores.
 */
using System;
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class CoverFireCrouchingAction : BaseAction
    {
        [Serializable]
        public class CoverFireCrouchingProperties
        {
            public float MinFireTime = 5.0f;
            public float MaxFireTime = 10.0f;
        }

        /// <summary>
        /// Stages run in declaration order; each WAIT stage waits for the animator to enter a clip,
        /// and the matching GET stage waits for it to leave that clip.
        /// </summary>
        private enum CrouchState
        {
            CROUCH_WAIT_DOWN = 0,
            CROUCH_GET_DOWN,
            CROUCH_IS_DOWN,
            CROUCH_WAIT_UP,
            CROUCH_GET_UP,
            CROUCH_IS_UP
        }


        public CoverFireCrouchingProperties Properties;

        private CrouchState currentState = CrouchState.CROUCH_WAIT_DOWN;

        private float fireTimeLeft = 0.0f;

        /// <summary>
        /// Abort can set this at any time, but it is only acted on in CROUCH_IS_DOWN; Start clears
        /// it.
        /// </summary>
        private bool isAborted = false;

        /// <summary>
        /// Saved in Start and restored in Stop, so the crouch movement type does not outlive the
        /// action.
        /// </summary>
        private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;

        public CoverFireCrouchingAction() : base()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_COVER_FIRE_CROUCHING;
        }

        public override bool CanFireRifle()
        {
            return ((currentState == CrouchState.CROUCH_IS_UP) || (currentState == CrouchState.CROUCH_IS_DOWN));
        }

        public override bool IsStopped()
        {
            return (currentState == CrouchState.CROUCH_IS_UP);
        }

        public override void Abort()
        {
            isAborted = true;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();

            // Setting the animator bool starts the stand-to-crouch transition that
            // CROUCH_WAIT_DOWN then watches for.
            SoldierController.AnimatorComponent.SetBool("IsCrouching", true);
            currentState = CrouchState.CROUCH_WAIT_DOWN;

            movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;

            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);

            // The defaults give a crouched firing time of 5 to 10 seconds, counted only while in
            // CROUCH_IS_DOWN.
            fireTimeLeft = UnityEngine.Random.Range(Properties.MinFireTime, Properties.MaxFireTime);

            SoldierController.IsCrouching = true;
            isAborted = false;
        }

        public override void Stop()
        {
            // Resets the aim layer, restores the saved movement type and clears both crouch flags
            // even when the action is stopped partway through the crouch.
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
            SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);

            SoldierController.IsCrouching = false;
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
        }

        private void UpdateWaitDownState()
        {
            // The clip must be seen as entered first. Right after the bool is set the animator may
            // still be in its previous state, and without this stage the leave test in
            // CROUCH_GET_DOWN would pass at once.
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
                currentState = CrouchState.CROUCH_GET_DOWN;
            }
        }

        private void UpdateGetDownState()
        {
            if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, true);
                currentState = CrouchState.CROUCH_IS_DOWN;
            }
        }

        private void UpdateIsDownState()
        {
            // An abort and an expired timer can both call StopCrouch in the same frame, which only
            // repeats the same two assignments.
            if (isAborted)
            {
                StopCrouch();
            }


            // The timer only starts once the crouch clip has finished, so the animation time is
            // added on top of the drawn fire time.
            fireTimeLeft -= Time.deltaTime;
            if (fireTimeLeft <= 0)
            {
                StopCrouch();
            }
        }

        private void UpdateWaitUpState()
        {
            if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = CrouchState.CROUCH_GET_UP;
            }
        }

        private void UpdateGetUpState()
        {
            if(!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
                currentState = CrouchState.CROUCH_IS_UP;
            }
        }

        private void UpdateIsUpState()
        {
        }

        

        /// <summary>
        /// Clearing the bool starts the crouch-to-stand transition that CROUCH_WAIT_UP watches for.
        /// </summary>
        private void StopCrouch()
        {
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            currentState = CrouchState.CROUCH_WAIT_UP;
        }

        public override void Update()
        {
            switch(currentState)
            {
                case CrouchState.CROUCH_WAIT_DOWN:
                    {
                        UpdateWaitDownState();
                        break;
                    }
                case CrouchState.CROUCH_GET_DOWN:
                    {
                        UpdateGetDownState();
                        break;
                    }
                case CrouchState.CROUCH_IS_DOWN:
                    {
                        UpdateIsDownState();
                        break;
                    }
                case CrouchState.CROUCH_WAIT_UP:
                    {
                        UpdateWaitUpState();
                        break;
                    }
                case CrouchState.CROUCH_GET_UP:
                    {
                        UpdateGetUpState();
                        break;
                    }
                case CrouchState.CROUCH_IS_UP:
                    {
                        UpdateIsUpState();
                        break;
                    }
            }
        }

        public override void HandleStateTransition()
        {
            // An aborted action stays in CROUCH_IS_UP, where IsStopped returns true, instead of
            // starting the exit action itself.
            if (isAborted)
            {
                return;
            }

            if (currentState == CrouchState.CROUCH_IS_UP)
            {
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_EXIT_COVER_FIRE);
            }
        }
    }
}
