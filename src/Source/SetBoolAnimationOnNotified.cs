/*
 * Sets one Animator bool to a chosen value once, on the first frame the Observer on this object
 * has counted at least ExpectedTriggerCount notifications.
 */
using UnityEngine;

public class SetBoolAnimationOnNotified : MonoBehaviour
{
    public string boolName = string.Empty;
    public bool setBoolTo = true;
    private Observer observer;
    public int ExpectedTriggerCount;
    private Animator animator;
    private bool triggered;

    // Use this for initialization
    void Start()
    {
        if (gameObject.GetComponent<Observer>() != null)
        {
            observer = gameObject.GetComponent<Observer>();
        }
        animator = gameObject.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // The triggered flag makes this fire only once; with ExpectedTriggerCount at 0 it fires on
        // the first frame.
        if (observer.triggerCount >= ExpectedTriggerCount && triggered == false)
        {
            animator.SetBool(boolName, setBoolTo);
            triggered = true;
        }
    }
}
