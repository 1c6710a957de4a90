/*
 * Handles a defending soldier's first reaction to an alert: it stops, turns to face AlertPosition
 * and waits out a short random reaction time. Once that time has run out and the turn is finished,
 * HandleStateTransition claims the nearest cover that shields from the enemy and starts the run to
 * it. If cover can't be taken or none is found, the soldier crouches where it stands instead.
 * Start also marks the alert as handled, which the in-cover actions check before cutting their
 * idle short.
 */
using System;
using tactical.characters.soldier2.actions;
using tactical.gamemode.sniper;
using UnityEngine;

namespace tactical.characters.soldier2.actions.defend
{
    public class IdleAction : BaseAction
    {
        [Serializable]
        public class IdleProperties
        {
        }

        public IdleProperties Properties;

        float reactionTimeLeft;

        public IdleAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.DEFEND_IDLE;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.AlertPosition);
            SoldierController.AlertPositionHandled = true;

            // A delay between 0.25 and 1 s is drawn on each Start; HandleStateTransition does
            // nothing until Update has counted it down.
            reactionTimeLeft = UnityEngine.Random.Range(0.25f, 1.0f);
        }

        public override bool CanFireRifle()
        {
            return false;
        }

        public override void Stop()
        {
            SoldierController.MovementControllerComponent.StopNavigation();
        }

        public override void Update()
        {
            reactionTimeLeft -= Time.deltaTime;
        }

        public override void HandleStateTransition()
        {
            if (reactionTimeLeft > 0f)
            {
                return;
            }

            if (SoldierController.MovementControllerComponent.IsTurningStanding())
            {
                return;
            }

            if (SoldierController.CanTakeCover)
            {
                // The search area is one sphere of radius 100000 around the soldier, and only
                // covers of type COVER_FROM_ENEMY count.
                CoverObject coverObject = GameHelpers.FindNearestCover(SoldierController.transform.position,
                        new[] { new SphereArea(SoldierController.transform.position, 100000f) }, CoverObject.TypeOfCover.COVER_FROM_ENEMY);

                if (coverObject != null)
                {
                    // Any cover held before is released before the new one is entered, so the
                    // soldier holds one cover at a time.
                    if (SoldierController.OwnedCover != null)
                    {
                        SoldierController.OwnedCover.LeaveCover();
                        SoldierController.OwnedCover = null;
                    }

                    SoldierController.OwnedCover = coverObject;
                    SoldierController.OwnedCover.EnterCover();

                    SoldierController.StartAction(ActionType.DEFEND_RUN_FOR_COVER);
                    return;
                }
            }

            // Reached when cover taking is disabled or no cover was found.
            SoldierController.StartAction(ActionType.DEFEND_CROUCH);
        }
    }
}
