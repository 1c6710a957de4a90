/*
 * Deactivates a configured set of objects on timers run by coroutines started in Start. With
 * stackTime, one coroutine chain handles the entries in order, so each delay begins after the
 * previous deactivation and the delays add up; otherwise every entry gets its own coroutine and
 * all delays run from the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DeactivationObjects
{
    public GameObject gameObject;
    public float delayInSec;
    [HideInInspector] public bool hasBeenDeactivated;
}

public class DeactivationByTime : MonoBehaviour
{
    [SerializeField] private DeactivationObjects[] objectsTodeActivate;
    bool deactivate = false;
    float deactivationTimer = 0;
    public bool stackTime = true;

    private int currentIndex = 0;

    // Use this for initialization
    private void Start()
    {
        if (objectsTodeActivate.Length > 0)
        {
            // Delays of 1 s and 2 s deactivate at 1 s and 3 s on this path, but at 1 s and 2 s on
            // the other.
            if (stackTime)
                StartCoroutine("ActivationMachine");
            else
            {
                for (int i = 0; i < objectsTodeActivate.Length; ++i)
                {
                    StartCoroutine("StackActivationMachine", i);
                    currentIndex++;
                }
            }
        }
    }

    private IEnumerator ActivationMachine()
    {
        if (currentIndex < objectsTodeActivate.Length)
        {
            yield return new WaitForSeconds(objectsTodeActivate[currentIndex].delayInSec);
            objectsTodeActivate[currentIndex].hasBeenDeactivated = true;
            objectsTodeActivate[currentIndex].gameObject.SetActive(false);
            currentIndex++;
            // Restarts itself for the next index; the chain ends once currentIndex passes the last
            // entry.
            StartCoroutine("ActivationMachine");
        }
    }

    private IEnumerator StackActivationMachine(int i)
    {
        yield return new WaitForSeconds(objectsTodeActivate[i].delayInSec);
        objectsTodeActivate[i].hasBeenDeactivated = true;
        objectsTodeActivate[i].gameObject.SetActive(false);
    }
}
