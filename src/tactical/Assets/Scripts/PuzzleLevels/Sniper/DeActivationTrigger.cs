/*
 * Deactivates a set of objects after per-object delays once the chosen collider enters this
 * trigger, or any collider when none is set. Start fills missing delays with zeros and builds
 * isActivated, which marks objects already switched off. Update counts each delay down and hides
 * its object when it reaches zero.
 */
using UnityEngine;

public class DeActivationTrigger : MonoBehaviour {

    [SerializeField]
    GameObject[] objectsToDeActivate;

    [SerializeField]
    float[] timersForTheObjects;

    [SerializeField]
    Collider colliderToThatTriggers;

    bool[] isActivated;
    bool isTriggered;

    // Use this for initialization
    void Start () {
        if (timersForTheObjects == null || timersForTheObjects.Length == 0)
        {
            timersForTheObjects = new float[objectsToDeActivate.Length];
            for (int i = 0; i < timersForTheObjects.Length; i++)
            {
                timersForTheObjects[i] = 0.0f;
            }
        }

        isActivated = new bool[objectsToDeActivate.Length];
        for (int i = 0; i < isActivated.Length; i++)
        {
            isActivated[i] = false;
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
        if (isTriggered)
        {
            for (int i = 0; i < objectsToDeActivate.Length; i++)
            {
                if (!isActivated[i])
                {
                    // Delays are counted down in place, so the stored values are used up. For
                    // example, 0.5 reaches zero or below after half a second of triggered frames.
                    timersForTheObjects[i] -= Time.deltaTime;

                    if(timersForTheObjects[i] <= 0)
                    {
                        objectsToDeActivate[i].SetActive(false);
                        isActivated[i] = true;
                    }
                }
            }
        }
	}

    void OnTriggerEnter(Collider coll)
    {
        // Comparing Collider references means only that exact collider counts, not other colliders
        // on the same object.
        if (colliderToThatTriggers == null || colliderToThatTriggers == coll)
        {
            isTriggered = true;
        }
    }
}
