/*
 * Crouches a soldier at cover for a random fire time, then stands it back up and starts
 * COMBAT_EXIT_COVER_FIRE. Progress follows the base animator layer: setting the IsCrouching
 * parameter starts a transition clip, and the state machine waits for that clip to begin and then
 * to end, adjusting the aim layer at each edge. Start saves the movement type and switches to
 * MOVEMENT_5. Stop restores it and clears the crouch flags.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.combat {
	public class CoverFireCrouchingAction : BaseAction {
		private enum CrouchState {
			CROUCH_WAIT_DOWN = 0,
			CROUCH_GET_DOWN,
			CROUCH_IS_DOWN,
			CROUCH_WAIT_UP,
			CROUCH_GET_UP,
			CROUCH_IS_UP,
		}

		[System.Serializable]
		public class CoverFireCrouchingProperties {
			public float MinFireTime = 5.0f;
			public float MaxFireTime = 10.0f;
		}

		public CoverFireCrouchingProperties Properties;
		private CrouchState currentState;

		private float fireTimeLeft;
		/// <summary>
		/// Set by Abort and cleared by Start. It only takes effect in CROUCH_IS_DOWN, so an abort
		/// during the crouch-down clip waits until the soldier is fully down before standing up.
		/// </summary>
		private bool isAborted;
		private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;

		public CoverFireCrouchingAction () {
		}

		public override void Initialize () {
			this.Type = ActionType.COMBAT_COVER_FIRE_CROUCHING;
		}

		/// <summary>
		/// Firing is allowed only while the soldier is fully down or fully up, never during the
		/// stand-to-crouch or crouch-to-stand clips.
		/// </summary>
		public override bool CanFireRifle () {
			return (this.currentState == CrouchState.CROUCH_IS_UP ||
					this.currentState == CrouchState.CROUCH_IS_DOWN); 
		}

		public override bool IsStopped () {
			return (this.currentState == CrouchState.CROUCH_IS_UP);
		}

		public override void Abort () {
			this.isAborted = true;
		}

		public override void Start (ActionType previousActionType) {
			this.SoldierController.MovementControllerComponent.StopNavigation ();
			this.SoldierController.AnimatorComponent.SetBool ("IsCrouching", true);
			this.currentState = CrouchState.CROUCH_WAIT_DOWN;

			this.movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
			this.SoldierController.MovementControllerComponent.SetMovementType (MovementController.MovementType.MOVEMENT_5);

			// The defaults give 5 to 10 s down. The timer counts only in CROUCH_IS_DOWN, so clip
			// time isn't included.
			this.fireTimeLeft = UnityEngine.Random.Range (this.Properties.MinFireTime, this.Properties.MaxFireTime);
			this.SoldierController.IsCrouching = true;
			this.isAborted = false;
		}

		public override void Stop () {
			this.SoldierController.MovementControllerComponent.SetMovementType (this.movementTypeBefore);
			this.SoldierController.ActivateAimLayer (Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
			SoldierController.AnimatorComponent.SetBool ("IsCrouching", false);
			this.SoldierController.IsCrouching = false;
		}

		private void UpdateWaitDownState () {
			// Waiting for the clip to begin keeps a frame in which the animator hasn't yet reacted
			// to IsCrouching from being taken as finished.
			if (this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo (0).IsName ("Base Layer.Crouching.StandToCrouch")) {
				this.SoldierController.ActivateAimLayer (Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);

				this.currentState = CrouchState.CROUCH_GET_DOWN;
			}
		}

		private void UpdateGetDownState () {
			// Leaving the clip marks the crouch as complete. The aim layer call gets true here,
			// where it got false on entering the clip.
			if (!this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo (0).IsName ("Base Layer.Crouching.StandToCrouch")) {
				this.SoldierController.ActivateAimLayer (Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, true);

				this.currentState = CrouchState.CROUCH_IS_DOWN;
			}
		}

		private void UpdateIsDownState () {
			// Either an abort or the expired timer ends the crouch. Both set the same state, so
			// both happening in one frame has the same outcome.
			if (this.isAborted) {
				this.StopCrouch ();
			}
			this.fireTimeLeft -= Time.deltaTime;
			if (this.fireTimeLeft <= 0.0f) {
				this.StopCrouch ();
			}
		}

		private void UpdateWaitUpState () {
			if (this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo (0).IsName ("Base Layer.Crouching.CrouchToStand")) {
				this.SoldierController.ActivateAimLayer (Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);

				this.currentState = CrouchState.CROUCH_GET_UP;
			}
		}

		private void UpdateGetUpState () {
			if (!this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo (0).IsName ("Base Layer.Crouching.CrouchToStand")) {
				this.SoldierController.ActivateAimLayer (Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);

				this.currentState = CrouchState.CROUCH_IS_UP;
			}
		}

		private void UpdateIsUpState () {
		}

		private void StopCrouch () {
			// Clearing the parameter triggers the crouch-to-stand clip that the up states wait
			// for.
			this.SoldierController.AnimatorComponent.SetBool ("IsCrouching", false);
			this.currentState = CrouchState.CROUCH_WAIT_UP;
		}

		public override void Update () {
			switch (this.currentState) {
			case CrouchState.CROUCH_WAIT_DOWN:
				this.UpdateWaitDownState ();
				break;
			case CrouchState.CROUCH_GET_DOWN:
				this.UpdateGetDownState ();
				break;
			case CrouchState.CROUCH_IS_DOWN:
				this.UpdateIsDownState ();
				break;
			case CrouchState.CROUCH_WAIT_UP:
				this.UpdateWaitUpState ();
				break;
			case CrouchState.CROUCH_GET_UP:
				this.UpdateGetUpState ();
				break;
			case CrouchState.CROUCH_IS_UP: 
				this.UpdateIsUpState ();
				break;
			}
		}

		public override void HandleStateTransition () {
			// Only the fully standing state hands over, so an abort still plays the stand-up clip
			// first.
			if (this.currentState == CrouchState.CROUCH_IS_UP) {
				this.SoldierController.StartAction (ActionType.COMBAT_EXIT_COVER_FIRE);
			}
		}
	}
}
