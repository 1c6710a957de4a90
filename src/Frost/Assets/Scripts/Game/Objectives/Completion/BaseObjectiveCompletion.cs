/*
 * Abstract base for components that decide when an objective is complete. In Awake it caches the
 * BaseObjective on the same GameObject for subclasses. On completion it enables every transform in
 * activationArray.
 */
using UnityEngine;

namespace tactical.objectivesystem.completion
{
    public abstract class BaseObjectiveCompletion : MonoBehaviour
    {
        [SerializeField] Transform[] activationArray;

        protected BaseObjective objective;

        void Awake()
        {
            objective = GetComponent<BaseObjective>();
        }

        public abstract bool ObjectiveIsCompleted();

        public virtual void OnObjectiveActivated()
        {
        }

        public virtual void OnObjectiveCompleted()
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

        public virtual void OnObjectiveFailed()
        {
        }

        /// <summary>
        /// Subclasses override this to report a one-shot change flag; the base always returns
        /// false.
        /// </summary>
        public virtual bool StateChanged()
        {
            return false;
        }
    }
}
