/*
 * Activation set only from outside, through the inspector or IsActivated. The check just returns
 * the stored flag.
 */
using UnityEngine;

namespace tactical.objectivesystem.activation
{
    public class ManualObjectiveActivation : BaseObjectiveActivation
    {
        [SerializeField] bool isActivated;

        public bool IsActivated
        {
            set { isActivated = value; }
            get { return isActivated; }
        }

        public override bool ObjectiveIsActivated()
        {
            return (isActivated);
        }
    }
}
