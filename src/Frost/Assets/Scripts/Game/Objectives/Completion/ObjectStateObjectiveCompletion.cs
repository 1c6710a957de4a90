/*
 * Completes when at least numObjectsToComplete of the listed GameObjects are in the chosen state,
 * active or inactive. Each check recounts from zero and stops early once the target is met.
 * stateJustChanged is a one-shot flag that StateChanged reads and clears. It starts true, so the
 * first read reports a change, and it is set when the count moves or the target is met.
 */
using UnityEngine;

namespace tactical.objectivesystem.completion
{
    public class ObjectStateObjectiveCompletion : BaseObjectiveCompletion
    {
        enum ObjectCompletionType
        {
            OBJECT_ACTIVE = 0,
            OBJECT_DEACTIVE
        }

        [SerializeField] ObjectCompletionType completionType = ObjectCompletionType.OBJECT_DEACTIVE;
        [SerializeField] int numObjectsToComplete;
        [SerializeField] GameObject[] evaluationObjectArray;

        int numObjectsCompleted;
        bool stateJustChanged = true;

        public int NumObjectsToComplete
        {
            get { return numObjectsToComplete; }
        }

        public int NumObjectsCompleted
        {
            get { return numObjectsCompleted; }
            // Lets other code overwrite the count; a value equal to the target makes the next
            // check return true without recounting.
            set { numObjectsCompleted = value; }
        }

        public override bool StateChanged()
        {
            if (stateJustChanged)
            {
                stateJustChanged = false;
                return true;
            }

            return false;
        }

        public override bool ObjectiveIsCompleted()
        {
            // Clamped on every check. Example with 3 objects: a target of 0 becomes 1, and a
            // target of 5 becomes 3.
            numObjectsToComplete = Mathf.Clamp(numObjectsToComplete, 1, evaluationObjectArray.Length);

            int lastNumObjectsCompleted = numObjectsCompleted;
            // Once the count has equalled the target, later checks return true without recounting,
            // so completion holds even if objects switch back.
            if (evaluationObjectArray.Length == 0 || numObjectsToComplete <= 0 || numObjectsCompleted == numObjectsToComplete)
            {
                return true;
            }

            numObjectsCompleted = 0;
            foreach (GameObject evaluationObject in evaluationObjectArray)
            {
                if (completionType == ObjectCompletionType.OBJECT_ACTIVE)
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

                if (numObjectsCompleted >= numObjectsToComplete)
                {
                    stateJustChanged = true;
                    return true;
                }

            }

            // Only a real change in the count is flagged, so StateChanged stays false between
            // updates.
            if (lastNumObjectsCompleted != numObjectsCompleted)
            {
                stateJustChanged = true;
            }

            return false;
        }
    }
}
