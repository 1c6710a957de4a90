/*
 * Turns on a list of GameObjects after the same object's Observer is notified, each at its own
 * delay. Start can hide the objects, fills in zero delays when none are given, and builds a
 * parallel list of activated flags. Update gates ActivateStuff on the trigger count. ActivateStuff
 * advances a shared timer on notified frames and enables each object whose delay has passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateOnNotified : MonoBehaviour {

    private Observer observer;
    public bool waitForCount;
    public int ExpectedTriggerCount;
    public bool deacivateObjectsOnStart;
    public List<GameObject> ListOfObjectsToActivate;
    /// <summary>
    /// Delays in seconds, matched to ListOfObjectsToActivate by index.
    /// </summary>
    public List<float> ListOfTimerToTheObjects;
    float timer;
    /// <summary>
    /// Parallel to ListOfObjectsToActivate. Once an entry's flag is set, that object is not
    /// re-enabled even if something else turns it off later.
    /// </summary>
    List<ObjectAndActivatedBool> listOfObjectsAndTheirBools = new List<ObjectAndActivatedBool>();
    private bool triggered;

    public class ObjectAndActivatedBool
    {
        public GameObject gObject;
        public bool activated;
    }

    // Use this for initialization
    void Start ()
    {
        if (this.gameObject.GetComponent<Observer>() != null)
        {
            observer = this.gameObject.GetComponent<Observer>();
        }

        if (deacivateObjectsOnStart && ListOfObjectsToActivate.Count > 0)
        {
            for (int i = 0; i < ListOfObjectsToActivate.Count; i++)
            {
                ListOfObjectsToActivate[i].SetActive(false);
            }
        }

        // Zeros are added only when the list is empty, which makes every object appear on the
        // first notified frame.
        if(ListOfTimerToTheObjects.Count == 0)
        {
            for (int i = 0; i < ListOfObjectsToActivate.Count; i++)
            {
                ListOfTimerToTheObjects.Add(0.0f);
            }
        }

        for (int i = 0; i < ListOfObjectsToActivate.Count; i++)
        {
            ObjectAndActivatedBool newObjectAndActivatedBool = new ObjectAndActivatedBool();
            newObjectAndActivatedBool.gObject = ListOfObjectsToActivate[i];
            listOfObjectsAndTheirBools.Add(newObjectAndActivatedBool);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (waitForCount)
        {
            // Uses >= so that objects keep activating after the count passes ExpectedTriggerCount.
            if (observer.triggerCount >= ExpectedTriggerCount)
            {
               
                ActivateStuff();
            }
        }
        else
        {
            ActivateStuff();
        }
    }

    private void ActivateStuff()
    {
        if (observer.notified)
        {
            // timer advances only on frames where observer.notified is true. For example, delays 0
            // and 1.5 show the first object at once and the second after 1.5 seconds of notified
            // frames.
            timer += Time.deltaTime;

            if (ListOfObjectsToActivate.Count > 0)
            {
                for (int i = 0; i < ListOfObjectsToActivate.Count; i++)
                {
                    if (timer >= ListOfTimerToTheObjects[i] && ListOfObjectsToActivate[i] != null && !ListOfObjectsToActivate[i].activeSelf && !listOfObjectsAndTheirBools[i].activated)
                    {
                        ListOfObjectsToActivate[i].SetActive(true);
                        listOfObjectsAndTheirBools[i].activated = true;
                    }

                }
            }
            triggered = true;
          
        }
    }
}
