/*
 * Fails when at least numObjectsToComplete of the listed GameObjects are in the chosen state,
 * active or inactive, recounting from zero on every check.
 */
using UnityEngine;

namespace tactical.objectivesystem.failure
{
    public class ObjectStateObjectiveFailure : BaseObjectiveFailure
    {
        enum ObjectFailureType
        {
            OBJECT_ACTIVE = 0,
            OBJECT_DEACTIVE
        }

        [SerializeField] ObjectFailureType failureType = ObjectFailureType.OBJECT_DEACTIVE;
        [SerializeField] GameObject[] evaluationObjectArray;
        [SerializeField] int numObjectsToComplete;

        float numObjectsCompleted;

        public int NumObjectsToComplete
        {
            get { return numObjectsToComplete; }
        }

        public override bool ObjectiveIsFailed()
        {
            // An empty array fails immediately.
            if (evaluationObjectArray.Length == 0)
            {
                return true;
            }

            numObjectsCompleted = 0.0f;
            foreach (GameObject evaluationObject in evaluationObjectArray)
            {
                if (failureType == ObjectFailureType.OBJECT_ACTIVE)
                {
                    if (evaluationObject.activeSelf)
                    {
                        numObjectsCompleted++;
                    }
                }
                else
                {
                    if (!evaluationObject.activeSelf)
                    {
                        numObjectsCompleted++;
                    }
                }

            }

            // Example: with 3 objects, a target of 2 and OBJECT_DEACTIVE, it fails once two are
            // inactive. With the target left at 0, any non-empty list fails on the first check.
            return numObjectsCompleted >= numObjectsToComplete;
        }
    }
}
