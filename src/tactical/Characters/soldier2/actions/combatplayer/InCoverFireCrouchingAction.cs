/*
 * Fires from cover in a crouch through a seven-step state machine. It turns toward DangerPosition,
 * crouches by waiting for layer 0 to start and then finish StandToCrouch, and fires for a random
 * time while requesting reloads. After that time it searches for another cover each frame, claims
 * one when found and stands up through CrouchToStand; once fully up, HandleStateTransition sends
 * the soldier running to it. Stop restores the movement type saved in Start and clears the crouch
 * flags.
 */
using System;
using tactical.gamemode.sniper;
using UnityEngine;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class InCoverFireCrouchingAction : BaseAction
    {
        /// <summary>
        /// TURN comes first so the crouch begins only after the standing turn; the other steps pair
        /// a wait for a clip to start, a wait for it to end and a resting stance.
        /// </summary>
        private enum CrouchState
        {
            CROUCH_TURN,
            CROUCH_WAIT_DOWN,
            CROUCH_GET_DOWN,
            CROUCH_IS_DOWN,
            CROUCH_WAIT_UP,
            CROUCH_GET_UP,
            CROUCH_IS_UP,
        }
        
        [Serializable]
        public class InCoverFireCrouchingProperties
        {
            public float MinFireTime = 5f;
            public float MaxFireTime = 10f;
        }
        
        public InCoverFireCrouchingProperties Properties;

        private float fireTimeLeft;
        
        /// <summary>
        /// Start always sets CROUCH_TURN, so this initial value matters only before the first
        /// Start.
        /// </summary>
        private CrouchState currentState = CrouchState.CROUCH_WAIT_DOWN;
        private bool isAborted;
        
        private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;
        
        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_IN_COVER_FIRE_CROUCHING;
        }

        /// <summary>
        /// Firing is allowed only in the resting stances, never during the turn or a clip.
        /// </summary>
        public override bool CanFireRifle()
        {
            return currentState == CrouchState.CROUCH_IS_UP || currentState == CrouchState.CROUCH_IS_DOWN;
        }

        public override bool IsStopped()
        {
            return currentState == CrouchState.CROUCH_IS_UP;
        }
        
        /// <summary>
        /// The flag makes UpdateIsDownState begin standing up and stops HandleStateTransition from
        /// starting the run for cover.
        /// </summary>
        public override void Abort()
        {
            isAborted = true;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();
            
            // Read before MOVEMENT_3 overwrites it, so Stop can put back the earlier type.
            movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);

            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
 
            SoldierController.ArrivingAtCover = false;
            
            isAborted = false;
            currentState = CrouchState.CROUCH_TURN;
        }
        
        public override void Stop()
        {
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
            
            SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);
            SoldierController.IsCrouching = false;
            
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
        }

        /// <summary>
        /// The crouch flag, MOVEMENT_5 and the fire timer are set only once the standing turn has
        /// finished; with bounds 5 and 10 the soldier fires for between 5 and 10 seconds.
        /// </summary>
        private void UpdateTurnState()
        {
            if (!SoldierController.MovementControllerComponent.IsTurningStanding())
            {
                SoldierController.AnimatorComponent.SetBool("IsCrouching", true);
                SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);

                fireTimeLeft = UnityEngine.Random.Range(Properties.MinFireTime, Properties.MaxFireTime);

                SoldierController.IsCrouching = true;

                currentState = CrouchState.CROUCH_WAIT_DOWN;
            }
        }
        
        private void UpdateWaitDownState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
                currentState = CrouchState.CROUCH_GET_DOWN;
            }
        }
        
        /// <summary>
        /// Leaving StandToCrouch on layer 0 marks the crouch as complete.
        /// </summary>
        private void UpdateGetDownState()
        {
            if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
            {
                currentState = CrouchState.CROUCH_IS_DOWN;
            }
        }
        
        /// <summary>
        /// An abort calls StopCrouch but the method goes on, so the reload request, timer and cover
        /// search still run in that frame.
        /// </summary>
        private void UpdateIsDownState()
        {
            var playerInRestrictionArea = true;
            if (isAborted)
            {
                StopCrouch();
            }
            
            // A reload is requested only when one is possible, needed and not already running.
            if (SoldierController.CanReload && SoldierController.NeedsReload && !SoldierController.IsReloading)
            {
                SoldierController.Reload = true;
            }
            
            fireTimeLeft -= UnityEngine.Time.deltaTime;
            // Once the time runs out, the cover search below repeats each frame until a cover is
            // found, and the soldier stays crouched until then.
            if (fireTimeLeft >= 0f)
            {
                return;
            }

            var hasMovementRestriction = SoldierController.MovementRestrictionCollider != null && SoldierController.MovementRestrictionCollider.gameObject.activeSelf == playerInRestrictionArea;
            var inValidMovementArea = false;
            if (hasMovementRestriction)
            {
                inValidMovementArea = SoldierController.InValidMovementArea(0f);
            }
            
            CoverObject coverObject = null;
            var coverObjects = new System.Collections.Generic.List<CoverObject>();
            
            if (hasMovementRestriction)
            {
                GameHelpers.GetCoversInBox(SoldierController.MovementRestrictionCollider, coverObjects, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
            }
            else
            {
                var sphere1 = new SphereArea(SoldierController.transform.position, SoldierController.MaxCoverRange);
                var sphere2 = new SphereArea(SoldierController.DangerPosition, SoldierController.PlayerTargetRange);
                
                GameHelpers.GetCoversInRange(new[] { sphere1, sphere2 }, coverObjects, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
            }
            
            if (coverObjects.Count > 0)
            {
                // Up to 50 draws look for a cover other than the owned one; when the owned cover
                // is the only entry, it is kept, left and entered again.
                var maxRetries = 50;
                for (var i = 0; i < maxRetries; ++i)
                {
                    coverObject = coverObjects[UnityEngine.Random.Range(0, coverObjects.Count)];
                    if (coverObject != SoldierController.OwnedCover)
                    {
                        break;
                    }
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
                
                // Standing up begins only after the new cover is claimed, so the run for cover
                // started later has a target.
                StopCrouch();
            }
        }

        /// <summary>
        /// When the stand-up clip starts the aim blend turns toward standing; UpdateGetUpState
        /// repeats it with true once the clip ends.
        /// </summary>
        private void UpdateWaitUpState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = CrouchState.CROUCH_GET_UP;
            }
        }

        private void UpdateGetUpState()
        {
            if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
                currentState = CrouchState.CROUCH_IS_UP;
            }
        }
        
        private void UpdateIsUpState()
        {
        }

        /// <summary>
        /// Clears the animator flag and moves to CROUCH_WAIT_UP, which waits for layer 0 to show
        /// CrouchToStand.
        /// </summary>
        private void StopCrouch()
        {
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            currentState = CrouchState.CROUCH_WAIT_UP;
        }

        public override void Update()
        {
            switch (currentState)
            {
                case CrouchState.CROUCH_TURN: UpdateTurnState(); break;
                
                case CrouchState.CROUCH_WAIT_DOWN: UpdateWaitDownState(); break;
                case CrouchState.CROUCH_GET_DOWN: UpdateGetDownState(); break;
                case CrouchState.CROUCH_IS_DOWN: UpdateIsDownState(); break;
                    
                case CrouchState.CROUCH_WAIT_UP: UpdateWaitUpState(); break;
                case CrouchState.CROUCH_GET_UP: UpdateGetUpState(); break;
                case CrouchState.CROUCH_IS_UP: UpdateIsUpState(); break;
            }
        }
        
        /// <summary>
        /// Starts the run for cover only after a full stand-up that no abort caused.
        /// </summary>
        public override void HandleStateTransition()
        {
            if (isAborted)
            {
                return;
            }
            
            if (currentState == CrouchState.CROUCH_IS_UP)
            {
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_RUN_FOR_COVER);
            }
        }
    }
}
