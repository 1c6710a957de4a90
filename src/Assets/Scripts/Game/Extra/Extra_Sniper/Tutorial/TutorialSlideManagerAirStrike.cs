/*
 * Drives a staged sniper tutorial that teaches the air strike first and then the piercing bullet.
 * On each LateUpdate, once the fullscreen fader reports faded out, CheckForTutorialInput uses
 * tutorialIndex to pick the current stage. Button clicks only raise flags (shownAirStrike,
 * shownPiercing), and the next pass reads them. A failed attempt reloads the active scene. The
 * static GamePlayerStats.TutorialTriggerCount carries a checkpoint across that reload: Start reads
 * it to skip finished stages and fill their objectives, the stages write 1 or 2 before reloading,
 * and the final success writes 0.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using tactical.softboost;
using System.Collections.Generic;
using tactical.objectivesystem;

public class TutorialSlideManagerAirStrike : MonoBehaviour
{
	[SerializeField]
	private bool autoStart = true;
	[SerializeField]
	private SoftBoostButtonControl softBoostButtonControl;
	[SerializeField]
	private List<GameObject> interactiveTutorialScreens;
	[SerializeField]
	private BaseObjective firstObjective;
	[SerializeField]
	private BaseObjective secondObjective;
	[SerializeField]
	private BaseObjective finalObjective;
	[SerializeField]
	private List<tactical.characters.SoldierBaseController> firstPiercingTargets;
	[SerializeField]
	private tactical.characters.SoldierBaseController finalPiercingTarget;
	[SerializeField]
	private tactical.objects.vehicles.VehicleHealth outHouseHealth;
	/// <summary>
	/// Start copies the stored TutorialTriggerCount into every entry. Stage 3 writes 2 into entry
	/// 1, and entries 0 and 1 decide whether the stored count is written before a reload in stages
	/// 3 and 4.
	/// </summary>
	[SerializeField]
	private Observer[] objectiveObservers;

	MenuManager menuManager;
	Observer observer;
	bool goToNextScreen = true;
	bool firstFrame = true;

	/// <summary>
	/// tutorialIndex selects the switch case in CheckForTutorialInput. menuIndex selects which
	/// interactiveTutorialScreens entry the in-scope stages show; it only moves from 0 to 1, either
	/// when the air strike stage ends or when Start restores a checkpoint.
	/// </summary>
	int tutorialIndex;
	int menuIndex;
	bool shownAirStrike;
	bool shownPiercing;
	bool playedSound;
	/// <summary>
	/// Counts seconds since a target first went down in the current stage. GoToNextTutorialScreen
	/// and the stage 3 success branch reset it to 0.
	/// </summary>
	float piercingTimer;
	int piercingTargets;
	bool justFired;

	void Start()
	{
		menuManager = FindObjectOfType<MenuManager>();
		observer = GetComponent<Observer>();

		// Every boost except the air strike starts disabled. The two listeners only set flags that
		// CheckForTutorialInput reads later.
		softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.FollowTargetBoostButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.WolfPackBoostButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().interactable = false;

		softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().onClick.AddListener(() => OnAirStrike());
		softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().onClick.AddListener(() => OnPiercingBullet());

		// Example with a stored count of 2 and two observers. At i = 0, entry 0 becomes 2 and is
		// then forced to 1, the index becomes 2 and the first objective is filled; the > 1 test on
		// entry 0 then fails. At i = 1, entry 1 becomes 2, the test passes, the index becomes 4,
		// entry 0 is set to 0 and the second objective is filled. A stored count of 1 stops at
		// index 2, and a count of 0 leaves stage 0.
		for (int i = 0; i < objectiveObservers.Length; i++)
		{
			objectiveObservers[i].triggerCount = tactical.gamemode.GamePlayerStats.TutorialTriggerCount;

			Debug.Log("objectiveObservers[i].triggerCount " + i + " " + objectiveObservers[i].triggerCount);

			if (tactical.gamemode.GamePlayerStats.TutorialTriggerCount > 0)
			{
				menuIndex = 1;

				objectiveObservers[0].triggerCount = 1;
				tutorialIndex = 2;
				// Setting NumObjectsCompleted to NumObjectsToComplete marks the first objective
				// finished, so the objective state matches the stages being skipped.
				firstObjective.GetComponent<tactical.objectivesystem.completion.ObjectStateObjectiveCompletion>().NumObjectsCompleted = firstObjective.GetComponent<tactical.objectivesystem.completion.ObjectStateObjectiveCompletion>().NumObjectsToComplete; 

				softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().interactable = true;
				softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = false;

				if (objectiveObservers[i].triggerCount > 1)
				{
					tutorialIndex = 4;
					objectiveObservers[0].triggerCount = 0;
					secondObjective.GetComponent<tactical.objectivesystem.completion.ObjectStateObjectiveCompletion>().NumObjectsCompleted = secondObjective.GetComponent<tactical.objectivesystem.completion.ObjectStateObjectiveCompletion>().NumObjectsToComplete;

				}
			}
		}
	}

	private void LateUpdate()
	{
		// Stages only run when a MenuManager exists in the scene and the fader is fully out, so
		// nothing advances during a fade.
		if (menuManager && tactical.misc.FullscreenFader.IsFadedOut)
		{
			if (goToNextScreen)
			{
				goToNextScreen = false;
			}

			CheckForTutorialInput(tutorialIndex);
		}
	}

	/// <summary>
	/// Moves one stage forward and zeroes piercingTimer, so any stage that measures time starts
	/// counting from 0.
	/// </summary>
	void GoToNextTutorialScreen()
	{
		tutorialIndex++;
		goToNextScreen = true;
		firstFrame = true;
		playedSound = false;

		piercingTimer = 0;

		Debug.Log("GoToNextTutorialScreen " + tutorialIndex);
	}

	private void CheckForTutorialInput(int index)
	{
		// While either game mode shows its summary, the stage machine is frozen.
		if (tactical.gamemode.sniper.SniperGameMode.IsInSummary || tactical.gamemode.sniper.GunshipGameMode.IsInSummary) 
		{
			return;
		}

		switch (index)
		{
			// Before Air Strike
			case 0:

				if (Camera.main.GetComponent<tactical.camera.CameraController>().ActiveState is tactical.camera.CameraSniperFollowBulletState)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				// The rifle's scope state is checked last, so it decides whether the slide is
				// visible at the end of the call.
				if (tactical.objects.weapons.ActiveSniperRifle.Instance.CurrentRifleState == tactical.objects.weapons.Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					interactiveTutorialScreens[menuIndex].SetActive(true);
				}
				else
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				// Clicking the air strike button ends this stage, and menuIndex moves on to the
				// slide used by the piercing stages.
				if (shownAirStrike)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
					GoToNextTutorialScreen();
					menuIndex++;
				}
				break;

			// Do Piercing Bullet Objective
			case 1:

				// Waiting until the camera no longer follows a bullet stops the stage from
				// changing mid-shot. Count 1 is stored so that a later reload resumes at stage 2.
				if(firstObjective.IsCompleted && !(Camera.main.GetComponent<tactical.camera.CameraController>().ActiveState is tactical.camera.CameraSniperFollowBulletState))
				{
					GoToNextTutorialScreen();
					softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().interactable = true;
					softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = false;
					tactical.gamemode.GamePlayerStats.TutorialTriggerCount = 1;

				}

				break;

			// Before Piercing Bullet
			case 2:
				if (Camera.main.GetComponent<tactical.camera.CameraController>().ActiveState is tactical.camera.CameraSniperFollowBulletState)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				if (tactical.objects.weapons.ActiveSniperRifle.Instance.CurrentRifleState == tactical.objects.weapons.Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					interactiveTutorialScreens[menuIndex].SetActive(true);
				}
				else
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				if (shownPiercing)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
					GoToNextTutorialScreen();
					// shownPiercing is cleared so that stage 4 needs a new click of the piercing
					// button.
					shownPiercing = false;
				}
				else
				{
					// Before the piercing button is used, any first target going down counts as a
					// failed attempt. After 0.8 s the scene reloads with count 1 and resumes at
					// this stage.
					int numAlive = 0;
					for (int i = 0; i < firstPiercingTargets.Count; i++)
					{
						if (firstPiercingTargets[i].IsAlive)
						{
							numAlive++;
						}
					}

					if (numAlive != firstPiercingTargets.Count)
					{
						piercingTimer += Time.deltaTime;
						if (piercingTimer > 0.8f)
						{
							tactical.gamemode.GamePlayerStats.TutorialTriggerCount = 1;
							UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
						}
					}
				}
				break;

			// After Piercing Bullet
			case 3:

				int numAlives = 0;
				for (int i = 0; i < firstPiercingTargets.Count; i++)
				{
					if (firstPiercingTargets[i].IsAlive)
					{
						numAlives++;
					}
				}

				// Once any first target has died, the second objective has 1 s to complete. On
				// success, count 2 is stored and entry 1 gets 2. GoToNextTutorialScreen then moves
				// to 4 and the extra increment moves to 5, so stage 4 only runs when Start
				// restores it from a stored count of 2.
				if (numAlives != firstPiercingTargets.Count)
				{
					piercingTimer += Time.deltaTime;
					if (secondObjective.IsCompleted && piercingTimer < 1f)
					{
						tactical.gamemode.GamePlayerStats.TutorialTriggerCount = 2;

						if (objectiveObservers[1])
						{
							objectiveObservers[1].triggerCount = 2;
						}
						piercingTimer = 0;

						GoToNextTutorialScreen();
						tutorialIndex++;
					}
					else if (piercingTimer > 1f)
					{
						if (objectiveObservers[0])
						{
							tactical.gamemode.GamePlayerStats.TutorialTriggerCount = 1;
						}
						UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
					}
				}
			break;

			// Before Final Piercing
			case 4:

				if (Camera.main.GetComponent<tactical.camera.CameraController>().ActiveState is tactical.camera.CameraSniperFollowBulletState)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				if (tactical.objects.weapons.ActiveSniperRifle.Instance.CurrentRifleState == tactical.objects.weapons.Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					interactiveTutorialScreens[menuIndex].SetActive(true);
				}
				else
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				if (shownPiercing)
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
					GoToNextTutorialScreen();
					piercingTimer = 0;
					justFired = false;
				}
				else
				{
					// numAlive counts the final soldier and the outhouse still standing; a value
					// of 2 means neither has been hit yet.
					int numAlive = 0;

					if (finalPiercingTarget.IsAlive)
					{
						numAlive++;
					}

					if (outHouseHealth.health > 0)
					{
						numAlive++;
					}
						
					// If either goes down before the piercing button is used, the scene reloads
					// after 0.8 s, with count 2 stored when entry 1 exists.
					if (numAlive != 2)
					{
						piercingTimer += Time.deltaTime;

						if (piercingTimer > 0.8f)
						{
							if (objectiveObservers[1])
							{
								tactical.gamemode.GamePlayerStats.TutorialTriggerCount = 2;
							}
							UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
						}
					}
				}
				break;

			case 5:

				int num = 0;

				if (finalPiercingTarget.IsAlive)
				{
					num++;
				}

				if (outHouseHealth.health > 0)
				{
					num++;
				}

				// Example: if both go down within 1.2 s, num is 0, which clears the stored count
				// and completes the final objective by hand. If only one is down when the timer
				// passes 1.2 s and the objective is still incomplete, the scene reloads with count
				// 2 and resumes at stage 4.
				if (num != 2)
				{
					piercingTimer += Time.deltaTime;

					if (num == 0 && piercingTimer < 1.2f)
					{
						tactical.gamemode.GamePlayerStats.TutorialTriggerCount = 0;
						finalObjective.GetComponent<tactical.objectivesystem.completion.ManualObjectiveCompletion>().IsCompleted = true;
					}
					else if (piercingTimer > 1.2f && finalObjective.GetComponent<tactical.objectivesystem.completion.ManualObjectiveCompletion>().IsCompleted == false)
					{
						tactical.gamemode.GamePlayerStats.TutorialTriggerCount = 2;
						UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Both button handlers only raise a flag for the next LateUpdate pass, then hide and lock the
	/// cursor.
	/// </summary>
	void OnAirStrike()
	{
		shownAirStrike = true;
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}

	void OnPiercingBullet()
	{
		shownPiercing = true;
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}
}
