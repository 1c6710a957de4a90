/*
 * Runs a two-step airstrike tutorial once per saved preferences. Start hooks the airstrike button
 * and records the current airstrike count. Each Update, while a MenuManager exists and the fader
 * reports faded out, runs the current step. Step 0 waits 8 seconds, then shows the first tutorial
 * screen only while scoped, and a press of the airstrike button moves to step 1, which highlights
 * the fire button and hides the prompts once an airstrike is used. Destroying the vehicle ends
 * either step.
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

public class Tutorial003Manager : MonoBehaviour
{
	[SerializeField] private List<GameObject> interactiveTutorialScreens;
    [SerializeField] private Button airStrikeButton;
    [SerializeField] private GameObject fireAirStrikeButton;
	private bool highlightedFireButton = false;

	[SerializeField] private VehicleHealth vehicleHealth;
	[SerializeField] private GameObject marker;
	[SerializeField] private VehicleHealth secondTarget;

	[SerializeField] private GameObject tutorialObject;

	[SerializeField] private bool autoStart = true;

	private MenuManager menuManager;
	private Observer observer;
	private SubtitleManager subtitleManager;
	private int tutorialIndex = 0;
	private int menuIndex = 0;
	private bool shownAirStrike = false;
	private bool playedSound;

	private bool goToNextScreen = true;
	private bool firstFrame = true;
	private bool showAirStrikeAgain = false;

	private int airStrikes = 0;
	private float markerDelay = 2.5f;
	private float delayTimer = 0;

	void Start ()
	{
		if(PlayerPrefs.HasKey ("Tutorial003"))
		{
			tutorialObject.SetActive(false);
			this.enabled = false;
			return;
		}
		menuManager = FindObjectOfType<MenuManager> ();
        observer = GetComponent<Observer>();

		subtitleManager = FindObjectOfType<SubtitleManager>();
		// The listener sets shownAirStrike, which step 0 reads to advance.
		airStrikeButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			OnAirStrike();
		});
		// Baseline for step 1: a count below this means an airstrike was fired.
		airStrikes = GamePlayerStats.AirStrikeCount;

		PlayerPrefs.SetInt("Tutorial003", 1);
	}

	void Update()
	{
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
		tutorialIndex++;
		goToNextScreen = true;
		firstFrame = true;
		playedSound = false;

		// Each step starts its own delay from zero.
		delayTimer = 0;
	}

	private void CheckForTutorialInput(int index)
	{
		if (SniperGameMode.IsInSummary || GunshipGameMode.IsInSummary)
		return;

		switch (index) 
		{
			case 0:
				delayTimer += Time.deltaTime;

				// Step 0 does nothing until 8 s of faded-out frames have passed.
				if(delayTimer < 8f)
				{
					return;

				}
				if(Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState)
				{
					interactiveTutorialScreens[0].SetActive(false);
				}
				
				// The screen follows the scope state every frame.
				if(ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{

					interactiveTutorialScreens[0].SetActive(true);

				}
				else
				{
			
					interactiveTutorialScreens[0].SetActive(false);
				}
				if(shownAirStrike)
				{	
					interactiveTutorialScreens[0].SetActive(false);
					GoToNextTutorialScreen();
					shownAirStrike = false;
				}
				

				// Two advances jump past step 1 to index 2, which no case handles, so the tutorial
				// stops acting.
				if(vehicleHealth.health <= 0f)
				{
					GoToNextTutorialScreen();
					GoToNextTutorialScreen();

					subtitleManager.RemoveCurrentSubtitle();
				
					interactiveTutorialScreens[0].SetActive(false);
				}
			break;

			case 1:
				if(!highlightedFireButton)
				{
					highlightedFireButton = true;
					fireAirStrikeButton.SetActive(true);
				}

				// Leaving the scope hides the highlight and screen and sets showAirStrikeAgain, so
				// the screen returns on rescoping while airstrikes remain and the button was not
				// just pressed.
				if(ActiveSniperRifle.Instance.CurrentRifleState != Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					fireAirStrikeButton.SetActive(false);
					showAirStrikeAgain = true;
					interactiveTutorialScreens[0].SetActive(false);
				}
				else if(showAirStrikeAgain && GamePlayerStats.AirStrikeCount > 0 && !shownAirStrike)
				{
					interactiveTutorialScreens[0].SetActive(true);
					showAirStrikeAgain = false;
				}
				// A count below the Start baseline means an airstrike was used, so the prompts
				// hide.
				if(GamePlayerStats.AirStrikeCount < airStrikes)
				{											
					fireAirStrikeButton.SetActive(false);
					interactiveTutorialScreens[0].SetActive(false);

					markerDelay -= Time.deltaTime;
				}
				if(vehicleHealth.health <= 0f)
				{
					GoToNextTutorialScreen();

					subtitleManager.RemoveCurrentSubtitle();


					interactiveTutorialScreens[0].SetActive(false);
				}
			break;
		}
	}

	/// <summary>
	/// Hides and locks the cursor and hides the screen; shownAirStrike tells step 0 to advance.
	/// </summary>
	private void OnAirStrike()
	{
		shownAirStrike = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
		interactiveTutorialScreens[0].SetActive(false);
	}
}
