/*
 * Keeps a standing soldier turned toward the danger position and requests reloads when needed.
 * After a random standing period it may switch to crouched fire. It falls back to STATIC_IDLE once
 * it has neither a target nor a perceived player.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.@static
{
    public class FireStandingAction : BaseAction
    {
        [SerializeField]
        public FireStandingProperties Properties;
        private float timeLeftToChangeAttackType;

        public FireStandingAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.STATIC_FIRE_STANDING;
        }

        public override void Start(ActionType previousActionType)
        {
            // With the defaults 4 and 10, a draw of 6 keeps the soldier standing for at least
            // about 6 seconds.
            timeLeftToChangeAttackType = UnityEngine.Random.Range(Properties.MinStandTime, Properties.MaxStandTime);
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
            // IsReloading is checked so that a reload already under way is not requested again.
            if (SoldierController.CanReload == true && SoldierController.NeedsReload == true && SoldierController.IsReloading == false)
            {
                SoldierController.Reload = true;
            }

            timeLeftToChangeAttackType -= UnityEngine.Time.deltaTime;
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
        }

        public override void HandleStateTransition()
        {
            if (SoldierController.HasTarget == false && SoldierController.PerceptedPlayer == false)
            {
                SoldierController.StartAction(tactical.characters.soldier2.actions.ActionType.STATIC_IDLE);
                return;
            }
            else if (timeLeftToChangeAttackType <= 0.0f)
            {
                float probabilityToProneFire = 0.0f;
                float probabilityToCrouchFire = 0.0f;

                // Crouching gets probability 1 whenever the controller's crouch probability is
                // above zero. Prone fire is passed as 0 from here.
                if (SoldierController.ProbabilityToCrouchFire > 0.0f)
                {
                    probabilityToCrouchFire = 1.0f;
                }

                Soldier2Controller.AttackType newAttackType = SoldierController.GetRandomAttackType(probabilityToCrouchFire, probabilityToProneFire);
                // The timer is not drawn again, so each later call rolls once more until crouching
                // is chosen or the target is lost.
                if (newAttackType == Soldier2Controller.AttackType.ATTACK_CROUCHING)
                {
                    SoldierController.StartAction(ActionType.STATIC_FIRE_CROUCHING);
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }

        [System.Serializable]
        public class FireStandingProperties
        {
            public float MinStandTime = 4.0f;
            public float MaxStandTime = 10.0f;
        }
    }
}
