/*
 * Moves the soldier to its owned cover and then hands over to an in-cover action chosen from the
 * cover's stance flags. Start rolls against ProbabilityToSprint to choose between a staged sprint
 * and a plain run. On the sprint path, Update steps a small state machine from sprinting, through
 * a short stop, to a normal run and finally a turn toward DangerPosition. HandleStateTransition
 * holds the action until that sequence reaches its turn, and CanFireRifle blocks the rifle only
 * during the sprint's fast phases. Stop clears the sprint flags and resets the aim layer and
 * movement type.
 */
using tactical.gamemode.sniper;
using UnityEngine;


namespace tactical.characters.soldier2.actions.combat
{
    public class RunForCoverAction : BaseAction
    {
        /// <summary>
        /// Stages of the sprint path, advanced by Update in declaration order; nothing in this
        /// class moves out of SPRINT_ROTATE.
        /// </summary>
        private enum SprintState
        {
            SPRINT_RUN = 0,
            SPRINT_WAIT_STOP,
            SPRINT_WALK,
            SPRINT_ROTATE
        }

        [System.Serializable]
        public class RunForCoverProperties
        {

        }

        public RunForCoverProperties Properties;

        /// <summary>
        /// Only meaningful while isSprinting is true; the plain-run branch of Start does not reset
        /// it, and every reader checks isSprinting first.
        /// </summary>
        private SprintState currentSprintState = SprintState.SPRINT_RUN;
        /// <summary>
        /// Set by Start for the sprint path and cleared only in Stop, so it stays true after the
        /// sprint sequence has switched back to a normal run.
        /// </summary>
        private bool isSprinting = false;
        /// <summary>
        /// Seconds left in SPRINT_WAIT_STOP, counted down by Time.deltaTime.
        /// </summary>
        private float sprintSlowDownTimer = 0.0f;

        public RunForCoverAction() : base()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.COMBAT_RUN_FOR_COVER;
        }

        public override bool CanFireRifle()
        {
            // A plain run never restricts firing.
            if (!isSprinting)
            {
                return true;
            }

            if ((currentSprintState == SprintState.SPRINT_RUN) ||
                (currentSprintState == SprintState.SPRINT_WAIT_STOP))
            {
                return false;
            }

            return true;
        }

        public override void Start(ActionType previousActionType)
        {
            // Unity's float Random.Range includes both ends, so a ProbabilityToSprint of 1 always
            // sprints, and with 0.3 roughly three rolls in ten take the sprint path.
            if (Random.Range(0.0f, 1.0f) <= SoldierController.ProbabilityToSprint)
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

        public override void Stop()
        {
            // The sprint may still be active if the action is stopped before SPRINT_WAIT_STOP
            // ends, so navigation and both sprint flags are cleared here as well.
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
                    // This is straight-line distance rather than path length, so the sprint is cut
                    // once the soldier is within 5 units of the cover's transform position.
                    float distanceToSecondCover = Vector3.Distance(SoldierController.transform.position, SoldierController.OwnedCover.transform.position);
                    if (distanceToSecondCover < 5.0f)
                    {
                        SoldierController.AnimatorComponent.SetBool("Sprint", false);
                        SoldierController.MovementControllerComponent.StopNavigation();
                        // Gives the animation 0.35 seconds to leave the sprint before movement
                        // resumes; at 60 frames per second that is about 21 Update calls.
                        sprintSlowDownTimer = 0.35f;

                        currentSprintState = SprintState.SPRINT_WAIT_STOP;
                    }
                }
                else if (currentSprintState == SprintState.SPRINT_WAIT_STOP)
                {
                    sprintSlowDownTimer -= Time.deltaTime;
                    if (sprintSlowDownTimer <= 0)
                    {
                        SoldierController.IsSprinting = false;

                        SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
                        SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
                        // Resumes the approach with the same movement type and the same 0.25
                        // argument as the plain-run branch of Start, so both paths finish the same
                        // way.
                        SoldierController.MovementControllerComponent.RunToPosition(SoldierController.OwnedCover.transform.position, 0.25f);

                        currentSprintState = SprintState.SPRINT_WALK;
                    }
                }
                else if (currentSprintState == SprintState.SPRINT_WALK)
                {
                    // Arrival is tested against the cover's area rather than a distance, so the
                    // turn begins as soon as the soldier is inside it.
                    if (SoldierController.OwnedCover.ContainsPoint(SoldierController.transform.position))
                    {
                        SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(SoldierController.DangerPosition);
                        currentSprintState = SprintState.SPRINT_ROTATE;
                    }
                }
            }
        }

        public override void HandleStateTransition()
        {
            if (isSprinting)
            {
                // While sprinting, the hand-over waits until the sequence reaches SPRINT_ROTATE,
                // so the turn toward DangerPosition has been issued before an in-cover action
                // starts.
                if ((currentSprintState == SprintState.SPRINT_RUN) ||
                    (currentSprintState == SprintState.SPRINT_WAIT_STOP) ||
                    (currentSprintState == SprintState.SPRINT_WALK))
                {
                    return;
                }
            }


            // The plain-run path reaches this check on every call. CrouchInCover is tested before
            // ProneInCover, so a cover with both flags set yields the crouching action.
            if (SoldierController.OwnedCover.ContainsPoint(SoldierController.transform.position))
            {
                if (SoldierController.OwnedCover.CrouchInCover)
                {
                    SoldierController.StartAction(ActionType.COMBAT_IN_COVER_FIRE_CROUCHING);
                }
                else if (SoldierController.OwnedCover.ProneInCover)
                {
                    SoldierController.StartAction(ActionType.COMBAT_IN_COVER_FIRE_PRONING);
                }
                else
                {
                    SoldierController.StartAction(ActionType.COMBAT_IN_COVER);
                }

                return;
            }
        }
    }
}
