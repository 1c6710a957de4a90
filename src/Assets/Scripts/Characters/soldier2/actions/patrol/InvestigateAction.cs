/*
 * Walks a patrolling soldier to InvestigatePosition and, on arrival, gives it a longer idle before
 * patrol resumes. Arrival means being within a squared distance of 10 (about 3.16 units) or the
 * movement controller reporting the destination reached. The wait is passed through the patrol
 * idle action's IdleTimeOverride, which must be set before that action starts so that its Start
 * picks it up.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.patrol
{
    public class InvestigateAction : BaseAction
    {
        [Serializable]
        public class InvestigateProperties
        {
            public float MinInvestigateTime = 3.0f;
            public float MaxInvestigateTime = 6.0f;
        }

        public InvestigateProperties Properties;

        public InvestigateAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.PATROL_INVESTIGATE;
        }

        public override void Start(ActionType previousActionType)
        {
            bool lookToResult = SoldierController.MovementControllerComponent.WalkToPosition(
                SoldierController.InvestigatePosition, 1.0f);
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
        }

        public override void HandleStateTransition()
        {
            bool shouldReturnToPatrolling = false;
            // Squared distance check: 10 corresponds to about 3.16 units, so a point 3 units away
            // (9) counts as reached.
            if ((SoldierController.InvestigatePosition - SoldierController.transform.position).sqrMagnitude < 10f)
            {
                shouldReturnToPatrolling = true;
            }
            else if (SoldierController.MovementControllerComponent.DestinationReached)
            {
                shouldReturnToPatrolling = true;
            }

            if (shouldReturnToPatrolling)
            {
                // Between 3 and 6 s with the defaults, replacing the idle's own random range for
                // this one wait.
                float idleTime = UnityEngine.Random.Range(Properties.MinInvestigateTime, Properties.MaxInvestigateTime);
                SoldierBehaviour.GetAction<IdleAction>(ActionType.PATROL_IDLE).IdleTimeOverride = idleTime;

                // Navigation is stopped before switching, because the soldier may still have a
                // path when the distance check fires before the destination is reached.
                SoldierController.MovementControllerComponent.StopNavigation();
                SoldierController.StartAction(ActionType.PATROL_IDLE);
                return;
            }
        }
    }
}
