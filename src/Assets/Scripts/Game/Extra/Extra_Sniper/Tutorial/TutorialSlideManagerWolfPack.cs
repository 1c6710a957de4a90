/*
 * Runs the wolf pack boost tutorial. Start disables the other boost buttons and the fire button,
 * wires the wolf pack button to OnWolfPack, saves the player's wolf pack count and tech level,
 * then forces at least one charge and tech level 5 and refreshes the boost UI. Update steps
 * through four stages: a prompt until the boost is used and all targets die, a refill to one
 * charge, a second prompt once a chosen soldier is rendered, and a final stage that keeps the
 * count at one. OnDestroy writes the saved values back.
 */
using System.Collections.Generic;
using tactical.camera;
using tactical.characters;
using tactical.objectivesystem;
using tactical.objectivesystem.completion;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.softboost;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class TutorialSlideManagerWolfPack : MonoBehaviour
{
    [SerializeField]
    private bool autoStart = true;
    [SerializeField] SoftBoostButtonControl softBoostButtonControl;
    [SerializeField] List<GameObject> interactiveTutorialScreens;
    [SerializeField] List<SoldierBaseController> wolfPackTargets;
    [SerializeField] SkinnedMeshRenderer visibleSoldier;
    [SerializeField]
    private BaseObjective firstObjective;
    [SerializeField]
    private Observer objectiveObserver;
    [SerializeField]
    private WolfPackBoost wolfPackBoost;
    MenuManager menuManager;
    Observer observer;
    int tutorialIndex = 0;
    int menuIndex = 0;
    bool goToNextScreen = true;
    private bool shownWolfPack = false;
    private bool firstFrame = true;
    private bool playedSound = false;
    private float wolfPackTimer;
    private int numWolfPackTargets;
    private SoftBoostActivation softBoostActivation;
    public AnimationCurve curve;
    /// <summary>
    /// The player's own values, captured in Start before being overridden and restored in
    /// OnDestroy.
    /// </summary>
    private int wolfPackCount;
    private int wolfPackTechLevel;
    [SerializeField]
    private UnityEngine.UI.Button fireButton;
    // Use this for initialization
    void Start()
    {
        menuManager = FindObjectOfType<MenuManager>();

        observer = GetComponent<Observer>();

        softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.FollowTargetBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.WolfPackBoostButtonObject.GetComponent<Button>().onClick.AddListener(() => OnWolfPack());
        numWolfPackTargets = wolfPackTargets.Count;
        softBoostActivation = FindObjectOfType<SoftBoostActivation>();
        wolfPackTechLevel = GamePlayerStats.TechWolfPackSniperLevel;
        wolfPackCount = GamePlayerStats.WolfPackCount;
        if (wolfPackCount < 1)
            GamePlayerStats.WolfPackCount = 1;
        GamePlayerStats.TechWolfPackSniperLevel = 5;
        // The tech level is raised before the boost recomputes its sniper maximum, so the
        // recomputation sees level 5.
        wolfPackBoost.UpdateMaxNumberOfSnipers();
        softBoostActivation.UpdateText();
        if (fireButton)
        {
            fireButton.interactable = false;
        }
    }
    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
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
                if (Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState)
                {
                    interactiveTutorialScreens[menuIndex].SetActive(false);
                }
                if (!shownWolfPack)
                {
                    interactiveTutorialScreens[menuIndex].SetActive(true);
                }
                // After the button press, hide the prompt and scan every target; one with health
                // above zero keeps the step open. Once none remain, complete the first objective,
                // clear the flag so step 2 needs a new press, and advance.
                if (shownWolfPack)
                {
                    interactiveTutorialScreens[menuIndex].SetActive(false);
                    bool soldiersLeft = false;
                    for (int i = 0; i < wolfPackTargets.Count; i++)
                    {
                        if (wolfPackTargets[i].HealthComponent.Health > 0f)
                        {
                            soldiersLeft = true;
                        }
                    }
                    if (!soldiersLeft)
                    {
                        firstObjective.GetComponent<ManualObjectiveCompletion>().IsCompleted = true;
                        shownWolfPack = false;
                        GoToNextTutorialScreen();
                    }
                }
                break;
            // Step 1 resets to exactly one charge and tech level 5, refreshes the label, and
            // advances in the same frame.
            case 1:
                GamePlayerStats.WolfPackCount = 1;
                softBoostActivation.UpdateText();
                GamePlayerStats.TechWolfPackSniperLevel = 5;
                GoToNextTutorialScreen();
                break;
            case 2:
                if (Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState)
                {
                    interactiveTutorialScreens[menuIndex].SetActive(false);
                }
                // The second prompt appears only while visibleSoldier's renderer is visible to
                // some camera, per Renderer.isVisible.
                if (!shownWolfPack && visibleSoldier.isVisible)
                {
                    interactiveTutorialScreens[menuIndex].SetActive(true);
                }
                // This step advances on the button press alone, without checking targets.
                if (shownWolfPack)
                {
                    interactiveTutorialScreens[menuIndex].SetActive(false);
                    GoToNextTutorialScreen();
                }
                break;
            case 3:
                // The final step sets the count to one charge every frame.
                GamePlayerStats.WolfPackCount = 1;
                softBoostActivation.UpdateText();
                break;
        }
    }

    /// <summary>
    /// The tech level is restored unconditionally; the saved count only above tutorial stage 250,
    /// otherwise it becomes 0, e.g. stage 250 gives 0 and stage 251 restores it.
    /// </summary>
    private void OnDestroy()
    {
        GamePlayerStats.TechWolfPackSniperLevel = wolfPackTechLevel;
        if (GamePlayerStats.TutorialStage > 250)
        {
            GamePlayerStats.WolfPackCount = wolfPackCount;
        }
            
        else
            GamePlayerStats.WolfPackCount = 0;
    }

    /// <summary>
    /// Listener on the wolf pack button: sets the flag read by steps 0 and 2 and hides and locks
    /// the cursor.
    /// </summary>
    private void OnWolfPack()
    {
        shownWolfPack = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
}
