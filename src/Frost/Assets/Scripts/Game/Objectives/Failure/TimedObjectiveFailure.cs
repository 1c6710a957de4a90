/*
 * Fails once duration seconds of frame time pass after OnObjectiveActivated reloads the timer.
 * Before that call, the timer starts at 1 and counts down on every check.
 */
using UnityEngine;

namespace tactical.objectivesystem.failure
{
    public class TimedObjectiveFailure : BaseObjectiveFailure
    {
        [SerializeField] float duration = 1.0f;

        float timeLeftToFailure = 1.0f;

        public override void OnObjectiveActivated()
        {
            timeLeftToFailure = duration;
        }

        public override bool ObjectiveIsFailed()
        {
            timeLeftToFailure -= Time.deltaTime;
            return timeLeftToFailure < 0.0f;
        }
    }
}
