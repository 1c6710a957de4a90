/*
 * Failure set only from outside, through the inspector or IsFailed. The check returns the stored
 * flag.
 */
using UnityEngine;

namespace tactical.objectivesystem.failure
{
    public class ManualObjectiveFailure : BaseObjectiveFailure
    {
        [SerializeField] bool isFailed;

        public bool IsFailed
        {
            set { isFailed = value; }
            get { return isFailed; }
        }

        public override bool ObjectiveIsFailed()
        {
            return (isFailed);
        }
    }
}
