/*
 * Runs the soldier to a visibility point and hands over to standing fire once the soldier can be
 * seen from the camera. Friendly soldiers pick the point nearest themselves, once, at start. Other
 * soldiers pick the point nearest their target and re-pick it every half second, re-routing only
 * when the nearest point changes. Stop halts navigation.
 */
using UnityEngine;

namespace tactical.characters.soldier2.actions.combat {
	public class ChangePositionAction : BaseAction {
		[System.Serializable]
		public class ChangePositionProperties {
		}

		public ChangePositionProperties Properties;

		private float timeLeftToVisibilityEvaluation;

		private Transform currentTargetVisibilityTransform;

		public ChangePositionAction () {
		}

		public override void Initialize () {
			this.Type = ActionType.COMBAT_CHANGE_POSITION;
		}

		public override void Start (ActionType previousActionType) {
			// Friendly soldiers move even without a target, but Update returns early when there is
			// none.
			if (this.SoldierController.TeamIdComponent.IsFriendly) {
				this.currentTargetVisibilityTransform = gamemode.sniper.GameHelpers.FindNearestVisibilityPoint (this.SoldierController.transform.position);
				this.SoldierController.MovementControllerComponent.SetMovementType (MovementController.MovementType.MOVEMENT_2);
				this.SoldierController.MovementControllerComponent.RunToPosition (this.currentTargetVisibilityTransform.transform.position);
			} else {
				// Without a target, a non-friendly soldier issues no move and keeps whatever point
				// was stored earlier.
				if (!this.SoldierController.HasTarget) {
					return;
				}

				this.currentTargetVisibilityTransform = gamemode.sniper.GameHelpers.FindNearestVisibilityPoint (this.SoldierController.TargetObject.transform.position);
				this.SoldierController.MovementControllerComponent.SetMovementType (MovementController.MovementType.MOVEMENT_2);
				this.SoldierController.MovementControllerComponent.RunToPosition (this.currentTargetVisibilityTransform.transform.position);

				this.timeLeftToVisibilityEvaluation = 0.5f;
			}

		}

		public override void Stop () {
			this.SoldierController.MovementControllerComponent.StopNavigation ();
		}

		public override void Update () {
			if (!this.SoldierController.HasTarget) {
				return;
			}

			if (this.SoldierController.TeamIdComponent.IsEnemy) {
				this.timeLeftToVisibilityEvaluation -= Time.deltaTime;
				if (this.timeLeftToVisibilityEvaluation <= 0.0f) {
					// The timer is reset to 0.5 before searching, so the search runs at most twice
					// a second whatever it finds.
					this.timeLeftToVisibilityEvaluation = 0.5f;

					Transform newVisibilityTransform = gamemode.sniper.GameHelpers.FindNearestVisibilityPoint (this.SoldierController.TargetObject.transform.position);
					// Compared by reference, so the run order is reissued only when a different
					// point becomes the nearest.
					if (newVisibilityTransform != this.currentTargetVisibilityTransform) {
						this.currentTargetVisibilityTransform = newVisibilityTransform;
						this.SoldierController.MovementControllerComponent.RunToPosition (this.currentTargetVisibilityTransform.transform.position);
					}
				}
			}
		}

		public override void HandleStateTransition () {
			if (this.SoldierController.TeamIdComponent.IsFriendly) {
				if (this.SoldierController.HasLineOfSightToCamera) {
					this.SoldierController.StartAction (ActionType.COMBAT_FIRE_STANDING);
					return;
				}
			} else {
				// Non-friendly soldiers also need line of sight to the target, while friendly
				// soldiers only need to be visible to the camera.
				if (this.SoldierController.HasLineOfSightToCamera && this.SoldierController.HasLineOfSightToTarget) {
					this.SoldierController.StartAction (ActionType.COMBAT_FIRE_STANDING);
					return;
				}
			}
		}
	}
}
