/*
 * Keeps a soldier in cover facing DangerPosition for a random idle time, starting a reload on
 * entry when one is needed and the target is out of sight. When the time is up and no reload is
 * running, a random roll chooses between firing from this cover and moving to another. A move
 * claims a new cover and runs for it; with no cover found the soldier fires from cover instead.
 * Start marks the soldier as in cover and Stop clears that flag.
 */
using System;
using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class InCoverAction : BaseAction
    {
        [Serializable]
        public class InCoverProperties
        {
            public float MinIdleTime = 1f;
            public float MaxIdleTime = 4f;
        }
        
        public InCoverProperties Properties;
        
        private float idleTimeLeft;

        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_IN_COVER;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);

            // A reload is requested only when needed, not already running and with no line of
            // sight, so entering cover in view of the target starts none here.
            if (SoldierController.NeedsReload && !SoldierController.IsReloading && !SoldierController.HasLineOfSightToTarget)
            {
                SoldierController.Reload = true;
            }
            
            idleTimeLeft = UnityEngine.Random.Range(Properties.MinIdleTime, Properties.MaxIdleTime);

            // Arrival counts as complete once this action starts, so the arriving flag is cleared
            // as InCover is set.
            SoldierController.ArrivingAtCover = false;
            SoldierController.InCover = true;
        }
        
        public override void Stop()
        {
            SoldierController.InCover = false;
        }

        public override void Update()
        {
            idleTimeLeft -= UnityEngine.Time.deltaTime;
        }

        public override void HandleStateTransition()
        {
            var playerInRestrictionArea = true;
            
            // A running reload holds the soldier here even after the idle time has passed.
            if (SoldierController.IsReloading)
            {
                return;
            }
            
            if (idleTimeLeft > 0)
            {
                return;
            }
            
            // Stays to fire with probability 1 minus ProbabilityToChangeCover; with 0.3, a roll
            // below 0.7, about 70 percent of cases, leads to cover fire.
            if (UnityEngine.Random.Range(0f, 1f) < 1f - SoldierController.ProbabilityToChangeCover)
            {
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_ENTER_COVER_FIRE);
                return;
            }

            var hasMovementRestriction = SoldierController.MovementRestrictionCollider != null && SoldierController.MovementRestrictionCollider.gameObject.activeSelf == playerInRestrictionArea;
            var inValidMovementArea = false;
            if (hasMovementRestriction)
            {
                inValidMovementArea = SoldierController.InValidMovementArea(0f);
            }
            
            CoverObject coverObject = null;
            var coverObjects = new System.Collections.Generic.List<CoverObject>();
            
            if (hasMovementRestriction)
            {
                GameHelpers.GetCoversInBox(SoldierController.MovementRestrictionCollider, coverObjects, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
            }
            else
            {
                var sphere1 = new SphereArea(SoldierController.transform.position, SoldierController.MaxCoverRange);
                var sphere2 = new SphereArea(SoldierController.DangerPosition, SoldierController.PlayerTargetRange);
                
                GameHelpers.GetCoversInRange(new[] { sphere1, sphere2 }, coverObjects, CoverObject.TypeOfCover.COVER_FROM_PLAYER);
            }
            
            if (coverObjects.Count > 0)
            {
                // Up to 50 draws try to pick a cover other than the owned one; if every draw hits
                // the owned cover, that same cover is kept and is left and entered again below.
                var maxRetries = 50;
                for (var i = 0; i < maxRetries; ++i)
                {
                    coverObject = coverObjects[UnityEngine.Random.Range(0, coverObjects.Count)];
                    if (coverObject != SoldierController.OwnedCover)
                    {
                        break;
                    }
                }
            }
            
            if (coverObject != null)
            {
                if (SoldierController.OwnedCover != null)
                {
                    SoldierController.OwnedCover.LeaveCover();
                    SoldierController.OwnedCover = null;
                }

                SoldierController.OwnedCover = coverObject;
                SoldierController.OwnedCover.EnterCover();
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_RUN_FOR_COVER);
            }
            else
            {
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_ENTER_COVER_FIRE);
            }
        }
    }
}
