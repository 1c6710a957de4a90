/*
 * Runs a crouched firing stance as a per-frame state machine. Start turns the soldier toward the
 * danger position. Update then steps through kneeling, staying down and standing back up.
 * HandleStateTransition acts only once the soldier is fully up again. While down, the soldier
 * leaves early to take cover, to regain line of sight, on an abort, or when a random timer ends;
 * each exit records a reason that picks fire standing, move to line of sight or run for cover.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combat {
	public class FireCrouchingAction : BaseAction {

		[System.Serializable]
		public class FireCrouchingProperties {
			public bool CanEnterFireStanding = true;
			public float MinCrouchTime = 5.0f;
			public float MaxCrouchTime = 10.0f;
		}

		enum CrouchState {
			CROUCH_TURN = 0,
			CROUCH_WAIT_DOWN,
			CROUCH_GET_DOWN,
			CROUCH_IS_DOWN,
			CROUCH_WAIT_UP,
			CROUCH_GET_UP,
			CROUCH_IS_UP,
		}

		/// <summary>
		/// Start does not reset this, but each path into CROUCH_WAIT_UP sets it in the same call.
		/// </summary>
		enum TerminationState {
			TERMINATE_STAND = 0,
			TERMINATE_LOS,
			TERMINATE_COVER,
		}


		public FireCrouchingProperties Properties;


		private CrouchState currentState = CrouchState.CROUCH_WAIT_DOWN;
		private TerminationState terminationState;

		/// <summary>
		/// Overwritten in the turn state whenever CanEnterFireStanding is true, which is the only
		/// case in which it counts down.
		/// </summary>
		private float timeLeftToStand = 1.0f;
		private bool isAborted;

		/// <summary>
		/// The movement type in force before Start; Stop restores it.
		/// </summary>
		private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;


		public FireCrouchingAction()  {

		}

		public override void Initialize() {
			Type = ActionType.COMBAT_FIRE_CROUCHING;
		}

		public override bool CanFireRifle() {
			return (currentState == CrouchState.CROUCH_IS_UP) || (currentState == CrouchState.CROUCH_IS_DOWN);
		}

		public override bool IsStopped() {
			return (currentState == CrouchState.CROUCH_TURN) || (currentState == CrouchState.CROUCH_IS_UP);
		}

		public override void Abort() {
			isAborted = true;
		}

		/// <summary>
		/// The state machine restarts in CROUCH_TURN, and isAborted is cleared so an earlier abort
		/// cannot end this run.
		/// </summary>
		public override void Start(ActionType previousActionType) {
			SoldierController.MovementControllerComponent.StopNavigation();
			movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);	
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);

			isAborted = false;

			currentState = CrouchState.CROUCH_TURN;
		}

		public override void Stop() {
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
			SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);
			SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
			SoldierController.IsCrouching = false;
		}

		void UpdateTurnState() {
			// The crouch begins only after the standing turn finishes. The timer is drawn here but
			// counts down only in CROUCH_IS_DOWN.
			if (!SoldierController.MovementControllerComponent.IsTurningStanding()) {
				SoldierController.MovementControllerComponent.StopNavigation();
				SoldierController.AnimatorComponent.SetBool("IsCrouching", true);
				currentState = CrouchState.CROUCH_WAIT_DOWN;
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);

				if (Properties.CanEnterFireStanding) {
					timeLeftToStand = Random.Range(Properties.MinCrouchTime, Properties.MaxCrouchTime);
				}
					

				SoldierController.IsCrouching = true;
			}
		}

		void UpdateWaitDownState() {
			// The crouch bool takes effect only when the animator transitions. This state
			// therefore waits for the kneel clip to appear, and the next state waits for it to
			// end; an absence check alone would pass at once.
			if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch")) {
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
				currentState = CrouchState.CROUCH_GET_DOWN;
			}
		}

		void UpdateGetDownState() {
			if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch")) {
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, true);
				currentState = CrouchState.CROUCH_IS_DOWN;
			}
		}

		void UpdateIsDownState() {
			// An abort records the stand reason, so fire standing follows.
			if (isAborted) {
				StopCrouch();
				terminationState = TerminationState.TERMINATE_STAND;
			}
			
			if (Properties.CanEnterFireStanding) {
				// At 60 frames per second, 7.3 s takes about 438 frames of about 0.0167 s each.
				timeLeftToStand -= Time.deltaTime;

				if (timeLeftToStand <= 0.0f) {
					terminationState = TerminationState.TERMINATE_STAND;
					StopCrouch();
				}
			}
		}

		void UpdateWaitUpState() {
			if (SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand")) {
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
				currentState = CrouchState.CROUCH_GET_UP;
			}
		}

		void UpdateGetUpState() {
			if (!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand")) {
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
				currentState = CrouchState.CROUCH_IS_UP;
			}
		}

		void UpdateIsUpState() {
			
		}

		void StopCrouch() {
			SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
			currentState = CrouchState.CROUCH_WAIT_UP;
		}	

		public override void Update() {

            // A restriction counts only when the collider exists and its GameObject is itself
            // active.
            bool hasRestriction = (SoldierController.MovementRestrictionCollider != null) && (SoldierController.MovementRestrictionCollider.gameObject.activeSelf == true);

			// Exits are checked only while fully down with a target. When StopCrouch fires here,
			// the state changes before the switch below, so UpdateWaitUpState runs in this same
			// frame.
			if (SoldierController.TargetObject != null && currentState == CrouchState.CROUCH_IS_DOWN) {
                bool insideMovementrestriction = false;
                if (hasRestriction)
                {
                    insideMovementrestriction = SoldierController.InValidMovementArea();
                }

				if (SoldierController.TargetObject.IsDangerous && SoldierController.CanTakeCover) {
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
						// The int overload excludes its upper bound, so with 3 covers the index is
						// 0, 1 or 2.
						targetCover = covers[Random.Range(0, covers.Count)];
					}

					if (targetCover != null) {
						// Leaving the old cover first keeps one owned cover. If the same cover is
						// drawn, it is left and re-entered.
						if (SoldierController.OwnedCover != null) {
							SoldierController.OwnedCover.LeaveCover();
							SoldierController.OwnedCover = null;
						}
						
						SoldierController.OwnedCover = targetCover;
						SoldierController.OwnedCover.EnterCover();
						terminationState = TerminationState.TERMINATE_COVER;
						StopCrouch();
						// Returning stops the line-of-sight checks from overwriting the cover
						// reason.
						return;
					} 
				}

				if (SoldierController.TeamIdComponent.IsFriendly) {
					if (!SoldierController.HasLineOfSightToCamera) {
						terminationState = TerminationState.TERMINATE_LOS;
						StopCrouch();
					} 
  				} else {
					if (!SoldierController.HasLineOfSightToCamera || !SoldierController.HasLineOfSightToTarget) {
						terminationState = TerminationState.TERMINATE_LOS;
						StopCrouch();
					}
				}
			}

			switch (currentState) {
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

		public override void HandleStateTransition() {
			// No follow-up starts before the stand-up clip has ended.
			if (currentState == CrouchState.CROUCH_IS_UP) {
				if (terminationState == TerminationState.TERMINATE_STAND) {
					SoldierController.StartAction(ActionType.COMBAT_FIRE_STANDING);
				} else if (terminationState == TerminationState.TERMINATE_LOS) {
					SoldierController.StartAction(ActionType.COMBAT_MOVE_TO_LOS);
				} else if (terminationState == TerminationState.TERMINATE_COVER) {
					SoldierController.StartAction(ActionType.COMBAT_RUN_FOR_COVER);
				}
			}
		}
	}
}
