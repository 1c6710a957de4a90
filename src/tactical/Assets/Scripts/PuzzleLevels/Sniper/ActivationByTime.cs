/*
 * Hides a list of objects at Start and reveals them on timers. With stackTime, the
 * ActivationMachine coroutine handles them in order, and each delay counts from the previous
 * reveal. Otherwise one StackActivationMachine coroutine per entry counts every delay from Start.
 * ActivationObjects pairs an object with its delay and a flag recording that it was shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ActivationObjects
{
    public GameObject gameObject;
    public float delayInSec;

    [HideInInspector]
    public bool hasBeenActivated;
}

public class ActivationByTime : MonoBehaviour
{
    [SerializeField]
    ActivationObjects[] objectsToActivate;

    bool activate = false;
    float activationTimer;
    int currentIndex = 0;

    /// <summary>
    /// For example, with delays 1, 2 and 3, stacked timing shows the objects at 1, 3 and 6 seconds
    /// and unstacked timing at 1, 2 and 3.
    /// </summary>
    public bool stackTime = true;

    // Use this for initialization
    void Start()
    {
        if (objectsToActivate.Length > 0)
        {
            for (int i = 0; i < objectsToActivate.Length; i++)
            {
                if (objectsToActivate[i] != null && objectsToActivate[i].gameObject != null)
                {
                    objectsToActivate[i].gameObject.SetActive(false);
                }
            }

            if (stackTime)
            {
                StartCoroutine("ActivationMachine");
            }
            else
            {
                for (int i = 0; i < objectsToActivate.Length; i++)
                {
                    if (objectsToActivate[i] != null)
                    {
                        StartCoroutine("StackActivationMachine", i);                        
                    }
                    currentIndex++;
                }
                
            }

        }
    }

    IEnumerator ActivationMachine()
    {
        // A null entry ends the chain, so entries after it are not shown in stacked mode.
        if (currentIndex < objectsToActivate.Length && objectsToActivate[currentIndex] != null)
        {
            yield return new WaitForSeconds(objectsToActivate[currentIndex].delayInSec);
            objectsToActivate[currentIndex].hasBeenActivated = true;
            objectsToActivate[currentIndex].gameObject.SetActive(true);

            currentIndex++;
            // Each step starts a fresh coroutine for the next index instead of looping, using the
            // name-based StartCoroutine.
            StartCoroutine("ActivationMachine");

        }
    }

    IEnumerator StackActivationMachine(int i)
    {
        yield return new WaitForSeconds(objectsToActivate[i].delayInSec);
        objectsToActivate[i].hasBeenActivated = true;
        objectsToActivate[i].gameObject.SetActive(true);
    }
}
