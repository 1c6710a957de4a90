/*
 * Abstract base for components that decide when an objective fails. It keeps a failure
 * description, replaced in Start by the localized text. On failure it enables every transform in
 * activationArray.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace tactical.objectivesystem.failure
{
    public abstract class BaseObjectiveFailure : MonoBehaviour
    {
        [SerializeField] string failureDescription = "Failure reason";
        [SerializeField] Transform[] activationArray;

        public string FailureDescription
        {
            get { return failureDescription;}
        }

        public abstract bool ObjectiveIsFailed();

        public virtual void OnObjectiveActivated()
        {
        }

        public virtual void OnObjectiveCompleted()
        {
        }
        
        void Start()
        {
            // The key is the first four characters of the scene name, then the GameObject name, an
            // underscore and the full type name. Example: scene Level01, object Guard gives "Leve"
            // + "Guard_" + type. SaveObjectiveTags writes rows with the same key.
            string text_id = SceneManager.GetActiveScene().name.Substring(0,4)+name+"_"+this.GetType();
            // Overwrites the inspector text, so the localized value is what FailureDescription
            // returns after Start.
            failureDescription = SmartLocalization.LanguageManager.Instance.GetTextValue(text_id);
        }

        public virtual void OnObjectiveFailed()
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
    }
}
