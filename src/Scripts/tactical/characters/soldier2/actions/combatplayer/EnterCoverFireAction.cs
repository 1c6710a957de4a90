/*
 * Walks the soldier to a random attack position of its owned cover and, once the destination is
 * reached, picks between crouched and standing cover fire. GetRandomAttackType is given
 * ProbabilityToCrouchFire and 0.0. Only an ATTACK_CROUCHING result leads to the crouched action;
 * every other result falls back to standing cover fire.
 */
using System;
using UnityEngine;


namespace tactical.characters.soldier2.actions.combatplayer
{
    public class EnterCoverFireAction : BaseAction
    {
        [Serializable]
        public class EnterCoverFireProperties
        {

        }


        public EnterCoverFireProperties Properties;

        public EnterCoverFireAction() : base()
        {
        }


        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_ENTER_COVER_FIRE;
        }


        public override void Start(ActionType previousActionType)
        {
            Vector3 positionToWalkTo = SoldierController.OwnedCover.GetRandomAttackPosition();
            SoldierController.MovementControllerComponent.WalkToPosition(positionToWalkTo, 1.0f);
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
        }

        public override void HandleStateTransition()
        {
            // DestinationReached is polled on each call, so the random choice is drawn only after
            // arrival, not in Start.
            if (SoldierController.MovementControllerComponent.DestinationReached)
            {
                var attackType = SoldierController.GetRandomAttackType(SoldierController.ProbabilityToCrouchFire, 0.0f);
                if (attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING)
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_COVER_FIRE_CROUCHING);
                }
                else
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_COVER_FIRE);
                }
            }
        }
    }
}
