/*
 * Runs a two-stage tutorial for the damage boost. After the first objective completes, it enables
 * the boost button, then requires the boost to be used before the tank is destroyed.
 * CheckForTutorialInput runs on each LateUpdate once a MenuManager exists and the fullscreen fader
 * reports faded out, and OnDamageBoost only raises the flag it checks. A stored
 * GamePlayerStats.TutorialTriggerCount above 0, read through objectiveObserver, lets Start skip
 * straight to stage 1 after a reload.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using tactical.softboost;
using tactical.objectivesystem;

public class TutorialSlideManagerMiniGun : MonoBehaviour
{
	[SerializeField]
	private bool autoStart = true;
	[SerializeField]
	private SoftBoostButtonControl softBoostButtonControl;
	[SerializeField]
	private System.Collections.Generic.List<GameObject> interactiveTutorialScreens;
	[SerializeField]
	private BaseObjective firstObjective;
	[SerializeField]
	private BaseObjective finalObjective;
	[SerializeField]
	private tactical.objects.vehicles.VehicleHealth tankHealth;
	[SerializeField]
	private Observer objectiveObserver;

	MenuManager menuManager;
	bool goToNextScreen = true;
	bool firstFrame = true;

	int tutorialIndex;
	int menuIndex;
	bool shownDamageBoost;
	bool playedSound;
	float delayTimer;

	void Start()
	{
		menuManager = FindObjectOfType<MenuManager>();

		softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = false;
		softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = false;

		softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().onClick.AddListener(() => OnDamageBoost());

		if (objectiveObserver)
		{
			objectiveObserver.triggerCount = tactical.gamemode.GamePlayerStats.TutorialTriggerCount;

			// Resuming fills the first objective and enables the boost right away. menuIndex stays
			// 0, so the same slide is used.
			if (objectiveObserver.triggerCount > 0)
			{
				tutorialIndex = 1;
				firstObjective.GetComponent<tactical.objectivesystem.completion.ObjectStateObjectiveCompletion>().NumObjectsCompleted = firstObjective.GetComponent<tactical.objectivesystem.completion.ObjectStateObjectiveCompletion>().NumObjectsToComplete; 
				softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = true;
			}
		}
	}

	private void LateUpdate()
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
			// Before Activating the Damage Boost Button
			case 0:

				// Example: once the objective completes, delayTimer must reach 2.5 s (about 150
				// frames at 60 fps) before the boost button is enabled; the timer is then reset
				// for stage 1.
				if (firstObjective.IsCompleted)
				{
					delayTimer += Time.deltaTime;

					if (delayTimer >= 2.5f)
					{
						GoToNextTutorialScreen();
						softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = true;
						delayTimer = 0f;
					}
				}
					
				break;

				// Before Damage Boost
			case 1:

				// The slide stays up until the damage boost has been clicked.
				if (!shownDamageBoost)
				{
					interactiveTutorialScreens[menuIndex].SetActive(true);
				}
				else
				{
					interactiveTutorialScreens[menuIndex].SetActive(false);
				}

				// Destroying the tank after using the boost completes the final objective by hand
				// and clears the stored count. Destroying it without the boost reloads the scene
				// after 1 s and stores the observer's triggerCount, so Start resumes at stage 1
				// only when that count is above 0.
				if (tankHealth.health <= 0)
				{
					if (shownDamageBoost)
					{
						finalObjective.GetComponent<tactical.objectivesystem.completion.ManualObjectiveCompletion>().IsCompleted = true;
						tactical.gamemode.GamePlayerStats.TutorialTriggerCount = 0;
					}
					else
					{
						delayTimer += Time.deltaTime;

						if (delayTimer >= 1f)
						{
							tactical.gamemode.GamePlayerStats.TutorialTriggerCount = objectiveObserver.triggerCount;
							UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
						}
					}
				}


				break;
		}
	}

	/// <summary>
	/// Raises the flag that stage 1 checks, then hides and locks the cursor.
	/// </summary>
	void OnDamageBoost()
	{
		shownDamageBoost = true;
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}
}
