/*
 * Keeps a soldier standing and turning toward DangerPosition while firing, and each
 * HandleStateTransition call decides whether to leave that stance. After a random stand time it
 * may switch to crouched fire. Otherwise, when cover may be taken and one is found, it claims that
 * cover and runs for it; failing that it moves back into the restriction area or toward line of
 * sight. When none of these applies the soldier stays in this action.
 */
using System;
using tactical.gamemode.sniper;
using UnityEngine;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class FireStandingAction : BaseAction
    {
        [Serializable]
        public class FireStandingProperties
        {
            /// <summary>
            /// Bounds in seconds for the random stand time; with 4 and 6 the soldier stands between
            /// 4 and 6 seconds before a crouch is considered.
            /// </summary>
            public float MinStandTime = 4f;
            public float MaxStandTime = 6f;
        }
        
        public FireStandingProperties Properties;
        
        private float timeLeftToChangeAttackType;
        
        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_FIRE_STANDING;
        }

        public override void Start(ActionType previousActionType)
        {
            timeLeftToChangeAttackType = UnityEngine.Random.Range(Properties.MinStandTime, Properties.MaxStandTime);
        }
        
        public override void Stop()
        {
        }

        public override void Update()
        {
            // Counts down with frame time and is never reset here, so once it expires the crouch
            // roll repeats on every transition check.
            timeLeftToChangeAttackType -= Time.deltaTime;
            
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
        }

        public override void HandleStateTransition()
        {
            var playerInRestrictionArea = true;
            
            if (timeLeftToChangeAttackType <= 0)
            {
                // Any positive crouch probability is passed as 1 and zero as 0, so the configured
                // value acts only as an on or off switch here.
                var probToCrouchFire = SoldierController.ProbabilityToCrouchFire > 0 ? 1f : 0f;
                if (SoldierController.GetRandomAttackType(probToCrouchFire, 0f) == Soldier2Controller.AttackType.ATTACK_CROUCHING)
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_FIRE_CROUCHING);
                    return;
                }
            }

            // Validity of the current position is checked only when a restriction collider is set
            // and its GameObject is active.
            var hasMovementRestriction = SoldierController.MovementRestrictionCollider != null && SoldierController.MovementRestrictionCollider.gameObject.activeSelf == playerInRestrictionArea;
            var inValidMovementArea = false;
            if (hasMovementRestriction)
            {
                inValidMovementArea = SoldierController.InValidMovementArea(0f);
            }
            
            // Cover is sought on every check while CanTakeCover holds, so finding one takes
            // precedence over the movement checks below.
            if (SoldierController.CanTakeCover)
            {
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
                    coverObject = coverObjects[UnityEngine.Random.Range(0, coverObjects.Count)];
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
                    return;
                }
            }

            // With a restriction, being outside the area is tested before lost sight; without one,
            // being beyond PlayerTargetRange of DangerPosition or lacking sight both lead to
            // moving for line of sight.
            if (hasMovementRestriction)
            {
                if (!inValidMovementArea)
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_MOVE_TO_RESTRICTION_AREA);
                    return;
                }

                if (!SoldierController.HasLineOfSightToTarget)
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_MOVE_IN_RESTRICTION_AREA);
                    return;
                }
            }
            else
            {
                if (Vector3.Distance(SoldierController.transform.position, SoldierController.DangerPosition) > SoldierController.PlayerTargetRange)
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_MOVE_TO_LOS);
                    return;
                }

                if (!SoldierController.HasLineOfSightToTarget)
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_MOVE_TO_LOS);
                    return;
                }
            }
            
        }
    }
}
