/*
 * Disables a list of GameObjects after an Observer component on the same object reports it has
 * been notified, each object after its own delay. Start finds the Observer and fills an empty
 * delay list with zeros. Update, optionally gated on the Observer's trigger count, advances one
 * shared timer while notified and turns off each listed object whose delay has passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeactivateOnNotified : MonoBehaviour
{
    private Observer observer;
    public bool waitForCount;
    public int ExpectedTriggerCount;

    public List<GameObject> ListOfObjectsToDeactivate;
    /// <summary>
    /// Delays in seconds, matched to ListOfObjectsToDeactivate by index.
    /// </summary>
    public List<float> ListOfTimerToTheObjects;

    private bool triggered;
    /// <summary>
    /// Accumulates only on frames where observer.notified is true, and is never reset.
    /// </summary>
    float timer = 0.0f;

    // Use this for initialization
    private void Start()
    {
        if (gameObject.GetComponent<Observer>() != null)
        {
            observer = gameObject.GetComponent<Observer>();
        }
        // One zero delay per object makes every object turn off on the first notified frame.
        if (ListOfTimerToTheObjects.Count == 0)
        {
            for (int i = 0; i < ListOfObjectsToDeactivate.Count; ++i)
            {
                ListOfTimerToTheObjects.Add(0);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (waitForCount)
        {
            // With ExpectedTriggerCount 3, nothing happens until the Observer has counted three
            // triggers.
            if (observer.triggerCount >= ExpectedTriggerCount)
                DeactivateStuff();
        }
        else DeactivateStuff();
    }

    private void DeactivateStuff()
    {
        if (observer.notified)
        {
            timer += Time.deltaTime;

            if (ListOfObjectsToDeactivate != null)
            {
                if (ListOfObjectsToDeactivate.Count > 0)
                {
                    for (int i = 0; i < ListOfObjectsToDeactivate.Count; ++i)
                    {
                        if (timer >= ListOfTimerToTheObjects[i] && ListOfObjectsToDeactivate[i] != null)
                        {
                            // Checking activeSelf skips calling SetActive(false) again on every
                            // later frame.
                            if (ListOfObjectsToDeactivate[i].activeSelf)
                            {
                                ListOfObjectsToDeactivate[i].SetActive(false);
                            }
                        }
                    }
                }
            }

            triggered = true;
        }
    }
}
