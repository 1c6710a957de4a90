using System;

using UnityEngine;

using tactical.gamemode.sniper;
using tactical.objects.weapons;

namespace tactical.characters.soldier2.actions.combatplayer
{
	/// <summary>
	/// Soldier2-action's class that represent look-around-behaviour 
	/// </summary>	
	public class LookAroundAction : BaseAction
	{
		/// <summary>
		/// Property-class for look-around-action
		/// </summary>
		[Serializable]
		public class LookAroundProperties
		{
			public float MinLookAroundTime = 4.0f;
			public float MaxLookAroundTime = 5.0f;
			public float MinChangeDirectionTime = 0.5f;
			public float MaxChangeDirectionTime = 1.5f;
		}

		// Properties
		public LookAroundProperties Properties;

		// Internal variables
		private float lookAroundTimeLeft = -1.0f;
		/// <summary>
		/// The full look-around duration from Start, used as the denominator for the sweep
		/// fraction.
		/// </summary>
		private float lookAroundTime = 0.0f;
		
		/// <summary>
		/// Starts negative so the first Update picks a look target at once.
		/// </summary>
		private float changeDirectionTimeLeft = -1.0f;
		private float changeDirectionTime = 1.0f;
		
		private float currentHorizontalRotation = 0.0f;
		private float currentVerticalRotation = 0.0f;
		
		private float targetHorizontalRotation = 0.0f;
		private float targetVerticalRotation = 0.0f;
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public LookAroundAction()
		{
		
		}
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>	
		public override void Initialize()
		{
			Type = ActionType.COMBAT_PLAYER_LOOK_AROUND;
		}
		
		/// <summary>
		/// Gets whether we can fire the rifle in this action.
		/// </summary>
		/// <returns><c>true</c> if this instance can fire rifle; otherwise, <c>false</c>.</returns>	
		public override bool CanFireRifle()
		{
			return false;
		}
	
		/// <summary>
		/// Start the action.
		/// </summary>
		/// <param name='previousActionType'>	
		/// Previous action type.
		/// </param>
		public override void Start(ActionType previousActionType)
		{			
			lookAroundTimeLeft = UnityEngine.Random.Range(Properties.MinLookAroundTime, Properties.MaxLookAroundTime);
			
			Soldier2CombatPlayerBehaviour beh = (Soldier2CombatPlayerBehaviour)SoldierBehaviour;
			if(beh.DisableLookAroundTime)
			{
				// Negative time passes the first check in HandleStateTransition immediately, so no
				// look-around takes place.
				lookAroundTimeLeft = -1.0f;
			}
			
			lookAroundTime = lookAroundTimeLeft;
			
			//Set movement-type to walk
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			// The body turns toward the rifle position, and the additive yaw and pitch below are
			// layered on top.
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(ActiveSniperRifle.Instance.transform.position);
			
			//Use additive yaw
			SoldierController.MovementControllerComponent.UseAdditiveRotation = true;
		}

