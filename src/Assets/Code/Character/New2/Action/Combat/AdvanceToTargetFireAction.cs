/*
 * Moves a soldier toward its target while timing fire bursts, then hands over to running for cover
 * after a random delay. Each Update first samples the squared distance and line of sight to the
 * target. It then advances the burst and wait timer and runs the handler for the current movement
 * state (forward, idle or backward), which may switch the state for the next frame.
 * HandleStateTransition only checks the cover timer. Initialize must run before Start or Update so
 * the squared thresholds match Properties.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.combat {
	public class AdvanceToTargetFireAction : BaseAction {
		private enum AdvanceState {
			ADVANCE_MOVE_FORWARD = 0,
			ADVANCE_IDLE,
			ADVANCE_MOVE_BACKWARD,
		}

		[System.Serializable]
		public class AdvanceToTargetFireProperties {
			/// <summary>
			/// Defaults to zero, which makes the backward state unreachable from idle, because no
			/// squared distance is below zero.
			/// </summary>
			public float BackOffDistance;
			/// <summary>
			/// Forward movement stops at or inside StopDistance, and idle resumes advancing only
			/// beyond AdvanceDistance. With 9 and 11 the soldier holds between 81 and 121 squared
			/// units instead of toggling at a single edge.
			/// </summary>
			public float StopDistance = 9.0f;
			public float AdvanceDistance = 11.0f;

			public float MinFireBurstTime = 0.5f;
			public float MaxFireBurstTime = 0.5f;
			public float MinFireWaitTime = 1.0f;
			public float MaxFireWaitTime = 1.0f;

			public float MinTimeToSearchForCover = 4.0f;
			public float MaxTimeToSearchForCover = 8.0f;
		}

		private enum FireState {
			FIRESTATE_FIRE = 0,
			FIRESTATE_WAIT,
		}

		public AdvanceToTargetFireProperties Properties;

		private AdvanceState advanceState = AdvanceState.ADVANCE_MOVE_FORWARD;

		/// <summary>
		/// These thresholds are squared so distance checks can compare against sqrMagnitude without
		/// a square root.
		/// </summary>
		private float backOffDistanceSqr;
		private float stopDistanceSqr;
		private float advanceDistanceSqr;

		private float distanceToTargetSoldierSqr;
		private bool hasLineOfSightToTargetSoldier;

		private float fireBurstTimeLeft;
		private float fireWaitTimeLeft;

		private float timeLeftToSearchForCover;

		private FireState fireState = FireState.FIRESTATE_WAIT;

		public AdvanceToTargetFireAction () {
		}

		public override void Initialize () {
			this.backOffDistanceSqr = this.Properties.BackOffDistance * this.Properties.BackOffDistance;
			this.stopDistanceSqr = this.Properties.StopDistance * this.Properties.StopDistance;
			this.advanceDistanceSqr = this.Properties.AdvanceDistance * this.Properties.AdvanceDistance;
			this.Type = ActionType.COMBAT_ADVANCE_TO_TARGET_FIRE;
		}

		public override void Start (ActionType previousActionType) {
			this.fireBurstTimeLeft = 0.0f;
			this.fireWaitTimeLeft = 0.0f;
			// Picked once per start. Update counts it down, and HandleStateTransition switches to
			// running for cover once it reaches zero or below.
			this.timeLeftToSearchForCover = Random.Range (this.Properties.MinTimeToSearchForCover, this.Properties.MaxTimeToSearchForCover);

			if (this.SoldierController.HasTarget) {
				// The walk order is reissued only when the target's position isn't already the
				// destination; otherwise the advance state is left as it was.
				if (!this.SoldierController.MovementControllerComponent.IsDestination (this.SoldierController.TargetObject.transform.position)) {
					this.SoldierController.MovementControllerComponent.WalkToPosition (this.SoldierController.TargetObject.transform.position);
					this.advanceState = AdvanceState.ADVANCE_MOVE_FORWARD;
				}
			}
		}

		public override void Stop () {
		}

		private void UpdateIdleState () {
			// Losing line of sight or drifting beyond AdvanceDistance sends the soldier forward
			// again, and being too close sends it back. Otherwise navigation is halted every frame
			// while idle.
			if (!this.hasLineOfSightToTargetSoldier) {
				this.advanceState = AdvanceState.ADVANCE_MOVE_FORWARD;
				return;
			}

			if (this.distanceToTargetSoldierSqr > this.advanceDistanceSqr) {
				this.advanceState = AdvanceState.ADVANCE_MOVE_FORWARD;
				return;
			}

			if (this.distanceToTargetSoldierSqr < this.backOffDistanceSqr) {
				this.advanceState = AdvanceState.ADVANCE_MOVE_BACKWARD;
				return;
			}

			this.SoldierController.MovementControllerComponent.StopNavigation ();
		}

		private void UpdateMoveForwardState () {
			if (this.hasLineOfSightToTargetSoldier && 
				this.distanceToTargetSoldierSqr <= this.stopDistanceSqr) {
				this.advanceState = AdvanceState.ADVANCE_IDLE;
				return;
			}

			if (!this.SoldierController.HasTarget) {
				return;
			}
			
			if (!this.SoldierController.MovementControllerComponent.IsDestination (this.SoldierController.TargetObject.transform.position)) {
				// A refused destination drops the soldier to idle, where the next frame
				// re-evaluates distance and sight.
				bool didSetDestination = this.SoldierController.MovementControllerComponent.WalkToPosition (this.SoldierController.TargetObject.transform.position);
				if (!didSetDestination) {
					this.advanceState = AdvanceState.ADVANCE_IDLE;
					return;
				}
			}
		}

		private void UpdateMoveBackwardState () {
			// Backing off ends once the distance reaches StopDistance, not BackOffDistance.
			if (this.distanceToTargetSoldierSqr >= this.stopDistanceSqr) {
				this.advanceState = AdvanceState.ADVANCE_IDLE;
				return;
			}

			if (this.SoldierController.TargetObject == null) {
				return;
			}

			// The retreat point lies 10 units from the soldier, directly away from the target. For
			// example, with the target 5 units along +x, the point is 10 units along -x.
			Vector3 backwardDir = (this.SoldierController.TargetObject.transform.position - this.SoldierController.transform.position).normalized;
			Vector3 backwardTargetPosition = this.SoldierController.transform.position + backwardDir * -10.0f;
			
			if (!this.SoldierController.MovementControllerComponent.IsDestination (backwardTargetPosition)) {
				bool didSetDestination = this.SoldierController.MovementControllerComponent.WalkBackToPosition (backwardTargetPosition);
				if (!didSetDestination) {
					this.advanceState = AdvanceState.ADVANCE_IDLE;
					return;
				}
			}

		}

		private void UpdateFire () {
			if (this.fireState == FireState.FIRESTATE_WAIT) {
				// The clamp at -1 keeps the wait timer from running down indefinitely while sight
				// is lost. Once the timer expires, a burst starts on the first frame that has line
				// of sight.
				this.fireWaitTimeLeft = Mathf.Max (-1.0f, this.fireWaitTimeLeft - Time.deltaTime);
				if (this.fireWaitTimeLeft <= 0.0f) {
					if (this.hasLineOfSightToTargetSoldier) {
						this.fireBurstTimeLeft = Random.Range (this.Properties.MinFireBurstTime, this.Properties.MaxFireBurstTime);
						this.fireState = FireState.FIRESTATE_FIRE;
						return;
					}
				}
				return;
			} 

			//Firestate should be FIRESTATE_FIRE
			this.fireBurstTimeLeft -= Time.deltaTime;
			if (this.fireBurstTimeLeft <= 0.0f) {
				this.fireWaitTimeLeft = Random.Range (this.Properties.MinFireWaitTime, this.Properties.MaxFireWaitTime);
				this.fireState = FireState.FIRESTATE_WAIT;
			}
		}

		public override void Update () {
			if (!this.SoldierController.HasTarget) {
				return;
			}

			// The cover timer runs only while a target exists.
			this.timeLeftToSearchForCover -= Time.deltaTime;

			this.distanceToTargetSoldierSqr = (this.SoldierController.TargetObject.transform.position - this.SoldierController.transform.position).sqrMagnitude;
			this.hasLineOfSightToTargetSoldier = this.SoldierController.HasLineOfSightToObject (this.SoldierController.TargetObject.gameObject, this.SoldierController.TargetObject.AttackTransform.position);

			this.UpdateFire ();

			switch (this.advanceState) {
			case AdvanceState.ADVANCE_IDLE:
				this.UpdateIdleState ();
				break;
			case AdvanceState.ADVANCE_MOVE_FORWARD:
				this.UpdateMoveForwardState ();
				break;
			case AdvanceState.ADVANCE_MOVE_BACKWARD:
				this.UpdateMoveBackwardState ();
				break;
			}
		}

		public override void HandleStateTransition () {
			if (!this.SoldierController.HasTarget) {
				return;
			}

			if (this.timeLeftToSearchForCover <= 0.0f) {
				this.SoldierController.StartAction (ActionType.COMBAT_RUN_FOR_COVER);
			}
		}
	}
}
