using System;

using UnityEngine;
using UnityEngine.AI;

using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combatplayer
{
	/// <summary>
	/// Soldier2-action's class that represent the move-in-restriction-area-behaviour 
	/// </summary>
	public class MoveInRestrictionAreaAction : BaseAction
	{
		/// <summary>
		/// Property-class for move-in-restriction-area-action
		/// </summary>
		[Serializable]
		public class MoveInRestrictionAreaProperties
		{
			public float Offset = 1.0f;
		}

		// Properties
		public MoveInRestrictionAreaProperties Properties;
		
		// Internal variables
		private enum MovementType
		{
			POS_MINX_MINZ,
			POS_MAXX_MINZ,
			POS_MINX_MAXZ,
			POS_MAXX_MAXZ
		};
		
		private int currentRouteIndex = 0;
		
		private MovementType[] movementRouteArray;
		
		private BoxCollider movementRestrictionCollider;
		
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public MoveInRestrictionAreaAction()
		{
			
		}
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>	
		public override void Initialize()
		{
			Type = ActionType.COMBAT_PLAYER_MOVE_IN_RESTRICTION_AREA;
		}
		
		/// <summary>
		/// Gets the position from type.
		/// </summary>
		/// <returns>
		/// The position from type.
		/// </returns>
		/// <param name='posType'>
		/// Position type.
		/// </param>
		private Vector3 GetPositionFromType(MovementType posType)
		{
			Vector3 localPos = Vector3.zero;
			// Half extents are in collider-local units. Each axis is scaled to world size, reduced
			// by 1 unit, then scaled back, so the corners sit 1 world unit inside the walls. For
			// example, size.x 10 with lossyScale.x 2 gives 5 → 10 → 9 → 4.5 local.
			Vector3 halfSize = movementRestrictionCollider.size / 2.0f;

			// Compute safe size
			halfSize.x *= movementRestrictionCollider.transform.lossyScale.x;
			// A world half-extent below 1 makes this negative, which mirrors the corner to the
			// opposite side.
			halfSize.x--;
			halfSize.x /= movementRestrictionCollider.transform.lossyScale.x;
			
			halfSize.z *= movementRestrictionCollider.transform.lossyScale.z;
			halfSize.z--;
			halfSize.z /= movementRestrictionCollider.transform.lossyScale.z;
			switch(posType)
			{
				case MovementType.POS_MINX_MINZ:
					// Corners are placed around the transform origin with local y 0, and
					// collider.center is not added.
					localPos = new Vector3(-halfSize.x, 0.0f, -halfSize.z);
				break;
				
				case MovementType.POS_MINX_MAXZ:
					localPos = new Vector3(-halfSize.x, 0.0f, halfSize.z);
				break;
				
				case MovementType.POS_MAXX_MINZ:
					localPos = new Vector3(halfSize.x, 0.0f, -halfSize.z);
				break;
				
				case MovementType.POS_MAXX_MAXZ:
					localPos = new Vector3(halfSize.x, 0.0f, halfSize.z);
				break;
			}
			
			return movementRestrictionCollider.transform.TransformPoint(localPos);
		}
		
		/// <summary>
		/// Pick 10 random positions, to shuffle movement route
		/// </summary>
		private void RandomizeRoute()
		{
			//Pick two random positions, and swap their values around
			for(int i = 0; i < 10; i++)
			{
				// Ten random swaps. fromIndex and toIndex can be equal, which makes a swap a
				// no-op.
				int fromIndex = UnityEngine.Random.Range(0, movementRouteArray.Length);
				int toIndex = UnityEngine.Random.Range(0, movementRouteArray.Length);
				
				MovementType tempType = movementRouteArray[fromIndex];

				movementRouteArray[fromIndex] = movementRouteArray[toIndex];
				movementRouteArray[toIndex] = tempType;
			}
		}

		/// <summary>
		/// Start the action.
		/// </summary>
		/// <param name='previousActionType'>	
		/// Previous action type.
		/// </param>
		public override void Start(ActionType previousActionType)
		{
			// The collider is cached here, so a later change on the controller is only picked up
			// on the next Start.
			movementRestrictionCollider = SoldierController.MovementRestrictionCollider;
			
			movementRouteArray = new MovementType[4];
			movementRouteArray[0] = MovementType.POS_MINX_MINZ;
			movementRouteArray[1] = MovementType.POS_MAXX_MINZ;
			movementRouteArray[2] = MovementType.POS_MINX_MAXZ;
			movementRouteArray[3] = MovementType.POS_MAXX_MAXZ;
			
			currentRouteIndex = 0;
			
			RandomizeRoute();
			
			//Register movement
			Vector3 targetPosition = GetPositionFromType(movementRouteArray[currentRouteIndex]);
			SoldierController.MovementControllerComponent.RunToPosition(targetPosition, 1.0f);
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
			// While line of sight holds, no new corner is issued, and HandleStateTransition
			// switches to firing.
			if(SoldierController.HasLineOfSightToTarget)
			{
				return;
			}
			
			//Check if we should stop navigating
			if(SoldierController.MovementControllerComponent.DestinationReached)
			{
				//Set new target-position
				currentRouteIndex++;
				if(currentRouteIndex >= movementRouteArray.Length)
				{
					// After a reshuffle, the next target can be the corner just reached.
					RandomizeRoute();
					currentRouteIndex = 0;
				}
				
				Vector3 targetPosition = GetPositionFromType(movementRouteArray[currentRouteIndex]);
				SoldierController.MovementControllerComponent.RunToPosition(targetPosition, 1.0f);
			}
		}

		/// <summary>
		/// Handles the state transition.
		/// </summary>
		public override void HandleStateTransition()
		{
			if(SoldierController.HasLineOfSightToTarget)
			{
				SoldierController.MovementControllerComponent.StopNavigation();
				SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_STANDING);
				return;
			}
		}
	}
}
