using UnityEngine;

public class Observer : MonoBehaviour
{
    public bool notified { get; set; }
    public int triggerCount;

    // Use this for initialization
    private void Awake()
    {
        notified = false;
        triggerCount = 0;
    }

    /// <summary>
    /// The event type is ignored. Every call counts once and sets notified, which is never reset
    /// here.
    /// </summary>
    public void Notify(NotifierEvents eventType)
    {
        notified = true;
        triggerCount += 1;
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
