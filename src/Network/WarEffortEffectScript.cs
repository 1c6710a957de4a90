/*
 * Plays a one-shot effect. OnClicked shows the parent object and starts two animators, and Update
 * hides and rewinds everything once the background clip's length has elapsed.
 */
using UnityEngine;

public class WarEffortEffectScript : MonoBehaviour 
{
	[SerializeField]
	private GameObject parentsToDisable;
	
	[SerializeField]
	private GameObject backgroundImageWithAnimation;
	private Animator imageAnimator;

	[SerializeField]
	private GameObject gridImageWithAnimation;
	private Animator gridImageAnimator;

	private bool isActive = false;
	private float animTime ;
	private float elapseTime = 0;
	// Use this for initialization
	void Start () 
	{
		if(parentsToDisable == null)
		{
			Debug.LogError("Wareffort Effect scrips has no Parnt Object to disable");
		}
		
		imageAnimator = backgroundImageWithAnimation.GetComponent<Animator>();
		gridImageAnimator = gridImageWithAnimation.GetComponent<Animator>();
		// The duration comes from the clip playing on layer 0 of the background animator; with no
		// clip there, the [0] index throws.
		animTime = imageAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length;
		
		Debug.LogWarning("AnimTIme: " + animTime);
		
		parentsToDisable.SetActive(false);
		imageAnimator.enabled = false;
		gridImageAnimator.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isActive)
		{
			elapseTime += Time.deltaTime;
			if(elapseTime >= animTime)
			{
				parentsToDisable.SetActive(false);
				imageAnimator.enabled = false;
				gridImageAnimator.enabled = false;
				isActive = false;
				elapseTime = 0;
				
				ResetAnimation();
					
			}
		
		}
	}
	
		private void ResetAnimation()
		{
		// Jumps both animators back to the start of their current state, so the next play begins
		// from the first frame.
		imageAnimator.ForceStateNormalizedTime(0);
			gridImageAnimator.ForceStateNormalizedTime(0);
			
			elapseTime = 0;
		}
		
		public void OnClicked()
		{
			// Rewinding first also zeroes elapseTime, so a click during playback restarts the full
			// duration.
			ResetAnimation();
				isActive = true;
				parentsToDisable.SetActive(true);
		imageAnimator.enabled = true;
			gridImageAnimator.enabled = true;
		}
}
