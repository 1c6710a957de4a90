/*
 * Abstract base for components that decide when an objective becomes active. Subclasses answer the
 * activation check, and on activation the base enables every transform listed in activationArray.
 */
using UnityEngine;

namespace tactical.objectivesystem.activation
{
    public abstract class BaseObjectiveActivation : MonoBehaviour
    {
        [SerializeField] Transform[] activationArray;

        /// <summary>
        /// Returns true once the objective's start condition holds.
        /// </summary>
        public abstract bool ObjectiveIsActivated();

        public virtual void OnObjectiveActivated()
        {
            if (activationArray == null)
            {
                return;
            }

            for (int i = 0; i < activationArray.Length; i++)
            {
                activationArray[i].gameObject.SetActive(true);
            }
        }

        public virtual void OnObjectiveCompleted()
        {
        }

        public virtual void OnObjectiveFailed()
        {
        }
    }
}
