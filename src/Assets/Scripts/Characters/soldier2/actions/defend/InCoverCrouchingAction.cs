/*
 * Crouching counterpart of the in-cover idle: the soldier crouches in its cover for a random time,
 * then stands up and runs to another enemy-facing cover. Update drives a six-state machine that
 * follows the animator's stand-to-crouch and crouch-to-stand states. Every decision is made in the
 * fully-down state, where the idle timer counts down, a close unhandled alert cuts it short and
 * the next cover is picked by random draws. Once a new cover is claimed the soldier stands, and
 * when it is fully up HandleStateTransition starts the run. Abort also makes it stand but
 * suppresses the run, and IsStopped reports when standing is done.
 */
using System;
using System.Collections.Generic;
using tactical.characters.soldier2.actions;
using tactical.gamemode.sniper;
using UnityEngine;
using Random = UnityEngine.Random;

namespace tactical.characters.soldier2.actions.defend
{
    public class InCoverCrouchingAction : BaseAction
    {
        [Serializable]
        public class InCoverCrouchingProperties
        {
            public float MinIdleTime = 7f;
            public float MaxIdleTime = 15f;
            /// <summary>
            /// Radius in world units around AlertPosition, used both for cutting the idle short and
            /// for refusing covers that lie nearer the alert.
            /// </summary>
            public float MaxImpactDistanceToAbortCover = 25.0f;
        }

        /// <summary>
        /// Advanced in declaration order. Only IS_DOWN can last indefinitely, and IS_UP is final.
        /// </summary>
        private enum CrouchState
        {
            CROUCH_WAIT_DOWN,
            CROUCH_GET_DOWN,
            CROUCH_IS_DOWN,
            CROUCH_WAIT_UP,
            CROUCH_GET_UP,
            CROUCH_IS_UP
        }

        public InCoverCrouchingProperties Properties;

        CrouchState currentState;

        /// <summary>
        /// Counted down only in IS_DOWN, so the crouch-down animation does not use up idle time.
        /// </summary>
        float idleTimeLeft;
        /// <summary>
        /// Read only in IS_DOWN and HandleStateTransition, so an Abort during crouch-down waits
        /// until the soldier is fully down.
        /// </summary>
        bool isAborted;

        public InCoverCrouchingAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.DEFEND_IN_COVER_CROUCHING;
        }

        public override bool CanFireRifle()
        {
            return false;
        }

        public override bool IsStopped()
        {
            // True only once the stand-up clip has finished.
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
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);

            // Between 7 and 15 s with the defaults.
            idleTimeLeft = Random.Range(Properties.MinIdleTime, Properties.MaxIdleTime);
            SoldierController.IsCrouching = true;
            SoldierController.InCover = true;

            isAborted = false;
        }

        public override void Stop()
        {
            // Restores the standing aim layer, movement type and the crouch and cover flags on
            // every exit, including after an abort.
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.IsCrouching = false;
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            SoldierController.InCover = false;
        }

        /// <summary>
        /// Waits for layer 0 of the animator to enter the stand-to-crouch state before the aim
        /// layer starts blending toward crouching.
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
        /// Leaving that state means the soldier is down, and the blend is requested again with its
        /// second flag set.
        /// </summary>
        void UpdateGetDownState()
        {
            if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, true);
                currentState = CrouchState.CROUCH_IS_DOWN;
            }
        }

        void UpdateIsDownState()
        {
            // Abort is handled before any cover logic, so an aborted soldier never claims a new
            // cover.
            if (isAborted)
            {
                StopCrouch();
                return;
            }

            // An unhandled alert closer than the limit sets the timer below zero so the cover pick
            // below runs in this frame; with a limit of 25, an alert 10 units away triggers it.
            if (!SoldierController.AlertPositionHandled)
            {
                float distAlertPos =
                    Vector3.Magnitude(SoldierController.transform.position - SoldierController.AlertPosition);
                if (distAlertPos < Properties.MaxImpactDistanceToAbortCover)
                {
                    idleTimeLeft = -1f;
                    SoldierController.AlertPositionHandled = true;
                }
            }

            // The decrement comes after the alert check, so a forced -1 only becomes more negative
            // and the pick still runs in this frame.
            idleTimeLeft -= Time.deltaTime;
            if (idleTimeLeft > 0)
            {
                return;
            }
            
            // Same selection as the standing in-cover action: squared distances and up to 50
            // random draws, with repeats possible.
            CoverObject coverObject = null;
            List<CoverObject> coversInRange = new List<CoverObject>();
            GameHelpers.GetCoversInRange(new[] { new SphereArea(SoldierController.transform.position, 100000f) },
                coversInRange, CoverObject.TypeOfCover.COVER_FROM_ENEMY);
            if (coversInRange.Count > 0)
            {
                float currDistance =
                    Vector3.SqrMagnitude(SoldierController.transform.position - SoldierController.AlertPosition);
                bool foundDifferentCover = false;
                for (int i = 0; i < 50; ++i)
                {
                    coverObject = coversInRange[Random.Range(0, coversInRange.Count)];


                    float distance = Vector3.SqrMagnitude(coverObject.transform.position - SoldierController.AlertPosition);
                    // Rejects covers inside the alert radius that are nearer the alert than the
                    // soldier. With a limit of 25 (625 squared), a soldier 30 away (900) skips a
                    // cover 20 away (400).
                    if (distance <= Properties.MaxImpactDistanceToAbortCover * Properties.MaxImpactDistanceToAbortCover && distance < currDistance)
                    {
                        continue;
                    }

                    // The current cover is never chosen, so a successful pick always means a move.
                    if (coverObject != SoldierController.OwnedCover)
                    {
                        foundDifferentCover = true;
                        break;
                    }
                }

                // If no cover is acceptable after 50 draws, the soldier stays crouched. The timer
                // stays at or below zero, so the search repeats every frame.
                if (!foundDifferentCover)
                {
                    coverObject = null;
                }

            }



            if (coverObject != null)
            {
                if (SoldierController.OwnedCover != null)
                {
                    SoldierController.OwnedCover.LeaveCover();
                    SoldierController.OwnedCover = null;
                }

                SoldierController.OwnedCover = coverObject;
                SoldierController.OwnedCover.EnterCover();
                // Standing up starts now; the run waits until the stand-up clip has finished.
                StopCrouch();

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
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
                currentState = CrouchState.CROUCH_IS_UP;
            }
        }

        void UpdateIsUpState()
        {
        }

        void StopCrouch()
        {
            // Clearing the crouch flag and moving to WAIT_UP hands control to the stand-up wait
            // states.
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            currentState = CrouchState.CROUCH_WAIT_UP;
        }

        public override void Update()
        {
            // One handler runs per frame, so a state set in one frame is acted on in the next.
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
            // After Abort no run is started, which leaves the soldier standing with IsStopped
            // true.
            if (isAborted)
            {
                return;
            }

            // Without an abort this state is reached only after a cover was claimed, so OwnedCover
            // is set for the run.
            if (currentState == CrouchState.CROUCH_IS_UP)
            {
                SoldierController.StartAction(ActionType.DEFEND_RUN_FOR_COVER);
                return;
            }
        }
    }
}
