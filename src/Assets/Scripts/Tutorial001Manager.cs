/*
 * Runs the first sniper tutorial as a step machine keyed by tutorialIndex, from step 0 to step 7.
 * Each LateUpdate, while a MenuManager was found and FullscreenFader reports IsFadedOut, runs one
 * frame of the current step. Each step toggles HUD buttons, hand hint animations, subtitles and
 * tutorial menus, and advances when the player turns the camera, enters the scope, zooms, fires,
 * reloads or destroys the target. Start skips everything and starts the story object when the
 * Tutorial001 key exists or TutorialStage is above 9900. Step 7 also starts the story object and
 * then disables this component.
 */
using System.Collections.Generic;
using ch.sycoforge.Decal;
using tactical.camera;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.hud;
using tactical.hud.sniper;
using tactical.menu;
using tactical.misc;
using tactical.objects.vehicles;
using tactical.objects.weapons;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial001Manager : MonoBehaviour
{
    [SerializeField] private List<Menu> interactiveTutorialScreens;
    [SerializeField] private GameObject lookAtSecretTrigger;
    [SerializeField] private GameObject storyGameObject;
	[SerializeField] private VehicleHealth secretHealth;
	[SerializeField] private GameObject narrator;
	[SerializeField] private List<GameObject> subtitles;
	private int subtitleIndex = 0;
	[SerializeField] private GameObject rightHand;
	[SerializeField] private GameObject leftHand;
	[SerializeField] private Animator rightAnimator;
	[SerializeField] private Animator leftAnimator;
	[SerializeField] private GameObject pauseMenuHighlight;
	[SerializeField] private tactical.softboost.SoftBoostButtonControl softBoosts;
	[SerializeField] private GameObject reloadButton;

	[SerializeField] private bool autoStart = true;

	private MenuManager menuManager;
	private Observer observer;
	private SubtitleManager subtitleManager;
	private int tutorialIndex = 0;
	private bool addedExtra = false;
	private bool startedReloading;
	private float holdBreathTimer;
	private float tutorialTimer = 0f;
	private Vector3 cameraMovement;
	private float cameraDeltaMovement;
	private float zoomValue;
	private float deltaZoom;
	private bool firedRifle;
	private bool startedHoldBreath;
	private bool playedSound;

	private bool goToNextScreen = true;
	private bool shownRifleTut = true;

	private bool shownScopeTut = true;
	private bool firstFrame = true;

	void Start ()
	{
		// When skipped, the story begins at once and disabling the component stops LateUpdate, so
		// no step ever runs.
		if(PlayerPrefs.HasKey ("Tutorial001") || GamePlayerStats.TutorialStage > 9900)
		{
			storyGameObject.SetActive(true);
			this.enabled = false;
			return;
		}
        narrator.SetActive(false);
        menuManager = FindObjectOfType<MenuManager> ();

		subtitleManager = FindObjectOfType<SubtitleManager>();
		softBoosts.gameObject.SetActive(false);
        observer = GetComponent<Observer>();
		// Starting rotation baseline; step 1 reads it again on its own first frame.
		cameraMovement = Camera.main.transform.rotation.eulerAngles;

		SniperHud.Instance.StartAimButtonObject.SetActive(false);
		SniperHud.Instance.FireButtonObject.SetActive(false);
		SniperHud.Instance.HoldBreathButtonObject.SetActive(false);

		reloadButton.SetActive(false);
		// The key is written before any step runs, so on any later Start the tutorial is skipped
		// even if this run never reaches step 7.
		PlayerPrefs.SetInt("Tutorial001", 1);
	}

	void LateUpdate()
	{
		// LateUpdate runs after every Update in the frame, so during step 0 the aim button is
		// hidden again after any other script has shown it.
		if(tutorialIndex == 0)
		{
			SniperHud.Instance.StartAimButtonObject.SetActive(false);
		}
		if (menuManager && FullscreenFader.IsFadedOut) 
		{
            if (goToNextScreen) {
                goToNextScreen = false;
            }
            CheckForTutorialInput (tutorialIndex);
		}
	}

	private void GoToNextTutorialScreen()
	{
		// Moves to the next step and re-arms the per-step flags: firstFrame lets the next step run
		// its one-time setup, and playedSound lets step 4 show its prompt again. Calling it twice
		// in a row skips a step.
		tutorialIndex++;
		goToNextScreen = true;
		firstFrame = true;
		playedSound = false;

		subtitleManager.RemoveCurrentSubtitle();
	}

	/// <summary>
	/// Runs one frame of step index. Menus are chosen by tutorialIndex-1 after a step has advanced,
	/// so step n (from 2 on) shows and closes the menu at n-1; for example step 3 uses
	/// interactiveTutorialScreens[2].
	/// </summary>
	private void CheckForTutorialInput(int index)
	{
		// No step runs while a sniper or gunship summary is open.
		if (SniperGameMode.IsInSummary || GunshipGameMode.IsInSummary)
		return;
		
		// Looked up again here because Start can find no SubtitleManager, and the later steps call
		// it without a null check.
		if(subtitleManager == null)
		{
			subtitleManager = FindObjectOfType<SubtitleManager>();
		}
		switch (index) 
		    {
			case 0:
				if(firstFrame)
				{
					// firstFrame stays set until the HUD instance exists, so the buttons are
					// hidden as soon as it does.
					if(SniperHud.Instance != null)
					{
						SniperHud.Instance.StartAimButtonObject.SetActive(false);
						SniperHud.Instance.FireButtonObject.SetActive(false);
						SniperHud.Instance.HoldBreathButtonObject.SetActive(false);

						firstFrame = false;
					}
				}
				tutorialTimer += Time.deltaTime;
                // After 0.5 s the narrator, first subtitle and left hand hint appear; checking the
                // narrator keeps this from firing again in the same frame window.
                if (tutorialTimer > 0.5f && !narrator.activeInHierarchy) {
                    
					narrator.SetActive(true);
					subtitles[0].SetActive(true);

					leftHand.SetActive(true);
					leftAnimator.SetInteger("tutorialStage", 1);
					
					GoToNextTutorialScreen();
					tutorialTimer = 0f;
                }
                break;
			case 1:
				if(firstFrame)
				{
					// Rotation and field of view baselines for the movement and zoom totals below.
					cameraMovement = Camera.main.transform.rotation.eulerAngles;
					zoomValue = Camera.main.fieldOfView;
					SniperHud.Instance.StartAimButtonObject.SetActive(false);
					SniperHud.Instance.FireButtonObject.SetActive(false);
					SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
					firstFrame = false;

				}
				if(Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState)
				{
					if(tutorialIndex < interactiveTutorialScreens.Count)
					{
						menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex]);
					}
				}
				// Adds up how far the camera's Euler angles moved this frame; for example turns of
				// 60 and then 50 degrees bring the total past 100 on the second frame.
				cameraDeltaMovement += (cameraMovement - Camera.main.transform.rotation.eulerAngles).magnitude;
				cameraMovement = Camera.main.transform.rotation.eulerAngles;

				if(cameraDeltaMovement > 100f)
				{
					tutorialTimer += Time.deltaTime;
				
					// Any frame with positive deltaTime makes the timer above 0, so the step
					// advances on the first frame after the total passes 100.
					if(tutorialTimer > 0f)
					{
						GoToNextTutorialScreen();
						leftHand.SetActive(false);

						rightHand.SetActive(true);
						rightAnimator.SetInteger("tutorialStage", 1);
						subtitleIndex++;

						subtitles[1].SetActive(true);

						// tutorialIndex is now 2, so this shows the menu at index 1.
						if(tutorialIndex-1 < interactiveTutorialScreens.Count)
						{
							menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex-1]);
						}

						tutorialTimer = 0f;
					}
				}
				break;

			case 2:
				if(firstFrame)
				{
					
					// Step 2 offers only the aim button; fire and hold breath stay hidden.
					SniperHud.Instance.StartAimButtonObject.SetActive(true);
					SniperHud.Instance.FireButtonObject.SetActive(false);
					SniperHud.Instance.HoldBreathButtonObject.SetActive(false);

					firstFrame = false;
				}
				
				// Dropping back to the normal rifle state repeats the setup on the next frame.
				if(ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
				{
					firstFrame = true;
				}
				// Entering the scope, or the bullet camera, closes the menu at index 1 and moves
				// to step 3.
				if(Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState || ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					if(tutorialIndex-1 < interactiveTutorialScreens.Count)
					{
						menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex-1]);
					}
					GoToNextTutorialScreen();

				}
			break;
			case 3:
				// Setup waits until the rifle is scoped, then records the field of view as the
				// zoom baseline and shows the third subtitle and the menu at index 2.
				if(firstFrame && ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					zoomValue = Camera.main.fieldOfView;
					rightAnimator.SetInteger("tutorialStage", 3);
					subtitleIndex++;
					if(subtitleIndex < subtitles.Count)
					{
						subtitles[2].SetActive(true);
					}

					if(tutorialIndex-1 < interactiveTutorialScreens.Count)
					{
						menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex-1]);
					}

					SniperHud.Instance.FireButtonObject.SetActive(false);
					SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
					firstFrame = false;
				}
								
				if(ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
				{
					firstFrame = true;
				}
				// Leaving the scope hides the hint and menu but does not leave the step; scoping
				// again goes through the else branch.
				if(Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState || ActiveSniperRifle.Instance.CurrentRifleState != Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					if(tutorialIndex-1 < interactiveTutorialScreens.Count)
					{
						if(tutorialIndex-1 < interactiveTutorialScreens.Count)
						{
							menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex-1]);
						}
						rightHand.SetActive(false);
					}					
					
				}
				else
				{
					if(tutorialIndex-1 < interactiveTutorialScreens.Count)
					{
						if((tutorialIndex-1) < interactiveTutorialScreens.Count)
						{
							menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex-1]);
						}				

					}	
					rightAnimator.SetInteger("tutorialStage", 3);
					rightHand.SetActive(true);

					// Zoom progress sums absolute field of view changes while scoped: zooming 40
					// to 35 and back to 37.5 totals 7.5, above 7.48, which shows the look-at
					// trigger and moves to step 4.
					deltaZoom += Mathf.Abs(zoomValue - Camera.main.fieldOfView);
					zoomValue = Camera.main.fieldOfView;
						
					if(deltaZoom > 7.48f)
					{
						lookAtSecretTrigger.SetActive(true);
						if(tutorialIndex-1 < interactiveTutorialScreens.Count)
						{
							menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex-1]);
						}
						rightAnimator.SetInteger("tutorialStage", 0);
						GoToNextTutorialScreen();
						subtitles[3].SetActive(true);
					}
		
				}
			break;
			case 4:
				// The fifth subtitle is added only once the subtitle queue is empty; addedExtra
				// then allows the fire prompt.
				if(!addedExtra && !subtitleManager.HaveSubtitlesWaiting())
				{
					addedExtra = true;
					subtitles[4].SetActive(true);
				}
				tutorialTimer += Time.deltaTime;
				// From 1.6 s into the step, being scoped shows the fire button, the menu at index
				// 3 and the right hand hint every frame.
				if(tutorialTimer > 1.6f)
				{
					if(ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE && addedExtra)
					{
						SniperHud.Instance.FireButtonObject.SetActive(true);
						menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[3]);

						rightHand.SetActive(true);
						rightAnimator.SetInteger("tutorialStage", 2);

					}
					if(!ActiveSniperRifle.Instance.IsInScope)
					{
						SniperHud.Instance.FireButtonObject.SetActive(false);
					}
					// Until the first shot, this extra show runs once per step, guarded by
					// playedSound.
					if(!firedRifle && !playedSound)
					{
						playedSound = true;
						if((tutorialIndex-1) < interactiveTutorialScreens.Count && addedExtra && 3 < interactiveTutorialScreens.Count)
						{
							menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[3]);
						}
						if(addedExtra)
						{
							rightAnimator.SetInteger("tutorialStage", 2);
						}

					}
				}

				if(firstFrame && ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
					
					firstFrame = false;
				}
				// Leaving the scope hides the fire button, closes the menu at index 3 and re-arms
				// firstFrame.
				if(ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
				{
					SniperHud.Instance.FireButtonObject.SetActive(false);
					if(tutorialIndex-1 < interactiveTutorialScreens.Count)
					{
						if(tutorialIndex-1 < interactiveTutorialScreens.Count)
						{
							menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex-1]);
						}
						rightHand.SetActive(false);
					}
					firstFrame = true;

				}
				// A shot, seen as the bullet camera or the reload state, closes the prompt, hides
				// narrator and subtitle, and marks the rifle fired.
				if(Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState || ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_RELOAD)
				{

					if(tutorialIndex-1 < interactiveTutorialScreens.Count)
					{
						menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex-1]);
					}					
					narrator.SetActive(false);
					subtitleManager.HideSubtitle();
					rightHand.SetActive(false);
					firedRifle = true;
				}
				// Target destroyed or disabled: if a reload already happened in step 5, two
				// advances skip step 5 and land on step 6; otherwise the tutorial moves to step 5
				// with subtitle 5 and the left hand hint.
				if(secretHealth.health <= 0 || !secretHealth.isActiveAndEnabled)
				{
					if(startedReloading)
					{
						leftHand.SetActive(false);
						rightHand.SetActive(false);
						narrator.SetActive(true);
						subtitles[6].SetActive(true);	
						subtitleManager.ShowSubtitle();

						GoToNextTutorialScreen();
						GoToNextTutorialScreen();

						tutorialTimer = 0f;
					}
					else
					{
						GoToNextTutorialScreen();
						tutorialTimer = 0f;
						narrator.SetActive(true);
						subtitleManager.ShowSubtitle();
						subtitleIndex++;
						if(5 < subtitles.Count)
						{
							subtitles[5].SetActive(true);
						}
						rightHand.SetActive(false);
						leftHand.SetActive(true);
						leftAnimator.SetInteger("tutorialStage", 0);
						
					}

				}
				else if(ActiveSniperRifle.Instance.CurrentClipSize == 0 && !(Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState))
				{
					GoToNextTutorialScreen();
					narrator.SetActive(true);
					subtitleIndex++;
					rightHand.SetActive(false);
					leftHand.SetActive(true);
					leftAnimator.SetInteger("tutorialStage", 0);
				}
			break;
			case 5:
				if(firstFrame)
				{
					if(5 < subtitles.Count)
					{
						subtitles[5].SetActive(true);
					}
					subtitleManager.ShowSubtitle();
				}

				// The reload button and left hand animation appear 0.5 s into the step.
				tutorialTimer += Time.deltaTime;
				if(tutorialTimer >= 0.5f)
				{
					reloadButton.SetActive(true);
					leftAnimator.SetInteger("tutorialStage", 4);
				}

				if(firstFrame && ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
				}
				if(ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
				{
					firstFrame = true;

				}
				// Out of scope the left hand and the menu at index 4 hide; in scope they return
				// after 2.5 s if reloading has not started and no bullet is being followed.
				if(ActiveSniperRifle.Instance.CurrentRifleState != Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					if(tutorialIndex-1 < interactiveTutorialScreens.Count)
					{
						leftHand.SetActive(false);

						menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex-1]);
					}

				}
				else if(!startedReloading && !ActiveSniperRifle.Instance.InBulletCamera && tutorialTimer >= 2.5f)
				{
					if(tutorialIndex-1 < interactiveTutorialScreens.Count)
					{
						menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex-1]);

						leftHand.SetActive(true);

					}
				}

				// The clip change state marks reloading as started and clears hints and the
				// current subtitle.
				if(ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_CLIP_CHANGE)
				{
					startedReloading = true;
					rightHand.SetActive(false);
					leftHand.SetActive(false);

					subtitleManager.RemoveCurrentSubtitle();
				}
				else if(startedReloading && !ActiveSniperRifle.Instance.InBulletCamera)
				{
					// Once the reload ends outside the bullet camera, a living target sends the
					// tutorial back to step 4; startedReloading stays set, so destroying the
					// target there skips step 5.
					if(secretHealth.health > 0)
					{
						// Undoes GoToNextTutorialScreen by hand; tutorialTimer keeps its value.
						tutorialIndex--;
						goToNextScreen = true;
						firstFrame = true;
						playedSound = false;

						subtitleManager.RemoveCurrentSubtitle();
					}
					else
					{
						leftHand.SetActive(false);

						rightHand.SetActive(false);
						narrator.SetActive(true);
						firstFrame = true;

						// The target is already destroyed: subtitle 7 and the pause menu highlight
						// are shown and the tutorial moves to step 6.
						subtitles[7].SetActive(true);
						subtitleManager.ShowSubtitle();
						pauseMenuHighlight.gameObject.SetActive(true);

						GoToNextTutorialScreen();
						tutorialTimer = 0f;
					}
				}

			break;
			case 6:
				// After 5 s subtitle 6 is shown, the pause highlight is removed and step 7 starts.
				tutorialTimer += Time.deltaTime;
				if(tutorialTimer > 5f)
				{
					tutorialTimer = 0f;
					subtitles[6].SetActive(true);
					subtitleManager.ShowSubtitle();
					pauseMenuHighlight.gameObject.SetActive(false);
					GoToNextTutorialScreen();
				}
			break;
			case 7:
				// After 3 s the narrator and subtitle go away, the story starts and this component
				// is disabled, ending the tutorial.
				tutorialTimer += Time.deltaTime;
				if(tutorialTimer > 3f)
				{
					narrator.SetActive(false);
					subtitleManager.RemoveCurrentSubtitle();
					storyGameObject.SetActive(true);
					this.enabled = false;
				}
			break;
		}
	}

	public void StartTutorial()
	{
	}
}
