/*
 * Patrols a soldier between the four corners of its movement-restriction box while it has no line
 * of sight to its target. Start shuffles the corner order and runs to the first corner. Update
 * waits at each reached corner for a random idle time, then runs to the next, reshuffling after
 * the last. The patrol pauses while the target is visible, and HandleStateTransition then switches
 * to standing fire. Setting CanMoveInRestriction to false keeps the soldier where it is.
 */
using UnityEngine;

namespace tactical.characters.soldier2.actions.combat
{
	public class MoveInRestrictionAreaAction : BaseAction 
	{
		[System.Serializable]
		public class MoveInRestrictionAreaProperties
		{
			public	float Offset 							= 1.0f;
			public 	bool CanMoveInRestriction				= true;
			public	float MinTimeToIdleAtDestination 		= 1.0f;
			public	float MaxTimeToIdleAtDestination 		= 4.0f;
		}

		/// <summary>
		/// Each value names one corner of the box's local XZ rectangle. The local y offset is
		/// always zero, so corners lie at the height of the box transform's origin.
		/// </summary>
		private enum MovementType
		{
			POS_MINX_MINZ = 0,
			POS_MAXX_MINZ = 1,
			POS_MINX_MAXZ = 2,
			POS_MAXX_MAXZ = 3,
		}

		/*****************************************************************************************
		* Members
		*****************************************************************************************/
		public 		MoveInRestrictionAreaProperties	Properties;
	
		// Update parameters
		private		BoxCollider					movementRestrictionCollider;
		/// <summary>
		/// Visiting order of the four corners. After an arrival, currentRouteIndex points at the
		/// corner to run to when the idle ends.
		/// </summary>
		private		MovementType[]				movementRouteArray;
		private		int							currentRouteIndex;
		/// <summary>
		/// Above zero while the soldier waits at a corner. At zero or below, the soldier is running
		/// and Update watches for arrival.
		/// </summary>
		private		float						idleTimeLeft;

		/*****************************************************************************************
		* Public Member Methods
		*****************************************************************************************/
		public MoveInRestrictionAreaAction() : base() 
		{
		}

		public override void Initialize()
			{ Type = ActionType.COMBAT_MOVE_IN_RESTRICTION_AREA; }

		/*****************************************************************************************
		* Private Member Methods
		*****************************************************************************************/
		private Vector3 GetPositionFromType( MovementType posType )
		{
			Vector3 relativePosition = Vector3.zero;
			// Half the box size is scaled to world units, reduced by one unit and scaled back,
			// keeping each corner one world unit inside the box. For example, size.x 10 with
			// lossyScale.x 2 gives 5*2=10, minus 1 is 9, divided by 2 is 4.5 local, which is 9
			// world units from the centre.
			Vector3 positionExtents = movementRestrictionCollider.size / 2.0f;
			positionExtents.x *= movementRestrictionCollider.transform.lossyScale.x;
			positionExtents.x--;
			positionExtents.x /= movementRestrictionCollider.transform.lossyScale.x;

			positionExtents.z *= movementRestrictionCollider.transform.lossyScale.z;
			positionExtents.z--;
			positionExtents.z /= movementRestrictionCollider.transform.lossyScale.z;

			switch ( posType )
			{
				case MovementType.POS_MINX_MINZ:
					relativePosition = new Vector3( -positionExtents.x, 0.0f, -positionExtents.z );
					break;

				case MovementType.POS_MINX_MAXZ:
					relativePosition = new Vector3( -positionExtents.x, 0.0f, positionExtents.z );
					break;

				case MovementType.POS_MAXX_MINZ:
					relativePosition = new Vector3( positionExtents.x, 0.0f, -positionExtents.z);
					break;

				case MovementType.POS_MAXX_MAXZ:
					relativePosition = new Vector3( positionExtents.x, 0.0f, positionExtents.z );
					break;
			}

			// TransformPoint applies the box transform's rotation, scale and position, so the
			// corners follow a rotated box.
			return movementRestrictionCollider.transform.TransformPoint( relativePosition );
		}

		private void RandomizeRoute()
		{
			// Ten random pairwise swaps shuffle the route in place; a swap of an index with itself
			// leaves the array unchanged.
			const int randomPermutations = 10;
			for ( int i = 0; i < randomPermutations; i++ )
			{
				int firstIndex = Random.Range( 0, movementRouteArray.Length - 1 );
				int secondIndex = Random.Range( 0, movementRouteArray.Length - 1 );
				
				MovementType temp 	= movementRouteArray[firstIndex];
				movementRouteArray[firstIndex] 	= movementRouteArray[secondIndex];
				movementRouteArray[secondIndex] = temp;
			}
		}

		/*****************************************************************************************
		* Member Methods
		*****************************************************************************************/
		public override void Start( ActionType previousActionType )
		{
			// The collider is cached here, and every later corner position is computed from this
			// cached box.
			movementRestrictionCollider = SoldierController.MovementRestrictionCollider;

			movementRouteArray 		= new MovementType[4];
			movementRouteArray[0] 	= MovementType.POS_MINX_MINZ;
			movementRouteArray[1] 	= MovementType.POS_MAXX_MINZ;
			movementRouteArray[2] 	= MovementType.POS_MINX_MAXZ;
			movementRouteArray[3] 	= MovementType.POS_MAXX_MAXZ;

			currentRouteIndex 	= 0;
			RandomizeRoute();

			// A zero idle time makes the first Update check for arrival instead of counting down.
			idleTimeLeft	= 0.0f;

			Vector3 targetPosition = GetPositionFromType( movementRouteArray[currentRouteIndex] );
			// With movement disabled, no run starts and Update returns at once, so the soldier
			// stays put.
			if ( Properties.CanMoveInRestriction )
				SoldierController.MovementControllerComponent.RunToPosition( targetPosition, 1.0f );
		}

		public override void Stop()
			{ SoldierController.MovementControllerComponent.StopNavigation(); }

		public override void Update()
		{
			if ( !Properties.CanMoveInRestriction )
				return;

			// While the target is visible, the patrol pauses, and so does any idle countdown.
			if ( SoldierController.HasLineOfSightToTarget )
				return;

			if ( idleTimeLeft > 0.0f ) 
			{
				idleTimeLeft -= Time.deltaTime;
				// The run to the next corner starts on the frame the countdown crosses zero.
				if ( idleTimeLeft <= 0.0f ) 
				{
					Vector3 targetPosition = GetPositionFromType( movementRouteArray[currentRouteIndex] );
					SoldierController.MovementControllerComponent.RunToPosition( targetPosition, 1.0f );
				}
			} 
			else if ( SoldierController.MovementControllerComponent.DestinationReached ) 
			{
				// An arrival starts an idle of 1 to 4 seconds with the defaults and advances the
				// route, so the run that follows targets the next corner.
				idleTimeLeft = Random.Range( Properties.MinTimeToIdleAtDestination, 
															Properties.MaxTimeToIdleAtDestination );

				currentRouteIndex++;
				// After the fourth corner, the order is reshuffled and restarts at index 0, which
				// can repeat the corner just visited.
				if ( currentRouteIndex >= movementRouteArray.Length ) 
				{
					RandomizeRoute();
					currentRouteIndex = 0;
				}
			}
		}

		public override void HandleStateTransition ()
		{
			// Navigation is stopped before switching, so the soldier fires from where it stands.
			if ( SoldierController.HasLineOfSightToTarget ) 
			{
				SoldierController.MovementControllerComponent.StopNavigation();
				SoldierController.StartAction( ActionType.COMBAT_FIRE_STANDING );
				return;
			}
		}
	}
}
