/*
 * Keeps a soldier idling in cover for a random time, then decides whether to stay and fire from
 * that spot or to claim another cover and run to it. Start halts movement, faces the danger
 * position and marks the soldier as in cover. Update only counts the idle timer down. Once that
 * timer is spent and no reload is running, HandleStateTransition picks the next action. Cover
 * ownership lives on the controller, and the old cover is left before the new one is entered.
 */
using UnityEngine;
using System.Collections.Generic;

using tactical.gamemode.sniper;
using tactical.misc;

namespace tactical.characters.soldier2.actions.combat
{
	public class InCoverAction : BaseAction 
	{
		[System.Serializable]
		public class InCoverProperties
		{
			public	float				MinIdleTime 	= 1.0f;
			public 	float				MaxIdleTime 	= 4.0f;
		}

		/*****************************************************************************************
		* Members
		*****************************************************************************************/
		public 		InCoverProperties Properties;
	
		// Update parameters
		private	float					idleTimeLeft;

		/*****************************************************************************************
		* Public Member Methods
		*****************************************************************************************/
		public InCoverAction() : base() 
		{
		}

		public override void Initialize()
			{ Type = ActionType.COMBAT_IN_COVER; }

		public override void Start( ActionType previousActionType )
		{
			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.MovementControllerComponent.TurnTowardsPositionStanding( SoldierController.DangerPosition );

			// With the target in view, no reload is requested here, even when the weapon needs
			// one.
			if ( SoldierController.NeedsReload && !SoldierController.IsReloading && !SoldierController.HasLineOfSightToTarget )
				SoldierController.Reload = true;

			// The idle time is drawn once per entry: 1 to 4 seconds with the defaults.
			// HandleStateTransition waits until Update has brought it to zero or below.
			idleTimeLeft = Random.Range( Properties.MinIdleTime, Properties.MaxIdleTime );
			SoldierController.ArrivingAtCover = false;
			SoldierController.InCover = true;
		}

		public override void Stop()
		{
			SoldierController.InCover = false;
			SoldierController.MovementControllerComponent.StopNavigation();
		}

		public override void Update()
			{ idleTimeLeft -= Time.deltaTime; }

		/*****************************************************************************************
		* Member Methods
		*****************************************************************************************/
		public override void HandleStateTransition ()
		{
			if ( SoldierController.IsReloading )
				return;

			if ( idleTimeLeft > 0.0f )
				return;

			// The soldier stays with probability 1 - ProbabilityToChangeCover. For example, at 0.3
			// any roll below 0.7 keeps it here and starts cover fire.
			if ( Random.Range( 0.0f, 1.0f ) < 1.0f - SoldierController.ProbabilityToChangeCover ) 
			{
				SoldierController.StartAction( ActionType.COMBAT_ENTER_COVER_FIRE );
				return;
			}

			// The restriction collider counts only when it exists and its GameObject is active. It
			// then bounds the cover search in place of the sphere around the soldier.
			bool hasCollider = SoldierController.MovementRestrictionCollider != null && 
													SoldierController.MovementRestrictionCollider.gameObject.activeSelf == true;
			bool insideMovementArea = false;
			if ( hasCollider )
				insideMovementArea = SoldierController.InValidMovementArea( 0.0f );

			// Take in account movement restriction
			CoverObject chosenCover = null;
			// Enemy-team soldiers look for cover from friendlies; every other team looks for cover
			// from enemies.
			CoverObject.TypeOfCover typeOfCover = CoverObject.TypeOfCover.COVER_FROM_ENEMY;
			if ( SoldierController.TeamIdComponent.TeamId == TeamIdentifier.Team.TEAM_ENEMY )
				typeOfCover = CoverObject.TypeOfCover.COVER_FROM_FRIENDLY;
			List<CoverObject> possibleCovers = new List<CoverObject>();
			if ( hasCollider )
				GameHelpers.GetCoversInBox( SoldierController.MovementRestrictionCollider, possibleCovers, typeOfCover );
			else
			{
				// Without an active restriction, candidates come from a sphere of radius
				// MaxCoverRange centred on the soldier.
				SphereArea mouthArea = new SphereArea( SoldierController.transform.position, SoldierController.MaxCoverRange );
				GameHelpers.GetCoversInRange( new SphereArea[] { mouthArea }, possibleCovers, typeOfCover );
			}

			if ( possibleCovers.Count > 0 )
			{
				// Up to 50 random picks try to land on a cover other than the one already owned.
				// If every pick hits the owned cover, chosenCover equals it, and that same cover
				// is left and entered again.
				for ( int i = 0; i < 50; i++ )
				{
					chosenCover = possibleCovers[Random.Range( 0, possibleCovers.Count )];
					if ( chosenCover != SoldierController.OwnedCover )
						break;
				}
			}

			if ( chosenCover != null )
			{
				// The previous cover is released before the new one is claimed and the run to it
				// starts.
				if ( SoldierController.OwnedCover != null )
				{
					SoldierController.OwnedCover.LeaveCover();
					SoldierController.OwnedCover = null;
				}
				SoldierController.OwnedCover = chosenCover;
				SoldierController.OwnedCover.EnterCover();
				SoldierController.StartAction( ActionType.COMBAT_RUN_FOR_COVER );
				return;
			}

			// No candidate cover was found, so the soldier stays and fires from where it is.
			SoldierController.StartAction( ActionType.COMBAT_ENTER_COVER_FIRE );
		}
	}
}
