using UnityEngine;
using UnityEngine.AI;

using tactical.gamemode.sniper;

using System;
using System.Collections.Generic;

namespace tactical.characters.soldier2.actions.combatplayer
{
	/// <summary>
	/// Soldier2-action's class that represent prone-behaviour that is used in in-cover-fire-state
	/// </summary>	
	public class InCoverFireProningAction : BaseAction
	{
		/// <summary>
		/// Property-class for proning-action
		/// </summary>
		[Serializable]
		public class InCoverFireProningProperties
		{
			public float MinFireTime = 5.0f;
			public float MaxFireTime = 10.0f;
		}

		// Properties
		public InCoverFireProningProperties Properties;
		
		// Prone states
		private enum ProneState
		{
			PRONE_TURN,
			PRONE_WAIT_DOWN,
			PRONE_GET_DOWN,
			PRONE_IS_DOWN,
			PRONE_WAIT_UP,
			PRONE_GET_UP,
			PRONE_IS_UP
		};
		
		/// <summary>
		/// Start always resets this to PRONE_TURN, so this initial value only applies before the
		/// first Start.
		/// </summary>
		private ProneState currentState = ProneState.PRONE_WAIT_DOWN;
		
		private float fireTimeLeft = 0.0f;
		
		private MovementController.MovementType movementTypeBefore = MovementController.MovementType.MOVEMENT_3;
		
		private bool isAborted = false;

		/// <summary>
		/// Default constructor
		/// </summary>
		public InCoverFireProningAction()
		{

		}
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>	
		public override void Initialize()
		{
			Type = ActionType.COMBAT_PLAYER_IN_COVER_FIRE_PRONING;
		}
	
		/// <summary>
		/// Gets whether we can fire the rifle in this action.
		/// </summary>
		/// <returns><c>true</c> if this instance can fire rifle; otherwise, <c>false</c>.</returns>	
		public override bool CanFireRifle()
		{
			// Rifle fire is allowed only in the settled poses, never while turning or during the
			// stand-to-prone or prone-to-stand transitions.
			return ((currentState == ProneState.PRONE_IS_UP) || 
					(currentState == ProneState.PRONE_IS_DOWN));
		}
	
		/// <summary>
		/// Determines whether the soldier is stopped.
		/// </summary>
		/// <returns><c>true</c> if this instance is stopped; otherwise, <c>false</c>.</returns>	
		public override bool IsStopped()
		{
			// Counts as stopped only once fully standing again after proning.
			return (currentState == ProneState.PRONE_IS_UP);
		}

		/// <summary>
		/// Abort this action. Used when leaving action early.
		/// </summary>	
		public override void Abort()
		{
			// Only sets a flag. The stand-up happens in the is-down state, and
			// HandleStateTransition starts no follow-up action once this is set.
			isAborted = true;
		}

		/// <summary>
		/// Start the action.
		/// </summary>
		/// <param name='previousActionType'>	
		/// Previous action type.
		/// </param>
		public override void Start(ActionType previousActionType)
		{
			SoldierController.MovementControllerComponent.StopNavigation();
		
			// Remembered so Stop can restore the movement type that was active before this action.
			movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
			
			SoldierController.ArrivingAtCover = false;
			isAborted = false;
			
			// Every run begins by turning toward the danger position before going prone.
			currentState = ProneState.PRONE_TURN;
			
			//Enable obstacle-component
			NavMeshObstacle navObstacle = SoldierController.GetComponent<NavMeshObstacle>();
			// The obstacle is enabled while the soldier lies here. It is disabled again when the
			// stand-up starts and in Stop.
			if(navObstacle != null)
			{
				navObstacle.enabled = true;
			}
		}

		/// <summary>
		/// Stop the action.
		/// </summary>
		public override void Stop()
		{
			// Stop resets aim blend, movement type and the proning flags whatever state the action
			// ended in, including mid-transition.
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
			
			SoldierController.MovementControllerComponent.SetMovementType(movementTypeBefore);
			
			SoldierController.IsProning = false;
			SoldierController.AnimatorComponent.SetBool("IsProning", false);
			
			//Set obstacle to be disabled
			NavMeshObstacle navObstacle = SoldierController.GetComponent<NavMeshObstacle>();
			if(navObstacle != null)
			{
				navObstacle.enabled = false;
			}
		}
		
		/// <summary>
		/// Update turn-state.
		/// </summary>
		private void UpdateTurnState()
		{
			//Check if done turning
			if(SoldierController.MovementControllerComponent.IsTurningStanding() == false)
			{
				// The animator bool starts the StandToProne transition that the wait-down state
				// polls for.
				SoldierController.AnimatorComponent.SetBool("IsProning", true);
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_6);
				
				// Time to stay down before looking for new cover, picked between 5 and 10 seconds
				// by default.
				fireTimeLeft = UnityEngine.Random.Range(Properties.MinFireTime, Properties.MaxFireTime);
				
				SoldierController.IsProning = true;
				currentState = ProneState.PRONE_WAIT_DOWN;
			}
		}
		
