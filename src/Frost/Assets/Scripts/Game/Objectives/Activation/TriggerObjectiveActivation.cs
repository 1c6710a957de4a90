/*
 * Activates an objective a delay after a collider enters this object's trigger. OnTriggerEnter
 * only sets isTriggered. The next ObjectiveIsActivated call latches and loads the countdown, and
 * later calls count it down by frame delta time.
 */
using UnityEngine;

namespace tactical.objectivesystem.activation
{
    public class TriggerObjectiveActivation : BaseObjectiveActivation
    {
        [SerializeField] GameObject evaluationObject;
        [SerializeField] protected float activationDelay;

        protected bool conditionFired;
        protected float activationTimeLeft;
        bool isTriggered;

        public override bool ObjectiveIsActivated()
        {
            if (!conditionFired)
            {
                if (isTriggered)
                {
                    activationTimeLeft = activationDelay;
                    conditionFired = true;
                }
            }
            else
            {
                activationTimeLeft -= Time.deltaTime;
                if (activationTimeLeft <= 0.0f)
                {
                    return true;
                }
            }
            return false;
        }

        void OnTriggerEnter(Collider col)
        {
            // With no evaluationObject assigned, any entering collider counts; otherwise only that
            // exact GameObject does.
            if (evaluationObject != null)
            {
                if (col.gameObject == evaluationObject)
                {
                    isTriggered = true;
                }
            }
            else
            {
                isTriggered = true;
            }
        }
    }
}
