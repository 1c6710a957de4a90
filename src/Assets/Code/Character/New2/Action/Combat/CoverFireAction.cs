/*
 * Holds a soldier in place at cover, facing the danger position, and cycles between waiting for
 * line of sight, a fire burst and a pause. When the total fire time runs out, it starts
 * COMBAT_EXIT_COVER_FIRE. The overall timer counts down on every Update in every state, so the
 * action can end in the middle of a burst or a pause.
 */
using UnityEngine;

namespace tactical.characters.soldier2.actions.combat {
	public class CoverFireAction : BaseAction {
		private enum FireState {
			FIRESTATE_FIRE = 0,
			FIRESTATE_WAIT,
			FIRESTATE_WAIT_LOS,
		}
		
		[System.Serializable]
		public class CoverFireProperties {
			public float MinFireTime = 2.0f;
			public float MaxFireTime = 2.0f;

			public float MinFireBurstTime = 0.5f;
			public float MaxFireBurstTime = 1.0f;

			public float MinFireWaitTime = 1.0f;
			public float MaxFireWaitTime = 2.0f;
		}

		/// <summary>
		/// Start always sets this to FIRESTATE_WAIT_LOS, so each run begins by waiting for sight.
		/// </summary>
		private FireState currentState;
		
		public CoverFireProperties Properties;

		private float fireTimeLeft;
		private float burstTimeLeft;
		private float waitTimeLeft;

		public CoverFireAction () {
		}

		public override void Initialize () {
			this.Type = ActionType.COMBAT_COVER_FIRE;
		}

		public override void Start (ActionType previousActionType) {
			this.fireTimeLeft = Random.Range (this.Properties.MinFireTime, this.Properties.MaxFireTime);
			
			this.SoldierController.MovementControllerComponent.StopNavigation ();

			this.currentState = FireState.FIRESTATE_WAIT_LOS;
		}

		public override void Stop () {
		}

		private void UpdateWaitLOS () {
			if (this.SoldierController.HasLineOfSightToTarget) {
				this.burstTimeLeft = Random.Range (this.Properties.MinFireBurstTime, this.Properties.MaxFireBurstTime);
				this.currentState = FireState.FIRESTATE_FIRE;
			}
		}

		private void UpdateFire () {
			this.burstTimeLeft -= Time.deltaTime;
			if (this.burstTimeLeft <= 0.0f) {
				this.waitTimeLeft = Random.Range (this.Properties.MinFireWaitTime, this.Properties.MaxFireWaitTime);
				this.currentState = FireState.FIRESTATE_WAIT;
			}
		}

		private void UpdateWait () {
			this.waitTimeLeft -= Time.deltaTime;
			// After a pause, the soldier again needs line of sight before the next burst.
			if (this.waitTimeLeft <= 0.0f) {
				this.currentState = FireState.FIRESTATE_WAIT_LOS;
			}
		}

		public override void Update () {
			switch (this.currentState) {
			case FireState.FIRESTATE_WAIT_LOS:
				this.UpdateWaitLOS ();
				break;
			case FireState.FIRESTATE_FIRE:
				this.UpdateFire ();
				break;
			case FireState.FIRESTATE_WAIT:
				this.UpdateWait ();
				break;
			}

			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding (this.SoldierController.DangerPosition);
			// Example with the defaults: 2.0 s in total. A 0.7 s burst followed by a 1.5 s pause
			// passes 2.0 s during the pause, so only one burst happens.
			this.fireTimeLeft -= Time.deltaTime;
		}

		public override void HandleStateTransition () {
			if (this.fireTimeLeft > 0.0f) {
				return;
			}

			this.SoldierController.StartAction (ActionType.COMBAT_EXIT_COVER_FIRE);
		}
	}
}
