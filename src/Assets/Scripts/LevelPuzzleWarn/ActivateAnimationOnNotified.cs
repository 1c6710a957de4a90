/*
 * Sets the same object's Animator "play" flag once, after the Observer on that object has counted
 * enough triggers and the sniper rifle is not in scope. Start caches both components, and Update
 * polls every frame until the triggered flag latches.
 */
using UnityEngine;

public class ActivateAnimationOnNotified : MonoBehaviour
{
    private Observer observer;
    public bool waitForCount;
    public int ExpectedTriggerCount;
    private Animator animator;
    private bool triggered;


    // Use this for initialization
    void Start()
    {
        if (this.gameObject.GetComponent<Observer>() != null)
        {
            observer = this.gameObject.GetComponent<Observer>();
		}

        animator = this.gameObject.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!triggered)
        {
			// With waitForCount the count must equal ExpectedTriggerCount exactly, so a count that
			// skips past it never fires. Otherwise any count above zero fires. Both paths wait
			// while the rifle is scoped.
			if (waitForCount && !tactical.objects.weapons.ActiveSniperRifle.Instance.IsInScope)
				{
					if (observer.triggerCount == ExpectedTriggerCount)
					{
						if (animator)
						{
							animator.SetBool("play", true);
						}
						triggered = true;
					}
				} else if (!waitForCount && !tactical.objects.weapons.ActiveSniperRifle.Instance.IsInScope && observer.triggerCount > 0)
				{
					if (animator)
					{
						animator.SetBool("play", true);
					}
					triggered = true;
				}


        }
    }
}