		/// <summary>
		/// Update wait-down-state.
		/// </summary>
		private void UpdateWaitDownState()
		{
			//Check if we are within transition-state to prone
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne"))
			{
				// Polls base layer 0 each frame until the animator has actually entered
				// StandToProne, then blends the aim layer to proning.
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false);
				//Go to next state
				currentState = ProneState.PRONE_GET_DOWN;
			}
		}
		
		/// <summary>
		/// Update get-down-state.
		/// </summary>
		private void UpdateGetDownState()
		{
			//Check if we are no longer within transition-state from standing to prone
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne") == false)
			{
				// Leaving the transition state means the prone pose is reached.
				currentState = ProneState.PRONE_IS_DOWN;
			}
		}
		
		/// <summary>
		/// Update is-down-state.
		/// </summary>
		private void UpdateIsDownState()
		{
			//We are looking to stand up and find new cover
			bool restrictionAreaIsUsed = true;
			// StopProne only changes the state. The timer and cover search below still run in this
			// same frame.
			if(isAborted)
			{
				StopProne();
			}
			
			// The timer keeps going negative while no cover is found, so the search below repeats
			// every frame until one is.
			fireTimeLeft -= Time.deltaTime;
		
			//If time has reached zero, check for new cover and stop prone-state	
			if(fireTimeLeft < 0.0f)
			{	
				//Some setup
				bool restrictionAreaBehaviour = ((SoldierController.MovementRestrictionCollider != null) && (SoldierController.MovementRestrictionCollider.gameObject.activeSelf == restrictionAreaIsUsed));
				bool validMovementArea = false;
				
				//Check if we should move inside restriction-area
				if(restrictionAreaBehaviour)
				{
					//Check if we are standing inside movement-area
					validMovementArea = SoldierController.InValidMovementArea(0.0f);
				}
				
				//Find new cover
				CoverObject newCover = null;
				
				List<CoverObject> foundCovers = new List<CoverObject>();
				
				//Find covers in range
				if(restrictionAreaBehaviour)
				{
					// An active restriction collider limits the search to its box. Otherwise the
					// search uses a MaxCoverRange sphere around the soldier and a
					// PlayerTargetRange sphere around the danger position.
					GameHelpers.GetCoversInBox(SoldierController.MovementRestrictionCollider, foundCovers, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
				}
				else
				{
					SphereArea visibilityArea = new SphereArea(SoldierController.transform.position, SoldierController.MaxCoverRange);
					SphereArea dangerArea = new SphereArea(SoldierController.DangerPosition, SoldierController.PlayerTargetRange);
					GameHelpers.GetCoversInRange(new SphereArea[2] {visibilityArea, dangerArea}, foundCovers, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
				}
								
				//Pick random cover
				int numOfAttempts = 50;
				
				// With no covers found, newCover stays null and the soldier stays prone.
				if(foundCovers.Count > 0)
				{	
					// Up to 50 random picks try to avoid the owned cover. If only the owned cover
					// is found, newCover ends as that same cover, and it is left and entered again
					// below.
					for(int i = 0; i < numOfAttempts; i++)
					{
						newCover = foundCovers[UnityEngine.Random.Range(0, foundCovers.Count)];
					
						if(newCover != SoldierController.OwnedCover)
						{
							break;
						}
					}
				}
				
				//If a valid cover has been found, alert soldier, that a new cover has been located
				if(newCover != null)
				{
					//Leave old cover
					if(SoldierController.OwnedCover != null)
					{	
						// The old cover is released before the new one is claimed.
						SoldierController.OwnedCover.LeaveCover();
						SoldierController.OwnedCover = null;
					}
					
					//Register cover
					SoldierController.OwnedCover = newCover;
					SoldierController.OwnedCover.EnterCover();
					
					// Stands up. Once PRONE_IS_UP is reached, HandleStateTransition starts
					// run-for-cover.
					StopProne();
					return;
				}
			}
		}
		
		/// <summary>
		/// Update wait-up-state.
		/// </summary>
		private void UpdateWaitUpState()
		{
			//Check if we are within transition-state to prone
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand"))
			{			
				//Set obstacle to be disabled
				NavMeshObstacle navObstacle = SoldierController.GetComponent<NavMeshObstacle>();
				if(navObstacle != null)
				{
					// The obstacle is disabled as soon as the stand-up begins, ahead of the
					// run-for-cover navigation.
					navObstacle.enabled = false;
				}

				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
				//Go to next state
				currentState = ProneState.PRONE_GET_UP;
			}
		}
		
		/// <summary>
		/// Update get-up-state.
		/// </summary>
		private void UpdateGetUpState()
		{
			//Check if we are no longer within transition-state from prone to standing
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand") == false)
			{
				SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true);
				
				//Go to next state
				currentState = ProneState.PRONE_IS_UP;
			}
		}
		
		/// <summary>
		/// Update is-up-state.
		/// </summary>
		private void UpdateIsUpState()
		{
		}
		
		/// <summary>
		/// Stop proning
		/// </summary>
		private void StopProne()
		{
			SoldierController.AnimatorComponent.SetBool("IsProning", false);
			currentState = ProneState.PRONE_WAIT_UP;
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public override void Update()
		{
			//Run through different actions-states
			switch(currentState)
			{
				case ProneState.PRONE_TURN:
				{
					UpdateTurnState();
				}
				break;
				
				
				case ProneState.PRONE_WAIT_DOWN:
				{
					UpdateWaitDownState();
				}
				break;
				
				
				case ProneState.PRONE_GET_DOWN:
				{
					UpdateGetDownState();
				}
				break;
				
				
				case ProneState.PRONE_IS_DOWN:
				{
					UpdateIsDownState();
				}
				break;
				
				
				case ProneState.PRONE_WAIT_UP:
				{
					UpdateWaitUpState();
				}
				break;
				
				
				case ProneState.PRONE_GET_UP:
				{
					UpdateGetUpState();
				}
				break;
				
				
				case ProneState.PRONE_IS_UP:
				{
					UpdateIsUpState();
				}
				break;
			}
		}

		/// <summary>
		/// Handles the state transition.
		/// </summary>
		public override void HandleStateTransition()
		{
			// After Abort no transition is started from here.
			if(isAborted)
			{
				//End
				return;
			}
		
			//Check what sate we are in	
			if(currentState == ProneState.PRONE_IS_UP)
			{
				SoldierController.StartAction(ActionType.COMBAT_PLAYER_RUN_FOR_COVER);
			}
		}
	}
}
