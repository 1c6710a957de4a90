/*
 * Completes once duration seconds of frame time pass after OnObjectiveActivated reloads the timer.
 * Before that call, the timer starts at 1 and counts down on every check.
 */
using UnityEngine;

namespace tactical.objectivesystem.completion
{
    public class TimedObjectiveCompletion : BaseObjectiveCompletion
    {
        [SerializeField] float duration = 1.0f;

        float timeLeftToCompletion = 1.0f;

        public override void OnObjectiveActivated()
        {
            timeLeftToCompletion = duration;
        }

        public override bool ObjectiveIsCompleted()
        {
            timeLeftToCompletion -= Time.deltaTime;
            return timeLeftToCompletion < 0.0f;
        }
    }
}
