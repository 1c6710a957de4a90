/*
 * Completes once enough listed GameObjects have entered this object's trigger, or
 * externalTrigger's trigger routed here. Start sizes the per-object flags, attaches a
 * RoutePhysicsEvent that forwards to OnRoutedTriggerEnter, and clamps the target when repeats are
 * off. OnTriggerEnter maintains numObjectsCompleted, and ObjectiveIsCompleted only compares it
 * with the target. stateJustChanged is a one-shot flag that StateChanged reads and clears.
 */
using UnityEngine;
using tactical.misc;

namespace tactical.objectivesystem.completion
{
    public class TriggerObjectiveCompletion : BaseObjectiveCompletion, PhysicsEventReceiver
    {	
        [SerializeField] int numObjectsToComplete;
        [SerializeField] GameObject[] evaluationObjectArray;
		[Tooltip("True to only count an object first time triggered, false to count on every trigger")]
        [SerializeField] bool allowTriggerRepeats;
		[Tooltip("If set, objective will also handle trigger-events from this instance")]
        [SerializeField] Collider externalTrigger;

        int numObjectsCompleted;
        bool stateJustChanged = true;

        bool[] objectTriggeredArray;

        public int NumObjectsToComplete
        {
            get { return numObjectsToComplete; }
        }

        public int NumObjectsCompleted
        {
            get { return numObjectsCompleted; }
        }

        public override bool StateChanged()
        {
            if (stateJustChanged)
            {
                stateJustChanged = false;
                return true;
            }

            return false;
        }

        void Start()
        {
            // The no-repeat branch of OnTriggerEnter indexes this array, so it must exist before
            // any trigger event.
            objectTriggeredArray = new bool[evaluationObjectArray.Length];

            if (externalTrigger != null)
            {
                // Added at runtime so the external collider's trigger events reach this component
                // through the PhysicsEventReceiver interface.
                RoutePhysicsEvent routingComponent = externalTrigger.gameObject.AddComponent<RoutePhysicsEvent>();
                routingComponent.Receiver = this;
            }

            // With repeats allowed, the target stays unclamped because one object can count many
            // times. Example: a target of 5 with 2 objects stays 5 and needs five qualifying
            // entries.
            if (!allowTriggerRepeats)
                numObjectsToComplete = Mathf.Clamp(numObjectsToComplete, 1, evaluationObjectArray.Length);
        }

        public override bool ObjectiveIsCompleted()
        {
            // An empty list or a non-positive target counts as complete.
            if (evaluationObjectArray.Length == 0 || numObjectsToComplete <= 0)
            {
                return true;
            }

            // Sets the flag on every check once done, so StateChanged keeps returning true while
            // complete.
            if (numObjectsCompleted >= numObjectsToComplete)
            {
                stateJustChanged = true;
                return true;
            }

            return false;
        }

        public void OnRoutedTriggerEnter(Collider col)
        {
            OnTriggerEnter(col);
        }

        void OnTriggerEnter(Collider col)
        {
            // Each entry by a listed object adds one, including repeat entries by the same object.
            if (allowTriggerRepeats)
            {
                // allow counter to be increased each time the objects are triggered
                for (int i = 0; i < evaluationObjectArray.Length; i++)
                {
                    if (col.gameObject == evaluationObjectArray[i])
                    {
                        stateJustChanged = true;
                        numObjectsCompleted++;
                        break;
                    }
                }
            }
            else
            {
                // only allow each object to counter once
                for (int i = 0; i < evaluationObjectArray.Length; i++)
                {
                    if (col.gameObject == evaluationObjectArray[i])
                    {
                        objectTriggeredArray[i] = true;
                        break;
                    }
                }

                // Recounts the flags instead of incrementing, so a second entry by an already
                // flagged object leaves the count and the change flag untouched.
                int lastNumObjectsCompleted = numObjectsCompleted;
                numObjectsCompleted = 0;
                for (int i = 0; i < objectTriggeredArray.Length; i++)
                {
                    if (objectTriggeredArray[i])
                    {
                        numObjectsCompleted++;
                    }
                }

                if (lastNumObjectsCompleted != numObjectsCompleted)
                {
                    stateJustChanged = true;
                }
            }
        }
    }
}
