/*
 * Keeps a defending soldier in its cover, facing AlertPosition, for a random idle time, then moves
 * it to another cover. A new, unhandled alert within MaxImpactDistanceToAbortCover ends the idle
 * early. To pick the next cover, HandleStateTransition draws random candidates from all
 * enemy-facing covers and rejects any that would bring the soldier closer to a nearby alert. It
 * claims the first acceptable one that differs from the current cover and starts the run to it. If
 * no candidate passes, the soldier stays put and the pick is retried on every later call.
 */
using System;
using System.Collections.Generic;
using tactical.characters.soldier2.actions;
using tactical.gamemode.sniper;
using UnityEngine;
using Random = UnityEngine.Random;

namespace tactical.characters.soldier2.actions.defend
{
    public class InCoverAction : BaseAction
    {
        [Serializable]
        public class InCoverProperties
        {

            public float MinIdleTime = 7f;
            public float MaxIdleTime = 15f;
            /// <summary>
            /// Radius in world units, used both around the alert to cut the idle short and as the
            /// zone inside which covers nearer the alert are refused.
            /// </summary>
            public float MaxImpactDistanceToAbortCover = 25.0f;
        }

        public InCoverProperties Properties;

        float idleTimeLeft;

        public InCoverAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.DEFEND_IN_COVER;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.AlertPositionHandled = true;

            // A fresh idle time on each Start, between 7 and 15 s with the defaults.
            idleTimeLeft = Random.Range(Properties.MinIdleTime, Properties.MaxIdleTime);
            SoldierController.InCover = true;
        }

        public override void Stop()
        {
            SoldierController.InCover = false;
            SoldierController.MovementControllerComponent.StopNavigation();
        }

        public override void Update()
        {
            idleTimeLeft -= Time.deltaTime;
            // Re-aims toward AlertPosition every frame, so a moved alert is followed while idling.
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.AlertPosition);
        }

        public override void HandleStateTransition()
        {
            // A new alert closer than the limit ends the idle at once. With 25, an impact 18 units
            // away sets the timer to -1, while one 30 units away is ignored and stays unhandled.
            if (!SoldierController.AlertPositionHandled)
            {
                float distAlertPos =
                    Vector3.Magnitude(SoldierController.transform.position - SoldierController.AlertPosition);
                if (distAlertPos < Properties.MaxImpactDistanceToAbortCover)
                {
                    idleTimeLeft = -1f;
                    SoldierController.AlertPositionHandled = true;
                }
            }

            if (idleTimeLeft > 0)
            {
                return;
            }

            // The soldier does not leave until the standing turn has finished.
            if (SoldierController.MovementControllerComponent.IsTurningStanding())
            {
                return;
            }


            CoverObject coverObject = null;
            List<CoverObject> coversInRange = new List<CoverObject>();
            GameHelpers.GetCoversInRange(new[] { new SphereArea(SoldierController.transform.position, 100000f) },
                coversInRange, CoverObject.TypeOfCover.COVER_FROM_ENEMY);
            if (coversInRange.Count > 0)
            {
                // Squared distances are compared throughout, so the limit is squared as well: 25
                // becomes 625.
                float currDistance =
                    Vector3.SqrMagnitude(SoldierController.transform.position - SoldierController.AlertPosition);
                bool foundDifferentCover = false;
                // At most 50 random draws, with repeats possible. A cover is rejected when it lies
                // inside the alert radius and nearer the alert than the soldier is now. For
                // example, with the soldier 30 from the alert (900) and a cover 20 from it (400),
                // 400 ≤ 625 and 400 < 900, so the cover is skipped; a cover 10 away while the
                // soldier is 5 away (100 against 25) is accepted.
                for (int i = 0; i < 50; ++i)
                {
                    coverObject = coversInRange[Random.Range(0, coversInRange.Count)];

                    
                    float distance = Vector3.SqrMagnitude(coverObject.transform.position - SoldierController.AlertPosition);
                    if (distance <= Properties.MaxImpactDistanceToAbortCover * Properties.MaxImpactDistanceToAbortCover && distance < currDistance)
                    {
                        continue;
                    }

                    // The current cover can pass the distance test, so it is excluded here to make
                    // the soldier actually move.
                    if (coverObject != SoldierController.OwnedCover)
                    {
                        foundDifferentCover = true;
                        break;
                    }
                }

                // After 50 failed draws the soldier keeps its cover. idleTimeLeft stays at or
                // below zero, so the pick is tried again on the next call.
                if (!foundDifferentCover)
                {
                    coverObject = null;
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

                SoldierController.StartAction(ActionType.DEFEND_RUN_FOR_COVER);
                return;
            }
        }
    }
}
