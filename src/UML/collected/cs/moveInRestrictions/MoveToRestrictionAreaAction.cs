/*
 * Runs a soldier to the centre of its movement-restriction box and, on arrival or once inside the
 * area, stops it and picks a firing stance at random. The stance comes from the controller's
 * GetRandomAttackType, weighted by ProbabilityToCrouchFire and ProbabilityToProneFire. Crouching
 * and prone results start their fire actions, and any other result starts standing fire. Update
 * does nothing; progress is driven by the movement controller.
 */
using UnityEngine;

namespace tactical.characters.soldier2.actions.combat
{
	public class MoveToRestrictionAreaAction : BaseAction 
	{
		[System.Serializable]
		public class MoveToRestrictionAreaProperties
		{
		}

		/*****************************************************************************************
		* Members
		*****************************************************************************************/
		public 		MoveToRestrictionAreaProperties	Properties;
	
		// Update parameter
		private		BoxCollider			movementRestrictionCollider;

		/*****************************************************************************************
		* Public Member Methods
		*****************************************************************************************/
		public MoveToRestrictionAreaAction() : base() 
		{
		}

		public override void Initialize()
			{ Type = ActionType.COMBAT_MOVE_TO_RESTRICTION_AREA; }

		public override void Start( ActionType previousActionType )
		{
			// Start needs the controller's restriction collider to be set. The run targets the
			// centre of the collider's world-space bounds.
			movementRestrictionCollider = SoldierController.MovementRestrictionCollider;
			SoldierController.MovementControllerComponent.RunToPosition( movementRestrictionCollider.bounds.center, 1.0f );
		}

		public override void Stop()
		{
			SoldierController.MovementControllerComponent.StopNavigation();
		}

		public override void	Update()
		{
		}

		public override void HandleStateTransition ()
		{
			// Reaching the destination is checked first; both exits stop navigation and run the
			// same stance choice.
			if ( SoldierController.MovementControllerComponent.DestinationReached ) 
			{
				SoldierController.MovementControllerComponent.StopNavigation();
				Soldier2Controller.AttackType attackType = SoldierController.GetRandomAttackType( SoldierController.ProbabilityToCrouchFire, SoldierController.ProbabilityToProneFire );
				if ( attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING )
					SoldierController.StartAction( ActionType.COMBAT_FIRE_CROUCHING );
				else if ( attackType == Soldier2Controller.AttackType.ATTACK_PRONING )
					SoldierController.StartAction( ActionType.COMBAT_FIRE_PRONING );
				else
					SoldierController.StartAction( ActionType.COMBAT_FIRE_STANDING );

				return;
			}
			
			// The run ends early once InValidMovementArea(1.0f) reports true, without waiting to
			// reach the centre.
			if ( SoldierController.InValidMovementArea( 1.0f ) ) 
			{
				SoldierController.MovementControllerComponent.StopNavigation();
				Soldier2Controller.AttackType attackType = SoldierController.GetRandomAttackType( SoldierController.ProbabilityToCrouchFire, SoldierController.ProbabilityToProneFire );
				if ( attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING )
					SoldierController.StartAction( ActionType.COMBAT_FIRE_CROUCHING );
				else if ( attackType == Soldier2Controller.AttackType.ATTACK_PRONING )
					SoldierController.StartAction( ActionType.COMBAT_FIRE_PRONING );
				else
					SoldierController.StartAction( ActionType.COMBAT_FIRE_STANDING );
				return;
			}
		}
	}
}
