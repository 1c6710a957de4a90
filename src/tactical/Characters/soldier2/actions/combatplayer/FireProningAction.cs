/*
 * Drives a soldier through a prone firing stance as a six-step state machine. Start sets the
 * animator's IsProning flag and a new movement type. Update then waits for layer 0 to start and
 * then finish StandToProne, and the soldier lies firing until range, line of sight, a claimed
 * cover or an abort sends it back up through ProneToStand. The reason for rising is kept in
 * terminationState, and HandleStateTransition reads it only once the soldier is fully up. Stop
 * restores the movement type saved in Start and clears both proning flags.
 */
using System;
using tactical.gamemode.sniper;
using UnityEngine;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class FireProningAction : BaseAction
    {
        /// <summary>
        /// Each WAIT step waits for a transition clip to start on layer 0, each GET step waits for
        /// it to end, and each IS step is a resting stance; the order runs WAIT_DOWN, GET_DOWN,
        /// IS_DOWN, then WAIT_UP, GET_UP, IS_UP.
        /// </summary>
        private enum ProneState
        {
            PRONE_WAIT_DOWN,
            PRONE_GET_DOWN,
            PRONE_IS_DOWN,
            PRONE_WAIT_UP,
            PRONE_GET_UP,
            PRONE_IS_UP,
        }
        
        /// <summary>
        /// Records why the soldier rose so HandleStateTransition can pick the follow-up action;
        /// TERMINATE_ABORT has no case there, so an abort starts no new action from this class.
        /// </summary>
        private enum TerminationState
        {
            TERMINATE_LOS,
            TERMINATE_COVER,
            TERMINATE_ABORT,
        }
        
        [Serializable]
        public class FireProningProperties
        {
            public FireProningProperties()
            {
            }
        }
        
        public FireProningProperties Properties;
        
        private int aimOffsetLayer = -1;
        private int proneAimOffsetHorizontalLayer = -1;
        private int proneAimOffsetVerticalLayer = -1;
        
        private ProneState currentState;
        private TerminationState terminationState;
        private bool isAborted;
        
        /// <summary>
        /// Saved in Start and restored in Stop, so the movement type active before lying down comes
        /// back whichever path ends the action.
        /// </summary>
        private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;
        
        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_FIRE_PRONING;
        }

        /// <summary>
        /// Firing is allowed only in the two resting stances, never while a prone or stand-up clip
        /// is pending or playing.
        /// </summary>
        public override bool CanFireRifle()
        {
            return currentState == ProneState.PRONE_IS_UP || currentState == ProneState.PRONE_IS_DOWN;
        }
        
        public override bool IsStopped()
        {
            return currentState == ProneState.PRONE_IS_UP;
        }
        
        /// <summary>
        /// Only raises a flag, which is acted on only in PRONE_IS_DOWN; an abort during any other
        /// step has no effect there.
        /// </summary>
        public override void Abort()
        {
            isAborted = true;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();
            
            aimOffsetLayer = SoldierController.AnimatorComponent.GetLayerIndex("AimOffset");
            proneAimOffsetHorizontalLayer = SoldierController.AnimatorComponent.GetLayerIndex("ProneAimOffsetHorizontal");
            proneAimOffsetVerticalLayer = SoldierController.AnimatorComponent.GetLayerIndex("ProneAimOffsetVertical");
            
            SoldierController.AnimatorComponent.SetBool("IsProning", true);

            // Must be read before MOVEMENT_6 overwrites it, or Stop would restore the wrong type.
            movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_6);
            
            isAborted = false;
            currentState = ProneState.PRONE_WAIT_DOWN;
        }
        
        public override void Stop()
        {
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
            
            SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);
            SoldierController.IsProning = false;
            
            SoldierController.AnimatorComponent.SetBool("IsProning", false);
        }
        
        /// <summary>
        /// Once layer 0 reports StandToProne, the aim layer starts blending toward proning.
        /// </summary>
        private void UpdateWaitDownState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false);
                currentState = ProneState.PRONE_GET_DOWN;
            }
        }
        
        /// <summary>
        /// After layer 0 leaves StandToProne the soldier counts as prone: IsProning is set on the
        /// controller and the aim blend is requested again with true.
        /// </summary>
        private void UpdateGetDownState()
        {
            if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne"))
            {
                SoldierController.IsProning = true;
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, true);
                currentState = ProneState.PRONE_IS_DOWN;
            }
        }
        
        /// <summary>
        /// Runs only when Update's range, sight and cover checks kept the soldier down this frame,
        /// so those reasons take precedence and an abort never overwrites them.
        /// </summary>
        private void UpdateIsDownState()
        {
            if (isAborted)
            {
                StopProne();
                terminationState = TerminationState.TERMINATE_ABORT;
            }
        }
        
        /// <summary>
        /// When the stand-up clip begins, the soldier stops counting as prone and gets MOVEMENT_3
        /// at once; Stop later replaces it with the type saved in Start.
        /// </summary>
        private void UpdateWaitUpState()
        {
            if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand"))
            {
                SoldierController.IsProning = false;
                SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = ProneState.PRONE_GET_UP;
            }
        }

        /// <summary>
        /// Reaching PRONE_IS_UP is what lets HandleStateTransition start the next action.
        /// </summary>
        private void UpdateGetUpState()
        {
            if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand"))
            {
                SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                currentState = ProneState.PRONE_IS_UP;
            }
        }
        
        private void UpdateIsUpState()
        {
        }

        /// <summary>
        /// Moves to PRONE_WAIT_UP and waits for ProneToStand; callers set terminationState
        /// themselves, Update before this call and UpdateIsDownState after it.
        /// </summary>
        private void StopProne()
        {
            SoldierController.AnimatorComponent.SetBool("IsProning", false);
            currentState = ProneState.PRONE_WAIT_UP;
        }

        /// <summary>
        /// While lying down, three reasons to rise are tested in order each frame: beyond
        /// PlayerTargetRange of DangerPosition, no line of sight, or a cover found while
        /// CanTakeCover holds. At distance 60 with a range of 50 the first test fires and the
        /// others are skipped. Each calls StopProne, so the switch below already runs the WAIT_UP
        /// step in the same frame.
        /// </summary>
        public override void Update()
        {
            var playerInRestrictionArea = true;
            if (currentState == ProneState.PRONE_IS_DOWN)
            {
                if (Vector3.Distance(SoldierController.transform.position, SoldierController.DangerPosition) > SoldierController.PlayerTargetRange)
                {
                    terminationState = TerminationState.TERMINATE_LOS;
                    StopProne();
                }
                else if (!SoldierController.HasLineOfSightToTarget)
                {
                    terminationState = TerminationState.TERMINATE_LOS;
                    StopProne();
                }
                else if (SoldierController.CanTakeCover)
                {
                    // A restriction counts only when a collider is set and its GameObject is
                    // active; covers are then sought in that box, otherwise in the spheres around
                    // the soldier and around DangerPosition.
                    var hasMovementRestriction = SoldierController.MovementRestrictionCollider != null && SoldierController.MovementRestrictionCollider.gameObject.activeSelf == playerInRestrictionArea;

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
                        // The integer Random.Range excludes its upper bound, so with 3 covers the
                        // index is 0, 1 or 2.
                        coverObject = coverObjects[UnityEngine.Random.Range(0, coverObjects.Count)];
                    }
            
                    if (coverObject != null)
                    {
                        // The held cover is released before the new one is claimed, so this code
                        // leaves the soldier owning one cover.
                        if (SoldierController.OwnedCover != null)
                        {
                            SoldierController.OwnedCover.LeaveCover();
                            SoldierController.OwnedCover = null;
                        }

                        SoldierController.OwnedCover = coverObject;
                        SoldierController.OwnedCover.EnterCover();

                        terminationState = TerminationState.TERMINATE_COVER;
                        StopProne();
                    }                    
                }
            }
            
            switch (currentState)
            {
                case ProneState.PRONE_WAIT_DOWN: UpdateWaitDownState(); break;
                case ProneState.PRONE_GET_DOWN: UpdateGetDownState(); break;
                case ProneState.PRONE_IS_DOWN: UpdateIsDownState(); break;
                    
                case ProneState.PRONE_WAIT_UP: UpdateWaitUpState(); break;
                case ProneState.PRONE_GET_UP: UpdateGetUpState(); break;
                case ProneState.PRONE_IS_UP: UpdateIsUpState(); break;
            }
        }

        /// <summary>
        /// Does nothing until the soldier is fully up; range or sight loss then leads to moving for
        /// line of sight, and a claimed cover to running for it.
        /// </summary>
        public override void HandleStateTransition()
        {
            if (currentState != ProneState.PRONE_IS_UP)
            {
                return;
            }

            switch (terminationState)
            {
                case TerminationState.TERMINATE_LOS:
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_MOVE_TO_LOS);
                    break;
                
                case TerminationState.TERMINATE_COVER:
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_RUN_FOR_COVER);
                    break;
            }
        }
    }
}
