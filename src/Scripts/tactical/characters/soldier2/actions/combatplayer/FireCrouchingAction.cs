/*
 * Lets a soldier fire from a crouch and decides, while crouched, whether to stand and fire, move
 * to regain line of sight, or run to a new cover. While in CROUCH_IS_DOWN, Update first checks
 * range, line of sight and available covers, then runs a six-stage state machine that follows the
 * animator into and out of the crouch clips. Each way out records its reason in terminationState
 * before StopCrouch starts the stand-up, and HandleStateTransition reads that reason once the
 * stand-up has finished. Start saves the movement type that Stop restores, and Abort only takes
 * effect from the crouched stage.
 */
using System;
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class FireCrouchingAction : BaseAction
    {
        [Serializable]
        public class FireCrouchingProperties
        {
            /// <summary>
            /// When false, the crouch timer is neither drawn nor counted down, so only range, line
            /// of sight, a found cover or Abort can end the crouch.
            /// </summary>
            public bool CanEnterFireStanding = true;
            public float MinCrouchTime = 5.0f;
            public float MaxCrouchTime = 10.0f;
        }

        private enum CrouchState
        {
            CROUCH_WAIT_DOWN = 0,
            CROUCH_GET_DOWN,
            CROUCH_IS_DOWN,
            CROUCH_WAIT_UP,
            CROUCH_GET_UP,
            CROUCH_IS_UP
        }

        /// <summary>
        /// Reason the crouch ended, read by HandleStateTransition after the stand-up. STAND leads
        /// to standing fire, LOS to moving for line of sight, and COVER to running for cover.
        /// </summary>
        private enum TerminationState
        {
            TERMINATE_STAND = 0,
            TERMINATE_LOS,
            TERMINATE_COVER
        }


        public FireCrouchingProperties Properties;

        private CrouchState currentState = CrouchState.CROUCH_WAIT_DOWN;
        /// <summary>
        /// Not reset in Start, but every path out of CROUCH_IS_DOWN assigns it before CROUCH_IS_UP
        /// is reached, so a stale value is never read.
        /// </summary>
        private TerminationState terminationState = TerminationState.TERMINATE_STAND;

        /// <summary>
        /// Seconds left crouched before standing; drawn in Start only when CanEnterFireStanding is
        /// set.
        /// </summary>
        private float timeLeftToStand = 0.0f;

        private bool isAborted = false;

        private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;

        public FireCrouchingAction() : base()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_FIRE_CROUCHING;
        }

        /// <summary>
        /// Firing is blocked while either crouch clip is playing and in the two waiting stages
        /// before them.
        /// </summary>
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

            SoldierController.AnimatorComponent.SetBool("IsCrouching", true);
            currentState = CrouchState.CROUCH_WAIT_DOWN;

            movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;

            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);

            if (Properties.CanEnterFireStanding)
            {
                timeLeftToStand = UnityEngine.Random.Range(Properties.MinCrouchTime, Properties.MaxCrouchTime);
            }
            
            isAborted = false;

            SoldierController.IsCrouching = true;
        }

        public override void Stop()
        {
            SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);

            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);

            SoldierController.IsCrouching = false;
        }

        private void UpdateWaitDownState()
        {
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
                currentState = CrouchState.CROUCH_IS_DOWN;
            }
        }

        private void UpdateIsDownState()
        {
            // An abort also records STAND, and HandleStateTransition does not check isAborted, so
            // an aborted crouch still starts standing fire after getting up.
            if (isAborted)
            {
                StopCrouch();
                terminationState = TerminationState.TERMINATE_STAND;
            }
            // If an abort has already called StopCrouch, an expired timer calls it again with the
            // same result.
            if (Properties.CanEnterFireStanding)
            {
                timeLeftToStand -= Time.deltaTime;
                if (timeLeftToStand <= 0)
                {
                    terminationState = TerminationState.TERMINATE_STAND;
                    StopCrouch();
                }
            }
        }

        private void UpdateWaitUpState()
        {
            if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
            {
                
                // Movement switches to MOVEMENT_3 at the start of the stand-up; Stop later
                // restores the type saved in Start.
                SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = CrouchState.CROUCH_GET_UP;
            }
        }

        private void UpdateGetUpState()
        {
            if(!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = CrouchState.CROUCH_IS_UP;
            }
        }

        private void UpdateIsUpState()
        {
        }

        private void StopCrouch()
        {
            SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
            currentState = CrouchState.CROUCH_WAIT_UP;
        }

        public override void Update()
        {
            // Always true here, so the restriction test below reduces to the collider existing and
            // its GameObject being active.
            bool enableMovement = true;
            if (currentState == CrouchState.CROUCH_IS_DOWN)
            {
                // These checks run before the switch, in order: range, then line of sight, then
                // the cover search. If one of them calls StopCrouch, the state is already
                // CROUCH_WAIT_UP, so the switch runs UpdateWaitUpState in the same frame and
                // UpdateIsDownState cannot overwrite the recorded reason with STAND.
                if (Vector3.Distance(SoldierController.transform.position, SoldierController.DangerPosition) > SoldierController.PlayerTargetRange)
                {
                    terminationState = TerminationState.TERMINATE_LOS;

                    StopCrouch();
                }
                else if (!SoldierController.HasLineOfSightToTarget)
                {
                    terminationState = TerminationState.TERMINATE_LOS;

                    StopCrouch();
                }
                else if (SoldierController.CanTakeCover)
                {
                    // Try to find a cover where the player is not visible.
                    bool hasRestrictedMovement = (SoldierController.MovementRestrictionCollider != null) && (SoldierController.MovementRestrictionCollider.gameObject.activeSelf == enableMovement);
                    CoverObject freeCover = null;

                    // A new list is built and filled on every frame that reaches the cover search.
                    var tmpCoverListSoldier = new System.Collections.Generic.List<CoverObject>();
                    // If we are not allowed to move, get covers in the box.
                    if (hasRestrictedMovement)
                    {
                        // Only covers of type COVER_FROM_PLAYER inside the restriction box are
                        // collected.
                        GameHelpers.GetCoversInBox(SoldierController.MovementRestrictionCollider, tmpCoverListSoldier, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
                    }
                    // Otherwise use the two spheres.
                    else
                    {
                        // Create a sphere around this soldier.
                        SphereArea fromSoldierToCover = new SphereArea(SoldierController.transform.position, SoldierController.MaxCoverRange);
                        // And around the player threat position.
                        SphereArea fromPlayerAway = new SphereArea(SoldierController.DangerPosition, SoldierController.PlayerTargetRange);

                        // Get covers in range.
                        GameHelpers.GetCoversInRange(new SphereArea[] { fromSoldierToCover, fromPlayerAway}, tmpCoverListSoldier, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
                    }

                    // Randomly select one cover in range at this point.
                    if (tmpCoverListSoldier.Count > 0)
                    {
                        // The int overload of Random.Range excludes its upper bound, so with 3
                        // candidates the index is 0, 1 or 2.
                        freeCover = tmpCoverListSoldier[UnityEngine.Random.Range(0, tmpCoverListSoldier.Count)];
                    }

                    // If we found a candidate, use it.
                    if (freeCover != null)
                    {
                        // The previous cover is released before the new one is claimed.
                        if (SoldierController.OwnedCover != null)
                        {
                            SoldierController.OwnedCover.LeaveCover();
                            SoldierController.OwnedCover = null;
                        }

                        SoldierController.OwnedCover = freeCover;
                        SoldierController.OwnedCover.EnterCover();

                        // The run-for-cover action that follows heads for
                        // SoldierController.OwnedCover, which now holds the cover just entered.
                        terminationState = TerminationState.TERMINATE_COVER;

                        StopCrouch();
                    }
                }
            }

            switch (currentState)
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
            // Nothing happens until the stand-up animation has finished; while crouched or between
            // stages the action keeps running.
            if (currentState != CrouchState.CROUCH_IS_UP)
            {
                return;
            }

            if (terminationState == TerminationState.TERMINATE_STAND)
            {
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_STANDING);
            }
            else if (terminationState == TerminationState.TERMINATE_LOS)
            {
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_MOVE_TO_LOS);
            }
            else if (terminationState == TerminationState.TERMINATE_COVER)
            {
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_RUN_FOR_COVER);
            }
        }
    }
}
