/*
 * Walks the soldier to a random attack position of its owned cover. Once the soldier has line of
 * sight to the target or arrives, it picks crouching or standing cover fire through
 * GetRandomAttackType with ProbabilityToCrouchFire.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.combat {
	public class EnterCoverFireAction : BaseAction {
		[System.Serializable]
		public class EnterCoverFireProperties {
		}

		public EnterCoverFireProperties Properties;

		public EnterCoverFireAction () {
		}

		public override void Initialize () {
			this.Type = ActionType.COMBAT_ENTER_COVER_FIRE;
		}

		public override void Start (ActionType previousActionType) {
			// OwnedCover is dereferenced here, so the soldier needs an assigned cover before this
			// action starts.
			Vector3 randomAttackPosition = this.SoldierController.OwnedCover.GetRandomAttackPosition ();
			this.SoldierController.MovementControllerComponent.WalkToPosition (randomAttackPosition);
		}

		public override void Stop () {
		}

		public override void Update () {
		}

		public override void HandleStateTransition () {
			if (this.SoldierController.HasLineOfSightToTarget) {
				Soldier2Controller.AttackType attackType = this.SoldierController.GetRandomAttackType (this.SoldierController.ProbabilityToCrouchFire, 0.0f);
				if (attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING) {
					this.SoldierController.StartAction (ActionType.COMBAT_COVER_FIRE_CROUCHING);
				} else {
					this.SoldierController.StartAction (ActionType.COMBAT_COVER_FIRE);
				}
			}

			// This check runs even if the sight check above already started an action, and each
			// block makes its own roll.
			if (this.SoldierController.MovementControllerComponent.DestinationReached) {
				Soldier2Controller.AttackType attackType = this.SoldierController.GetRandomAttackType (this.SoldierController.ProbabilityToCrouchFire, 0.0f);
				if (attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING) {
					this.SoldierController.StartAction (ActionType.COMBAT_COVER_FIRE_CROUCHING);
				} else {
					this.SoldierController.StartAction (ActionType.COMBAT_COVER_FIRE);
				}
			}
		}
	}
}
