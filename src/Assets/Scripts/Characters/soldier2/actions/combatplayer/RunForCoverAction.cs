/*
 * Moves a combat-player soldier to the cover it already owns. On arrival it hands over to an
 * in-cover action chosen by that cover's crouch and prone flags. Start rolls against
 * ProbabilityToSprint. The run path goes straight to the cover, while the sprint path is a small
 * state machine in Update that sprints, brakes near the cover, runs the rest of the way and
 * finally turns toward DangerPosition. HandleStateTransition holds off the hand-over until the
 * sprint path reaches its last state, and CanFireRifle blocks shooting only while sprinting or
 * braking. OwnedCover must be set before Start, because every method reads its position.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class RunForCoverAction : BaseAction
    {
        /// <summary>
        /// Sprint phases in the order Update moves through them; ROTATE is the last one and is left
        /// only through HandleStateTransition.
        /// </summary>
        private enum SprintState
        {
            SPRINT_RUN, SPRINT_WAIT_STOP, SPRINT_WALK, SPRINT_ROTATE
        }

        [Serializable]
        public class RunForCoverProperties
        {
        }

        public RunForCoverProperties Properties;

        /// <summary>
        /// Read only while isSprinting is true; the run path never sets it.
        /// </summary>
        private SprintState currentSprintState;

        private bool isSprinting;
        /// <summary>
        /// Seconds left in SPRINT_WAIT_STOP before a normal run takes over.
        /// </summary>
        private float sprintSlowDownTimer;

        public RunForCoverAction()
        {
            
        }

        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_RUN_FOR_COVER;
        }

        public override bool CanFireRifle()
        {
            if (!isSprinting)
            {
                return true;
            }

            // While sprinting, firing is allowed only once braking is over, that is in SPRINT_WALK
            // and SPRINT_ROTATE.
            return currentSprintState != SprintState.SPRINT_RUN &&
                   currentSprintState != SprintState.SPRINT_WAIT_STOP;
        }

        public override void Start(ActionType previousActionType)
        {
            // Unity's float Random.Range includes both ends, so with <= a ProbabilityToSprint of 1
            // always sprints.
            if (UnityEngine.Random.Range(0.0f, 1.0f) <= SoldierController.ProbabilityToSprint)
            {
                SoldierController.MovementControllerComponent.SprintToPosition(SoldierController.OwnedCover.transform.position, 0.25f);
                isSprinting = true;
                currentSprintState = SprintState.SPRINT_RUN;
            }
            else
            {
                isSprinting = false;
                SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
                SoldierController.MovementControllerComponent.RunToPosition(SoldierController.OwnedCover.transform.position, 0.25f);
            }
        }

       /// <summary>
       /// Clears the sprint flags only when the sprint path was taken. The cover-arrival flag, aim
       /// layer and movement type are reset on every exit.
       /// </summary>
       public override void Stop()
        {
            if (isSprinting)
            {
                isSprinting = false;
                SoldierController.MovementControllerComponent.StopNavigation();
                SoldierController.AnimatorComponent.SetBool("Sprint", false);
                SoldierController.IsSprinting = false;
            }

            SoldierController.ArrivingAtCover = false;
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
        }

        public override void Update()
        {
            if (isSprinting)
            {
                if (currentSprintState == SprintState.SPRINT_RUN)
                {
                    // Within 5 units of the cover the sprint is cut: the animator flag is cleared,
                    // navigation stops, and a 0.35 s wait lets the soldier slow down before the
                    // normal run resumes.
                    float distance = Vector3.Distance(SoldierController.transform.position,
                        SoldierController.OwnedCover.transform.position);
                    if (distance < 5.0f)
                    {
                        SoldierController.AnimatorComponent.SetBool("Sprint", false);
                        SoldierController.MovementControllerComponent.StopNavigation();
                        sprintSlowDownTimer = 0.35f;
                        currentSprintState = SprintState.SPRINT_WAIT_STOP;
                    }
                }
                else if (currentSprintState == SprintState.SPRINT_WAIT_STOP)
                {
                    // Counts down frame time; at 60 fps, for example, about 21 frames pass before
                    // the timer reaches zero.
                    sprintSlowDownTimer -= Time.deltaTime;
                    if (sprintSlowDownTimer <= 0.0f)
                    {
                        SoldierController.IsSprinting = false;
                        SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                        SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
                        // Navigation was stopped when braking began, so the rest of the distance
                        // needs a new run order.
                        SoldierController.MovementControllerComponent.RunToPosition(SoldierController.OwnedCover.transform.position, 0.25f);
                        currentSprintState = SprintState.SPRINT_WALK;
                    }
                }
                else if (currentSprintState == SprintState.SPRINT_WALK)
                {
                    if (SoldierController.OwnedCover.ContainsPoint(SoldierController.transform.position))
                    {
                        // Arrival is tested against the cover's own area rather than a distance,
                        // and only then does the soldier turn to face the danger.
                        SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
                        currentSprintState = SprintState.SPRINT_ROTATE;
                    }
                }
            }
        }

        public override void HandleStateTransition()
        {
            // While sprinting, every phase before ROTATE blocks the hand-over, so the cover check
            // below cannot fire mid-approach.
            if (isSprinting &&
                (currentSprintState == SprintState.SPRINT_RUN ||
                currentSprintState == SprintState.SPRINT_WAIT_STOP ||
                currentSprintState == SprintState.SPRINT_WALK))
            {
                return;
            }

            // On the run path, or once ROTATE is reached, the action changes as soon as the
            // soldier stands inside the cover. Crouching wins over prone if a cover sets both
            // flags.
            if (SoldierController.OwnedCover.ContainsPoint(SoldierController.transform.position))
            {
                if (SoldierController.OwnedCover.CrouchInCover)
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_IN_COVER_FIRE_CROUCHING);
                }
                else if (SoldierController.OwnedCover.ProneInCover)
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_IN_COVER_FIRE_PRONING);
                }
                else
                {
                    SoldierController.StartAction(ActionType.COMBAT_PLAYER_IN_COVER);
                }
            }
        }
    }
}
