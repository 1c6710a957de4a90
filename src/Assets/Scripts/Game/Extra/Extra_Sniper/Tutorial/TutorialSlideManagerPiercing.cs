/*
 * Runs a scripted piercing-bullet tutorial as a numbered step machine driven by tutorialIndex.
 * Start locks every other boost button, wires the piercing button to OnPiercingBullet, and forces
 * at least one penetrating bullet while remembering the player's own count for OnDestroy. Each
 * LateUpdate evaluates the current step once a MenuManager exists and the fader is out. A step
 * either advances through GoToNextTutorialScreen, which clears the per-step timer and flags, or
 * writes GamePlayerStats.TutorialTriggerCount and reloads the active scene. Success is judged by
 * whether all targets of a step die within a short window measured from the first death.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using tactical.camera;
using tactical.characters;
using tactical.misc;
using tactical.gamemode.sniper;
using tactical.objects.weapons;
using tactical.objects.vehicles;
using tactical.softboost;
using tactical.objectivesystem;
using tactical.objectivesystem.completion;
using tactical.gamemode;
using System.Linq;

public class TutorialSlideManagerPiercing : MonoBehaviour
{
    [SerializeField] private bool autoStart = true;
    [SerializeField] SoftBoostButtonControl softBoostButtonControl;
    [SerializeField] List<GameObject> interactiveTutorialScreens;
    [SerializeField] private BaseObjective firstObjective;
    [SerializeField] private BaseObjective secondObjective;
    [SerializeField] private BaseObjective finalObjective;
    [SerializeField] List<SoldierBaseController> firstPiercingTargets;
    [SerializeField] SoldierBaseController finalPiercingTarget;
    [SerializeField] VehicleHealth outHouseHealth;
    [SerializeField] Observer[] objectiveObservers;
    MenuManager menuManager;
    Observer observer;
    int tutorialIndex = 0;
    int menuIndex = 0;
    bool goToNextScreen = true;
    private bool shownAirStrike = false;
    private bool shownPiercing = false;
    private bool firstFrame = true;
    private bool playedSound = false;
    /// <summary>
    /// Seconds since the first target of the current step went down; it only grows while at least
    /// one target is down and is zeroed on each step change.
    /// </summary>
    private float piercingTimer;
    private int piercingTargets;
    private bool justFired;
    private int piercingCount;
    private float delayTimer;
    // Use this for initialization
    void Start()
    {
        menuManager = FindObjectOfType<MenuManager>();

        observer = GetComponent<Observer>();

        softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.FollowTargetBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.WolfPackBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().onClick.AddListener(() => OnPiercingBullet());
        // Save the player's real bullet count before forcing a minimum of one, so the tutorial
        // shot is always available and OnDestroy can put the value back.
        piercingCount = GamePlayerStats.PenetratingBulletCount;
        if(piercingCount<1)
        GamePlayerStats.PenetratingBulletCount = 1;
        // Refresh the boost activation UI after changing the count; skipped when none is in the
        // scene.
        var b = FindObjectOfType<SoftBoostActivation>();
        if (b)
        {
            b.UpdateText();
        }
    }


    void LateUpdate()
    {
        // Steps are only evaluated once a MenuManager was found and FullscreenFader reports faded
        // out.
        if (menuManager && FullscreenFader.IsFadedOut)
        {
            if (goToNextScreen)
            {
                goToNextScreen = false;
            }
            
            CheckForTutorialInput(tutorialIndex);
        }
    }

    /// <summary>
    /// Moves to the next step and resets per-step state; resetting piercingTimer matters because
    /// each step measures its own kill window from zero.
    /// </summary>
    private void GoToNextTutorialScreen()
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
        // No step logic or timers run while either game mode shows its summary.
        if (SniperGameMode.IsInSummary || GunshipGameMode.IsInSummary)
            return;

        switch (index)
        {
            // Step 0 shows the prompt and waits for the piercing button.
            case 0:
                if (Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState)
                {

                }
                if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
                {
                    interactiveTutorialScreens[menuIndex].SetActive(true);
                }
                else
                {
                    interactiveTutorialScreens[menuIndex].SetActive(true);
                }

                // The button was pressed: hide the prompt and advance, clearing the flag for later
                // presses.
                if (shownPiercing)
                {
                    interactiveTutorialScreens[menuIndex].SetActive(false);
                    GoToNextTutorialScreen();
                    shownPiercing = false;
                }
                else
                {
                    int counter = 0;
                    for (int j = 0; j < firstPiercingTargets.Count; j++)
                    {
                        if (firstPiercingTargets[j].IsAlive)
                            counter++;
                    }
                    // Any missing live target means a kill happened before the boost was chosen;
                    // 0.4 s later the scene reloads with trigger count 0.
                    if (counter != firstPiercingTargets.Count)
                    {
                        piercingTimer += Time.deltaTime;
                        if (piercingTimer > 0.4f)
                        {
                            GamePlayerStats.TutorialTriggerCount = 0;
                            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                        }
                    }
                }
                break;
            // Step 1 requires one shot to kill every first target; firstCount counts survivors.
            case 1:
                int firstCount = 0;
                for (int j = 0; j < firstPiercingTargets.Count; j++)
                {
                    if (firstPiercingTargets[j].IsAlive)
                        firstCount++;
                }
                if (firstCount != firstPiercingTargets.Count)
                {
                    piercingTimer += Time.deltaTime;
                    // Some but not all dead after 0.4 s fails, e.g. three targets with one still
                    // alive at 0.5 s reloads with trigger count 0.
                    if (firstCount != 0 && piercingTimer > 0.4f)
                    {
                        GamePlayerStats.TutorialTriggerCount = 0;
                        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                    }
                    // All dead within 1 s of the first death succeeds: first died at 0 s, last at
                    // 0.3 s gives trigger count 1, observer slot 0 set to 1, and advance.
                    if (piercingTimer < 1f && firstCount == 0)
                    {
                        GamePlayerStats.TutorialTriggerCount = 1;

                        if (objectiveObservers[0])
                        {
                            objectiveObservers[0].triggerCount = 1;
                        }
                        piercingTimer = 0;

                        GoToNextTutorialScreen();

                    }
                    else if (piercingTimer > 1f)
                    {
                        // More than 1 s elapsed without success: reload, resetting the trigger
                        // count only when observer slot 0 is assigned.
                        if (objectiveObservers[0])
                        {
                            GamePlayerStats.TutorialTriggerCount = 0;
                        }
                        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                    }
                }
                break;
            // Step 2 waits until delayTimer passes 1 s; delayTimer is never reset, so this wait
            // happens once.
            case 2:
                delayTimer += Time.deltaTime;
                if (delayTimer < 1f)
                    return;
                if (Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState)
                {

                }
                if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
                {
                }
                // secondCounter counts how many of the final soldier and the outhouse are still
                // intact, from 0 to 2.
                int secondCounter = 0;
                if (finalPiercingTarget.IsAlive)
                    secondCounter++;
                if (outHouseHealth.health > 0)
                    secondCounter++;
                if (secondCounter != 2)
                {
                    piercingTimer += Time.deltaTime;
                    // Both destroyed inside the 0.8 s window completes the final objective.
                    if (piercingTimer < 0.8f)
                    {
                        if (secondCounter == 0)
                            finalObjective.GetComponent<ManualObjectiveCompletion>().IsCompleted = true;
                    }
                    else if (piercingTimer > 0.8f)
                    {
                        // Past 0.8 s without completion, reload with trigger count 1 when observer
                        // slot 0 is assigned.
                        if (!finalObjective.GetComponent<ManualObjectiveCompletion>().IsCompleted)
                        {
                            if (objectiveObservers[0])
                            {
                                GamePlayerStats.TutorialTriggerCount = 1;
                            }
                            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                        }
                    }
                }
                break;
            // Step 3 repeats the check with a 1.2 s window; success sets trigger count 0, failure
            // reloads with trigger count 2.
            case 3:
                int thirdCounter = 0;
                if (finalPiercingTarget.IsAlive)
                    thirdCounter++;
                if (outHouseHealth.health > 0)
                    thirdCounter++;
                if (thirdCounter != 2)
                {
                    piercingTimer += Time.deltaTime;
                    if (thirdCounter == 0 && piercingTimer < 1.2f)
                    {
                        GamePlayerStats.TutorialTriggerCount = 0;

                        finalObjective.GetComponent<ManualObjectiveCompletion>().IsCompleted = true;
                    }
                    else if (piercingTimer > 1.2f)
                    {
                        if (!finalObjective.GetComponent<ManualObjectiveCompletion>().IsCompleted)
                        {
                            GamePlayerStats.TutorialTriggerCount = 2;
                            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Restores the saved bullet count, but below tutorial stage 260 the count is forced to 0, e.g.
    /// stage 255 gives 0 and stage 260 keeps the saved value.
    /// </summary>
    private void OnDestroy()
    {
        GamePlayerStats.PenetratingBulletCount = piercingCount;
        if (GamePlayerStats.TutorialStage < 260)
            GamePlayerStats.PenetratingBulletCount = 0;
    }

    /// <summary>
    /// Marks the air strike prompt as used and hides and locks the cursor.
    /// </summary>
    private void OnAirStrike()
    {
        shownAirStrike = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// Listener on the piercing button: sets the flag read by step 0 and hides and locks the cursor
    /// for aiming.
    /// </summary>
    private void OnPiercingBullet()
    {
        shownPiercing = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
}
