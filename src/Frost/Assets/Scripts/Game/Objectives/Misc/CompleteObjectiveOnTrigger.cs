/*
 * Calls ObjectiveSystem.CompleteObjective for objectiveId when a GameObject in
 * evaluationObjectList enters this trigger. ONE_IN_LIST is the only mode, and the call repeats on
 * each qualifying entry.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.misc;

namespace tactical.objectivesystem.misc
{
    public class CompleteObjectiveOnTrigger : MonoBehaviour
    {
        public enum CompleteType
        {
            ONE_IN_LIST = 0
        }

        [SerializeField] CompleteType completeType;
        [SerializeField] List<GameObject> evaluationObjectList;

        [SerializeField] int objectiveId = -1;

        void OnTriggerEnter(Collider col)
        {
            if (completeType == CompleteType.ONE_IN_LIST)
            {
                foreach (GameObject evaluationObject in evaluationObjectList)
                {
                    // The loop does not stop at a match, so an object listed twice triggers two
                    // calls per entry.
                    if (evaluationObject == col.gameObject)
                    {
                        ObjectiveSystem.CompleteObjective(objectiveId);
                    }
                }
            }
        }
    }
}
