/*
 * Runs a prone firing stance as a per-frame state machine. Start turns the soldier toward the
 * danger position, and Update steps through lying down, staying down and getting up.
 * HandleStateTransition chooses a follow-up only once the soldier is fully up. There is no timer
 * here: the soldier stays down until an abort, a chosen cover or lost line of sight records a
 * reason and triggers the get-up animation.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combat {
	public class FireProningAction : BaseAction {

		[System.Serializable]
		public class FireProningProperties {

		}

		enum ProneState {
			PRONE_TURN = 0,
			PRONE_WAIT_DOWN,
			PRONE_GET_DOWN,
			PRONE_IS_DOWN,
			PRONE_WAIT_UP,
			PRONE_GET_UP,
			PRONE_IS_UP,
		}

		/// <summary>
		/// Start does not reset this; each path into PRONE_WAIT_UP sets it in the same call. Only
		/// LOS and COVER map to a new action, so after an abort this action reaches PRONE_IS_UP and
		/// starts nothing itself.
		/// </summary>
		enum TerminationState {
			TERMINATE_LOS = 0,
			TERMINATE_COVER,
			TERMINATE_ABORT,
		}


		public FireProningProperties Properties;
		

		/// <summary>
		/// The movement type in force before Start; Stop restores it.
		/// </summary>
		private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;
		private ProneState currentState = ProneState.PRONE_WAIT_DOWN;
		private TerminationState terminationState;
		private bool isAborted;

		/// <summary>
		/// Animator layer indices looked up by name in Start. GetLayerIndex gives -1 for a name the
		/// animator lacks.
		/// </summary>
		int aimOffsetLayer = -1;
		int proneAimOffsetHorizontalLayer = -1;
		int proneAimOffsetVerticalLayer = -1;


		public FireProningAction()  {

		}

		public override void Initialize() {
			Type = ActionType.COMBAT_FIRE_PRONING;
		}

		/// <summary>
		/// Firing is allowed only while fully down or fully up, never during the turn or a
		/// transition clip.
		/// </summary>
		public override bool CanFireRifle() {
			return (currentState == ProneState.PRONE_IS_UP) || (currentState == ProneState.PRONE_IS_DOWN);
		}

		public override bool IsStopped() {
			return (currentState == ProneState.PRONE_TURN) || (currentState == ProneState.PRONE_IS_UP);
		}

		public override void Abort() {
			isAborted = true;
		}

		/// <summary>
		/// The state machine restarts in PRONE_TURN, and isAborted is cleared so an abort from an
		/// earlier run does not end this one at once.
		/// </summary>
		public override void Start(ActionType previousActionType) {
			SoldierController.MovementControllerComponent.StopNavigation();
			aimOffsetLayer = SoldierController.AnimatorComponent.GetLayerIndex("AimOffset");
			proneAimOffsetHorizontalLayer = SoldierController.AnimatorComponent.GetLayerIndex("ProneAimOffsetHorizontal");
			proneAimOffsetVerticalLayer = SoldierController.AnimatorComponent.GetLayerIndex("ProneAimOffsetVertical");
			movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);	
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);

			isAborted = false;

			currentState = ProneState.PRONE_TURN;
		}

		public override void Stop() {
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
			SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);
			SoldierController.IsProning = false;
			SoldierController.AnimatorComponent.SetBool("IsProning", false);
		}

		void UpdateTurnState() {
			// Lying down begins only after the standing turn toward DangerPosition has finished.
			if (!SoldierController.MovementControllerComponent.IsTurningStanding()) {
				SoldierController.MovementControllerComponent.StopNavigation();
				SoldierController.AnimatorComponent.SetBool("IsProning", true);
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_6);
				currentState = ProneState.PRONE_WAIT_DOWN;
				SoldierController.IsProning = true;
			}
		}

		void UpdateWaitDownState() {
			// The prone bool acts only when the animator transitions. This state waits for the
			// lie-down clip to appear, and the next state waits for it to end; an absence check
			// alone would pass at once.
			if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne")) {
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false);
				currentState = ProneState.PRONE_GET_DOWN;
			}
		}

		void UpdateGetDownState() {
			if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne")) {
				SoldierController.IsProning = true;
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, true);
				currentState = ProneState.PRONE_IS_DOWN;
			}
		}

		void UpdateIsDownState() {
			// Only an abort ends the stay here; Update handles the cover and line-of-sight exits.
			if (isAborted) {
				StopProne();
				terminationState = TerminationState.TERMINATE_ABORT;
			}
		}

		void UpdateWaitUpState() {
			if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand")) {
				// IsProning drops as soon as the get-up clip starts, before the soldier is fully
				// up.
				SoldierController.IsProning = false;
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
				currentState = ProneState.PRONE_GET_UP;
			}
		}

		void UpdateGetUpState() {
			if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand")) {
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
				currentState = ProneState.PRONE_IS_UP;
			}
		}

		void UpdateIsUpState() {
			
		}

		void StopProne() {
			SoldierController.AnimatorComponent.SetBool("IsProning", false);
			currentState = ProneState.PRONE_WAIT_UP;
		}	

		public override void Update() {
            // A restriction counts only when its collider exists and its GameObject is itself
            // active.
            bool hasRestriction = (SoldierController.MovementRestrictionCollider != null) && (SoldierController.MovementRestrictionCollider.gameObject.activeSelf == true);

			// Exits are checked only while fully down with a target. A StopProne here changes the
			// state before the switch, so UpdateWaitUpState runs this frame.
			if (SoldierController.TargetObject != null && currentState == ProneState.PRONE_IS_DOWN) {
                bool insideMovementrestriction = false;
                if (hasRestriction)
                {
                    insideMovementrestriction = SoldierController.InValidMovementArea();
                }

                if (SoldierController.TargetObject.IsDangerous && SoldierController.CanTakeCover)
                {
					CoverObject targetCover = null;
					CoverObject.TypeOfCover coverType = CoverObject.TypeOfCover.COVER_FROM_ENEMY;

					if (SoldierController.TeamIdComponent.TeamId == tactical.misc.TeamIdentifier.Team.TEAM_ENEMY) {
						coverType = CoverObject.TypeOfCover.COVER_FROM_FRIENDLY;
					}

					List<CoverObject> covers = new List<CoverObject>();
                    if (hasRestriction)
                    {
                        tactical.gamemode.sniper.GameHelpers.GetCoversInBox(SoldierController.MovementRestrictionCollider, covers, coverType);
                    }
                    else
                    {
                        tactical.gamemode.sniper.GameHelpers.GetCoversInRange(new SphereArea[] { new SphereArea(SoldierController.transform.position, SoldierController.MaxCoverRange) }, covers, coverType);
                    }
					
					if (covers.Count > 0) {
						// The int overload excludes the upper bound, so with 4 covers the index is
						// 0 to 3.
						targetCover = covers[Random.Range(0, covers.Count)];
					}

					if (targetCover != null) {
						// Leaving the old cover first keeps one cover owned at a time.
						if (SoldierController.OwnedCover != null) {
							SoldierController.OwnedCover.LeaveCover();
							SoldierController.OwnedCover = null;
						}
						
						SoldierController.OwnedCover = targetCover;
						SoldierController.OwnedCover.EnterCover();
						terminationState = TerminationState.TERMINATE_COVER;
						StopProne();
						// Returning keeps the line-of-sight checks from replacing the cover
						// reason.
						return;
					} 
				}

				// Friendlies need only camera line of sight. Others leave the stance if either
				// camera or target line of sight is missing.
				if (SoldierController.TeamIdComponent.IsFriendly) {
					if (!SoldierController.HasLineOfSightToCamera) {
						terminationState = TerminationState.TERMINATE_LOS;
						StopProne();
					} 
  				} else {
					if (!SoldierController.HasLineOfSightToCamera || !SoldierController.HasLineOfSightToTarget) {
						terminationState = TerminationState.TERMINATE_LOS;
						StopProne();
					}
				}
			}

			switch (currentState) {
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

		public override void HandleStateTransition() {
			// No follow-up starts before the get-up clip has finished.
			if (currentState == ProneState.PRONE_IS_UP) {
				if (terminationState == TerminationState.TERMINATE_LOS) {
					SoldierController.StartAction(ActionType.COMBAT_MOVE_TO_LOS);
				} else if (terminationState == TerminationState.TERMINATE_COVER) {
					SoldierController.StartAction(ActionType.COMBAT_RUN_FOR_COVER);
				}
			}
		}
	}
}
