/*******************************************************************

Description: IdleCrouchingAction

********************************************************************/

using System;
using UnityEngine;

using tactical.characters;

namespace tactical.characters.soldier2.actions.scripted
{
	/// <summary>
	/// Scripted action that turns the soldier to face AttackTransform, crouches, and holds the
	/// crouch while looking at the target. After Abort it stands back up. Update advances a state
	/// machine by at most one state per call.
	/// </summary>
	public class IdleCrouchingAction : BaseAction 
	{
		#region ENUMS
		/// <summary>
		/// States run in declaration order: turn, wait for the StandToCrouch animator state to
		/// begin, wait for it to end, hold, then the same three steps for standing up. No code path
		/// returns to CROUCH_TURN except Start.
		/// </summary>
		private enum CrouchState
		{
			CROUCH_TURN,
			
			CROUCH_WAIT_DOWN,
			CROUCH_GET_DOWN,
			CROUCH_IS_DOWN,
			
			CROUCH_WAIT_UP,			
			CROUCH_GET_UP,			
			CROUCH_IS_UP
		}
		#endregion
		
		#region CLASSES
		[Serializable]
		public class IdleCrouchingProperties
		{
		}
		#endregion
		
		#region PROPERTIES
		public IdleCrouchingProperties Properties;
		#endregion
		
		#region MEMBER VARIABLES
		/// <summary>
		/// Cached from SoldierController in Initialize and used by UpdateIsDownState, so Initialize
		/// must run before the first Update.
		/// </summary>
		private MovementController movementController;
		#endregion
		
		#region PUBLIC VARIABLES
		public Transform AttackTransform;
		public Vector3 StartPosition;
		#endregion
		
		#region PRIVATE VARIABLES
		private CrouchState currentState;
		/// <summary>
		/// Saved in Start and restored in Stop, so the soldier gets back the movement type it had
		/// before this action switched it to MOVEMENT_3 and MOVEMENT_5.
		/// </summary>
		private MovementController.MovementType previousMovementType;
		/// <summary>
		/// Set by Abort but read only in CROUCH_IS_DOWN. An abort during the turn or while getting
		/// down is acted on only once the crouch is complete. Start clears it.
		/// </summary>
		private bool isAborted;
		#endregion
		
		#region INITIALIZE
		public override void Initialize()
		{
			Type = ActionType.SCRIPTED_IDLE_CROUCHING;
			movementController = SoldierController.MovementControllerComponent;
		}
		#endregion

		#region IS STOPPED
		/// <summary>
		/// Reports stopped only while still turning or after fully standing up again. During every
		/// crouch state the action counts as running, so a caller that waits on this after Abort
		/// sees the whole stand-up finish first.
		/// </summary>
		public override bool IsStopped()
		{
			return currentState == CrouchState.CROUCH_TURN || currentState == CrouchState.CROUCH_IS_UP;
		}
		#endregion
		
		#region ABORT
		/// <summary>
		/// Only raises the flag. The stand-up itself starts on a later Update, once the state
		/// machine reaches CROUCH_IS_DOWN.
		/// </summary>
		public override void Abort()
		{
			isAborted = true;
		}
		#endregion

		#region START
		/// <summary>
		/// AttackTransform must be assigned before Start because its position is read at once. The
		/// alert animator flag and alert state are set before the turn starts.
		/// </summary>
		public override void Start(ActionType previousActionType) 
		{
			previousMovementType = SoldierController.MovementControllerComponent.CurrentMovementType;
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.FireOverride = false;
			
			SoldierController.AnimatorComponent.SetBool("IsAlerted", true);
			SoldierController.SetAlertState(true);
			
			// The look point takes the aim transform's height so the standing turn stays level.
			// For example, a target at y 0 with the aim transform at y 1.5 gives a lookPos with y
			// 1.5.
			Vector3 lookPos = AttackTransform.position;
			lookPos.y = SoldierController.AimFromTransform.position.y;		
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(lookPos);
			
			isAborted = false;
			currentState = CrouchState.CROUCH_TURN;
		}
		#endregion
		
		#region STOP
		/// <summary>
		/// Restores the saved movement type and standing aim blend, and clears the crouch and
		/// fire-override flags, whatever state the machine is in.
		/// </summary>
		public override void Stop() 
		{			
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
			SoldierController.MovementControllerComponent.SetMovementType(previousMovementType);
			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.IsCrouching = false;
			SoldierController.FireOverride = false;
		}
		#endregion
		
		#region HELPER FUNCTIONS
		/// <summary>
		/// Clears the animator crouch bool and goes back to MOVEMENT_3 with the standing aim blend.
		/// It then hands over to CROUCH_WAIT_UP, which watches for the CrouchToStand animator
		/// state.
		/// </summary>
		private void StopCrouch()
		{
			SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
			
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
			
			currentState = CrouchState.CROUCH_WAIT_UP;
		}
		#endregion
				
		#region UPDATE
		/// <summary>
		/// Polls each frame until the standing turn has finished. It then stops navigation and
		/// starts the crouch animation, crouch movement type and crouch aim blend together.
		/// </summary>
		private void UpdateTurnState()
		{
			if(!SoldierController.MovementControllerComponent.IsTurningStanding())
			{
				SoldierController.MovementControllerComponent.StopNavigation();
				
				SoldierController.AnimatorComponent.SetBool("IsCrouching", true);
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING);
				SoldierController.IsCrouching = true;
				currentState = CrouchState.CROUCH_WAIT_DOWN;
			}
		}
		
		/// <summary>
		/// The animator does not switch state in the frame the bool is set, so this polls base
		/// layer 0 until StandToCrouch is actually playing. Without this wait, UpdateGetDownState
		/// would see "not in StandToCrouch" at once and skip ahead.
		/// </summary>
		private void UpdateWaitDownState()
		{
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
			{
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING);
				currentState = CrouchState.CROUCH_GET_DOWN;
			}
		}
		
		/// <summary>
		/// Leaving StandToCrouch marks the crouch as complete.
		/// </summary>
		private void UpdateGetDownState()
		{			
			if(!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
			{
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING);
				currentState = CrouchState.CROUCH_IS_DOWN;
			}
		}
		
		private void UpdateIsDownState()
		{
			// Re-aimed every frame so the soldier keeps tracking AttackTransform if it moves.
			movementController.SetLookAtPosition(AttackTransform.position);
			
			if(isAborted)
			{
				StopCrouch();
				return;
			}
		}
		
		/// <summary>
		/// Mirrors UpdateWaitDownState: it waits for CrouchToStand to begin so the next state can
		/// detect its end.
		/// </summary>
		private void UpdateWaitUpState()
		{
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
			{
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
				currentState = CrouchState.CROUCH_GET_UP;
			}
		}
		
		/// <summary>
		/// Leaving CrouchToStand means the soldier is upright, and IsStopped now reports true.
		/// </summary>
		private void UpdateGetUpState()
		{
			if(!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
			{
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
				currentState = CrouchState.CROUCH_IS_UP;
			}
		}
		
		private void UpdateIsUpState()
		{
			
		}
		
		/// <summary>
		/// Must be called every frame. CROUCH_IS_UP does nothing, so once up the action idles until
		/// the caller stops it.
		/// </summary>
		public override void Update()
		{
			switch(currentState)
			{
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
		#endregion
		
		#region STATE TRANSITION		
		public override void HandleStateTransition()
		{
			
		}
		#endregion
	}
}
