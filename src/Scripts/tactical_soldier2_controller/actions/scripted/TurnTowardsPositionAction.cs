/*******************************************************************

Description: TurnTowardsPositionAction

********************************************************************/

using System;
using UnityEngine;

using tactical.characters;

namespace tactical.characters.soldier2.actions.scripted
{
	/// <summary>
	/// Scripted action that turns the soldier standing toward AimTarget. The turn is re-issued
	/// every frame, so it keeps following a moving target for as long as the action runs.
	/// </summary>
	public class TurnTowardsPositionAction : BaseAction 
	{
		#region CLASSES
		[Serializable]
		public class TurnTowardsPositionProperties
		{
			
		}
		#endregion
		
		#region PROPERTIES
		public TurnTowardsPositionProperties Properties;
		#endregion
		
		#region PUBLIC VARIABLES
		public Transform AimTarget;
		#endregion
		
		#region INITIALIZE
		public override void Initialize()
		{
			Type = ActionType.SCRIPTED_TURN_TOWARDS_POSITION;
		}
		#endregion

		#region START
		public override void Start(ActionType previousActionType) 
		{
			// AimTarget must be set before Start. The aim layer is blended to standing so the turn
			// uses the standing pose.
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(AimTarget.position);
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
			// Calling the turn every frame tracks AimTarget's current position rather than where
			// it was at Start.
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(AimTarget.position);
		}
		#endregion
		
		#region STATE TRANSITION
		public override void HandleStateTransition()
		{
			
		}
		#endregion
	}
}
