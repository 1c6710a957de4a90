using System;

using UnityEngine;

using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combatplayer
{
	/// <summary>
	/// Soldier2-action's class that represent the move-to-los-action
	/// </summary>
	public class MoveToLOSAction : BaseAction
	{
		/// <summary>
		/// Property-class for move-to-los-action
		/// </summary>
		[Serializable]
		public class MoveToLOSProperties
		{
		}

		// Properties
		public MoveToLOSProperties Properties;

		/// <summary>
		/// Default constructor
		/// </summary>
		public MoveToLOSAction()
		{
		
		}
	
		/// <summary>
		/// Initializes this instance.
		/// </summary>	
		public override void Initialize()
		{
			Type = ActionType.COMBAT_PLAYER_MOVE_TO_LOS;
		}
	
		/// <summary>
		/// Start the action.
		/// </summary>
		/// <param name='previousActionType'>	
		/// Previous action type.
		/// </param>
		public override void Start(ActionType previousActionType)
		{
			// A visibility point within PlayerTargetRange of the danger position is preferred, and
			// any random one is the fallback.
			Transform nearestVisibilityTransform = GameHelpers.GetVisibilityPointWithinRange(SoldierController.DangerPosition, SoldierController.PlayerTargetRange);
			
			if(nearestVisibilityTransform == null)
			{
				nearestVisibilityTransform = GameHelpers.GetRandomVisibilityPoint();
			}	
			
			if(nearestVisibilityTransform != null)
			{
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
				SoldierController.MovementControllerComponent.RunToPosition(nearestVisibilityTransform.position, 1.0f);
			}
			else
			{
				// With no visibility point at all, the soldier stops and the error is logged.
				SoldierController.MovementControllerComponent.StopNavigation();
				
				Debug.LogError("Soldier2Controller: Scene must contain at least one visibility-point");
			}
		}

		/// <summary>
		/// Stop the action.
		/// </summary>
		public override void Stop()
		{
			SoldierController.MovementControllerComponent.StopNavigation();
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		public override void Update()
		{
		}

		/// <summary>
		/// Handles the state transition.
		/// </summary>
		public override void HandleStateTransition()
		{
			//Check if in valid shooting-range and still has los, we can fire
			bool validShootingRange = (Vector3.Distance(SoldierController.transform.position, SoldierController.DangerPosition) <= SoldierController.PlayerTargetRange);

			// Firing starts early once the soldier has line of sight and is within range.
			if((SoldierController.HasLineOfSightToTarget) && (validShootingRange))
			{
				SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_STANDING);
				return;
			}
				
			//Check if we should stop moving
			if(SoldierController.MovementControllerComponent.DestinationReached)
			{
				// On arrival the soldier fires standing even without line of sight or range.
				SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_STANDING);
				return;
			}
		}
	}
}
