/*******************************************************************

Description: IdleProningAction

********************************************************************/

using System;
using UnityEngine;

using tactical.characters;

namespace tactical.characters.soldier2.actions.scripted
{
	/// <summary>
	/// Scripted action that turns the soldier to face AttackTransform, goes prone, and holds that
	/// pose while looking at the target. After Abort it stands back up. Update drives it one state
	/// per call.
	/// </summary>
	public class IdleProningAction : BaseAction 
	{
		#region ENUMS
		/// <summary>
		/// Runs in declaration order: turn, wait for StandToProne to begin, wait for it to end,
		/// hold, then the same three steps for ProneToStand. Only Start sets PRONE_TURN.
		/// </summary>
		private enum ProneState
		{
			PRONE_TURN,
			
			PRONE_WAIT_DOWN,
			PRONE_GET_DOWN,
			PRONE_IS_DOWN,
			
			PRONE_WAIT_UP,			
			PRONE_GET_UP,			
			PRONE_IS_UP
		}
		#endregion
		
		#region CLASSES
		[Serializable]
		public class IdleProningProperties
		{
			
		}
		#endregion
		
		#region PROPERTIES
		public IdleProningProperties Properties;
		#endregion
		
		#region MEMBER VARIABLES
		/// <summary>
		/// Set in Initialize, which must therefore precede Update, because UpdateIsDownState uses
		/// it.
		/// </summary>
		private MovementController movementController;
		#endregion
		
		#region PUBLIC VARIABLES
		public Transform AttackTransform;
		public Vector3 StartPosition;
		#endregion
		
		#region PRIVATE VARIABLES
		private ProneState currentState;
		/// <summary>
		/// Saved in Start and restored in Stop, undoing the switches to MOVEMENT_3 and MOVEMENT_6.
		/// </summary>
		private MovementController.MovementType previousMovementType;
		/// <summary>
		/// Checked only in PRONE_IS_DOWN, so an abort during the turn or descent waits until the
		/// soldier is fully prone. Reset in Start.
		/// </summary>
		private bool isAborted;
		#endregion
		
		#region INITIALIZE
		public override void Initialize()
		{
			Type = ActionType.SCRIPTED_IDLE_PRONING;
			movementController = SoldierController.MovementControllerComponent;
		}
		#endregion

		#region IS STOPPED
		/// <summary>
		/// True only before going down or after fully standing up. A caller waiting on this after
		/// Abort sees the full stand-up finish first.
		/// </summary>
		public override bool IsStopped()
		{
			return currentState == ProneState.PRONE_TURN || currentState == ProneState.PRONE_IS_UP;
		}
		#endregion
		
		#region ABORT
		/// <summary>
		/// Only flags the abort. The stand-up begins on the next Update that finds the action in
		/// PRONE_IS_DOWN.
		/// </summary>
		public override void Abort()
		{
			isAborted = true;
		}
		#endregion

		#region START
		/// <summary>
		/// AttackTransform must be non-null here. Start records the movement type, sets alert state
		/// and starts a level standing turn toward the target.
		/// </summary>
		public override void Start(ActionType previousActionType) 
		{
			previousMovementType = SoldierController.MovementControllerComponent.CurrentMovementType;
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.FireOverride = false;

			SoldierController.AnimatorComponent.SetBool("IsAlerted", true);
			SoldierController.SetAlertState(true);
			
			// The target's height is replaced with the aim transform's height so the turn is
			// horizontal. For example, a target at y 0 and an aim transform at y 1.5 give y 1.5.
			Vector3 lookPos = AttackTransform.position;
			lookPos.y = SoldierController.AimFromTransform.position.y;		
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(lookPos);
			
			isAborted = false;
			currentState = ProneState.PRONE_TURN;
		}
		#endregion
		
		#region STOP
		/// <summary>
		/// Restores the previous movement type and standing aim blend and clears the prone and
		/// fire-override flags, from whichever state is current.
		/// </summary>
		public override void Stop() 
		{
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
			SoldierController.MovementControllerComponent.SetMovementType(previousMovementType);
			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.IsProning = false;
			SoldierController.FireOverride = false;
		}
		#endregion
		
		#region HELPER FUNCTIONS
		/// <summary>
		/// Clears the animator prone bool, returns to MOVEMENT_3 and moves to PRONE_WAIT_UP. The
		/// aim layer is switched back to standing later, in UpdateGetUpState.
		/// </summary>
		private void StopProne()
		{
			SoldierController.AnimatorComponent.SetBool("IsProning", false);
			
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.MovementControllerComponent.StopNavigation();
			
			currentState = ProneState.PRONE_WAIT_UP;
		}
		#endregion
				
		#region UPDATE
		/// <summary>
		/// Waits for the standing turn to end, then starts the prone animation, prone movement type
		/// and prone aim blend in one step.
		/// </summary>
		private void UpdateTurnState()
		{
			if(!SoldierController.MovementControllerComponent.IsTurningStanding())
			{
				SoldierController.MovementControllerComponent.StopNavigation();
				
				SoldierController.AnimatorComponent.SetBool("IsProning", true);
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_6);
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING);
				SoldierController.IsProning = true;
				currentState = ProneState.PRONE_WAIT_DOWN;
			}
		}
		
		/// <summary>
		/// Setting the animator bool takes effect on a later frame, so this polls until
		/// StandToProne is actually playing. Without it, the next state would see "not in
		/// StandToProne" immediately and finish early.
		/// </summary>
		private void UpdateWaitDownState()
		{
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne"))
			{
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING);
				currentState = ProneState.PRONE_GET_DOWN;
			}
		}
		
		/// <summary>
		/// Leaving StandToProne means the soldier is fully prone.
		/// </summary>
		private void UpdateGetDownState()
		{			
			if(!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne"))
			{
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING);
				currentState = ProneState.PRONE_IS_DOWN;
			}
		}
		
		private void UpdateIsDownState()
		{
			// Re-aimed each frame so a moving AttackTransform is followed while lying down.
			movementController.SetLookAtPosition(AttackTransform.position);
			
			if(isAborted)
			{
				StopProne();
				return;
			}
		}
		
		/// <summary>
		/// Waits for ProneToStand to begin so that UpdateGetUpState can detect its end.
		/// </summary>
		private void UpdateWaitUpState()
		{
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand"))
			{
				currentState = ProneState.PRONE_GET_UP;
			}
		}
		
		/// <summary>
		/// Once ProneToStand is left, the aim layer blends to standing and IsStopped turns true.
		/// </summary>
		private void UpdateGetUpState()
		{
			if(!SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand"))
			{
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
				currentState = ProneState.PRONE_IS_UP;
			}
		}
		
		private void UpdateIsUpState()
		{
			
		}
		
		/// <summary>
		/// Called every frame. PRONE_IS_UP does nothing, so the action idles until the caller stops
		/// it.
		/// </summary>
		public override void Update()
		{
			switch(currentState)
			{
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
		#endregion
		
		#region STATE TRANSITION		
		public override void HandleStateTransition()
		{
			
		}
		#endregion
	}
}
