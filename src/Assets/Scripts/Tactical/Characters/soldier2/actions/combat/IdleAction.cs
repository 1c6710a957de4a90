/*
 * Serves as the starting point for combat decisions. Start halts movement and turns toward the
 * danger position, and once that turn finishes, HandleStateTransition picks the next action. A
 * dangerous target sends the soldier to the nearest suitable cover. Otherwise it fires from a
 * randomly chosen stance when inside the restriction area or within target range, and moves to the
 * area or toward line of sight when not.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combat {
	public class IdleAction : BaseAction {

		[System.Serializable]
		public class IdleProperties {
			
		}

		public IdleProperties Properties;
		

		public IdleAction()  {

		}

		public override void Initialize() {
			Type = ActionType.COMBAT_IDLE;
		}

		public override void Start(ActionType previousActionType) {
			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
		}

		/// <summary>
		/// Navigation is halted on exit as well as on entry.
		/// </summary>
		public override void Stop() {
			SoldierController.MovementControllerComponent.StopNavigation();
		}

		public override void Update() {
			
		}

		public override void HandleStateTransition() {
			// Nothing is decided while the soldier is still turning, so the next action starts
			// with the soldier facing DangerPosition.
			if (SoldierController.MovementControllerComponent.IsTurningStanding()) return;

            bool hasRestriction = (SoldierController.MovementRestrictionCollider != null) && (SoldierController.MovementRestrictionCollider.gameObject.activeSelf == true);

            bool insideMovementrestriction = false;
            if (hasRestriction)
            {
                insideMovementrestriction = SoldierController.InValidMovementArea();
            }

			// Without a target the soldier stays idle.
			if (!SoldierController.HasTarget) return;

			if (SoldierController.TargetObject.IsDangerous && SoldierController.CanTakeCover) {
				CoverObject.TypeOfCover coverType = CoverObject.TypeOfCover.COVER_FROM_ENEMY;

				// Enemy-team soldiers seek cover from friendlies; all others seek cover from
				// enemies.
				if (SoldierController.TeamIdComponent.TeamId == tactical.misc.TeamIdentifier.Team.TEAM_ENEMY) {
					coverType = CoverObject.TypeOfCover.COVER_FROM_FRIENDLY;
				}

				CoverObject targetCover = null;

				// Unlike the firing stances, which pick at random, idle takes the nearest cover
				// inside the restriction box or within MaxCoverRange.
				if (hasRestriction)
                {
				    targetCover = tactical.gamemode.sniper.GameHelpers.FindNearestCoverInBox(SoldierController.transform.position, 
                        SoldierController.MovementRestrictionCollider, coverType);
                }
                else
                {
				    targetCover = tactical.gamemode.sniper.GameHelpers.FindNearestCover(
                        SoldierController.transform.position, new SphereArea[] { new SphereArea(SoldierController.transform.position, SoldierController.MaxCoverRange) }, coverType);
                }

				if (targetCover != null) {
					// Leaving the old cover first keeps a single owned cover.
					if (SoldierController.OwnedCover != null) {
						SoldierController.OwnedCover.LeaveCover();
						SoldierController.OwnedCover = null;
					}
					
					SoldierController.OwnedCover = targetCover;
					SoldierController.OwnedCover.EnterCover();
					SoldierController.StartAction(ActionType.COMBAT_RUN_FOR_COVER);
					return;
				}
			}

			if (hasRestriction)
            {
				if (insideMovementrestriction)
                {
					// The crouch and prone probabilities go to GetRandomAttackType, and any other
					// result falls back to fire standing.
					Soldier2Controller.AttackType attackType = SoldierController.GetRandomAttackType(SoldierController.ProbabilityToCrouchFire, SoldierController.ProbabilityToProneFire);
				
					if (attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING) {
						SoldierController.StartAction(ActionType.COMBAT_FIRE_CROUCHING);
					} else if (attackType == Soldier2Controller.AttackType.ATTACK_PRONING) {
						SoldierController.StartAction(ActionType.COMBAT_FIRE_PRONING);
					} else {
						SoldierController.StartAction(ActionType.COMBAT_FIRE_STANDING);
					}
				} else {
					// Outside the restriction area, the soldier first moves back into it.
					SoldierController.StartAction(ActionType.COMBAT_MOVE_TO_RESTRICTION_AREA);
                }
			} else {
                // Distance is measured to DangerPosition and is inclusive. With PlayerTargetRange
                // 40, a soldier 40 units away fires, while one 41 units away moves to line of
                // sight.
                bool tgtInDistance = (Vector3.Distance(SoldierController.transform.position, SoldierController.DangerPosition) <= SoldierController.PlayerTargetRange);
				if (tgtInDistance) {
					Soldier2Controller.AttackType attackType = SoldierController.GetRandomAttackType(SoldierController.ProbabilityToCrouchFire, SoldierController.ProbabilityToProneFire);
				
					if (attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING) {
						SoldierController.StartAction(ActionType.COMBAT_FIRE_CROUCHING);
					} else if (attackType == Soldier2Controller.AttackType.ATTACK_PRONING) {
						SoldierController.StartAction(ActionType.COMBAT_FIRE_PRONING);
					} else {
						SoldierController.StartAction(ActionType.COMBAT_FIRE_STANDING);
					}
                }
                else
                {
					SoldierController.StartAction(ActionType.COMBAT_MOVE_TO_LOS);
                }

			}
		}
	}
}
