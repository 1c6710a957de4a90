/*
 * Activates an objective a set delay after the objective named by objectiveId reports completed
 * through ObjectiveSystem. The first call that sees completion latches conditionFired and loads
 * the countdown. Later calls subtract the frame's delta time and return true once it reaches zero.
 */
using UnityEngine;

namespace tactical.objectivesystem.activation
{
    public class CompletedObjectiveActivation : BaseObjectiveActivation
    {
        [SerializeField] int objectiveId = -1;
        [SerializeField] protected float activationDelay;

        protected bool conditionFired;
        protected float activationTimeLeft;

        public override bool ObjectiveIsActivated()
        {
            if (!conditionFired)
            {
                if (ConditionFired())
                {
                    activationTimeLeft = activationDelay;
                    conditionFired = true;
                }
            }
            else
            {
                // Example: with a delay of 2 at 60 fps, true comes about 120 calls after the
                // latch.
                activationTimeLeft -= Time.deltaTime;
                if (activationTimeLeft <= 0.0f)
                {
                    return true;
                }
            }
            return false;
        }

        bool ConditionFired()
        {
            return ObjectiveSystem.ObjectiveIsCompleted(objectiveId);
        }
    }
}
