/*
 * Completion set only from outside, through the inspector or IsCompleted. The check returns the
 * stored flag.
 */
using UnityEngine;

namespace tactical.objectivesystem.completion
{
    public class ManualObjectiveCompletion : BaseObjectiveCompletion
    {
        [SerializeField] bool isCompleted;

        public bool IsCompleted
        {
            set { isCompleted = value; }
            get { return isCompleted; }
        }

        public override bool ObjectiveIsCompleted()
        {
            return (isCompleted);
        }
    }
}
