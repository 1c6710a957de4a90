using System;

using UnityEngine;

using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combatplayer
{
	/// <summary>
	/// Soldier2-action's class that represent the move-to-position-action
	/// </summary>
	public class MoveToPositionAction : BaseAction
	{
		/// <summary>
		/// Property-class for move-to-position-action
		/// </summary>
		[Serializable]
		public class MoveToPositionProperties
		{
			public bool StopInAttackRange = false;
			
			public Transform DestinationTransform = null;
			public bool RunToDestination = true;
		}

		// Properties
		public MoveToPositionProperties Properties;

		/// <summary>
		/// Default constructor
		/// </summary>
		public MoveToPositionAction()
		{
		
		}
	
		/// <summary>
		/// Initializes this instance.
		/// </summary>	
		public override void Initialize()
		{
			Type = ActionType.COMBAT_PLAYER_MOVE_TO_POSITION;
		}
	
		/// <summary>
		/// Start the action.
		/// </summary>
		/// <param name='previousActionType'>	
		/// Previous action type.
		/// </param>
		public override void Start(ActionType previousActionType)
		{
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			
			// Without a destination, only the movement type is set and no movement is issued.
			if(Properties.DestinationTransform == null) 
			{
				Debug.LogError("Soldier2Controller: No destination-transform set for movement (combat player)");
				return;
			}
			
			//Get position for ground
			RaycastHit groundHit = new RaycastHit();
			// The ray is cast straight down with no distance limit and takes the first collider
			// hit as ground.
			bool foundGround = Physics.Raycast(Properties.DestinationTransform.position, Vector3.down, out groundHit);
			
			if(foundGround == false)
			{
				// On a miss, groundHit stays default, so its point is the world origin, and
				// movement is still issued toward it.
				Debug.LogError("Soldier2Controller: No ground-position found below destination transform");
			}
			
			if(Properties.RunToDestination)
			{
			    SoldierController.MovementControllerComponent.RunToPosition(groundHit.point, 1.0f);
			}
			else
			{
				SoldierController.MovementControllerComponent.WalkToPosition(groundHit.point, 1.0f);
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
			if(Properties.StopInAttackRange)
			{
				//Check if in valid shooting-range and still has los, we can fire
				bool validShootingRange = (Vector3.Distance(SoldierController.transform.position, SoldierController.DangerPosition) <= SoldierController.PlayerTargetRange);

				// Only distance is checked here, not line of sight.
				if(validShootingRange)
				{
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_STANDING);
					return;
				}
			}
			
			//Check if we should stop moving
			if(SoldierController.MovementControllerComponent.DestinationReached)
			{
				// Arrival only stops navigation, and no follow-up action is started here.
				SoldierController.MovementControllerComponent.StopNavigation();
				return;
			}
		}
	}
}
