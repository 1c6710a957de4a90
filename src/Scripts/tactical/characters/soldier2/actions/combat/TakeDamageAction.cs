/*
 * Plays a short hit reaction: the soldier is pushed two units along the horizontal direction of
 * the last hit for 0.75 seconds, and then the action that was running before is started again.
 */
using System;
using tactical.gamemode.sniper;
using UnityEngine;

namespace tactical.characters.soldier2.actions.combat
{
    public class TakeDamageAction : BaseAction
    {
        [Serializable]
        public class TakeDamageProperties
        {
            public AnimationCurve TakeDamageCurve;
        }


        public TakeDamageProperties Properties;

        private ActionType previousAction;
        private float timeLeft;
        private float elapsedTime;

        public TakeDamageAction() : base()
        {
        }


        public override void Initialize()
        {
            Type = ActionType.COMBAT_TAKE_DAMAGE;
        }

        public override void Start(ActionType previousActionType)
        {
            // Remembered so that HandleStateTransition can return to it when the timer runs out.
            previousAction = previousActionType;

            timeLeft = 0.75f;

            Vector3 hitDirection = SoldierController.LastHitRay.direction;
            // Dropping the vertical part keeps the target on the soldier's level. A hit ray of
            // (0.6, 0.8, 0) becomes (0.6, 0, 0) and then (1, 0, 0), giving a target 2 units along
            // x. A purely vertical ray leaves a zero vector, which Unity's Normalize keeps at
            // zero, so the target is then the current position.
            hitDirection.y = 0;

            hitDirection.Normalize();

            SoldierController.MovementControllerComponent.RunToPosition(SoldierController.transform.position + hitDirection * 2.0f, 1.0f);
        }


        public override void Stop()
        {
            SoldierController.MovementControllerComponent.StopNavigation();
        }

        public override void Update()
        {
            timeLeft -= Time.deltaTime;
        }

        public override void HandleStateTransition()
        {
            if (timeLeft <= 0.0f)
            {
                SoldierController.StartAction(previousAction);

                return;
            }
        }
    }
}
