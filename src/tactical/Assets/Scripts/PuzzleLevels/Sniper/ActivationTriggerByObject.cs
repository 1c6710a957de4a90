/*
 * Gives the same timed reveal as ActivationTrigger, but it is set off when one of the listed
 * GameObjects enters the trigger rather than by tag. Start hides the targets, OnTriggerEnter
 * starts the timer, and Update shows each target once the timer reaches its delay.
 */
using UnityEngine;

public class ActivationTriggerByObject : MonoBehaviour
{
    [SerializeField]
    ActivationObject[] objectsToActivate;
    [SerializeField]
    GameObject[] objectsThatActivates;

    bool activate = false;
    float activationTimer;
    int currentIndex = 0;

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
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (activate)
        {
            activationTimer += Time.deltaTime;

            // Entries shown on earlier frames also count here, so self-destruction needs every
            // entry to activate in one frame.
            int counter = 0;

            for (int i = 0; i < objectsToActivate.Length; i++)
            {
                if (objectsToActivate[i] != null && objectsToActivate[i].gameObject != null && !objectsToActivate[i].hasBeenActivated && activationTimer >= objectsToActivate[i].delayInSec)
                {
                    objectsToActivate[i].hasBeenActivated = true;
                    objectsToActivate[i].gameObject.SetActive(true);
                }
                else
                {
                    counter++;
                }
            }

            if (counter == 0)
            {
                Destroy(this.gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        for (int i = 0; i < objectsThatActivates.Length; i++)
        {
            // This compares the collider's own GameObject, so a child collider of a listed object
            // does not set it off.
            if (coll.gameObject == objectsThatActivates[i])
            {
                activate = true;
            }
        }
    }
}
