/*
 * Keeps a standing soldier turned toward the danger position and decides on each transition check
 * whether to stay. After a random stand time it may switch to crouched fire. A dangerous target
 * sends it running to a random nearby cover. Otherwise it moves into or within a restriction area,
 * or toward line of sight, when the needed sight lines are missing.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combat {
	public class FireStandingAction : BaseAction {

		[System.Serializable]
		public class FireStandingProperties {
			/// <summary>
			/// Bounds in seconds for the delay before a crouch is considered; the defaults give 4
			/// to 6 s.
			/// </summary>
			public float MinStandTime = 4.0f;
			public float MaxStandTime = 6.0f;
		}

		public FireStandingProperties Properties;

		float timeLeftToChangeAttackType = 0.0f;

		public FireStandingAction()  {

		}

		public override void Initialize() {
			Type = ActionType.COMBAT_FIRE_STANDING;
		}

		public override void Start(ActionType previousActionType) {
			SoldierController.MovementControllerComponent.StopNavigation();
			timeLeftToChangeAttackType = Random.Range(Properties.MinStandTime, Properties.MaxStandTime);
		}

		public override void Stop() {
		}

		public override void Update() {
			// The countdown runs every frame, even without a target.
			timeLeftToChangeAttackType -= Time.deltaTime;

			if (!SoldierController.HasTarget) return;

			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
		}

		public override void HandleStateTransition() {
			if (timeLeftToChangeAttackType <= 0.0f) {


				// Any positive crouch probability is passed as 1 and none as 0, with 0 for prone.
				// The timer is not reset, so once it has expired this roll repeats on every call
				// until crouching is chosen.
				float crouchProb = SoldierController.ProbabilityToCrouchFire > 0.0f ? 1.0f : 0.0f;

				if (SoldierController.GetRandomAttackType(crouchProb, 0.0f) == Soldier2Controller.AttackType.ATTACK_CROUCHING) {
					SoldierController.StartAction(ActionType.COMBAT_FIRE_CROUCHING);
					return;
				}
			}

            bool hasRestriction = (SoldierController.MovementRestrictionCollider != null) && (SoldierController.MovementRestrictionCollider.gameObject.activeSelf == true);

            bool insideMovementrestriction = false;
            if (hasRestriction)
            {
                insideMovementrestriction = SoldierController.InValidMovementArea();
            }
			
			if (!SoldierController.HasTarget) return;

			// Enemy-team soldiers seek cover from friendlies, and others seek cover from enemies.
			// The pick is random among candidates in the restriction box or the MaxCoverRange
			// sphere.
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
					targetCover = covers[Random.Range(0, covers.Count)];
				}

				if (targetCover != null) {
					// The old cover is left before the new one is claimed, so only one cover is
					// owned at a time.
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

            // With an active restriction, being outside the area wins over sight. Inside the area,
            // only target line of sight is checked and camera sight is not.
            if (hasRestriction)
            {
                if (!insideMovementrestriction)
                {
                    SoldierController.StartAction(ActionType.COMBAT_MOVE_TO_RESTRICTION_AREA);
                }
                else if (!SoldierController.HasLineOfSightToTarget)
                {
                    SoldierController.StartAction(ActionType.COMBAT_MOVE_IN_RESTRICTION_AREA);
                }
			} else if (SoldierController.TeamIdComponent.IsFriendly) {
				if (!SoldierController.HasLineOfSightToCamera) {
					SoldierController.StartAction(ActionType.COMBAT_MOVE_TO_LOS);
				}
			} else {
				if (!SoldierController.HasLineOfSightToCamera || !SoldierController.HasLineOfSightToTarget) {
					SoldierController.StartAction(ActionType.COMBAT_MOVE_TO_LOS);
				}
			}
		}
	}
}
