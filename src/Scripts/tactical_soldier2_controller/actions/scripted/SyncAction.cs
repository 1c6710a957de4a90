/*******************************************************************

Description: SyncAction

********************************************************************/

using System;
using UnityEngine;

using tactical.characters;

namespace tactical.characters.soldier2.actions.scripted
{
	/// <summary>
	/// Scripted action that walks the soldier to StartPosition while looking at AimTargetTransform.
	/// Once there, it turns it standing toward that target on every frame.
	/// </summary>
	public class SyncAction : BaseAction 
	{
		#region CLASSES
		[Serializable]
		public class SyncProperties
		{
			
		}
		#endregion
		
		#region PROPERTIES
		public SyncProperties Properties;
		#endregion
		
		#region PUBLIC VARIABLES
		public Transform AimTargetTransform;
		public Vector3 StartPosition;
		#endregion
		
		#region MEMBER VARIABLES
		/// <summary>
		/// Cached in Initialize, which must run before Start and Update.
		/// </summary>
		private MovementController movementController;
		#endregion
		
		#region INITIALIZE
		public override void Initialize()
		{
			Type = ActionType.SCRIPTED_SYNC;
			movementController = SoldierController.MovementControllerComponent;
		}
		#endregion

		#region START
		public override void Start(ActionType previousActionType) 
		{
			movementController.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
			// The walk and look target are set only once. Update reacts only to arrival.
			movementController.WalkToPosition(StartPosition, 1);
			movementController.SetLookAtPosition(AimTargetTransform.position);
		}
		#endregion
		
		#region STOP
		public override void Stop() 
		{
		}
		#endregion
		
		#region UPDATE
		public override void Update()
		{
			// The turn is re-issued every frame after arrival, so it follows a moving
			// AimTargetTransform.
			if(movementController.DestinationReached)
			{
				SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(AimTargetTransform.position);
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
