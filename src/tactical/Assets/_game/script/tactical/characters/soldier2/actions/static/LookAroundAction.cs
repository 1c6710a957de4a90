/*
 * Sweeps a standing soldier's gaze around the danger position with additive rotation offsets. The
 * offsets get new random targets at random intervals and shrink as the look-around timer runs out.
 * The action then picks crouched, prone or standing fire from the controller's probabilities.
 * Start enables additive rotation and Stop turns it off again, clears AboutToPerceptPlayer, marks
 * the player as perceived when there is no target, and re-enables rifle fire.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.@static
{
    public class LookAroundAction : BaseAction
    {
        [SerializeField]
        public LookAroundProperties Properties;

        /// <summary>
        /// A value of zero or less means time is up. With a target, Update forces it to -1 each
        /// frame, so the next transition check picks an attack.
        /// </summary>
        private float lookAroundTimeLeft = -1.0f;

        // Rotation offset from the aiming target
        private float currentHorizontalRotation;
        private float currentVerticalRotation;
        private float targetHorizontalRotation;
        private float targetVerticalRotation;
        /// <summary>
        /// Starts negative so that the first Update picks a direction target at once.
        /// </summary>
        private float changeDirectionTimeLeft = -1.0f;
        private float changeDirectionTime = 1.0f;
        private float lookAroundTime;

        public LookAroundAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.STATIC_LOOK_AROUND;
        }

        public override bool CanFireRifle()
        {
            return false;
        }

        public override void Start(ActionType previousActionType)
        {
            if (SoldierController.HasTarget == true)
            {
                lookAroundTime = -1.0f;
            }
            else
            {
                // Without a target, the look-around lasts 4 to 5 seconds with the defaults.
                lookAroundTimeLeft = UnityEngine.Random.Range(Properties.MinLookAroundTime, Properties.MaxLookAroundTime);
            }

            Soldier2StaticBehaviour staticBehaviour = (Soldier2StaticBehaviour) this.SoldierBehaviour;
            lookAroundTime = lookAroundTimeLeft;
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
            // Enabled only for this action, and Stop switches it off again.
            SoldierController.MovementControllerComponent.UseAdditiveRotation = true;
        }

        public override void Stop()
        {
            if (SoldierController.HasTarget == false)
            {
                SoldierController.AboutToPerceptPlayer = false;
                // Marking the player as perceived keeps the fire actions engaged after a timed-out
                // look-around. Those actions drop to STATIC_IDLE only when both target and
                // perception are absent.
                SoldierController.PerceptedPlayer = true;
            }

            // Rifle fire is re-enabled on leaving, whichever action follows.
            SoldierController.CanFireRifle = true;
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.MovementControllerComponent.UseAdditiveRotation = false;
        }

        public override void Update()
        {
            if (SoldierController.HasTarget == true)
            {
                lookAroundTimeLeft = -1.0f;
            }

            lookAroundTimeLeft -= Time.deltaTime;
            changeDirectionTimeLeft -= Time.deltaTime;

            if (changeDirectionTimeLeft <= 0.0f)
            {
                Vector3 dirToTarget = (SoldierController.DangerPosition - SoldierController.AimTransform.position).normalized;
                Vector3 localDir = Quaternion.Inverse(SoldierController.transform.rotation) * dirToTarget;
                Quaternion rotation = Quaternion.LookRotation(localDir);

                float currentVerticalRotation = 360.0f - rotation.eulerAngles.x;

                // With the defaults, the next change of direction target comes after 0.5 to 1.5
                // seconds.
                changeDirectionTimeLeft = UnityEngine.Random.Range(Properties.MinChangeDirectionTime, Properties.MaxChangeDirectionTime);
                changeDirectionTime = changeDirectionTimeLeft;

                // For example, with lookAroundTime 4.5 and 1.5 seconds left, the factor is 0.33.
                // Horizontal targets then fall within about ±15 degrees and vertical ones within
                // about -5 to 11.7 degrees. At zero time left, both targets are zero offset.
                float timeLeftPercentage = lookAroundTimeLeft / lookAroundTime;
                targetHorizontalRotation = UnityEngine.Random.Range(-45.0f, 45.0f) * timeLeftPercentage;
                targetVerticalRotation = UnityEngine.Random.Range(-15.0f, 35.0f) * timeLeftPercentage;
            }

            // Each frame closes a Time.deltaTime * 2 share of the gap, about 3.3 percent at 60
            // frames per second. Moving from 0 toward 30 degrees, the first step is therefore
            // about 1 degree.
            currentHorizontalRotation = Mathf.LerpAngle(currentHorizontalRotation, targetHorizontalRotation, Time.deltaTime * 2.0f);
            currentVerticalRotation = Mathf.LerpAngle(currentVerticalRotation, targetVerticalRotation, Time.deltaTime * 2.0f);

            SoldierController.MovementControllerComponent.SetAdditiveRotation(currentHorizontalRotation, currentVerticalRotation);
        }

        public override void HandleStateTransition()
        {
            if (lookAroundTimeLeft > 0.0f)
            {
                return;
            }

            // Reached once the timer is no longer positive. Any result other than crouching or
            // proning falls through to standing fire.
            Soldier2Controller.AttackType attackType = SoldierController.GetRandomAttackType(SoldierController.ProbabilityToCrouchFire, SoldierController.ProbabilityToProneFire);

            if (attackType == Soldier2Controller.AttackType.ATTACK_CROUCHING)
            {
                SoldierController.StartAction(actions.ActionType.STATIC_FIRE_CROUCHING);
            }
            else if (attackType == Soldier2Controller.AttackType.ATTACK_PRONING)
            {
                SoldierController.StartAction(actions.ActionType.STATIC_FIRE_PRONING);
            }
            else
            {
                SoldierController.StartAction(actions.ActionType.STATIC_FIRE_STANDING);
            }
        }

        [System.Serializable]
        public class LookAroundProperties
        {
            public float MinLookAroundTime = 4.0f;
            public float MaxLookAroundTime = 5.0f;
            public float MinChangeDirectionTime = 0.5f;
            public float MaxChangeDirectionTime = 1.5f;
        }
    }
}