		/// <summary>
		/// Stop the action.
		/// </summary>
		public override void Stop()
		{
			//No longer looking around
			SoldierController.AboutToPerceptPlayer = false;
			// Stop always marks the player as perceived and enables firing, however the action
			// ended.
			SoldierController.PerceptedPlayer = true;
			SoldierController.CanFireRifle = true;
			
			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
		
			//Use additive yaw
			SoldierController.MovementControllerComponent.UseAdditiveRotation = false;
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		public override void Update()
		{	
			lookAroundTimeLeft -= Time.deltaTime;
			changeDirectionTimeLeft -= Time.deltaTime;
			
			if(changeDirectionTimeLeft <= 0.0f)
			{
				//Convert to frame of reference for the aim-transform, locking roll
				Vector3 targetRifleDir = (ActiveSniperRifle.Instance.transform.position - SoldierController.AimTransform.position).normalized;
					
				Vector3 idealLookDir = Quaternion.Inverse(SoldierController.transform.rotation) * targetRifleDir;
				Quaternion idealRotation = Quaternion.LookRotation(idealLookDir);
				
				float idealAngle = 360.0f - idealRotation.eulerAngles.x;
				
				changeDirectionTimeLeft = UnityEngine.Random.Range(Properties.MinChangeDirectionTime, Properties.MaxChangeDirectionTime);
				changeDirectionTime = changeDirectionTimeLeft;
				
				// Goes from 1 toward 0 as look-around time runs out, so the sweeps narrow. For
				// example, starting at 4 s with 1 s left gives 0.25, so horizontal targets fall
				// within ±8.75°.
				float deltaTimeFraction = lookAroundTimeLeft / lookAroundTime;

				targetHorizontalRotation = UnityEngine.Random.Range(-35.0f, 35.0f) * deltaTimeFraction;
				// The pitch range is asymmetric, -15° to 25° before scaling.
				targetVerticalRotation = UnityEngine.Random.Range(-15.0f, 25.0f) * deltaTimeFraction;
				
			}
			
			// The factor depends on frame time. At 60 fps, t ≈ 0.033, so each frame closes about
			// 3% of the remaining angle.
			currentHorizontalRotation = Mathf.LerpAngle(currentHorizontalRotation, targetHorizontalRotation, Time.deltaTime * 2.0f);
			currentVerticalRotation = Mathf.LerpAngle(currentVerticalRotation, targetVerticalRotation, Time.deltaTime * 2.0f);
			
			SoldierController.MovementControllerComponent.SetAdditiveRotation(currentHorizontalRotation, currentVerticalRotation);
		}

		/// <summary>
		/// Handles the state transition.
		/// </summary>
		public override void HandleStateTransition()
		{
			//Check if we are still looking
			if(lookAroundTimeLeft > 0.0f)
			{
				// The action waits for both the look-around timer and the standing turn to finish.
				return;
			}
			
			//Check if we are still turning
			if(SoldierController.MovementControllerComponent.IsTurningStanding())
			{
				return;
			}
			
			//Player has been detected
			SniperGameMode.PlayerDetected = true;

			//Check if we have enough time to do some in-state-action
			//Check if we should take cover
			//Check what action aim should do now
			bool restrictionAreaBehaviour = ((SoldierController.MovementRestrictionCollider != null) && (SoldierController.MovementRestrictionCollider.gameObject.activeSelf == true));
			bool validMovementArea = false;
			
			//Check if we should move inside restriction-area
			if(restrictionAreaBehaviour)
			{
				//Set valid movement-area
				validMovementArea = SoldierController.InValidMovementArea(0.0f);
			}
			
			//Check for cover...
			if(SoldierController.CanTakeCover)
			{
				// Taking cover is tried first. Restriction-area or range-based firing is only
				// chosen when no cover is found or CanTakeCover is false.
				CoverObject nearestCover = null;
				
				//Check if we should move inside restriction-area
				if(restrictionAreaBehaviour)
				{
					//Find closest cover
					nearestCover = GameHelpers.FindNearestCoverInBox(SoldierController.transform.position, SoldierController.MovementRestrictionCollider, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
				}
				else
				{
					SphereArea visibilityArea = new SphereArea(SoldierController.transform.position, SoldierController.MaxCoverRange);
					SphereArea dangerArea = new SphereArea(SoldierController.DangerPosition, SoldierController.PlayerTargetRange);
					nearestCover = GameHelpers.FindNearestCover(SoldierController.transform.position, new SphereArea[2] {visibilityArea, dangerArea}, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
				}
				
				//Determine course of action
				if(nearestCover != null)
				{
					//Leave old cover
					if(SoldierController.OwnedCover != null)
					{	
						// The old cover is released before the nearest one is claimed.
						SoldierController.OwnedCover.LeaveCover();
						SoldierController.OwnedCover = null;
					}
					
					//Register new cover
					SoldierController.OwnedCover = nearestCover;
					SoldierController.OwnedCover.EnterCover();
					
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_RUN_FOR_COVER);
					return;
				}
			}
			
			//Check if we should move inside restriction-area...
			if(restrictionAreaBehaviour) 
			{
				if(validMovementArea)
				{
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
				}
				else
				{
					// Outside the restriction area, the soldier moves into it before firing.
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_MOVE_TO_RESTRICTION_AREA);
				}
			}
			else
			{
				//Check if we are too far away
				bool playerInRange = (Vector3.Distance(SoldierController.transform.position, SoldierController.DangerPosition) <= SoldierController.PlayerTargetRange);
				if(playerInRange)
				{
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
				}
				else
				{	
					// Beyond PlayerTargetRange, the soldier moves to a visibility point instead of
					// firing.
					SoldierController.StartAction(ActionType.COMBAT_PLAYER_MOVE_TO_LOS);
				}
			}
		}
	}
}
