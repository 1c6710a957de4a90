/*
 * Drives the menu scene's UI by tracking which main panel, top bar and popup are open, and
 * switching them by setting IsOpen and calling SetMenuItemState on Menu objects. Static flags set
 * before the scene loads, such as a direct return to the mission or war effort panel, a first-time
 * clear or a level-up, are read and cleared in ShowMenu to pick the first panel and one-off
 * popups. Popups are shown one at a time: requests made while one is open go into popUpQueue, and
 * ClosePopUpMenu shows the next one. Level loading checks and spends energy, shows a load screen
 * and runs a coroutine that drives progress sliders during an asynchronous scene load. The
 * remaining methods are button handlers for rewards, stores, settings, sounds and debug resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using tactical.gamemode;
using tactical.menu;
using tactical.menu.pinch;
using tactical.menu.store;
using tactical.misc;
using tactical.profiling;
using tactical.sound;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class MenuManager : MonoBehaviour {
    #region FIELDS
    /// <summary>
    /// The main panel now open. ShowMenu closes it before opening the next one. Its Inspector value
    /// is the panel Start opens first, unless goDirectlyToMainMenu replaces it.
    /// </summary>
    public Menu CurrentMenu;
    /// <summary>
    /// The top bar now shown. Only one is open at a time, because ShowTopMenu closes the previous
    /// one.
    /// </summary>
    public TopMenu CurrentTopMenu;
    /// <summary>
    /// The popup used for PINCH_POINT requests. ShowPinchPoint sets it to the pinch menu.
    /// </summary>
    public Menu CurrentPinchPoint;
    public Menu LoadScreen;
    /// <summary>
    /// The popup now on screen, or null when there is none. ShowPopUpMenu queues any new request
    /// while this is set, so ClosePopUpMenu must clear it before the next popup can appear.
    /// </summary>
    public Menu CurrentPopUpMenu;
    /// <summary>
    /// Popups waiting behind the current one, in request order. QueuePopUp adds each menu at most
    /// once, because it checks Contains first.
    /// </summary>
    public Queue<Menu> popUpQueue = new Queue<Menu>();

    /// <summary>
    /// While this is true, BackButtonPressed ignores presses.
    /// </summary>
    public static bool IsVoxelBusterPopupActive;
    /// <summary>
    /// Setting this ends the external popup state at the end of the frame. LateUpdate clears both
    /// flags, so the back button stays blocked for the rest of the frame in which this was set.
    /// </summary>
    public static bool TurnVoxelBusterPopupBoolFalse;
    /// <summary>
    /// Static, so it survives scene loads. ShowMenu reads it once to open the mission panel instead
    /// of the requested menu, then clears it.
    /// </summary>
    public static bool goDirectlyToMissionPanel;
    public static bool goDirectlyToWarEffortPanel;
    /// <summary>
    /// One-shot flag. Start swaps the first menu to StartMenu when it is set, and the first
    /// ShowMenu call clears it.
    /// </summary>
    public static bool goDirectlyToMainMenu;
    /// <summary>
    /// Raises the story request and the tutorial's LevelCleared hook the next time the mission
    /// panel opens directly. In this file only Reset clears it.
    /// </summary>
    public static bool finishedLevelForFirstTime;
    public static bool clearedNewChapter;
    /// <summary>
    /// Cleared by ShowMenu on a direct return to the mission panel.
    /// </summary>
    public static bool cameFromMissionPanel;
    public static bool cameFromWarEffortPanel;
    public static bool isUnlockingLevel;
    public static bool isPaningCrosshair;
    public static int numberOfUnlocks;
    public static int unlocksLeft;
    /// <summary>
    /// Set just before ClearPlayerPrefsCoroutine quits the application.
    /// </summary>
    public static bool resetPlayerPrefs = false;
    /// <summary>
    /// Used with AlreadyTakenDaily to decide whether the daily reward popup appears. It is static,
    /// so its value lasts across scene loads for the whole session.
    /// </summary>
    static bool hasShowedDaily;

    /// <summary>
    /// Found in Start. It may be absent, so most calls to it are guarded by a null check.
    /// </summary>
    private MenuTutorial menuTutorial;
    [SerializeField]
    public Menu MissionMenu;
    [SerializeField]
    private Menu WarEffortMenu;
    [SerializeField]
    private TopMenu TopMenu;
    [SerializeField]
    private Menu StartMenu;
    [SerializeField]
    private Menu AchivementMenu;
    [SerializeField]
    private Menu WeaponStore;
    [SerializeField]
    private Menu IAPCashStore;
    [SerializeField]
    private Menu IAPGoldStore;
    [SerializeField]
    private Menu IAPPackStore;
    [SerializeField]
    private Menu popUpBuyCashMenu;
    [SerializeField]
    private Menu popUpBuyEnergyMenu;
    [SerializeField]
    private Menu popUpBuyGoldMenu;
    [SerializeField]
    private Menu popUpBuyPackMenu;
    [SerializeField]
    private Menu popUpBuyRubiesMenu;
    [SerializeField]
    private Menu popUpBuyWeaponMenu;
    [SerializeField]
    private Menu popUpDailySwagMenu;
    [SerializeField]
    private Menu popUpLevelUpMenu;
    [SerializeField]
    private Menu popUpWeeklyMissionLoseMenu;
    [SerializeField]
    private Menu popUpWeeklyMissionWinMenu;
    [SerializeField]
    private Menu popUpMissionMenu;
    [SerializeField]
    private Menu popUpMissionRewardMenu;
    [SerializeField]
    private Menu popUpLevelUpNarrator;
    [SerializeField]
    private Menu popUpStarterPack;
    [SerializeField]
    private Menu popUpPinchMenu;
    [SerializeField]
    private Menu popUpLikeTheGameMenu;
    [SerializeField]
    private Menu popUpRateTheGameMenu;
    [SerializeField]
    private Menu popUpShowThePacksMenu;
    [SerializeField]
    private Menu popUpNotiDay1Swag1;
    [SerializeField]
    private Menu popUpNotiDay1Swag2;
    [SerializeField]
    private Menu popUpNotiDay1Swag3;
    [SerializeField]
    private Menu popUpStoryMenu;
    [SerializeField]
    private Menu gunShipLoadScreen;
    [SerializeField]
    private Menu techTreeMenu;
    [SerializeField]
    private Menu optionsMenu;
    [SerializeField]
    private tactical.menu.QualitySettings qualitySettings;
    [SerializeField]
    private Text sniperBriefingText;
    [SerializeField]
    private Text gunshipBriefingText;
    [SerializeField]
    private GameObject sniperStartMissionButton;
    [SerializeField]
    private GameObject gunshipStartMissionButton;
    [SerializeField]
    private GameObject updateGunButton;
    [SerializeField]
    private Text storyMenuText;
    [SerializeField]
    private ParticleSystem freeDiamondEffect;
    [SerializeField]
    private ParticleSystem clearedChapterEffect;
    [SerializeField]
    private ParticleSystem noEnergyEffect;
    [SerializeField]
    private ParticleSystem fullEnergyEffect;
    [SerializeField]
    private ParticleSystem levelUpEffect;
    [SerializeField]
    private GameObject blockPanel;

    /// <summary>
    /// Static copy of blockPanel, set in Start, so other scripts can reach it without a MenuManager
    /// reference. Start also hides it if it is active.
    /// </summary>
    public static GameObject BlockPanel;
    [SerializeField]
    private Toggle skipTutorialToggle;

    [SerializeField]
    private Menu regionSelectMenu;

    /// <summary>
    /// Name of the scene left before returning here. ShowMenu compares it with one specific scene
    /// name to reset and seed daily missions after a first-time clear.
    /// </summary>
    public static string lastSceneName = string.Empty;
    /// <summary>
    /// Scene name given to the string overload of LoadLevel. It is static, so it outlives this
    /// scene.
    /// </summary>
    public static string LevelToLoad = string.Empty;

    /// <summary>
    /// Set when a currency store is opened through BuyCash, BuyGold or BuyDiamonds. The next back
    /// press returns to WeaponStore once and clears it.
    /// </summary>
    private bool goBackToWeaponStore;
    /// <summary>
    /// True after TmpBuyEnergy found too few rubies. It stops BuyGold and BuyDiamonds from setting
    /// goBackToWeaponStore, so back leads to the mission panel. Every back press resets it.
    /// </summary>
    private bool buyingEnergy;
    /// <summary>
    /// Filled in Start from every LevelSelectButton found in the scene.
    /// </summary>
    private List<LevelInfoScriptableObject> levelInfo = new List<LevelInfoScriptableObject>();
    
    /// <summary>
    /// The running scene load, set by LoadWait, and null until a load begins. Update polls it to
    /// reveal the start buttons, and LaunchMission releases its activation.
    /// </summary>
    private AsyncOperation async;

    #endregion
    #region PROPERTIES
    /// <summary>
    /// Alias used by the energy checks to see whether the mission panel is open.
    /// </summary>
    public Menu LevelSelect {
        get { return MissionMenu; }
    }

    public Menu TechTreeMenu {
        get { return techTreeMenu; }
    }

    public Menu CashStore {
        get { return IAPCashStore; }
    }

    public Menu DiamondStore {
        get { return IAPGoldStore; }
    }

    public Menu BlackMarketStore {
        get { return IAPPackStore; }
    }

    /// <summary>
    /// Compares references, so it is true only when StartMenu is the current panel. Any other
    /// panel, or null, gives false.
    /// </summary>
    public bool StartMenuActive {
        get {
            return (CurrentMenu == StartMenu);
        }
    }

    public bool WarEffortMenuActive {
        get {
            return (CurrentMenu == WarEffortMenu);
        }
    }

    /// <summary>
    /// Unlike IsPopUpActive, this counts a popup as showing whenever one is referenced, even if its
    /// IsOpen is false.
    /// </summary>
    public bool IsShowingPopup {
        get { return (CurrentPopUpMenu != null); }
    }

	public PinchSystem pinchSystem;

    /// <summary>
    /// Set in Awake, so scripts that read it in their own Start see this scene's manager. A
    /// MenuManager that awakes later overwrites it.
    /// </summary>
    public static MenuManager Instance;
    #endregion

    /// <summary>
    /// Clears only the first-clear flag. The other static flags are cleared where they are
    /// consumed.
    /// </summary>
    public static void Reset() {
        finishedLevelForFirstTime = false;
    }

    NotificationsMaster notificationsMaster;

    void Awake() {
        Instance = this;
    }

    // Use this for initialization
    void Start() {
        // The order matters here. Level info and flags are gathered before the first ShowMenu
        // call, because that call consumes the go-directly flags.
        menuTutorial = FindObjectOfType<MenuTutorial>();

        BlockPanel = blockPanel;
        if (BlockPanel) {
            if (BlockPanel.activeSelf) {
                BlockPanel.SetActive(false);
            }
        }

        // Collects the level data of each LevelSelectButton found. The count is also used below to
        // tell whether this scene has a level select.
        LevelSelectButton[] levels = FindObjectsOfType<LevelSelectButton>();
        for (int i = 0; i < levels.Length; i++)
        {
            levelInfo.Add(levels[i].levelInfoScriptableObject);
        }

        // Must run before ShowMenu, because ShowMenu clears goDirectlyToMainMenu.
        if (goDirectlyToMainMenu) {
            CurrentMenu = StartMenu;
        }

        // Opens the Inspector-chosen menu, or the mission or war effort panel when a go-directly
        // flag is set.
        ShowMenu(CurrentMenu);
        if (CurrentTopMenu) {
            ShowTopMenu(CurrentTopMenu);
        }

        if (skipTutorialToggle) {
            skipTutorialToggle.isOn = GamePlayerStats.SkipTutorial;
        }

        // Resets the tutorial trigger count only in scenes that contain level buttons.
        if (levels.Length > 0) {
            GamePlayerStats.TutorialTriggerCount = 0;
        }

        // These settings checks run only when a mission panel is assigned. They only log, and
        // Start continues either way.
        if (MissionMenu) {
            if (!qualitySettings)
                Debug.LogError("qualitySettings field of MenuManager not set.");
            if (!optionsMenu)
                Debug.LogError("optionsMenu field of MenuManager not set.");
        }

        // Daily mission status is refreshed here only when the first panel is the start or war
        // effort menu. Entering the mission panel does its own check in ShowMenu.
        if (CurrentMenu == StartMenu || CurrentMenu == WarEffortMenu) {
            DailyMissionManager.instance.CheckDailyMissionStatus();
        }

        // The notifications master is optional. Without it, LoadLevel skips the energy reminder.
        if(FindObjectOfType<NotificationsMaster>() != null)
        {
            notificationsMaster = FindObjectOfType<NotificationsMaster>();
        }
        else
        {
            Debug.Log(">>>>>>>>>>>>>>>> NotoficationsMaster can't be found!! <<<<<<<<<<<<<<<<<");
        }

    }

    /// <summary>
    /// Shows the assigned top bar first, then StartMenu. ShowMenu may still redirect to another
    /// panel if a go-directly flag is set.
    /// </summary>
    public void ShowStartMenu() {
        if (TopMenu != null) {
            ShowTopMenu(TopMenu);
        }

        ShowMenu(StartMenu);
    }

    void Update() {
        // While activation is held back, async progress stops at 0.9. Reaching that value means
        // the scene is ready, so the start buttons appear for LaunchMission.
        if (async != null)
            if (async.progress >= 0.9f) {
                sniperStartMissionButton.SetActive(true);
                gunshipStartMissionButton.SetActive(true);
            }

        // After the tutorial, back is enabled on every panel except the mission panel. This
        // matches BackButtonPressed, which ignores presses there.
        if (TopMenu != null)
            if (MenuTutorial.TutorialDoneStatic())
                TopMenu.BackButtonEnabled = CurrentMenu != MissionMenu;

        // Reopens the top bar whenever the mission panel is showing without it, for example after
        // a load closed it.
        if (CurrentMenu == MissionMenu && TopMenu != null && !TopMenu.IsOpen) {
            ShowTopMenu(TopMenu);
        }
    }

	public void ChangeAccountButtonPressed()
	{
        // change account
        AccountManager.ChangeAccount();
	}

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the popup flag stays true for all input
    /// handlers in that frame.
    /// </summary>
    void LateUpdate() {
        if (TurnVoxelBusterPopupBoolFalse) {
            TurnVoxelBusterPopupBoolFalse = false;
            IsVoxelBusterPopupActive = false;
        }
    }

    /// <summary>
    /// Closes the given panel without changing CurrentMenu, so CurrentMenu may still point at it
    /// afterwards.
    /// </summary>
    public void CloseMenu(Menu menu) {
        menu.IsOpen = false;
        menu.SetMenuItemState();
    }

    /// <summary>
    /// Closes the old panel first so that only one main panel is open. Leaving the mission panel
    /// also clears the mission briefing selection.
    /// </summary>
    public void ShowMenu(Menu menu) {

        if (CurrentMenu != null) {
            if (CurrentMenu == MissionMenu) {
                MissionBriefingManager.Instance.SetScriptableInfo(null, null);
            }
            if (updateGunButton != null)
                updateGunButton.SetActive(false);
            CurrentMenu.IsOpen = false;
            CurrentMenu.SetMenuItemState();
        }

        // Entering the mission panel requests the daily reward popup if that reward has not been
        // taken, and otherwise checks for a daily mission. The popup is queued if another one is
        // showing.
        if (menu == MissionMenu) {
            if (!hasShowedDaily && popUpDailySwagMenu && !popUpDailySwagMenu.GetComponent<DailyRewardManager>().AlreadyTakenDaily()) {
                ShowPopUpMenu(PopUpMenu.DAILY_SWAG);
            }
            else {
                DailyMissionManager.instance.CheckForMission();

            }
        }

        // Cleared here so the StartMenu redirect from Start happens only once.
        if (goDirectlyToMainMenu) {
            goDirectlyToMainMenu = false;
        }

        // A pending direct return wins over the requested menu: the mission panel opens instead
        // and the end-of-level popups are raised. If MissionMenu or TopMenu is unassigned, it logs
        // and returns before the tutorial and store updates below.
        if (goDirectlyToMissionPanel) {

            if (MissionMenu == null) {
                Debug.Log("MissionMenu in: " + this.gameObject.name + " is null");
                return;
            }
            CurrentMenu = MissionMenu;
            CurrentMenu.IsOpen = true;
            CurrentMenu.SetMenuItemState();

            // MenuStart runs before the AlreadyTakenDaily check below.
            if (popUpDailySwagMenu)
                popUpDailySwagMenu.GetComponent<DailyRewardManager>().MenuStart();

            // Because popups pass through the queue, the daily reward and level-up requests made
            // here appear one after another rather than together. The STORY request has no case
            // that opens a popup.
            if (!hasShowedDaily && popUpDailySwagMenu && !popUpDailySwagMenu.GetComponent<DailyRewardManager>().AlreadyTakenDaily()) {
                ShowPopUpMenu(PopUpMenu.DAILY_SWAG);
            }

            cameFromMissionPanel = false;
            goDirectlyToMissionPanel = false;

            if (finishedLevelForFirstTime) {
                ShowPopUpMenu(PopUpMenu.STORY);
                if (menuTutorial) {
                    menuTutorial.LevelCleared();
                }
                // After a first-time clear of this one scene, daily mission stats are reset and
                // the first daily mission is set.
                if (lastSceneName == "004SniperWaveWinterDayEA") {
                    DailyMissionManager.instance.ResetDailyStats();
                    DailyMissionManager.instance.SetFirstDailyMission();
                }

            }

            // levelUp clears JustGainedLevel, so the popup appears once per level gained.
            if (GamePlayerStats.JustGainedLevel) {
                levelUp();
            }

            // clearedNewChapter is not cleared here, so the effect plays on each direct return
            // while it stays set.
            if (clearedNewChapter && clearedChapterEffect != null) {
                clearedChapterEffect.Play();
            }

            if (TopMenu == null) {
                Debug.Log("TopMenu in: " + this.gameObject.name + " is null");
                return;
            }

            ShowTopMenu(TopMenu);
        }
        else if (goDirectlyToWarEffortPanel) {
            if (WarEffortMenu == null) {
                Debug.Log("WarEffortMenu in: " + this.gameObject.name + " is null");
                return;
            }
            CurrentMenu = WarEffortMenu;
            CurrentMenu.IsOpen = true;
            CurrentMenu.SetMenuItemState();

            cameFromWarEffortPanel = false;
            goDirectlyToWarEffortPanel = false;

            if (GamePlayerStats.JustGainedLevel) {
                levelUp();
            }

            if (TopMenu == null) {
                Debug.Log("TopMenu in: " + this.gameObject.name + " is null");
                return;
            }

            ShowTopMenu(TopMenu);
        }
        else {
            CurrentMenu = menu;
            if (CurrentMenu != null) {
                CurrentMenu.IsOpen = true;
                CurrentMenu.SetMenuItemState();
            }
        }

        if (menuTutorial) {
            menuTutorial.MenuLoaded(CurrentMenu);
        }

        // Store panels are told apart by GameObject name. Renaming one in the scene stops its
        // component from being enabled.
        if (CurrentMenu.name == "IAP Sniper WPN") {
            var sniperStoreMenu = CurrentMenu.GetComponent<SniperRifleStore>();
            sniperStoreMenu.Show();
        }

        // Each store component is enabled only while its own panel is current, and disabled
        // otherwise. A missing component is logged only when its panel is opened.
        var cashStoreMenu = FindObjectOfType<CashStoreMenu>();
        if (CurrentMenu.name == "IAP Cash Store") {
            if (cashStoreMenu != null) {
                cashStoreMenu.enabled = true;
            }
            else {
                Debug.LogError("CashStoreMenu is missing in store menu-scene");
            }
        }
        else if (cashStoreMenu != null) {
            cashStoreMenu.enabled = false;
        }

        var goldStoreMenu = FindObjectOfType<GoldStoreMenu>();
        if (CurrentMenu.name == "IAP Gold Store") {
            if (goldStoreMenu != null) {
                goldStoreMenu.enabled = true;
            }
            else {
                Debug.LogError("GoldStoreMenu is missing in store menu-scene");
            }
        }
        else if (goldStoreMenu != null) {
            goldStoreMenu.enabled = false;
        }

        var packStoreMenu = FindObjectOfType<PackStoreMenu>();
        if (CurrentMenu.name == "IAP Pack Store") {
            if (packStoreMenu != null) {
                packStoreMenu.enabled = true;
            }
            else {
                Debug.LogError("PackStoreMenu is missing in store menu-scene");
            }
        }
        else if (packStoreMenu != null) {
            packStoreMenu.enabled = false;
        }

        var softBoostStoreMenu = FindObjectOfType<SoftBoostStoreMenu>();
        if (CurrentMenu.name == "IAP Soft Boost Store") {
            if (softBoostStoreMenu != null) {
                softBoostStoreMenu.enabled = true;
            }
            else {
                Debug.LogError("SoftBoostStoreMenu is missing in store menu-scene");
            }
        }
        else if (softBoostStoreMenu != null) {
            softBoostStoreMenu.enabled = false;
        }

        // Opening the tech tree resets the spam-upgrade pinch counter to 0 while the pinch system
        // is active.
        if (CurrentMenu == TechTreeMenu) {
            if (PinchSystem.Instance && PinchSystem.Instance.enabled) {
                PinchTypeNumber spamUpgrade = PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.SpamUpgrade);
                if (spamUpgrade != null)
                    spamUpgrade.NumCurrent = 0;
            }
        }

        // Clears any swipe in progress so that it does not carry over into the new panel.
        InputHelper.ResetSwipe();
    }

    /// <summary>
    /// Requests the level-up popup, which may be queued behind another, then fills its cash and
    /// diamond texts from the reward for the current PlayerLevel. The texts are found under
    /// Panel/MainPanel by child name, so renaming them in the prefab breaks this. The gold part of
    /// the reward is granted in CollectLevelUpReward but not shown here.
    /// </summary>
    void levelUp() {
        ShowPopUpMenu(PopUpMenu.LEVEL_UP);
        // Cleared at once so that a second ShowMenu pass does not raise another level-up popup.
        GamePlayerStats.JustGainedLevel = false;
        LevelUpReward levelReward = Rewards.GetLevelUpReward(GamePlayerStats.PlayerLevel);
        Transform levelUpPanel = popUpLevelUpMenu.transform.Find("Panel").Find("MainPanel");
        SceneHelpers.FindChildRecursive(levelUpPanel.gameObject, "CashText").GetComponent<Text>().text = levelReward.cashReward.ToString();
        SceneHelpers.FindChildRecursive(levelUpPanel.gameObject, "DiamondText").GetComponent<Text>().text = levelReward.rubyReward.ToString();

        if (levelUpEffect != null) {
            levelUpEffect.Play();
        }

        SoundManager.instance.PlaySound("level_up",1.5f);
    }

    /// <summary>
    /// Replaces the current popup at once, bypassing the queue and closing the previous one. Unlike
    /// ShowPopUpMenu, it also calls SetMenuItemState on both popups.
    /// </summary>
    public void ShowIngameTutorialMenu(Menu menu) {

        if (CurrentPopUpMenu != null) {
            if (CurrentPopUpMenu == MissionMenu) {
                MissionBriefingManager.Instance.SetScriptableInfo(null, null);
            }
            CurrentPopUpMenu.IsOpen = false;
            CurrentPopUpMenu.SetMenuItemState();
        }

        CurrentPopUpMenu = menu;
        CurrentPopUpMenu.IsOpen = true;
        CurrentPopUpMenu.SetMenuItemState();
    }

    /// <summary>
    /// Case by case: no popup or a closed one gives false. An open popup other than the starter
    /// pack gives true. With the starter pack open, the result is true only if the story popup is
    /// open too.
    /// </summary>
    public bool IsPopUpActive() {
        if (CurrentPopUpMenu == null || !CurrentPopUpMenu.IsOpen)
            return false;

        if (CurrentPopUpMenu.IsOpen && CurrentPopUpMenu != popUpStarterPack)
            return true;

        if (popUpStoryMenu.IsOpen)
            return true;

        return false;
    }

    /// <summary>
    /// Compares references only. ShowNarratorPopUpMenu opens the narrator without setting
    /// CurrentPopUpMenu, so this stays false in that case.
    /// </summary>
    public bool IsNarratorActive() {
        return (CurrentPopUpMenu == popUpLevelUpNarrator);
    }

    /// <summary>
    /// Keeps one popup at a time. If a popup is current, the request goes to QueuePopUp. Otherwise
    /// the matching menu becomes current and opens. STORY has no effect here.
    /// </summary>
    public void ShowPopUpMenu(PopUpMenu menu) {

        if (CurrentPopUpMenu) {
            QueuePopUp(menu);
            return;
        }

        switch (menu) {
            case PopUpMenu.BUY_CASH:
                CurrentPopUpMenu = popUpBuyCashMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.BUY_ENERGY:
                CurrentPopUpMenu = popUpBuyEnergyMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.BUY_GOLD:
                CurrentPopUpMenu = popUpBuyGoldMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.BUY_PACK:
                CurrentPopUpMenu = popUpBuyPackMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.BUY_RUBIES:
                CurrentPopUpMenu = popUpBuyRubiesMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.BUY_WEAPON:
                CurrentPopUpMenu = popUpBuyWeaponMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.DAILY_SWAG:
                CurrentPopUpMenu = popUpDailySwagMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.LEVEL_UP:
                CurrentPopUpMenu = popUpLevelUpMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            // The daily mission popup refreshes its info before it opens.
            case PopUpMenu.DAILY_MISSION:
                popUpMissionMenu.GetComponent<DailyMissionDisplayer>().UpdateInfo();
                CurrentPopUpMenu = popUpMissionMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.DAILY_MISSION_REWARD:
                CurrentPopUpMenu = popUpMissionRewardMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.WEEKLY_MISSION_WON:
                CurrentPopUpMenu = popUpWeeklyMissionWinMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.WEEKLY_MISSION_LOSE:
                CurrentPopUpMenu = popUpWeeklyMissionLoseMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            // STORY selects nothing, so CurrentPopUpMenu stays null and later requests are not
            // blocked.
            case PopUpMenu.STORY:
                break;
            case PopUpMenu.NARRATOR:
                CurrentPopUpMenu = popUpLevelUpNarrator;
                CurrentPopUpMenu.IsOpen = true;
                if (menuTutorial) {
                    menuTutorial.PopUpIsActive();
                }
                break;
            // Shows whatever CurrentPinchPoint holds, so it must be set first, as ShowPinchPoint
            // does.
            case PopUpMenu.PINCH_POINT:
                CurrentPopUpMenu = CurrentPinchPoint;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.STARTER_PACK:
                CurrentPopUpMenu = popUpStarterPack;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.DO_YOU_LIKE_THE_GAME:
                CurrentPopUpMenu = popUpLikeTheGameMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.RATE_THE_GAME:
                CurrentPopUpMenu = popUpRateTheGameMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;

            case PopUpMenu.SHOW_THE_PACKS:
                CurrentPopUpMenu = popUpShowThePacksMenu;
                CurrentPopUpMenu.IsOpen = true;
                break;

            case PopUpMenu.NOTI_DAY1_SWAG_1:
                CurrentPopUpMenu = popUpNotiDay1Swag1;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.NOTI_DAY1_SWAG_2:
                CurrentPopUpMenu = popUpNotiDay1Swag2;
                CurrentPopUpMenu.IsOpen = true;
                break;
            case PopUpMenu.NOTI_DAY1_SWAG_3:
                CurrentPopUpMenu = popUpNotiDay1Swag3;
                CurrentPopUpMenu.IsOpen = true;
                break;
        }
    }

    /// <summary>
    /// Used by the queue. It opens a Menu directly without checking for an open popup, so callers
    /// must make sure none is current.
    /// </summary>
    void ShowPopUpMenu(Menu menu)
    {
        CurrentPopUpMenu = menu;
        CurrentPopUpMenu.IsOpen = true;
    }

    /// <summary>
    /// Marks the pinch menu as a pinch point and stores it, but opens the show-the-packs popup. The
    /// pinch menu itself reaches the screen only through a PINCH_POINT request or the queue.
    /// </summary>
    public void ShowPinchPoint() {
        CurrentPinchPoint = popUpPinchMenu;
        CurrentPinchPoint.IsPinchPoint = true;

        ShowPopUpMenu(PopUpMenu.SHOW_THE_PACKS);

        var pinchPointMenu = FindObjectOfType<PinchPointStoreMenu>();

        // The store component is enabled only when the pinch menu's GameObject has exactly this
        // name.
        if (CurrentPinchPoint.name == "PinchPointMenu") {
            if (pinchPointMenu != null) {
                pinchPointMenu.enabled = true;
            }
            else {
                Debug.LogError("PinchPointStoreMenu is missing in store menu-scene");
            }
        }
        else if (pinchPointMenu != null) {
            pinchPointMenu.enabled = false;
        }
    }

    /// <summary>
    /// Closes the current popup, then shows the next queued one. Does nothing when no popup is
    /// current.
    /// </summary>
    public void ClosePopUpMenu() {
        if (CurrentPopUpMenu) {

            // Closing a pinch point notifies the pinch system and re-enables the pinch store
            // component.
            if (CurrentPopUpMenu.IsPinchPoint) {
                if (pinchSystem) {
                    pinchSystem.OnClosePinchPoint();
                }

                var pinchPointMenu = FindObjectOfType<PinchPointStoreMenu>();
                if (pinchPointMenu != null) {
                    pinchPointMenu.enabled = true;
                }

            }

            CurrentPopUpMenu.IsOpen = false;
            // Must be cleared before dequeuing, because ShowPopUpMenu(Menu) simply overwrites the
            // current popup.
            CurrentPopUpMenu = null;

            if (popUpQueue.Count > 0) {
               Menu menu = popUpQueue.Dequeue();
                // A pinch point is moved behind the rest. Example: the queue [pinch, levelUp]
                // shows levelUp and leaves [pinch]. The queue [pinch] on its own shows the pinch
                // point.
                if (menu.IsPinchPoint && popUpQueue.Count>0)
                {
                    // Place the pinch point at the end of the line
                    popUpQueue.Enqueue(menu);
                    menu = popUpQueue.Dequeue();
                }

                ShowPopUpMenu(menu);
            }

            // The tutorial is told a popup closed even when a queued popup opened in its place.
            if (menuTutorial) {
                menuTutorial.PopUpIsClosed();
            }
        }
    }

    /// <summary>
    /// The story and narrator popups are opened and closed directly, outside CurrentPopUpMenu and
    /// the queue, so they can show alongside another popup.
    /// </summary>
    public void CloseStoryPopUpMenu() {
        popUpStoryMenu.IsOpen = false;
        if (menuTutorial) {
            menuTutorial.PopUpIsClosed();
        }
    }

    public void ShowNarratorPopUpMenu() {
        popUpLevelUpNarrator.IsOpen = true;
        if (menuTutorial) {
            menuTutorial.PopUpIsActive();
        }
    }

    public void CloseNarratorPopUpMenu() {
        popUpLevelUpNarrator.IsOpen = false;
        if (menuTutorial) {
            menuTutorial.PopUpIsClosed();
        }
    }

    /// <summary>
    /// Keeps one top bar open: the previous one closes before the new one opens. The menu argument
    /// must not be null.
    /// </summary>
    public void ShowTopMenu(TopMenu menu) {
        if (CurrentTopMenu != null) {
            CurrentTopMenu.IsOpen = false;
        }

        CurrentTopMenu = menu;
        CurrentTopMenu.IsOpen = true;
    }

    public void CloseTopMenu() {
        if (CurrentTopMenu != null) {
            CurrentTopMenu.IsOpen = false;
        }
    }

    /// <summary>
    /// Adds the Menu for a request to the queue unless it is already there, so repeated requests
    /// while a popup is open show it once. Kinds without a case here are not queued, so requesting
    /// them while a popup is open has no effect. These are daily mission, the weekly results,
    /// starter pack, the rating prompts and show-the-packs.
    /// </summary>
    void QueuePopUp(PopUpMenu menu) {
        switch (menu) {
            case PopUpMenu.BUY_CASH:
                if (!popUpQueue.Contains(popUpBuyCashMenu)) {
                    popUpQueue.Enqueue(popUpBuyCashMenu);
                }
                break;
            case PopUpMenu.BUY_ENERGY:
                if (!popUpQueue.Contains(popUpBuyEnergyMenu)) {
                    popUpQueue.Enqueue(popUpBuyEnergyMenu);
                }
                break;
            case PopUpMenu.BUY_GOLD:
                if (!popUpQueue.Contains(popUpBuyGoldMenu)) {
                    popUpQueue.Enqueue(popUpBuyGoldMenu);
                }
                break;
            case PopUpMenu.BUY_PACK:
                if (!popUpQueue.Contains(popUpBuyPackMenu)) {
                    popUpQueue.Enqueue(popUpBuyPackMenu);
                }
                break;
            case PopUpMenu.BUY_RUBIES:
                if (!popUpQueue.Contains(popUpBuyRubiesMenu)) {
                    popUpQueue.Enqueue(popUpBuyRubiesMenu);
                }
                break;
            case PopUpMenu.BUY_WEAPON:
                if (!popUpQueue.Contains(popUpBuyWeaponMenu)) {
                    popUpQueue.Enqueue(popUpBuyWeaponMenu);
                }
                break;
            case PopUpMenu.DAILY_SWAG:
                if (!popUpQueue.Contains(popUpDailySwagMenu)) {
                    popUpQueue.Enqueue(popUpDailySwagMenu);
                }
                break;
            case PopUpMenu.LEVEL_UP:
                if (!popUpQueue.Contains(popUpLevelUpMenu)) {
                    popUpQueue.Enqueue(popUpLevelUpMenu);
                }
                break;
            case PopUpMenu.DAILY_MISSION_REWARD:
                if (!popUpQueue.Contains(popUpMissionRewardMenu)) {
                    popUpQueue.Enqueue(popUpMissionRewardMenu);
                }
                break;
            case PopUpMenu.STORY:
                break;
            case PopUpMenu.NARRATOR:
                if (!popUpQueue.Contains(popUpLevelUpNarrator)) {
                    popUpQueue.Enqueue(popUpLevelUpNarrator);
                }
                break;
            // Queues whatever CurrentPinchPoint refers to at the time of the request.
            case PopUpMenu.PINCH_POINT:
                if (!popUpQueue.Contains(CurrentPinchPoint)) {
                    popUpQueue.Enqueue(CurrentPinchPoint);
                }
                break;

            case PopUpMenu.NOTI_DAY1_SWAG_1:
                if (!popUpQueue.Contains(popUpNotiDay1Swag1)) {
                    popUpQueue.Enqueue(popUpNotiDay1Swag1);
                }
                break;
            case PopUpMenu.NOTI_DAY1_SWAG_2:
                if (!popUpQueue.Contains(popUpNotiDay1Swag2)) {
                    popUpQueue.Enqueue(popUpNotiDay1Swag2);
                }
                break;
            case PopUpMenu.NOTI_DAY1_SWAG_3:
                if (!popUpQueue.Contains(popUpNotiDay1Swag3)) {
                    popUpQueue.Enqueue(popUpNotiDay1Swag3);
                }
                break;
        }
    }

    /// <summary>
    /// Loads a scene by build index when energy is above 0: it shows a load screen, closes the top
    /// bar, starts LoadWait and spends one energy if the mode costs energy. With no energy, it asks
    /// the player to buy some instead.
    /// </summary>
    public void LoadLevel(int level) {

        if (GamePlayerStats.EnergyCurrency > 0) {
            // Index 6 uses the gunship load screen when one is assigned. Every other index uses
            // LoadScreen.
            if (level == 6 && gunShipLoadScreen) {
                ShowMenu(gunShipLoadScreen);
            }
            else {
                ShowMenu(LoadScreen);
            }

            CloseTopMenu();
            // The coroutine runs until its 0.25 s wait, so the energy is spent before the scene
            // load itself is started.
            StartCoroutine("LoadWait", level);

            if (GamePlayerStats.CostsEnergy) {
                GamePlayerStats.UseEnergy(1);
            }
        }
        else {
            ShowPopUpMenu(PopUpMenu.BUY_ENERGY);

            if (notificationsMaster != null)
                notificationsMaster.TriggerEnergyReminder();

            // The no-energy effect plays only while the mission panel is open.
            if (LevelSelect.IsOpen && noEnergyEffect != null) {
                noEnergyEffect.Play();
            }
        }
    }

    /// <summary>
    /// Loads a scene by name. It picks the sniper or gunship load screen, fills that screen's
    /// briefing text from the localization key, and hides its start button until Update sees the
    /// load is ready. It also stores the name in LevelToLoad. The energy rules match the int
    /// overload.
    /// </summary>
    public void LoadLevel(string level, bool sniperScene, string briefingTag) {
        if (GamePlayerStats.EnergyCurrency > 0) {
            if (!sniperScene && gunShipLoadScreen) {
                ShowMenu(gunShipLoadScreen);
                gunshipBriefingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(briefingTag);
                if (gunshipStartMissionButton)
                    gunshipStartMissionButton.SetActive(false);
            }
            else {
                ShowMenu(LoadScreen);
                sniperBriefingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(briefingTag);
                if (sniperStartMissionButton)
                    sniperStartMissionButton.SetActive(false);
            }

            LevelToLoad = level;

            // Closed directly rather than through CloseTopMenu, so CurrentTopMenu must be set
            // here.
            CurrentTopMenu.IsOpen = false;
            StartCoroutine("LoadWait", level);

            if (GamePlayerStats.CostsEnergy) {
                GamePlayerStats.UseEnergy(1);
            }
        }
        else {
            ShowPopUpMenu(PopUpMenu.BUY_ENERGY);
            if (notificationsMaster != null)
                notificationsMaster.TriggerEnergyReminder();

            if (LevelSelect.IsOpen && noEnergyEffect != null) {
                noEnergyEffect.Play();
            }
        }
    }

    /// <summary>
    /// Waits 0.25 s so the load screen shows, then loads the scene by build index and updates both
    /// sliders each frame. Activation is not held back, so the scene switches as soon as loading
    /// ends.
    /// </summary>
    IEnumerator LoadWait(int level) {
        Slider slider = LoadScreen.GetComponentInChildren<Slider>();
        Slider gunShipSlider = gunShipLoadScreen ? gunShipLoadScreen.GetComponentInChildren<Slider>() : null;
        yield return new WaitForSeconds(.25f);

        DurationTracker.StartTracking("SceneLoadEvent");
        async = SceneManager.LoadSceneAsync(level);

        while (!async.isDone) {
            // Load time is measured from the start of the load until progress reaches 0.9. The
            // IsTracking check keeps it from being stopped twice.
            if (async.progress >= 0.9f && DurationTracker.IsTracking("SceneLoadEvent")) {
                DurationTracker.StopTracking("SceneLoadEvent", true);
            }
            // Progress is scaled so that 0.9 fills the bar: a progress of 0.45 gives 0.5, and 0.9
            // gives 1.
            slider.value = async.progress / 0.9f;
            if (gunShipSlider)
                gunShipSlider.value = async.progress / 0.9f;
            yield return null;
        }
    }

    /// <summary>
    /// Like the int version, but activation is held back. The load stalls at 0.9, Update then shows
    /// the start buttons, and the scene switches only after LaunchMission sets
    /// allowSceneActivation.
    /// </summary>
    IEnumerator LoadWait(string level) {
        Slider slider = LoadScreen.GetComponentInChildren<Slider>();
        Slider gunShipSlider = gunShipLoadScreen ? gunShipLoadScreen.GetComponentInChildren<Slider>() : null;
        yield return new WaitForSeconds(.25f);

        DurationTracker.StartTracking("SceneLoadEvent");
        async = SceneManager.LoadSceneAsync(level);
        // Set in the same frame the operation is returned, so the scene cannot activate before
        // this line runs.
        async.allowSceneActivation = false;

        while (!async.isDone) {
            if (async.progress >= 0.9f && DurationTracker.IsTracking("SceneLoadEvent")) {
                DurationTracker.StopTracking("SceneLoadEvent", true);
            }
            slider.value = async.progress / 0.9f;
            if (gunShipSlider)
                gunShipSlider.value = async.progress / 0.9f;
            yield return null;
        }
    }

    /// <summary>
    /// UI event handlers that pass the control's current value to the stored settings.
    /// </summary>
    public void SetMusicVolume(Slider slider) {
        GamePlayerStats.SetMusicVolume(slider.value);
    }

    public void SetSoundVolume(Slider slider) {
        GamePlayerStats.SetSoundVolume(slider.value);
    }

    public void SetShowNotifications(Toggle toggle) {
        GamePlayerStats.SetShowNotifications(toggle.isOn);
    }

    /// <summary>
    /// Grants the cash, gold and rubies of the reward for the current PlayerLevel, using the same
    /// lookup levelUp used to fill the popup. It then closes the popup so the next queued one
    /// appears.
    /// </summary>
    public void CollectLevelUpReward() {
        LevelUpReward levelReward = Rewards.GetLevelUpReward(GamePlayerStats.PlayerLevel);
        GamePlayerStats.AddCash(levelReward.cashReward);
        GamePlayerStats.AddGold(levelReward.goldReward);
        GamePlayerStats.AddRubies(levelReward.rubyReward);
        ClosePopUpMenu();
    }

    /// <summary>
    /// Fixed rewards for the starter pack and the day 1 notification gifts. Each of these methods
    /// closes whatever popup is current afterwards.
    /// </summary>
    public void CollectStarterKitReward() {
		GamePlayerStats.AddCash(7500); //7500
        GamePlayerStats.AddRubies(10);
        GamePlayerStats.AddStars(6);
        ClosePopUpMenu();
    }

    public void CollectNotificationDay1Swag1() {
		GamePlayerStats.AddCash(10000); //10000
        GamePlayerStats.AddRubies(20);
        ClosePopUpMenu();
    }

    public void CollectNotificationDay1Swag2() {
        GamePlayerStats.AirStrikeCount += 10;
        GamePlayerStats.AddMarkersCount += 10;
        ClosePopUpMenu();
    }

    public void CollectNotificationDay1Swag3() {
        GamePlayerStats.AddRubies(10);
        GamePlayerStats.AddStars(10);
        GamePlayerStats.WolfPackCount += 5;
        GamePlayerStats.PenetratingBulletCount += 5;
        ClosePopUpMenu();
    }

    /// <summary>
    /// Ignored while an external popup is active or while the mission panel is showing, where the
    /// back button is disabled. Otherwise it sends an analytics event, counts a shop exit for every
    /// pinch kind, and moves back.
    /// </summary>
    public void BackButtonPressed() {
        if (IsVoxelBusterPopupActive || CurrentMenu == MissionMenu)
            return;

        // The count is kept per menu object and goes into an event key built from the menu name.
        // For example, the third press on a panel named Options sends BackbuttonOptions with the
        // value 3.
        CurrentMenu.backButtonPressedCount++;
        string eventName = "BackButtonPressed";
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("Backbutton" + CurrentMenu.name, CurrentMenu.backButtonPressedCount);
        Analytics.CustomEvent(eventName , dict);

        if (PinchSystem.Instance && PinchSystem.Instance.enabled) {
            // Every Kind value is tried. A kind without a registered pinch gives null and is
            // skipped.
            foreach (PinchTypeShopExit.Kind value in Enum.GetValues(typeof(PinchTypeShopExit.Kind))) {                
                PinchTypeShopExit shopExit = PinchSystem.Instance.GetPinch<PinchTypeShopExit>(value);
                if (shopExit != null) {
                    shopExit.IncrementShopExit();
                }
            }
        }

        // On the options panel, back only lets the quality settings handle the exit; no panel
        // switch happens here.
        if (CurrentMenu == optionsMenu) {
            //reset overlays from settings menu
            //not meant to be an ok button, but treat it as such. (patch)
            if(qualitySettings)
                qualitySettings.OnExitMenu();
        } else if (goBackToWeaponStore)
        {
            goBackToWeaponStore = false;
            ShowMenu(WeaponStore);
        }
        else
        {
            ShowMenu(MissionMenu);
        }

        // Any back press ends the buy-energy flow.
        buyingEnergy = false;
    }

    /// <summary>
    /// Releases the scene held back by the string LoadLevel. LoadWait must already have set async.
    /// </summary>
    public void LaunchMission() {
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// Grants a fixed amount of cash with no purchase.
    /// </summary>
    public void TmpBuyCash() {
        GamePlayerStats.AddCash(200000);
    }

    /// <summary>
    /// Remembers to return to the weapon store on the next back press.
    /// </summary>
    public void BuyCash() {
        ShowMenu(IAPCashStore);
        goBackToWeaponStore = true;
    }

    /// <summary>
    /// During the buy-energy flow the return flag is left unset, so back leads to the mission
    /// panel.
    /// </summary>
    public void BuyGold() {
        ShowMenu(IAPGoldStore);
        if(!buyingEnergy)
        goBackToWeaponStore = true;
    }

    public void BuyDiamonds() {
        ShowMenu(IAPGoldStore);
        if(!buyingEnergy)
        goBackToWeaponStore = true;
    }

    /// <summary>
    /// Opens the pack store without setting the return flag.
    /// </summary>
    public void BuyTech() {
        ShowMenu(IAPPackStore);
    }

    /// <summary>
    /// Trades 10 rubies for 5 energy. For example, 12 rubies become 2 rubies plus 5 energy. With
    /// fewer than 10 rubies, it closes this popup, marks the buy-energy flow and opens the rubies
    /// popup.
    /// </summary>
    public void TmpBuyEnergy() {
        if (GamePlayerStats.RubyCurrency >= 10) {
            GamePlayerStats.AddEnergy(5);
            GamePlayerStats.UseRubies(10);
            ClosePopUpMenu();

            if (LevelSelect.IsOpen && fullEnergyEffect != null) {
                fullEnergyEffect.Play();
            }
        }
        else {
            buyingEnergy = true;
            ClosePopUpMenu();
            // Opens the rubies popup directly, replacing any popup the close just took from the
            // queue.
            ShowPopUpMenu(popUpBuyRubiesMenu);
        }
    }

    //Scripting debug methods
    public void ClearPlayerPrefs() {
        StartCoroutine("ClearPlayerPrefsCoroutine");
    }

    /// <summary>
    /// Wipes all saved preferences, sets the reset flag, waits half a second and quits.
    /// </summary>
    IEnumerator ClearPlayerPrefsCoroutine() {
        PlayerPrefs.DeleteAll();
        resetPlayerPrefs = true;

        yield return new WaitForSeconds(.5f);
        Application.Quit();
    }

    /// <summary>
    /// Ticking the toggle sets TutorialStage to 100 and marks the tutorial cleared. Unticking
    /// resets the stage and chapter to 0 only while the stage is exactly 100, so any other stage is
    /// kept.
    /// </summary>
    public void ToggleSkipTutorial(Toggle toggle) {
        GamePlayerStats.SkipTutorial = toggle.isOn;

        if (toggle.isOn) {
            GamePlayerStats.TutorialStage = 100;
            menuTutorial.DebugTutorialCleared = true;
        }
        else if (GamePlayerStats.TutorialStage == 100) {
            GamePlayerStats.TutorialStage = 0;
            GamePlayerStats.ChapterIndex = 0;
            menuTutorial.DebugTutorialCleared = false;
        }
    }

    /// <summary>
    /// Button sound hooks. Each plays one or two named clips through the sound manager, and the
    /// section-entry buttons also play the click.
    /// </summary>
    public void PlayButtonClicked() {
        SoundManager.instance.PlaySound("button_click", 1f);
    }

    public void StartLevelButtonClicked() {
        SoundManager.instance.PlaySound("start_level", 1f);
    }

    public void BackButtonClicked() {
        SoundManager.instance.PlaySound("back_button", 1f);
    }

    public void ChangeChapterButtonClicked() {
        SoundManager.instance.PlaySound("chapter_change_slide", 1f);
    }

    public void WarEffortButtonClicked() {
        SoundManager.instance.PlaySound("enter_war_effort", 1f);
        SoundManager.instance.PlaySound("button_click", 1f);
    }

    public void WeponStoretButtonClicked() {
        SoundManager.instance.PlaySound("enter_weapon_screen", 1f);
        SoundManager.instance.PlaySound("button_click", 1f);
    }

    public void EnterStoreButtonClicked() {
        SoundManager.instance.PlaySound("enter_store_screen", 1f);
        SoundManager.instance.PlaySound("button_click", 1f);
    }

    /// <summary>
    /// Plays any clip by name, for buttons without a dedicated hook.
    /// </summary>
    public void ButtonClickedSound(string AudioName)
    {
        SoundManager.instance.PlaySound(AudioName, 1f);
    }

    /// <summary>
    /// Plays the free diamond particle effect, which needs the field to be assigned.
    /// </summary>
    public void PlayFreeDiamondEffect() {
        freeDiamondEffect.Play();
    }
}
