/*
 * Sends a defending soldier to the cover it owns, sprinting or running depending on a roll against
 * ProbabilityToSprint. On arrival a second roll against ProbabilityToCrouch picks crouching or
 * standing in-cover behaviour. There is no per-frame work; HandleStateTransition only waits until
 * the soldier is inside the cover's area. OwnedCover must be set before Start, because both
 * branches and the arrival check read it.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.defend
{
    public class RunForCoverAction : BaseAction
    {
        [Serializable]
        public class RunForCoverProperties
        {
            /// <summary>
            /// Chance from 0 to 1 of choosing the crouching in-cover action on arrival; 0.5 splits
            /// the two evenly.
            /// </summary>
            public float ProbabilityToCrouch = 0.5f;
        }

        public RunForCoverProperties Properties;

        public RunForCoverAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.DEFEND_RUN_FOR_COVER;
        }

        public override void Start(ActionType previousActionType)
        {
            if (UnityEngine.Random.Range(0.0f, 1.0f) < SoldierController.ProbabilityToSprint)
            {
                SoldierController.MovementControllerComponent.StopNavigation();
                SoldierController.MovementControllerComponent.SprintToPosition(SoldierController.OwnedCover.transform.position, 2f);
            }
            else
            {
                SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
                SoldierController.MovementControllerComponent.RunToPosition(SoldierController.OwnedCover.transform.position, 1f);
            }
        }

        public override void Stop()
        {
            // Clears the sprint state whichever branch Start took.
            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.AnimatorComponent.SetBool("Sprint", false);
            SoldierController.IsSprinting = false;
        }

        public override void Update()
        {
        }

        public override void HandleStateTransition()
        {
            if (SoldierController.OwnedCover.ContainsPoint(SoldierController.transform.position))
            {
                // Rolled once on arrival; for example, a draw of 0.3 against 0.5 chooses
                // crouching.
                if (UnityEngine.Random.Range(0.0f, 1.0f) < Properties.ProbabilityToCrouch)
                {
                    SoldierController.StartAction(ActionType.DEFEND_IN_COVER_CROUCHING);
                }
                else
                {
                    SoldierController.StartAction(ActionType.DEFEND_IN_COVER);
                }
                return;
            }
        }
    }
}
