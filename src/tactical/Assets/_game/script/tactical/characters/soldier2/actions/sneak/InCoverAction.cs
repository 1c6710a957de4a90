/*
 * Keeps a sneaking soldier stationary in cover for a random idle period. Start stops navigation
 * and draws the period, Update counts it down, and the transition check returns early while time
 * remains.
 */
using System;
using UnityEngine;
using tactical.characters.soldier2.actions;

namespace tactical.characters.soldier2.actions.sneak
{
    public class InCoverAction : BaseAction
    {
        [SerializeField]
        public InCoverProperties Properties;

        private float idleTimeLeft;

        public InCoverAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.SNEAK_IN_COVER;
        }

        public override void Start(ActionType previousActionType)
        {
            SoldierController.MovementControllerComponent.StopNavigation();
            // The float Range includes both ends. With the defaults 1 and 4, a draw of 2.5 keeps
            // the soldier idle for about 2.5 seconds.
            idleTimeLeft = UnityEngine.Random.Range(Properties.MinIdleTime, Properties.MaxIdleTime);
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
            // The countdown is not clamped, so it keeps going below zero after the period ends.
            idleTimeLeft -= Time.deltaTime;
        }

        public override void HandleStateTransition()
        {
            if (idleTimeLeft > 0.0f)
            {
                return;
            }
        }

        [System.Serializable]
        public class InCoverProperties
        {
            public float MinIdleTime = 1.0f;
            public float MaxIdleTime = 4.0f;
        }
    }
}
