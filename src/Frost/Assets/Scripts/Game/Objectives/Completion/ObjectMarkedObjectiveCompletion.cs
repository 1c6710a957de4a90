/*
 * Completes when every Marker in evaluationMarkerList reports IsActive. Each check recounts the
 * active markers into numObjectsCompleted, so the counters show progress.
 */
using UnityEngine;
using tactical.markersystem;

namespace tactical.objectivesystem.completion
{
    public class ObjectMarkedObjectiveCompletion : BaseObjectiveCompletion
    {
        [SerializeField] Marker[] evaluationMarkerList;

        int numObjectsCompleted;

        public int NumObjectsToComplete
        {
            get { return evaluationMarkerList.Length; }
        }

        public int NumObjectsCompleted
        {
            get { return numObjectsCompleted; }
        }

        public override bool ObjectiveIsCompleted()
        {
            numObjectsCompleted = 0;
            for (int i = 0; i < evaluationMarkerList.Length; i++)
            {
                if (evaluationMarkerList[i].IsActive == true)
                {
                    numObjectsCompleted++;
                }
            }

            // An empty list gives 0 == 0 and counts as complete.
            return numObjectsCompleted == evaluationMarkerList.Length;
        }
    }
}
