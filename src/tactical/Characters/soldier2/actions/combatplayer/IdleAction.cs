/*
 * Holds a soldier still, facing the active sniper rifle, for a short random reaction time before
 * handing over to looking around.
 */
using System;
using tactical.objects.weapons;
using UnityEngine;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class IdleAction : BaseAction
    {
        [Serializable]
        public class IdleProperties
        {
            public IdleProperties()
            {
            }
        }
        
        public IdleProperties Properties;
        
        private float reactionTimeLeft;
        
        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_IDLE;
        }

        public override void Start(ActionType previousActionType)
        {
            // The float Random.Range includes both ends, so the delay lies between 0 and 1 second.
            reactionTimeLeft = UnityEngine.Random.Range(0f, 1f);

            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(ActiveSniperRifle.Instance.transform.position);
        }
        
        /// <summary>
        /// No firing is allowed during the reaction delay.
        /// </summary>
        public override bool CanFireRifle()
        {
            return false;
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
            reactionTimeLeft -= Time.deltaTime;
        }

        /// <summary>
        /// Once the delay reaches zero or below the look-around action starts; before that the
        /// soldier stays idle.
        /// </summary>
        public override void HandleStateTransition()
        {
            if (reactionTimeLeft > 0f)
            {
                return;
            }

            SoldierController.StartAction(ActionType.COMBAT_PLAYER_LOOK_AROUND);
        }
    }
}
