/*
 * Plays a hit reaction that pushes the soldier's animation in the direction the last hit ray
 * travelled, then restarts the action that was running before. Start remembers that action,
 * switches off the movement controller and turns on root motion. Update feeds Vertical and
 * Horizontal blend values shaped by TakeDamageCurve. HandleStateTransition ends the reaction once
 * the curve's last key time has passed, and Stop turns movement back on.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class TakeDamageAction : BaseAction
    {
        [Serializable]
        public class TakeDamageProperties
        {
            /// <summary>
            /// Scales the push by time since Start. Its last key's time sets how long the reaction
            /// lasts, so it needs at least one key.
            /// </summary>
            public AnimationCurve TakeDamageCurve;
        }

        public TakeDamageProperties Properties;

        private float timeLeft;
        private ActionType previousAction;
        private float elapsedTime;

        public TakeDamageAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_TAKE_DAMAGE;
        }

        public override void Start(ActionType previousActionType)
        {
            previousAction = previousActionType;

            SoldierController.MovementControllerComponent.Enabled = false;
            SoldierController.AnimatorComponent.SetBool("TakeDamage", true);
            SoldierController.AnimatorComponent.SetFloat("Vertical", 0.0f);
            SoldierController.AnimatorComponent.SetFloat("Horizontal", 0.0f);
            SoldierController.AnimatorComponent.applyRootMotion = true;
            timeLeft = 0.5f;

            elapsedTime = 0f;
        }

        public override void Stop()
        {
            SoldierController.MovementControllerComponent.Enabled = true;

            SoldierController.AnimatorComponent.SetBool("TakeDamage", false);
            SoldierController.AnimatorComponent.SetFloat("Vertical", 0.0f);
            SoldierController.AnimatorComponent.SetFloat("Horizontal", 0.0f);
        }

        public override void Update()
        {
            timeLeft -= Time.deltaTime;

            elapsedTime += Time.deltaTime;

            // The ray is flattened onto the ground plane before being turned into the soldier's
            // local space. A straight-down ray flattens to zero, which Unity's Normalize leaves as
            // zero, so it gives no push.
            Vector3 projectedHitRayDirection = SoldierController.LastHitRay.direction;
            projectedHitRayDirection.y = 0.0f;
            projectedHitRayDirection.Normalize();

            Vector3 projectedInverDamagedRayDirection = SoldierController.transform.InverseTransformDirection(projectedHitRayDirection);
            projectedInverDamagedRayDirection = Vector3.ProjectOnPlane(projectedInverDamagedRayDirection, Vector3.up);

            // Local z feeds Vertical and local x feeds Horizontal. For example, a ray travelling
            // along the soldier's forward axis gives z = 1, and with a curve value of 0.5 Vertical
            // becomes 3.5 × 0.5 = 1.75.
            float vertical = projectedInverDamagedRayDirection.z;
            float horizontal = projectedInverDamagedRayDirection.x;

            float curveValue = Properties.TakeDamageCurve.Evaluate(elapsedTime);

            SoldierController.AnimatorComponent.SetFloat("Vertical", vertical * 3.5f * curveValue);
            SoldierController.AnimatorComponent.SetFloat("Horizontal", horizontal * 3.5f * curveValue);
            SoldierController.AnimatorComponent.applyRootMotion = true;
            timeLeft = 0.5f;
        }

        public override void HandleStateTransition()
        {
            // The last key's time is taken as the end of the reaction; once elapsedTime reaches
            // it, the remembered action is started again.
            float maxTime = Properties.TakeDamageCurve.keys[Properties.TakeDamageCurve.keys.Length - 1].time;
            if (elapsedTime >= maxTime)
            {
                SoldierController.StartAction(previousAction);
            }
        }
    }
}
