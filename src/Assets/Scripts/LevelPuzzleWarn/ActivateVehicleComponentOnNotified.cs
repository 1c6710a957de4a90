/*
 * Toggles this object's Vehicle once, on the first frame the Observer on the same object reports
 * being notified. When waitForCount is set, this happens only while the Observer's trigger count
 * equals ExpectedTriggerCount.
 */
using UnityEngine;
using tactical.objects.vehicles;


public class ActivateVehicleComponentOnNotified : MonoBehaviour
{
    private Observer observer;
    public bool waitForCount;
    public int ExpectedTriggerCount;
    public bool deacivateComponentOnStart;
    /// <summary>
    /// Latches after the first toggle, so later notified frames change nothing.
    /// </summary>
    private bool triggered;
    private Vehicle vehicle;

    // Use this for initialization
    void Start()
    {
        if (this.gameObject.GetComponent<Observer>() != null)
        {
            observer = this.gameObject.GetComponent<Observer>();
        }

        if (this.gameObject.GetComponent<Vehicle>() != null)
        {
            vehicle = this.gameObject.GetComponent<Vehicle>();
        }

        if (deacivateComponentOnStart)
        {
            vehicle.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (waitForCount)
        {
            // The count is compared for exact equality each frame, so activation can only happen
            // on frames where it matches.
            if (observer.triggerCount == ExpectedTriggerCount)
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
        if (observer.notified && !triggered)
        {
            // This flips the current state rather than setting it, so a vehicle left enabled at
            // start gets disabled here.
            vehicle.enabled = !vehicle.enabled;
            triggered = true;
        }
    }
}
