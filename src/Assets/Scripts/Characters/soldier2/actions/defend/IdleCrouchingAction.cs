/*
 * Makes a defending soldier crouch in place and, while crouched, keep looking for cover to run to.
 * Update drives a six-state machine that follows the animator. It waits for the stand-to-crouch
 * clip to start and finish, stays down while polling for the nearest enemy-facing cover, then
 * waits for the crouch-to-stand clip to start and finish. When the soldier is fully up,
 * HandleStateTransition starts the run to the newly claimed cover. Abort makes the soldier stand
 * up without that run, and IsStopped reports when standing is complete.
 */
using System;
using tactical.characters.soldier2.actions;
using tactical.gamemode.sniper;
using UnityEngine;

namespace tactical.characters.soldier2.actions.defend
{
    public class IdleCrouchingAction : BaseAction
    {
        [Serializable]
        public class IdleCrouchingProperties
        {
        }

        /// <summary>
        /// States advance in declaration order. IS_DOWN is the only one that can last indefinitely,
        /// and IS_UP is final.
        /// </summary>
        private enum CrouchState
        {
            CROUCH_WAIT_DOWN,
            CROUCH_GET_DOWN,
            CROUCH_IS_DOWN,
            CROUCH_WAIT_UP,
            CROUCH_GET_UP,
            CROUCH_IS_UP
        };

        public IdleCrouchingProperties Properties;

        CrouchState currentState;
        /// <summary>
        /// Set when a cover has been claimed; only Start clears it.
        /// </summary>
        bool coverFound;
        /// <summary>
        /// Checked only in IS_DOWN, so an Abort during the crouch-down animation takes effect once
        /// the soldier is fully down.
        /// </summary>
        bool isAborted;

        public IdleCrouchingAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.DEFEND_CROUCH;
        }

        public override bool CanFireRifle()
        {
            return false;
        }

        public override bool IsStopped()
        {
            // True only after the stand-up clip has finished.
            return currentState == CrouchState.CROUCH_IS_UP;
        }

        public override void Abort()
        {
            isAborted = true;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.AnimatorComponent.SetBool("IsCrouching", true);
            currentState = CrouchState.CROUCH_WAIT_DOWN;
            coverFound = false;
            SoldierController.AlertPositionHandled = true;
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);
            SoldierController.IsCrouching = true;
            isAborted = false;
        }

        public override void Stop()
        {
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.IsCrouching = false;
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
        }

        /// <summary>
        /// Waits for layer 0 of the animator to enter the stand-to-crouch state; the aim layer
        /// starts blending toward crouching at that moment.
        /// </summary>
        void UpdateWaitDownState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
                currentState = CrouchState.CROUCH_GET_DOWN;
            }
        }

        /// <summary>
        /// Leaving that state means the crouch is complete, and the blend is requested again with
        /// its second flag set.
        /// </summary>
        void UpdateGetDownState()
        {
            if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, true);
                currentState = CrouchState.CROUCH_IS_DOWN;
            }
        }

        /// <summary>
        /// Runs every frame while down: the abort check comes first, then the cover search. While
        /// CanTakeCover is false or no cover exists, the soldier stays crouched and searches again
        /// on the next frame.
        /// </summary>
        void UpdateIsDownState()
        {
            if (isAborted)
            {
                StopCrouch();
                return;
            }

            if (coverFound)
            {
                return;
            }

            if (SoldierController.CanTakeCover)
            {

                // Same search as the idle reaction: the nearest COVER_FROM_ENEMY cover within a
                // sphere of radius 100000.
                CoverObject coverObject = GameHelpers.FindNearestCover(SoldierController.transform.position,
                        new[] { new SphereArea(SoldierController.transform.position, 100000f) },
                        CoverObject.TypeOfCover.COVER_FROM_ENEMY);

                if (coverObject != null)
                {
                    // Releases the old cover before entering the new one, so only one is held.
                    if (SoldierController.OwnedCover != null)
                    {
                        SoldierController.OwnedCover.LeaveCover();
                        SoldierController.OwnedCover = null;
                    }

                    SoldierController.OwnedCover = coverObject;
                    SoldierController.OwnedCover.EnterCover();
                    coverFound = true;
                    // Standing up starts now; the run itself begins only after the stand-up clip
                    // has finished.
                    StopCrouch();
                }
            }

        }

        /// <summary>
        /// Mirrors the crouch-down wait, keyed on the crouch-to-stand state.
        /// </summary>
        void UpdateWaitUpState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = CrouchState.CROUCH_GET_UP;
            }
        }

        void UpdateGetUpState()
        {
            if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = CrouchState.CROUCH_IS_UP;
            }
        }

        void UpdateIsUpState()
        {
        }

        /// <summary>
        /// Clears the animator's crouch flag and hands control to the stand-up wait states.
        /// </summary>
        void StopCrouch()
        {
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            currentState = CrouchState.CROUCH_WAIT_UP;
        }

        public override void Update()
        {
            // One state handler runs per frame, so a state set in one frame is acted on in the
            // next.
            switch (currentState)
            {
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
            // After Abort no follow-up action is started; the soldier only stands up, and
            // IsStopped becomes true.
            if (isAborted)
            {
                return;
            }

            // Without an abort this state is reached only after a cover was claimed in IS_DOWN, so
            // OwnedCover is set for the run.
            if (currentState == CrouchState.CROUCH_IS_UP)
            {
                SoldierController.StartAction(ActionType.DEFEND_RUN_FOR_COVER);
                return;
            }
        }
    }
}
