/*
 * Steps the Animator's "sequence" integer as the same object's Observer count reaches each entry
 * of ExpectedTriggerCount in turn. counter is the index of the entry being waited for.
 */
using UnityEngine;

public class ActivateAnimationSequenceOnNotified : MonoBehaviour {

    private Observer observer;
    public int[] ExpectedTriggerCount;
    private Animator animator;
    int counter;


    // Use this for initialization
    void Start()
    {
        observer = this.gameObject.GetComponent<Observer>();
        animator = this.gameObject.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update () {
		if(counter >= ExpectedTriggerCount.Length)
        {
            return;
        }

        if (observer.triggerCount == ExpectedTriggerCount[counter])
        {
            // Post-increment passes the current index. For example, a count equal to
            // ExpectedTriggerCount[0] sets sequence to 0, and the next frame waits for entry 1.
            animator.SetInteger("sequence", counter++);
        }
	}
}
