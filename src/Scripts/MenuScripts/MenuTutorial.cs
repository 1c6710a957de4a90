/*
 * Runs the menu tutorial as a table of steps keyed by GamePlayerStats.TutorialStage. The menu
 * system reports button clicks, cleared levels, loaded menus and popups. A click or cleared level
 * that matches the current step moves the stage to that step's nextStage, and every change
 * refreshes the narrator panel. Once the stage reaches 10000, or the tutorial is skipped, no step
 * is current and the narrator stays hidden.
 */
using System;
using SmartLocalization;
using tactical.gamemode;
using UnityEngine;
using UnityEngine.UI;

public class MenuTutorial : MonoBehaviour
{
    [Serializable]
    public class TutorialStep
    {
        [Tooltip("GamePlayerStats.TutorialStage this step runs at")]
        public int stage;
        [Tooltip("Localization key of what the narrator says")]
        public string textKey;
        [Tooltip("Name of the menu the step is shown in, empty for any menu")]
        public string menuName;
        [Tooltip("Name of the button the player must press, or penetratingBullets/airStrike/autoScan/damageBoost/wolfPack for the free soft boost buttons")]
        public string buttonName;
        [Tooltip("The step ends when the player clears a level instead of pressing a button")]
        public bool waitForLevelCleared;
        [Tooltip("Stage after this step, 10000 ends the tutorial")]
        public int nextStage;
    }

    public const int TutorialFinishedStage = 10000;

    [SerializeField]
    private TutorialStep[] steps = new TutorialStep[0];
    [SerializeField]
    private GameObject narratorPanel;
    [SerializeField]
    private Text narratorText;

    public Button penetratingBulletsButton;
    public Button airStrikeButton;
    public Button autoScanButton;
    public Button damageBoostButton;
    public Button wolfPackButton;
    public WarEffortButton selectedWarEffort;

    /// <summary>
    /// Treats the tutorial as finished on this instance only, without changing the stored stage.
    /// </summary>
    public bool DebugTutorialCleared;

    private Menu currentMenu;
    private bool popUpActive;

    public static bool TutorialDoneStatic()
    {
        return GamePlayerStats.TutorialStage >= TutorialFinishedStage || GamePlayerStats.SkipTutorial;
    }

    public bool TutorialDone()
    {
        return DebugTutorialCleared || TutorialDoneStatic();
    }

    void Start()
    {
        UpdateNarrator();
    }

    public void ButtonClicked(Button button)
    {
        TutorialStep step = CurrentStep();
        // Steps that wait for a cleared level ignore clicks, and a click on any other button
        // leaves the stage unchanged.
        if (step != null && !step.waitForLevelCleared && button != null && IsStepButton(step, button))
        {
            Advance(step);
        }
    }

    public void LevelCleared()
    {
        TutorialStep step = CurrentStep();
        if (step != null && step.waitForLevelCleared)
        {
            Advance(step);
        }
    }

    public void MenuLoaded(Menu menu)
    {
        currentMenu = menu;
        UpdateNarrator();
    }

    public void PopUpIsActive()
    {
        // This is a single flag, not a count: one close call shows the narrator again however many
        // popups were opened.
        popUpActive = true;
        UpdateNarrator();
    }

    public void PopUpIsClosed()
    {
        popUpActive = false;
        UpdateNarrator();
    }

    TutorialStep CurrentStep()
    {
        if (TutorialDone())
        {
            return null;
        }

        // The first step whose stage equals the stored stage wins. A stage with no step yields
        // null, which hides the narrator and ignores input until the stage changes elsewhere.
        foreach (TutorialStep step in steps)
        {
            if (step.stage == GamePlayerStats.TutorialStage)
            {
                return step;
            }
        }
        return null;
    }

    bool IsStepButton(TutorialStep step, Button button)
    {
        // The five soft boost names map to the serialized button fields; any other name is
        // compared with the clicked button's GameObject name.
        switch (step.buttonName)
        {
            case "penetratingBullets":
                return button == penetratingBulletsButton;
            case "airStrike":
                return button == airStrikeButton;
            case "autoScan":
                return button == autoScanButton;
            case "damageBoost":
                return button == damageBoostButton;
            case "wolfPack":
                return button == wolfPackButton;
        }
        return button.name == step.buttonName;
    }

    void Advance(TutorialStep step)
    {
        GamePlayerStats.TutorialStage = step.nextStage;
        UpdateNarrator();
    }

    void UpdateNarrator()
    {
        TutorialStep step = CurrentStep();
        // The narrator shows only when there is a current step, no popup and a text key, and the
        // step either names no menu or names the loaded one.
        bool show = step != null && !popUpActive && !string.IsNullOrEmpty(step.textKey)
            && (string.IsNullOrEmpty(step.menuName) || (currentMenu != null && currentMenu.name == step.menuName));

        if (narratorPanel != null)
        {
            narratorPanel.SetActive(show);
        }
        if (show && narratorText != null)
        {
            narratorText.text = LanguageManager.Instance.GetTextValue(step.textKey);
        }
    }
}
