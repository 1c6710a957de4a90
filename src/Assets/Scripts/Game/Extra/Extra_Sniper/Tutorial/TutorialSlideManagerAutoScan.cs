/*
 * Runs a staged tutorial that teaches the add-markers boost and then the air strike. On each
 * Update, once the fullscreen fader reports faded out, CheckForTutorialInput advances
 * tutorialIndex. The air strike button's click goes to OnWolfPack and sets shownWolfPack, so the
 * wolf-pack names here refer to that button. Start reads GamePlayerStats.TutorialTriggerCount
 * through objectiveObserver to skip to stage 2. It also saves the player's air strike and marker
 * counts and lends at least one of each; OnDestroy restores the saved counts or zeroes them,
 * depending on TutorialStage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using tactical.softboost;
using tactical.objectivesystem;

public class TutorialSlideManagerAutoScan : MonoBehaviour
{
	[SerializeField]
	private bool autoStart = true;
	[SerializeField]
	private SoftBoostButtonControl softBoostButtonControl;
	[SerializeField]
	private List<GameObject> interactiveTutorialScreens;
	[SerializeField]
	private List<tactical.characters.SoldierBaseController> wolfPackTargets;
	/// <summary>
	/// Seconds that stage 2 waits before doing anything. It is only decremented inside stage 2, so
	/// the wait starts when that stage is first reached.
	/// </summary>
	private float showScopeArrowDelay = 2f;
	[SerializeField]
	private GameObject fireAirStrikeButton;
	/// <summary>
	/// Stops stage 3 from showing the fire button again after it has been hidden once.
	/// </summary>
	bool highlightedFireButton;
	[SerializeField]
	private GameObject scopeButton;
	[SerializeField]
	private BaseObjective firstObjective;
	[SerializeField]
	private BaseObjective finalObjective;
	[SerializeField]
	private Observer objectiveObserver;
	[SerializeField]
	private tactical.objects.vehicles.VehicleHealth tank;

	MenuManager menuManager;
	Observer observer;
	bool goToNextScreen = true;
	bool firstFrame = true;

	int tutorialIndex;
	int menuIndex;
	bool shownMarkers;
	bool shownWolfPack;
	bool playedSound;
	float wolfPackTimer;
	int numWolfPackTargets;

	tactical.softboost.SoftBoostActivation softBoostActivation;

	/// <summary>
	/// The player's counts as they were when the scene started; OnDestroy uses them.
	/// </summary>
	int airStrikeCount;
	int addMarkerCount;

	void Start()
	{
		menuManager = FindObjectOfType<MenuManager>();
		observer = GetComponent<Observer>();
		softBoostActivation = FindObjectOfType<tactical.softboost.SoftBoostActivation>();

		softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.FollowTargetBoostButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.WolfPackBoostButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().interactable = false;

		softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().onClick.AddListener(() => OnAddMarker());
		softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().onClick.AddListener(() => OnWolfPack());

		numWolfPackTargets = wolfPackTargets.Count;

		// With a stored count above 0, the markers stages are skipped: the tutorial starts at
		// stage 2 on the second slide, with the first objective filled and only the air strike
		// button enabled.
		if (objectiveObserver)
		{
			objectiveObserver.triggerCount = tactical.gamemode.GamePlayerStats.TutorialTriggerCount;

			if (objectiveObserver.triggerCount > 0)
			{
				tutorialIndex = 2;
				menuIndex = 1;
				firstObjective.GetComponent<tactical.objectivesystem.completion.ObjectStateObjectiveCompletion>().NumObjectsCompleted = firstObjective.GetComponent<tactical.objectivesystem.completion.ObjectStateObjectiveCompletion>().NumObjectsToComplete; 
				softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().interactable = false;
				softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = true;
			}
		}

		airStrikeCount = tactical.gamemode.GamePlayerStats.AirStrikeCount;
		addMarkerCount = tactical.gamemode.GamePlayerStats.AddMarkersCount;

		// Counts below 1 are raised to 1, so the tutorial has one charge of each boost. UpdateText
		// is called after the counts change.
		if (airStrikeCount < 1)
		{
			tactical.gamemode.GamePlayerStats.AirStrikeCount = 1;
		}

		if (addMarkerCount < 1)
		{
			tactical.gamemode.GamePlayerStats.AddMarkersCount = 1;
		}

		softBoostActivation.UpdateText();
	}

	private void Update()
	{
		if (menuManager && tactical.misc.FullscreenFader.IsFadedOut)
		{
			if (goToNextScreen)
			{
				goToNextScreen = false;
			}

			CheckForTutorialInput(tutorialIndex);
		}
	}

	void GoToNextTutorialScreen()
	{
		tutorialIndex++;
		goToNextScreen = true;
		firstFrame = true;
		playedSound = false;
	}

	private void CheckForTutorialInput(int index)
	{
		if (tactical.gamemode.sniper.SniperGameMode.IsInSummary || tactical.gamemode.sniper.GunshipGameMode.IsInSummary) 
		{
			return;
		}

		switch (index)
		{
			// Before Add Markers
			case 0:
				if(Camera.main.GetComponent<tactical.camera.CameraController>().ActiveState is tactical.camera.CameraSniperFollowBulletState)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				interactiveTutorialScreens[menuIndex].SetActive(true);

				// The slide is set active every frame. It closes once markers are used or once the
				// first objective is already done.
				if (shownMarkers || firstObjective.IsCompleted)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
					GoToNextTutorialScreen();
					menuIndex++;
				}
				break;

			// After Add Markers
			case 1:
				// Once the objective is met and no bullet is being followed, the enabled button
				// switches from add markers to air strike.
				if(firstObjective.IsCompleted && !(Camera.main.GetComponent<tactical.camera.CameraController>().ActiveState is tactical.camera.CameraSniperFollowBulletState))
				{
					GoToNextTutorialScreen();
					softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().interactable = false;
					softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = true;

				}

				break;

			// Before Wolf Pack
			case 2:
				// Example: with the 2 s delay and a frame time of about 0.0167 s (60 fps), the
				// stage returns early for about 120 frames before the rest runs.
				showScopeArrowDelay -= Time.deltaTime;
				if (showScopeArrowDelay > 0)
				{
					return;
				}

				// A spent air strike charge is refilled to 1, so the button can still be used in
				// this stage.
				if (tactical.gamemode.GamePlayerStats.AirStrikeCount < 1)
				{
					tactical.gamemode.GamePlayerStats.AirStrikeCount = 1;

					softBoostActivation.UpdateText();
				}

				if (Camera.main.GetComponent<tactical.camera.CameraController>().ActiveState is tactical.camera.CameraSniperFollowBulletState)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				// In scope, the slide is shown and the scope prompt hidden; out of scope, the
				// reverse happens.
				if (tactical.objects.weapons.ActiveSniperRifle.Instance.CurrentRifleState == tactical.objects.weapons.Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					interactiveTutorialScreens[menuIndex].SetActive(true);
					scopeButton.SetActive(false);
				}
				else
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
					scopeButton.SetActive(true);
				}

				if (shownWolfPack)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
					GoToNextTutorialScreen();
				}
				break;

			// After Air Strike
			case 3:
				scopeButton.SetActive(false);

				// Stage 3 is the last stage and the index stays here. A spent air strike is
				// refilled to 1, and the fire prompt is hidden when that happens.
				if (tactical.gamemode.GamePlayerStats.AirStrikeCount < 1)
				{
					tactical.gamemode.GamePlayerStats.AirStrikeCount = 1;
					fireAirStrikeButton.SetActive(false);
				}

				// The fire prompt is shown only on the first frame of this stage. Once a refill or
				// leaving the scope hides it, it stays hidden.
				if (!highlightedFireButton)
				{
					highlightedFireButton = true;
					fireAirStrikeButton.SetActive(true);
				}

				if (tactical.objects.weapons.ActiveSniperRifle.Instance.CurrentRifleState != tactical.objects.weapons.Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					fireAirStrikeButton.SetActive(false);
				}

				softBoostActivation.UpdateText();

				break;
		}
	}

	void OnDestroy()
	{
		// Above TutorialStage 250, the saved counts are restored. Otherwise both counts are set to
		// 0, which also removes the charges lent in Start.
		if (tactical.gamemode.GamePlayerStats.TutorialStage > 250)
		{
			tactical.gamemode.GamePlayerStats.AirStrikeCount = airStrikeCount;
			tactical.gamemode.GamePlayerStats.AddMarkersCount = addMarkerCount;
		}
		else
		{
			tactical.gamemode.GamePlayerStats.AirStrikeCount = 0;
			tactical.gamemode.GamePlayerStats.AddMarkersCount = 0;
		}
	}

	void OnAddMarker()
	{
		shownMarkers = true;

		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}

	void OnWolfPack()
	{
		shownWolfPack = true;

		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}
}
