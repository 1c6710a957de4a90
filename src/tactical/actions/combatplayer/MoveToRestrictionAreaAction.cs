using System;

using UnityEngine;
using UnityEngine.AI;

using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combatplayer
{
	/// <summary>
	/// Soldier2-action's class that represent the move-to-restriction-area-action
	/// </summary>
	public class MoveToRestrictionAreaAction : BaseAction
	{
		/// <summary>
		/// Property-class for move-to-restriction-area-action
		/// </summary>
		[Serializable]
		public class MoveToRestrictionAreaProperties
		{
		}

		// Properties
		public MoveToRestrictionAreaProperties Properties;
		
		// Internal variables
		private BoxCollider movementRestrictionCollider;
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public MoveToRestrictionAreaAction()
		{
			
		}
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>	
		public override void Initialize()
		{
			Type = ActionType.COMBAT_PLAYER_MOVE_TO_RESTRICTION_AREA;
		}

		/// <summary>
		/// Start the action.
		/// </summary>
		/// <param name='previousActionType'>	
		/// Previous action type.
		/// </param>
		public override void Start(ActionType previousActionType)
		{
			// MovementRestrictionCollider must be set when this action starts.
			movementRestrictionCollider = SoldierController.MovementRestrictionCollider;
			
		    // The target is the centre of the collider's world-space bounding box.
		    SoldierController.MovementControllerComponent.RunToPosition(movementRestrictionCollider.bounds.center, 1.0f);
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
			//Check if we are within valid value range, check nav-agent
			if(SoldierController.MovementControllerComponent.DestinationReached)
			{
				SoldierController.MovementControllerComponent.StopNavigation();
				
				//Determine firing-stance
				Soldier2Controller.AttackType attackType = SoldierController.GetRandomAttackType(SoldierController.ProbabilityToCrouchFire, SoldierController.ProbabilityToProneFire);
				if(attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING)
				{
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_CROUCHING);
				}
				else if(attackType == Soldier2Controller.AttackType.ATTACK_PRONING)
				{
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_PRONING);
				}
				else 
				{
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_STANDING);
				}
				return;
			}
			
			//Check if we should reset target-position, during navigation
			if(SoldierController.InValidMovementArea(1.0f))
			{
				SoldierController.MovementControllerComponent.StopNavigation();
				
				//Determine firing-stance
				Soldier2Controller.AttackType attackType = SoldierController.GetRandomAttackType(SoldierController.ProbabilityToCrouchFire, SoldierController.ProbabilityToProneFire);
				if(attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING)
				{
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_CROUCHING);
				}
				else if(attackType == Soldier2Controller.AttackType.ATTACK_PRONING)
				{
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_PRONING);
				}
				else 
				{
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_STANDING);
				}
				return;
			}
		}
	}
}
