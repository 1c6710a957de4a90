/*
 * Moves a soldier toward a visibility point so that it comes into view. Friendly soldiers run once
 * to the visibility point nearest themselves. Enemy soldiers run to the point nearest their target
 * and recheck every half second, rerouting when a different point becomes nearest.
 * HandleStateTransition switches to standing fire once the soldier leaves an active restriction
 * area, or once the needed lines of sight exist: the camera for friendlies, and both the camera
 * and the target for all others.
 */
using UnityEngine;

using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combat
{
	public class MoveToLOSAction : BaseAction 
	{
		[System.Serializable]
		public class MoveToLOSProperties
		{
		}

		/*****************************************************************************************
		* Members
		*****************************************************************************************/
		public 		MoveToLOSProperties		Properties;
	
		// Update parameter
		private		Transform				currentTargetVisibilityTransform;
		/// <summary>
		/// Seconds until the enemy branch of Update looks for the nearest visibility point again;
		/// it is reset to 0.5 after each check.
		/// </summary>
		private		float					timeLeftToVisibilityEvaluation;

		/*****************************************************************************************
		* Public Member Methods
		*****************************************************************************************/
		public MoveToLOSAction() : base() 
		{ }

		public override void Initialize()
		{
			Type = ActionType.COMBAT_MOVE_TO_LOS;
		}

		public override void Start ( ActionType previousActionType )
		{
			if ( SoldierController.TeamIdComponent.IsFriendly ) 
			{
				currentTargetVisibilityTransform = GameHelpers.FindNearestVisibilityPoint( SoldierController.transform.position );
				SoldierController.MovementControllerComponent.SetMovementType( MovementController.MovementType.MOVEMENT_2 );
				// Update re-evaluates only for enemies, so a friendly soldier's destination stays
				// fixed for the whole activation.
				SoldierController.MovementControllerComponent.RunToPosition( currentTargetVisibilityTransform.transform.position, 1.0f );
			}
			else 
			{
				// Without a target, an enemy soldier does not move here, and the timer keeps its
				// previous value.
				if ( !SoldierController.HasTarget )
					return;
	
				currentTargetVisibilityTransform = GameHelpers.FindNearestVisibilityPoint( SoldierController.TargetObject.transform.position );
				SoldierController.MovementControllerComponent.SetMovementType( MovementController.MovementType.MOVEMENT_2 );
				SoldierController.MovementControllerComponent.RunToPosition( currentTargetVisibilityTransform.transform.position, 1.0f );
	
				timeLeftToVisibilityEvaluation = 0.5f;
			}
		}

		public override void Stop()
			{ SoldierController.MovementControllerComponent.StopNavigation(); }

		public override void	Update()
		{
			if ( SoldierController.TeamIdComponent.IsEnemy) 
			{
				// While no target exists, neither the timer nor the route changes.
				if ( !SoldierController.HasTarget )
					return;

				timeLeftToVisibilityEvaluation -= Time.deltaTime;
				if ( timeLeftToVisibilityEvaluation <= 0.0f ) 
				{
					timeLeftToVisibilityEvaluation = 0.5f;
					
					Transform visibilityTransform = GameHelpers.FindNearestVisibilityPoint( SoldierController.TargetObject.transform.position );
					// The soldier reroutes only when a different transform is nearest, so the
					// current run is not restarted every half second.
					if ( visibilityTransform != currentTargetVisibilityTransform ) 
					{
						currentTargetVisibilityTransform = visibilityTransform;
						SoldierController.MovementControllerComponent.RunToPosition( currentTargetVisibilityTransform.transform.position, 1.0f );
					}
				}
			}
		}

		public override void HandleStateTransition()
		{
			// Leaving an active restriction area ends the move at once, whatever the lines of
			// sight are.
			if ( SoldierController.MovementRestrictionCollider != null &&
					SoldierController.MovementRestrictionCollider.gameObject.activeSelf && 
						!SoldierController.InValidMovementArea( 0.0f ) )
			{
				SoldierController.StartAction( ActionType.COMBAT_FIRE_STANDING );
				return;
			}

			if ( SoldierController.TeamIdComponent.IsFriendly ) 
			{
				if ( SoldierController.HasLineOfSightToCamera ) 
				{
					SoldierController.StartAction( ActionType.COMBAT_FIRE_STANDING );
					return;
				}
			}
			else 
			{
				// Non-friendly soldiers need both the camera and the target in sight before
				// firing.
				if ( SoldierController.HasLineOfSightToCamera &&
						SoldierController.HasLineOfSightToTarget ) 
				{
					SoldierController.StartAction( ActionType.COMBAT_FIRE_STANDING );
					return;
				}
			}
		}
	}
}
