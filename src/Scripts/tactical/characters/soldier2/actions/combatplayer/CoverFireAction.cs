/*
 * Holds a soldier at a fire position for a fixed span while cycling through three stages: waiting
 * for line of sight, a burst, and a pause. Start draws the total span and enters the line-of-sight
 * wait. Update runs the current stage, turns toward DangerPosition and counts the span down on
 * every call, whatever the stage. Once the span is used up, HandleStateTransition starts the
 * exit-from-cover-fire action, even in the middle of a burst.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class CoverFireAction : BaseAction
    {
        [System.Serializable]
        public class CoverFireProperties
        {
            /// <summary>
            /// With both defaults at 2, the random draw in Start always yields 2 seconds.
            /// </summary>
            public float MinFireTime = 2.0f;
            public float MaxFireTime = 2.0f;

            public float MinFireBurstTime = 0.5f;
            public float MaxFireBurstTime = 1.0f;

            public float MinFireWaitTime = 1.0f;
            public float MaxFireWaitTime = 2.0f;
        }

        /// <summary>
        /// Cycle order is FIRESTATE_WAIT_LOS, FIRESTATE_FIRE, FIRESTATE_WAIT and back again; Start
        /// always begins at FIRESTATE_WAIT_LOS.
        /// </summary>
        private enum FireState
        {
            FIRESTATE_FIRE = 0,
            FIRESTATE_WAIT,
            FIRESTATE_WAIT_LOS
        }

        public CoverFireProperties Properties;

        private FireState currentState = FireState.FIRESTATE_FIRE;

        private float fireTimeLeft = 0.0f;
        private float burstTimeLeft = 0.0f;
        private float waitTimeLeft = 0.0f;

        public CoverFireAction() : base()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_COVER_FIRE;
        }

        public override void Start(ActionType previousActionType)
        {
            fireTimeLeft = Random.Range(Properties.MinFireTime, Properties.MaxFireTime);

            SoldierController.MovementControllerComponent.StopNavigation();

            currentState = FireState.FIRESTATE_WAIT_LOS;
        }

        public override void Stop()
        {
        }

        private void UpdateWaitLOS()
        {
            // The burst timer is only drawn once line of sight exists, so time without sight is
            // spent here rather than counted against a burst.
            if (!SoldierController.HasLineOfSightToTarget)
            {
                return;
            }

            burstTimeLeft = Random.Range(Properties.MinFireBurstTime, Properties.MaxFireBurstTime);
            currentState = FireState.FIRESTATE_FIRE;
        }

        private void UpdateFire()
        {
            burstTimeLeft -= Time.deltaTime;
            if (burstTimeLeft <= 0)
            {
                // With the defaults, one cycle is a burst of 0.5 to 1 second followed by a pause
                // of 1 to 2 seconds.
                waitTimeLeft = Random.Range(Properties.MinFireWaitTime, Properties.MaxFireWaitTime);
                currentState = FireState.FIRESTATE_WAIT;
            }
        }

        private void UpdateWait()
        {
            waitTimeLeft -= Time.deltaTime;
            if (waitTimeLeft <= 0)
            {
                currentState = FireState.FIRESTATE_WAIT_LOS;
            }
        }

        public override void Update()
        {
            switch (currentState)
            {
                case FireState.FIRESTATE_WAIT_LOS:
                    {
                        UpdateWaitLOS();
                        break;
                    }
                case FireState.FIRESTATE_FIRE:
                    {
                        UpdateFire();
                        break;
                    }
                case FireState.FIRESTATE_WAIT:
                    {
                        UpdateWait();
                        break;
                    }
            }

            // Runs in every stage, including the line-of-sight wait.
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
            // Counts down independently of the stage cycle. With the defaults, a soldier that has
            // sight at once fits one burst and part of a pause into the 2 seconds.
            fireTimeLeft -= Time.deltaTime;
        }

        public override void HandleStateTransition()
        {
            if (fireTimeLeft > 0)
            {
                return;
            }

            SoldierController.StartAction(ActionType.COMBAT_PLAYER_EXIT_COVER_FIRE);
        }
    }
}
