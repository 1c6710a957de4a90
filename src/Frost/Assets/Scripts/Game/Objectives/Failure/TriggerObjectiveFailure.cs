/*
 * Fails once numObjectsToComplete distinct GameObjects tagged trackedObjectTag have entered this
 * trigger. The list makes each object count once however often it re-enters. A target of 0 fails
 * immediately.
 */
using UnityEngine;
using System.Collections.Generic;

namespace tactical.objectivesystem.failure
{
    public class TriggerObjectiveFailure : BaseObjectiveFailure
    {
        [SerializeField] int numObjectsToComplete;
        [SerializeField] string trackedObjectTag = "Untagged";

        List<GameObject> triggeredObjectsList = new List<GameObject>();
        int numObjectsTriggered;

        public override bool ObjectiveIsFailed()
        {
            return numObjectsTriggered >= numObjectsToComplete;
        }

        void OnTriggerEnter(Collider col)
        {
            if (!col.CompareTag(trackedObjectTag))
            {
                return;
            }

            // A repeat entry by an object already counted is ignored.
            if (triggeredObjectsList.Contains(col.gameObject))
            {
                return;
            }

            triggeredObjectsList.Add(col.gameObject);
            numObjectsTriggered++;
        }
    }
}
