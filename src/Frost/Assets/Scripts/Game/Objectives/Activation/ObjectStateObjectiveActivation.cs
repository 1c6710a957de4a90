/*
 * Activates an objective after a delay once every GameObject in evaluationObjectArray is in the
 * chosen state: all active for OBJECT_ACTIVE, all inactive for OBJECT_DEACTIVE.
 * ObjectiveIsActivated latches the first time ConditionFired passes. It then counts
 * activationTimeLeft down by frame delta time and returns true at zero. After the latch, objects
 * changing state no longer matter.
 */
using UnityEngine;

namespace tactical.objectivesystem.activation
{
    public class ObjectStateObjectiveActivation : BaseObjectiveActivation
    {
        enum ObjectActivationType
        {
            OBJECT_ACTIVE = 0,
            OBJECT_DEACTIVE
        }

        [SerializeField] ObjectActivationType activationType = ObjectActivationType.OBJECT_DEACTIVE;
        [SerializeField] GameObject[] evaluationObjectArray;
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
            // An empty array counts as met, so activation then depends only on the delay.
            if (evaluationObjectArray.Length == 0)
            {
                return true;
            }

            foreach (GameObject evaluationObject in evaluationObjectArray)
            {
                if (activationType == ObjectActivationType.OBJECT_ACTIVE)
                {
                    // activeSelf reads the object's own flag and ignores whether a parent is
                    // inactive.
                    if (!evaluationObject.activeSelf)
                    {
                        return false;
                    }

                }
                else
                {
                    if (evaluationObject.activeSelf)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
