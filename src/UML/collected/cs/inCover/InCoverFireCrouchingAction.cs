/*
 * Takes a soldier from standing to crouched fire behind cover and back up, as a state machine
 * stepped by Update. Start saves the current movement type and turns the soldier toward the danger
 * position. The states then move through turning, crouching down, firing while down, standing up
 * and being up. Each transition waits for layer 0 of the Animator to enter and then leave its
 * StandToCrouch or CrouchToStand state. While down, the soldier reloads when allowed; after a
 * random fire time it claims a new cover and stands, and HandleStateTransition sends it running
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

using tactical.gamemode.sniper;
using tactical.misc;

namespace tactical.characters.soldier2.actions.combat
{
	public class InCoverFireCrouchingAction : BaseAction 
	{
		[System.Serializable]
		public	class InCoverFireCrouchingProperties
		{
			public	float MinFireTime = 5.0f;
			public 	float MaxFireTime = 10.0f;
		}

		/// <summary>
		/// States advance in declared order. Only IS_DOWN jumps to WAIT_UP, on abort or when a new
		/// cover is claimed, and IS_UP is final.
		/// </summary>
		private enum CrouchState
		{
			CROUCH_TURN = 0,
			CROUCH_WAIT_DOWN = 1,
			CROUCH_GET_DOWN = 2,
			CROUCH_IS_DOWN = 3,
			CROUCH_WAIT_UP = 4,
			CROUCH_GET_UP = 5,
			CROUCH_IS_UP = 6,
		}

		/*****************************************************************************************
		* Members
		*****************************************************************************************/
		public	InCoverFireCrouchingProperties	Properties;
		
		// Update parameters
		private 		CrouchState 							currentState 		= CrouchState.CROUCH_WAIT_DOWN;
		private			float									fireTimeLeft;
		/// <summary>
		/// Holds the movement type that was active before Start, so that Stop can restore it.
		/// </summary>
		private			MovementController.MovementType			movementTypeBefore 	= MovementController.MovementType.MOVEMENT_3;
		/// <summary>
		/// Set by Abort and cleared by Start. It is read only in IS_DOWN, so an abort during the
		/// turn or the crouch takes effect once the soldier is down.
		/// </summary>
		private			bool									isAborted 			= false;

		/*****************************************************************************************
		* Public Member Methods
		*****************************************************************************************/
		public InCoverFireCrouchingAction() : base() 
		{
		}

		public override void Initialize()
			{ Type = ActionType.COMBAT_IN_COVER_FIRE_CROUCHING; }

		/// <summary>
		/// Firing is allowed only in the two settled poses, never while turning or during the
		/// crouch and stand animations.
		/// </summary>
		public override bool CanFireRifle()
			{ return currentState == CrouchState.CROUCH_IS_UP || currentState == CrouchState.CROUCH_IS_DOWN; }

		/// <summary>
		/// Reports stopped while turning or once standing again. Stop resets the state to
		/// CROUCH_TURN, so this is also true after Stop.
		/// </summary>
		public override bool IsStopped ()
			{ return ( currentState == CrouchState.CROUCH_TURN || currentState == CrouchState.CROUCH_IS_UP ); }

		public override void Abort()
			{ isAborted = true; }

		public override void Start(ActionType previousActionType)
		{
			SoldierController.MovementControllerComponent.StopNavigation();
			movementTypeBefore = SoldierController.MovementControllerComponent.CurrentMovementType;
			SoldierController.MovementControllerComponent.SetMovementType( MovementController.MovementType.MOVEMENT_3 );
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding( SoldierController.DangerPosition );
			SoldierController.ArrivingAtCover = false;
			isAborted = false;

			currentState = CrouchState.CROUCH_TURN;
		}

		public override void Stop()
		{
			SoldierController.MovementControllerComponent.SetMovementType( movementTypeBefore );
			
			SoldierController.ActivateAimLayer( Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true );
			SoldierController.AnimatorComponent.SetBool( "IsCrouching", false );
			SoldierController.IsCrouching = false;
			
			currentState = CrouchState.CROUCH_TURN;
		}

		/*****************************************************************************************
		* Member Methods
		*****************************************************************************************/

		private void UpdateTurnState()
		{
			// Crouching waits until the standing turn toward the danger position has finished.
			if ( SoldierController.MovementControllerComponent.IsTurningStanding() )
				return;

			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.AnimatorComponent.SetBool( "IsCrouching", true );
			SoldierController.MovementControllerComponent.SetMovementType( MovementController.MovementType.MOVEMENT_5 );

			// The fire window is drawn here but counted down only in IS_DOWN. With the defaults,
			// the soldier fires crouched for 5 to 10 seconds before looking for new cover.
			fireTimeLeft = Random.Range( Properties.MinFireTime, Properties.MaxFireTime );
			SoldierController.IsCrouching = true;

			currentState = CrouchState.CROUCH_WAIT_DOWN;
			return;
		}

		private void UpdateWaitDownState()
		{	
			// The aim layer starts blending to crouching once layer 0 reports StandToCrouch as its
			// current state.
			if ( SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo( 0 ).IsName( "Base Layer.Crouching.StandToCrouch" ) )
			{
				SoldierController.ActivateAimLayer( Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false ); 

				currentState = CrouchState.CROUCH_GET_DOWN;
			}
		}

		private void UpdateGetDownState()
		{	
			// Leaving StandToCrouch marks the crouch as complete.
			if ( !SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo( 0 ).IsName( "Base Layer.Crouching.StandToCrouch" ) )
			{
				currentState = CrouchState.CROUCH_IS_DOWN;
			}
		}

		private void UpdateIsDownState()
		{	
			// No return follows the abort, so the reload check, the timer and the cover search
			// below still run in the same call.
			if ( isAborted )
			{
				SoldierController.AnimatorComponent.SetBool( "IsCrouching", false );
				currentState = CrouchState.CROUCH_WAIT_UP;
			}

			// A reload is requested while crouched only if the controller permits it, one is
			// needed and none is running.
			if ( SoldierController.CanReload && SoldierController.NeedsReload && !SoldierController.IsReloading )
				SoldierController.Reload = true;

			fireTimeLeft -= Time.deltaTime;
			// fireTimeLeft is not reset once it expires, so the cover search repeats on every call
			// until a cover is found.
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
				// Enemy-team soldiers look for cover from friendlies and all others look for cover
				// from enemies. An active restriction collider bounds the search; otherwise a
				// sphere of radius MaxCoverRange around the soldier does.
				if ( SoldierController.TeamIdComponent.TeamId == TeamIdentifier.Team.TEAM_ENEMY )
					typeOfCover = CoverObject.TypeOfCover.COVER_FROM_FRIENDLY;
				List<CoverObject> possibleCovers = new List<CoverObject>();
				if ( hasCollider )
					GameHelpers.GetCoversInBox( SoldierController.MovementRestrictionCollider, possibleCovers, typeOfCover );
				else
				{
					SphereArea mouthArea = new SphereArea( SoldierController.transform.position, SoldierController.MaxCoverRange );
					GameHelpers.GetCoversInRange( new SphereArea[] { mouthArea }, possibleCovers, typeOfCover );
				}
	
				if ( possibleCovers.Count > 0 )
				{
					// Up to 50 random picks try to avoid the cover already owned. If the owned
					// cover is the only candidate, it is picked again.
					for ( int i = 0; i < 50; i++ )
					{
						chosenCover = possibleCovers[Random.Range( 0, possibleCovers.Count )];
						if ( chosenCover != SoldierController.OwnedCover )
							break;
					}
				}
	
				if ( chosenCover != null )
				{
					// The old cover is released before the new one is claimed. The run to it
					// starts later, from HandleStateTransition, once the soldier is standing.
					if ( SoldierController.OwnedCover != null )
					{
						SoldierController.OwnedCover.LeaveCover();
						SoldierController.OwnedCover = null;
					}
					SoldierController.OwnedCover = chosenCover;
					SoldierController.OwnedCover.EnterCover();
					
					// The soldier stands up first instead of switching action from the crouched
					// pose.
					StopCrouch();
					return;
				}
			}
		}

		private void UpdateWaitUpState()
		{	
			// Mirrors the crouch-down wait: the aim layer blends to standing once CrouchToStand
			// becomes current.
			if ( SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo( 0 ).IsName( "Base Layer.Crouching.CrouchToStand" ) )
			{
				SoldierController.ActivateAimLayer( Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false ); 

				currentState = CrouchState.CROUCH_GET_UP;
			}
		}

		private void UpdateGetUpState()
		{	
			if ( !SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo( 0 ).IsName( "Base Layer.Crouching.CrouchToStand" ) )
			{
				// Once CrouchToStand is over, the standing blend is repeated with true as the
				// second argument, the same call that Stop makes.
				SoldierController.ActivateAimLayer( Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, true ); 

				currentState = CrouchState.CROUCH_IS_UP;
			}
		}

		private void UpdateIsUpState()
		{	
		}

		private void StopCrouch()
		{
			// Start state to get up from crouch
			SoldierController.AnimatorComponent.SetBool( "IsCrouching", false );
			currentState = CrouchState.CROUCH_WAIT_UP;
		}

		public override void Update ()
		{
			// One state handler runs per Update, so a state set in one call is handled on the
			// next.
			switch ( currentState )
			{
				case CrouchState.CROUCH_TURN:
					UpdateTurnState();
					break;

				case CrouchState.CROUCH_WAIT_DOWN:
					UpdateWaitDownState();
					break;

				case CrouchState.CROUCH_GET_DOWN:
					UpdateGetDownState();
					break;

				case CrouchState.CROUCH_IS_DOWN:
					UpdateIsDownState();
					break;

				case CrouchState.CROUCH_WAIT_UP:
					UpdateWaitUpState();
					break;

				case CrouchState.CROUCH_GET_UP:
					UpdateGetUpState();
					break;

				case CrouchState.CROUCH_IS_UP:
					UpdateIsUpState();
					break;
			}
		}

		public override void HandleStateTransition ()
		{
			// Standing again is the only exit this action starts itself. The soldier runs for
			// cover here even after an abort, when no new cover was claimed.
			if ( currentState == CrouchState.CROUCH_IS_UP )
			{
				SoldierController.StartAction( ActionType.COMBAT_RUN_FOR_COVER );
				return;
			}
		}
	}
}
