/*
 * Drives one soldier through a timed prone-and-fire episode behind cover, as a frame-by-frame
 * state machine that `Update` advances through turning, going prone, lying down, getting up and
 * standing. Most steps wait on the Animator: a state advances when the base layer enters or leaves
 * the `StandToProne` or `ProneToStand` clip. While prone, a random timer runs out and the soldier
 * picks a new cover to own, then stands up. `Start` saves the movement type, and `Stop` restores
 * it and clears the prone flags. `HandleStateTransition` hands control to `COMBAT_RUN_FOR_COVER`
 * once the soldier is standing again, unless the action was aborted.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

using tactical.gamemode.sniper;
using tactical.misc;

namespace tactical.characters.soldier2.actions.combat
{
	public class InCoverFireProningAction : BaseAction 
	{
		[System.Serializable]
		public class InCoverFireProningProperties
		{
			/// <summary>
			/// Bounds in seconds for the random prone time. With 5 and 10, `fireTimeLeft` is drawn
			/// anywhere from 5 to 10.
			/// </summary>
			public	float					MinFireTime = 5.0f;
			public 	float					MaxFireTime = 10.0f;
		}

		/// <summary>
		/// The values run in the order `Update` visits them, except `PRONE_TURN`, which `Start`
		/// sets before every run.
		/// </summary>
		private enum ProneState
		{
			PRONE_TURN = 0,
			PRONE_WAIT_DOWN = 1,
			PRONE_GET_DOWN = 2,
			PRONE_IS_DOWN = 3,
			PRONE_WAIT_UP = 4,
			PRONE_GET_UP = 5,
			PRONE_IS_UP = 6,
		}

		/*****************************************************************************************
		* Members
		*****************************************************************************************/
		public	InCoverFireProningProperties	Properties;
		
		// Update parameters
		private 		ProneState 								currentState 		= ProneState.PRONE_WAIT_DOWN;
		/// <summary>
		/// Counts down in `UpdateIsDownState`; it stays negative while no cover is found, so the
		/// search repeats every frame.
		/// </summary>
		private			float									fireTimeLeft;
		/// <summary>
		/// Saved in `Start` and put back in `Stop`, so the soldier leaves with the movement type it
		/// came in with.
		/// </summary>
		private			MovementController.MovementType			movementTypeBefore 	= MovementController.MovementType.MOVEMENT_3;
		/// <summary>
		/// Once set, `HandleStateTransition` no longer starts the run-for-cover action.
		/// </summary>
		private			bool									isAborted 			= false;

		/*****************************************************************************************
		* Public Member Methods
		*****************************************************************************************/
		public InCoverFireProningAction() : base() 
		{
		}

		public override void Initialize()
			{ Type = ActionType.COMBAT_IN_COVER_FIRE_PRONING; }

		/// <summary>
		/// The rifle can fire only while fully prone or fully standing again, not during the turn
		/// or either animation.
		/// </summary>
		public override bool CanFireRifle()
			{ return currentState == ProneState.PRONE_IS_UP || currentState == ProneState.PRONE_IS_DOWN; }

		public override bool IsStopped()
			{ return ( currentState == ProneState.PRONE_IS_UP ); }

		/// <summary>
		/// Only raises a flag; the prone state reacts to it on its next update.
		/// </summary>
		public override void Abort()
			{ isAborted = true; }

		/// <summary>
		/// Resets the per-run state so the action can be started again after an earlier run or
		/// abort.
		/// </summary>
		public override void Start( ActionType previousActionType )
		{	
			SoldierController.MovementControllerComponent.StopNavigation();
			movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
			SoldierController.MovementControllerComponent.SetMovementType( MovementController.MovementType.MOVEMENT_3 );
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding( SoldierController.DangerPosition );
			SoldierController.ArrivingAtCover = false;
			isAborted = false;

			currentState = ProneState.PRONE_TURN;

			// The obstacle is switched on while the soldier holds position and off again at
			// getting up or `Stop`.
			NavMeshObstacle navMeshObstacle = SoldierController.GetComponent<NavMeshObstacle>();
			if ( navMeshObstacle != null )
				navMeshObstacle.enabled = true;
		}

		public override void Stop()
		{
			SoldierController.ActivateAimLayer( Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true );
			SoldierController.MovementControllerComponent.SetMovementType( movementTypeBefore );
			
			SoldierController.IsProning = false;
			SoldierController.AnimatorComponent.SetBool( "IsProning", false );

			NavMeshObstacle navMeshObstacle = SoldierController.GetComponent<NavMeshObstacle>();
			if ( navMeshObstacle != null )
				navMeshObstacle.enabled = false;
		}

		/*****************************************************************************************
		* Member Methods
		*****************************************************************************************/

		private void UpdateTurnState()
		{
			// The prone animation is requested only after the standing turn towards the danger
			// position has finished.
			if ( SoldierController.MovementControllerComponent.IsTurningStanding() )
				return;

			SoldierController.AnimatorComponent.SetBool( "IsProning", true );
			SoldierController.MovementControllerComponent.SetMovementType( MovementController.MovementType.MOVEMENT_6 );

			fireTimeLeft = Random.Range( Properties.MinFireTime, Properties.MaxFireTime );
			SoldierController.IsProning = true;

			currentState = ProneState.PRONE_WAIT_DOWN;
			return;
		}

		private void UpdateWaitDownState()
		{	
			// The Animator takes frames to react to the `IsProning` bool, so the code waits until
			// the clip is actually playing before blending the aim layer.
			if ( SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo( 0 ).IsName( "Base Layer.Proning.StandToProne" ) )
			{
				SoldierController.ActivateAimLayer( Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false );

				currentState = ProneState.PRONE_GET_DOWN;
			}
		}

		private void UpdateGetDownState()
		{	
			// Leaving the clip means the soldier has finished lying down.
			if ( !SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo( 0 ).IsName( "Base Layer.Proning.StandToProne" ) )
			{
				currentState = ProneState.PRONE_IS_DOWN;
			}
		}

		private void UpdateIsDownState()
		{	
			if ( isAborted )
				StopProne();

			fireTimeLeft -= Time.deltaTime;
			// When time runs out, a new cover is chosen before getting up; if none is found, the
			// soldier stays prone.
			if ( fireTimeLeft < 0.0f )
			{
				bool hasCollider = SoldierController.MovementRestrictionCollider != null && 
														SoldierController.MovementRestrictionCollider.gameObject.activeSelf == true;
				bool insideMovementArea = false;
				if ( hasCollider )
					insideMovementArea = SoldierController.InValidMovementArea( 0.0f );
				
				// Take in account movement restriction
				CoverObject chosenCover = null;
				CoverObject.TypeOfCover typeOfCover = CoverObject.TypeOfCover.COVER_FROM_ENEMY;
				// Enemy soldiers look for cover from the friendly team, all others for cover from
				// the enemy.
				if ( SoldierController.TeamIdComponent.TeamId == TeamIdentifier.Team.TEAM_ENEMY )
					typeOfCover = CoverObject.TypeOfCover.COVER_FROM_FRIENDLY;
				List<CoverObject> possibleCovers = new List<CoverObject>();
				if ( hasCollider )
					GameHelpers.GetCoversInBox( SoldierController.MovementRestrictionCollider, possibleCovers, typeOfCover );
				else
				{
					// Without an active restriction collider, the search is a sphere of
					// `MaxCoverRange` around the soldier.
					SphereArea mouthArea = new SphereArea( SoldierController.transform.position, SoldierController.MaxCoverRange );
					GameHelpers.GetCoversInRange( new SphereArea[] { mouthArea }, possibleCovers, typeOfCover );
				}
				
				if ( possibleCovers.Count > 0 )
				{
					// Up to 50 random draws try to avoid the cover already owned; if every draw
					// hits it, that cover is kept and is left and entered again.
					for ( int i = 0; i < 50; i++ )
					{
						chosenCover = possibleCovers[Random.Range( 0, possibleCovers.Count )];
						if ( chosenCover != SoldierController.OwnedCover )
							break;
					}
				}
				
				if ( chosenCover != null )
				{
					if ( SoldierController.OwnedCover != null )
					{
						SoldierController.OwnedCover.LeaveCover();
						SoldierController.OwnedCover = null;
					}
					SoldierController.OwnedCover = chosenCover;
					SoldierController.OwnedCover.EnterCover();
					
					StopProne();
					return;
				}
			}
		}

		private void UpdateWaitUpState()
		{	
			// The obstacle is turned off as soon as the get-up clip starts.
			if ( SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo( 0 ).IsName( "Base Layer.Proning.ProneToStand" ) )
			{
				NavMeshObstacle navMeshObstacle = SoldierController.GetComponent<NavMeshObstacle>();
				if ( navMeshObstacle != null )
					navMeshObstacle.enabled = false;

				SoldierController.ActivateAimLayer( Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false );

				currentState = ProneState.PRONE_GET_UP;
			}
		}

		private void UpdateGetUpState()
		{	
			if ( !SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo( 0 ).IsName( "Base Layer.Proning.ProneToStand" ) )
			{
				// The second argument differs from the `false` used when the clip started.
				SoldierController.ActivateAimLayer( Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true );

				currentState = ProneState.PRONE_IS_UP;
			}
		}

		private void UpdateIsUpState()
		{	
		}

		private void StopProne()
		{
			// Start state to get up from prone
			SoldierController.AnimatorComponent.SetBool( "IsProning", false );
			// `UpdateWaitUpState` then waits for the Animator to enter `ProneToStand`.
			currentState = ProneState.PRONE_WAIT_UP;
		}

		public override void Update ()
		{
			switch ( currentState )
			{
				case ProneState.PRONE_TURN:
					UpdateTurnState();
					break;

				case ProneState.PRONE_WAIT_DOWN:
					UpdateWaitDownState();
					break;

				case ProneState.PRONE_GET_DOWN:
					UpdateGetDownState();
					break;

				case ProneState.PRONE_IS_DOWN:
					UpdateIsDownState();
					break;

				case ProneState.PRONE_WAIT_UP:
					UpdateWaitUpState();
					break;

				case ProneState.PRONE_GET_UP:
					UpdateGetUpState();
					break;

				case ProneState.PRONE_IS_UP:
					UpdateIsUpState();
					break;
			}
		}

		/// <summary>
		/// Aborted runs never reach `COMBAT_RUN_FOR_COVER` from here.
		/// </summary>
		public override void HandleStateTransition ()
		{
			if ( isAborted )
				return;

			if ( currentState == ProneState.PRONE_IS_UP )
			{
				SoldierController.StartAction( ActionType.COMBAT_RUN_FOR_COVER );
				return;
			}
		}
	}
}
