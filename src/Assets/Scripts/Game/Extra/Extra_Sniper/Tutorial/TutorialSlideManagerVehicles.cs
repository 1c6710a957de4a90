/*
 * Runs the vehicle tutorial as three steps: step 0 waits for the first objective, step 1 for the
 * second, and step 2 does nothing. Start disables five boost buttons, leaving the follow-target
 * button as it was, and copies GamePlayerStats.TutorialTriggerCount into the objective observer.
 * LateUpdate evaluates the current step only after a MenuManager is found and the fader is out,
 * and GoToNextTutorialScreen increments the step and resets its flags.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using tactical.camera;
using tactical.objects.weapons;
using tactical.objects.vehicles;
using tactical.softboost;
using tactical.misc;
using tactical.gamemode.sniper;
using tactical.objectivesystem;
using tactical.objectivesystem.completion;
using tactical.gamemode;
public class TutorialSlideManagerVehicles : MonoBehaviour
{
    [SerializeField] private bool autoStart = true;
    [SerializeField] SoftBoostButtonControl softBoostButtonControl;
    [SerializeField] List<Menu> interactiveTutorialScreens;
    [SerializeField] private BaseObjective firstObjective;
    [SerializeField] private BaseObjective secondObjective;
    [SerializeField] private BaseObjective finalObjective;
    [SerializeField] VehicleHealth jeepWeakSpot;
    [SerializeField] VehicleHealth tankWeakSpot1;
    [SerializeField] VehicleHealth tankWeakSpot2;
    [SerializeField] Observer objectiveObserver;
    MenuManager menuManager;
    int tutorialIndex = 0;
    int menuIndex = 0;
    bool goToNextScreen = true;
    private bool shownDamageBoost = false;
    private bool firstFrame = true;
    private bool playedSound = false;
    private float delayTimer;
    // Use this for initialization
    void Start()
    {
        menuManager = FindObjectOfType<MenuManager>();

        softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.WolfPackBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().interactable = false;

        // With a positive stored trigger count, start at step 1 and fill the first objective's
        // completed count to its required count so it reads as done; e.g. count 1 resumes at step
        // 1, count 0 starts at step 0.
        if (objectiveObserver)
        {
            objectiveObserver.triggerCount = GamePlayerStats.TutorialTriggerCount;
            if (objectiveObserver.triggerCount > 0)
            {
                tutorialIndex = 1;
                firstObjective.GetComponent<ObjectStateObjectiveCompletion>().NumObjectsCompleted = firstObjective.GetComponent<ObjectStateObjectiveCompletion>().NumObjectsToComplete;
            }
        }
    }

    void LateUpdate()
    {
        if (menuManager && FullscreenFader.IsFadedOut)
        {
            if (goToNextScreen)
            {
                goToNextScreen = false;
            }

            CheckForTutorialInput(tutorialIndex);
        }
    }

    private void GoToNextTutorialScreen()
    {
        tutorialIndex++;
        goToNextScreen = true;
        firstFrame = true;
        playedSound = false;
    }

    private void CheckForTutorialInput(int index)
    {
        if (SniperGameMode.IsInSummary || GunshipGameMode.IsInSummary)
            return;
        switch (index)
        {
            case 0:
                if (firstObjective.IsCompleted)
                {
                    GoToNextTutorialScreen();
                }
                else if (jeepWeakSpot.health <= 0f)
                {
                    // The jeep weak spot is destroyed but the first objective is not complete;
                    // after 1.5 s of this the scene reloads, while completing the objective within
                    // that window advances instead.
                    delayTimer += Time.deltaTime;
                    if (delayTimer > 1.5f)
                        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                }
                break;
            case 1:
                // Step 1 only advances when the second objective completes; step 2 is the final
                // step and performs no checks.
                if (secondObjective.IsCompleted)
                {
                    GoToNextTutorialScreen();
                }
                break;
            case 2:
                break;
        }
    }
}
