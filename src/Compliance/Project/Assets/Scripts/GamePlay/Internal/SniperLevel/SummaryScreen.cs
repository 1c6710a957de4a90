/*
 * Builds the end-of-mission summary once, in Start, from static results the mission leaves in
 * SniperGamePlayer and GamePlayerStats, then hands control to buttons that restart, continue, buy
 * energy or apply ad rewards. Start freezes time and switches off the mission's cameras and
 * systems. It updates win and lose streaks, scores hits, merges star progress, grants experience
 * and cash, and picks a wave, sniper or gunship layout. With SkipSummary set it goes straight to
 * the main menu. While time is frozen, Update steps particle effects and the experience bar with
 * unscaled time. Continue and restart fade to black and load the next scene from the fader
 * callback, directly or through the LoadWait coroutine, and OnDestroy restores normal time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using SmartLocalization;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.markersystem;
using tactical.misc;
using tactical.objectivesystem;
using tactical.objects.vehicles.drone;
using tactical.sound;
using tactical.menu.pinch;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace tactical.menu.sniper
{
/// <summary>
/// All work happens in Start, so every static result it reads must be set before this scene loads.
/// It also clears objective info and secret IDs, so the next mission starts with both empty.
/// </summary>
public class SummaryScreen : MonoBehaviour
{
    // summary object references
    //ObjectiveSummary stuff
    [Header("")]
    [SerializeField] private GameObject objectiveSummary;
    [SerializeField] private Text expGainedText;
    [SerializeField] private Text cashGainedText;
    [SerializeField] private Text expWaveGainedText;
    [SerializeField] private Text headScoreText;
    [SerializeField] private Text bodyScoreText;
    [SerializeField] private Text legScoreText;
    [SerializeField] private Text armScoreText;
    [SerializeField] private Text totalScoreText;
    [SerializeField] private Text headCalcScoreText;
    [SerializeField] private Text bodyCalcScoreText;
    [SerializeField] private Text legCalcScoreText;
    [SerializeField] private Text armCalcScoreText;
    [SerializeField] private Text shots25Text;
    [SerializeField] private Text shots40Text;
    [SerializeField] private Text shots105Text;
    [SerializeField] private Text waveCashGainedText;
    [SerializeField] private Text waveDiamondGainedText;
    [SerializeField] private Text waveTechGainedText;
    [SerializeField] private GameObject waveAirStrikeGainedObject;
    [SerializeField] private GameObject waveAddMarkerGainedObject;
    [SerializeField] private GameObject waveDamageBoostGainedObject;
    [SerializeField] private GameObject waveWolfPackGainedObject;
    [SerializeField] private GameObject wavePiercingGainedObject;
    [SerializeField] private Text waveAirStrikeGainedText;
    [SerializeField] private Text waveAddMarkerGainedText;
    [SerializeField] private Text waveDamageBoostGainedText;
    [SerializeField] private Text waveWolfPackGainedText;
    [SerializeField] private Text wavePiercingGainedText;
    [SerializeField] private Button watchAdButton;

    [SerializeField] private ParticleSystem[] extraCashEffect;
    /// <summary>
    /// WatchedEnergyAd and Update use indices 0 and 1, so this array needs at least two entries
    /// once the energy effect is started.
    /// </summary>
    [SerializeField] private ParticleSystem[] watchedEnergyAdEffect;


    [SerializeField] private Text currentLevelText;
    [SerializeField] private Text newLevelText;
    /// <summary>
    /// Both bars hold fractions of the experience needed for the next level, and Update moves this
    /// one up toward newExpBar.
    /// </summary>
    [SerializeField] private Slider currentExpBar;
    [SerializeField] private Slider newExpBar;

    [SerializeField] private Text keysFoundText;

    [Header("Mission Texts:")]
    [SerializeField] private Text enemiesKilledText;
    [SerializeField] private Text friendlyKilledText;
    [SerializeField] private Text shotsFiredText;

    [Header("Wave Info: ")]
    [SerializeField] private Text ExpEarnedText;
    [SerializeField] private Text waveCompletedText;
    [SerializeField] private Text supplyDropText;
    [SerializeField] private Text EnemyKilledText;
    [SerializeField] private Text ExpearnedText;
    [SerializeField] private Text ResultText;
    [SerializeField] private Text WaveText;
    [SerializeField] private Text SupplyText;
    [SerializeField] private Text EnemyText;

    /// <summary>
    /// BuyEnergy or WatchedEnergyAd sets this flag. While it is true, Update steps the energy
    /// effects by hand, because frozen time would otherwise stop them.
    /// </summary>
    private bool simulateEnergyEffect = false;
    public GameObject victoryScreen;
    public GameObject defeatScreen;
    public GameObject waveScreen;
    public GameObject returningToMissionPanel;
    public GameObject[] gameObjectsToHideWhenSkippingSummary;
    /// <summary>
    /// Found in Start and used only on non-wave wins, to animate the stars earned.
    /// </summary>
    LevelRankAnimationDistributer levelRankAnimation;
    /// <summary>
    /// Cash added during this summary. It stays zero on wave levels, skipped summaries and defeats,
    /// which also makes the WatchedAd bonus zero.
    /// </summary>
    int cashRewardGained = 0;
    /// <summary>
    /// Read from the BestWave key, and -1 when no record has been stored. It is only shown and
    /// reported for wave levels.
    /// </summary>
    int bestWaveNum = 0;
    int waveNumberReached = 0;

    public GameObject sniperScreen;
    public GameObject gunshipScreen;
    public GameObject waveScreenpanel;

    [SerializeField] private GameObject WaveBailedPanelBronze;
    [SerializeField] private GameObject WaveBailedPanelSilver;
    [SerializeField] private GameObject WaveBailedPanelGold;
    [SerializeField] private GameObject WaveBailedPanelPlatinum;

    [SerializeField] private Text WaveBailedTextBronze;
    [SerializeField] private Text WaveBailedTextSilver;
    [SerializeField] private Text WaveBailedTextGold;
    [SerializeField] private Text WaveBailedTextPlatinum;

    [SerializeField] private GameObject WaveDefeatedPanel;
    [SerializeField] private GameObject summaryRootGameObject;
    [SerializeField] private GameObject SummaryText;

    [SerializeField] private GameObject headShotPanel;
    [SerializeField] private GameObject torsoShotPanel;
    [SerializeField] private GameObject legShotPanel;
    [SerializeField] private GameObject armShotPanel;

    [Header("Bodypart values: ")]
    [SerializeField] private int headValue = 100;
    [SerializeField] private int bodyValue = 50;
    [SerializeField] private int legValue = 10;
    [SerializeField] private int armValue = 10;

    [SerializeField] private Camera mainCamera;

    [SerializeField] private Image starsAwarded;
    [SerializeField] private Sprite[] starsSprites;
    [SerializeField] private MeshRenderer[] secretMeshes;

    [Header("Rewards: ")]
    [SerializeField] float xpChapterValue = 10;

    [SerializeField] float xpLevelValue = 1;
    [SerializeField] float xpPercentageAfterFirstWin = 0.2f;
    /// <summary>
    /// The cash reward is (ChapterIndex + 1) * cashChapterValue + LevelIndex * cashLevelValue,
    /// scaled by cashPercentageAfterFirstWin on a replay. With the +1, chapter index 0 still earns
    /// cashChapterValue.
    /// </summary>
    [SerializeField] float cashChapterValue = 100;
    [SerializeField] private float cashLevelValue;
    [SerializeField] float cashPercentageAfterFirstWin = 0.25f;

    [SerializeField] Image[] secretBgs;
    [SerializeField] private Menu popUpBuyEnergyMenu;
    [SerializeField] private Menu loadingScreen;
    [SerializeField] private GameObject genericDiamondStore;
    /// <summary>
    /// Looked up by name in Start. It is destroyed on restart, and on a continue that follows a
    /// loss.
    /// </summary>
    GameObject soundObject;

    [SerializeField] private ParticleSystem backgroundDefeatEffect;
    [SerializeField] private ParticleSystem[] backgroundVictoryEffect;

    /// <summary>
    /// Kept so LoadWait can read its progress into the loading slider.
    /// </summary>
    AsyncOperation async;

    /// <summary>
    /// Lets repeated clicks on continue start only one fade and one scene load.
    /// </summary>
    bool continuePressed = false;

    private void Start()
    {
        PauseGame.paused = false;
        waveNumberReached = GamePlayerStats.WaveNumberReached;
        bestWaveNum = PlayerPrefs.GetInt("BestWave", -1);
        // Releases the cursor so the summary buttons can be clicked.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        // Players below tutorial stage 1250 do not get the watch-ad button.
        if (GamePlayerStats.TutorialStage < 1250)
        {
            watchAdButton.gameObject.SetActive(false);
        }
        // The mission objects still exist behind this screen. Music is faded, and the drone, pause
        // menu, objective system and marker system are deactivated so they stop updating and
        // rendering under the summary.
        levelRankAnimation = FindObjectOfType<LevelRankAnimationDistributer>();
        MusicController musicController = FindObjectOfType<MusicController>();
        if (musicController)
        {
            musicController.FadeOutMusic(true);
        }
        SecretDroneController drone = FindObjectOfType<SecretDroneController>();
        if (drone)
        {
            drone.gameObject.SetActive(false);
        }
        FullscreenFader.FadeOut(1f);
        PauseGame pauseMenu = FindObjectOfType<PauseGame>();
        if (pauseMenu)
        {
            pauseMenu.gameObject.SetActive(false);
        }
        ObjectiveSystem objectiveSystem = FindObjectOfType<ObjectiveSystem>();
        if (objectiveSystem)
        {
            objectiveSystem.gameObject.SetActive(false);
        }
        MarkerSystem markerSystem = FindObjectOfType<MarkerSystem>();
        if (markerSystem)
        {
            markerSystem.gameObject.SetActive(false);
        }
        // Time stays frozen for the whole summary. Every camera except mainCamera is disabled so
        // only the summary view renders. OnDestroy, continue and the skip path set the scale back
        // to 1.
        Camera[] cameras = FindObjectsOfType<Camera>();
        TimeScaleManager.SetTimeScale(0f);
        foreach (Camera cam in cameras)
        {
            if (cam.GetHashCode() != mainCamera.GetHashCode())
            {
                cam.enabled = false;
            }
        }
        // Localized labels followed by the mission's raw counters.
        enemiesKilledText.text = $"{LanguageManager.Instance.GetTextValue("M184")} {SniperGamePlayer.EnemiesKilled}";
        friendlyKilledText.text = $"{LanguageManager.Instance.GetTextValue("M185")} {SniperGamePlayer.FriendlyKilled}";
        shotsFiredText.text = $"{LanguageManager.Instance.GetTextValue("M186")} {SniperGamePlayer.ShotsFired}";

        shots25Text.text = $"SHOTS FIRED 25 MM: {SniperGamePlayer.ShotsFired25}";
        shots40Text.text = $"SHOTS FIRED 40 MM: {SniperGamePlayer.ShotsFired40}";
        shots105Text.text = $"SHOTS FIRED 105 MM: {SniperGamePlayer.ShotsFired105}";

        // Found by name, so the scene needs an object called MissionTimeText with a Text
        // component. The time shows three decimals, so 12.3456 becomes 12.346.
        Text missionTime = GameObject.Find("MissionTimeText").GetComponent<Text>();
        missionTime.text = "MISSION TIME: " + string.Format("{0:F3}", SniperGamePlayer.GameTime);

        // A mission time of 15 or less counts toward this achievement whether the mission was won
        // or lost.
        if (SniperGamePlayer.GameTime <= 15)
        {
            AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.FinishInLessThen15Seconds);
        }

        // Set true again further down only when this win is a first clear.
        MenuManager.finishedLevelForFirstTime = false;
        soundObject = GameObject.Find("SummaryAndChestMusic");

        // A loss increments the lose streak and zeroes the win streak, and a win does the
        // opposite. This only happens once the tutorial is done and the pinch system exists and is
        // enabled, and any missing counter is skipped.
        if (!SniperGamePlayer.WonLevel)
        {
            if (MenuTutorial.TutorialDoneStatic() && PinchSystem.Instance
                && PinchSystem.Instance.enabled)
            {
                PinchTypeNumber winStreak =
                    PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.LoseStreak);
                if (winStreak != null)
                {
                    winStreak.NumCurrent++;
                }

                winStreak = PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.WinStreak);
                if (winStreak != null)
                {
                    winStreak.NumCurrent = 0;
                }
            }

            if (SniperGamePlayer.FailureReason != null)
            {
                // On a defeat with a reason, the scene must contain MissionFailureReasonText. The
                // reason is shown upper-cased.
                Text missionFailure = GameObject.Find("MissionFailureReasonText").GetComponent<Text>();
                missionFailure.text = SniperGamePlayer.FailureReason.ToUpper();
            }
        }
        else if (MenuTutorial.TutorialDoneStatic() && PinchSystem.Instance
                 && PinchSystem.Instance.enabled)
        {
            PinchTypeNumber winStreak =
                PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.WinStreak);
            if (winStreak != null)
            {
                winStreak.NumCurrent++;
            }

            winStreak = PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.LoseStreak);
            if (winStreak != null)
            {
                winStreak.NumCurrent = 0;
            }
        }


        // starCheck decides the second star. It stays true only if every objective is completed,
        // and it also stays true when there are no objectives at all.
        bool starCheck = true;
        SortedList objectiveInfo = SniperGamePlayer.ObjectiveInfo;
        for (int i = 0; i < objectiveInfo.Count; i++)
        {
            SummaryScreenInfo sumInfo = (SummaryScreenInfo)objectiveInfo.GetByIndex(i);
            // One row prefab is loaded from Resources for each objective and parented under
            // objectiveSummary. Incomplete rows get their image hidden and their text wrapped in a
            // light grey colour tag.
            GameObject instance = (GameObject)Instantiate(Resources.Load("Menu/MissionSummaryObjectiveRow"),
                Vector3.zero, Quaternion.identity, objectiveSummary.transform);
            instance.transform.localPosition = Vector3.zero;

            Text lbl = instance.GetComponentInChildren<Text>();

            if (!sumInfo.isCompleted)
            {
                starCheck = false;
                SetImageAlpha(instance.GetComponentInChildren<Image>(), 0f);
                lbl.text = "<color=#C6C6C6FF>" + sumInfo.objectiveText;
                lbl.text += "</Color>";
            }
            else
            {
                lbl.text = sumInfo.objectiveText;
            }
        }

        // Cleared after use so the next mission fills it from scratch.
        SniperGamePlayer.ObjectiveInfo.Clear();
        BitArray secretLvlInf;

        // Key progress is a saved int for the last played scene, or -1 when none is stored. Its
        // bytes become a BitArray in which bit i marks key i as found. The fallback is 24 clear
        // bits, so every key shows as missing.
        int secrets = GamePlayerStats.GetKeyProgressForScene(PlayerPrefs.GetString("LastSniperScene"));
        if (secrets != -1)
        {
            byte[] seecretBytes = BitConverter.GetBytes(secrets);
            secretLvlInf = new BitArray(seecretBytes);
        }
        else
        {
            secretLvlInf = new BitArray(new byte[3]);
        }
        int sec = 0;
        // Found keys are drawn opaque and missing ones at quarter alpha. sec counts found keys and
        // feeds both keysFoundText and the third star. Bits beyond the mesh count are ignored.
        for (int i = 0; i < secretMeshes.Length; i++)
        {
            if (secretLvlInf.Get(i))
            {
                secretMeshes[i].material.color = new Color(1f, 1f, 1f, 1f);
                sec++;
            }
            else
            {
                secretMeshes[i].material.color = new Color(1f, 1f, 1f, 0.25f);
            }
        }

        keysFoundText.text = $"{sec}/3";

        for (int i = 0; i < SniperGamePlayer.SecretIDs.Count; i++)
        {
            // Each secret picked up in this run is used as an index into secretBgs and set to full
            // alpha. The list is cleared near the end of Start.
            secretBgs[SniperGamePlayer.SecretIDs[i]].color = new Color(secretBgs[SniperGamePlayer.SecretIDs[i]].color.r,
                secretBgs[SniperGamePlayer.SecretIDs[i]].color.g, secretBgs[SniperGamePlayer.SecretIDs[i]].color.b,
                1f);
        }

        float reference = 1f;
        if (GamePlayerStats.TotalEnemiesKilled > 0)
        {
            reference = GamePlayerStats.TotalEnemiesKilled;
        }

        // The score is the weighted sum of hits: with the defaults, 2 head hits and 1 body hit
        // give 2*100 + 1*50 = 250. A score of zero or less is lifted to 500. Missions that are
        // neither sniper nor wave levels always score 1000, with the body-part panels hidden.
        float levelScore = ((SniperGamePlayer.bodypartHitCounter.headCounter * headValue) +
                            (SniperGamePlayer.bodypartHitCounter.bodyCounter * bodyValue)
                            + (SniperGamePlayer.bodypartHitCounter.legCounter * legValue) +
                            (SniperGamePlayer.bodypartHitCounter.armCounter * armValue));


        if (levelScore <= 0)
        {
            levelScore = 500;
        }


        if (!SniperGamePlayer.IsInSniperLevel && !SniperGamePlayer.IsInWaveLevel)
        {
            levelScore = 1000;
            headShotPanel.SetActive(false);
            torsoShotPanel.SetActive(false);
            legShotPanel.SetActive(false);
            armShotPanel.SetActive(false);
        }

        // Truncated to a whole number before it is displayed and before AddScore.
        levelScore = (int)levelScore;
        headScoreText.text = (SniperGamePlayer.bodypartHitCounter.headCounter * headValue).ToString();
        headCalcScoreText.text = SniperGamePlayer.bodypartHitCounter.headCounter + " * " + headValue;
        bodyScoreText.text = (SniperGamePlayer.bodypartHitCounter.bodyCounter * bodyValue).ToString();
        bodyCalcScoreText.text = SniperGamePlayer.bodypartHitCounter.bodyCounter + " * " + bodyValue;
        legScoreText.text = (SniperGamePlayer.bodypartHitCounter.legCounter * legValue).ToString();
        legCalcScoreText.text = SniperGamePlayer.bodypartHitCounter.legCounter + " * " + legValue;
        armScoreText.text = (SniperGamePlayer.bodypartHitCounter.armCounter * armValue).ToString();
        armCalcScoreText.text = SniperGamePlayer.bodypartHitCounter.armCounter + " * " + armValue;
        totalScoreText.text = ((int)levelScore).ToString();
        Debug.Log(" levelScore " + levelScore);


        // These texts are filled again after the win branch, because HandleLevelUp can change the
        // level.
        currentLevelText.text = GamePlayerStats.PlayerLevel.ToString();
        newLevelText.text = (GamePlayerStats.PlayerLevel + 1).ToString();

        FullscreenFader.FadeOut(1f);

        // Reset for each summary, and set again only by a first clear of the last level in a
        // chapter.
        MenuManager.clearedNewChapter = false;


        if (SniperGamePlayer.WonLevel)
        {
            Analytics.CustomEvent("Level Information",
                new Dictionary<string, object>() { { "Outcome", "Success" } });
            Analytics.CustomEvent("Level Information",
                new Dictionary<string, object>()
                {
                    { PlayerPrefs.GetString("LastSniperScene"), "Success" }
                });
            // Wins count toward a mission-type achievement and daily mission, while regular
            // missions only advance the missions-played daily counter.
            if (GamePlayerStats.isMiniGunLevel)
            {
                AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.MiniGunMissionPlayed);
                DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes
                    .MiniGunPlayed);
            }
            else if (GamePlayerStats.isGunShipLevel)
            {
                AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.GunMissonPlayed);
                DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes
                    .GunShipPlayed);
            }
            else
            {
                DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes
                    .MissionsPlayed);
            }

            // Victory effects are switched on here, and Update steps them with unscaled time.
            for (int i = 0; i < backgroundVictoryEffect.Length; i++)
            {
                if (backgroundVictoryEffect[i] != null)
                {
                    backgroundVictoryEffect[i].gameObject.SetActive(true);
                }
            }

            // sentAnalyticsLevelData keeps one character per overall level. A '1' at this level's
            // index becomes '2' and is saved under level_index before level_complete is sent, so
            // later wins do not send it again.
            if (GamePlayerStats.sentAnalyticsLevelData[GamePlayerStats.OverallLevelIndex] == '1')
            {
                StringBuilder sb = new StringBuilder(GamePlayerStats.sentAnalyticsLevelData);
                sb[GamePlayerStats.OverallLevelIndex] = '2';
                GamePlayerStats.sentAnalyticsLevelData = sb.ToString();
                PlayerPrefs.SetString("level_index", GamePlayerStats.sentAnalyticsLevelData);
                Analytics.CustomEvent("level_complete",
                    new Dictionary<string, object>() { { "level_index", GamePlayerStats.OverallLevelIndex } });
            }

            // Score is added only on a win.
            GamePlayerStats.AddScore(levelScore);

            victoryScreen.SetActive(true);
            defeatScreen.SetActive(false);
            waveScreen.SetActive(false);
            SummaryText.SetActive(true);
            string sceneName = PlayerPrefs.GetString("LastSniperScene");

            // Tally stars
            int progress = GamePlayerStats.GetProgressForScene(sceneName);
            // Saved progress of 0 means the scene has never been cleared, so this win is a first
            // clear.
            if (progress == 0)
            {
                MenuManager.finishedLevelForFirstTime = true;
                MenuManager.lastSceneName = sceneName;

                if (PinchSystem.Instance && PinchSystem.Instance.enabled)
                {
                    // The level ID is the scene name's leading digits, so a name starting with 12
                    // gives 12. A name without leading digits fails TryParse, and no pinch is
                    // marked.
                    string levelIdStr = Regex.Match(sceneName, @"^\d+").Value;
                    if (int.TryParse(levelIdStr, out int levelId))
                    {
                        PinchTypeLevelClear levelClear = PinchSystem.Instance.GetPinch<PinchTypeLevelClear>(levelId);
                        if (levelClear)
                        {
                            levelClear.Cleared = true;
                        }
                    }
                }

                // Check new chapter
                if (GamePlayerStats.InLastLevelInChapter)
                {
                    if (PinchSystem.Instance && PinchSystem.Instance.enabled)
                    {
                        // The chapter pinch is looked up with ClearedChapters - 1 before the
                        // counter is incremented just below.
                        PinchTypeChapterClear chapterClear =
                            PinchSystem.Instance.GetPinch<PinchTypeChapterClear>(
                                GamePlayerStats.ClearedChapters - 1);
                        if (chapterClear)
                        {
                            chapterClear.Cleared = true;
                        }
                    }

                    // This runs only on a first clear of the chapter's last level, so replays do
                    // not advance ClearedChapters.
                    GamePlayerStats.ClearedChapters++;
                    Debug.Log("We have progressed to a new chapter! " + GamePlayerStats.ClearedChapters);
                }
            }
            else
            {
                MenuManager.finishedLevelForFirstTime = false;
            }

            // A win always earns the first star. The second needs every objective completed, and
            // the third needs all three keys.
            int starsGained = 1;
            int starsGained2 = starCheck ? 1 : 0;
            int starsGained3 = sec == 3 ? 1 : 0;

            Analytics.CustomEvent("Level Information",
                new Dictionary<string, object>() { { "Rank", starsGained + starsGained2 + starsGained3 } });

            int starProgress = 0;
            // Stars are packed one per byte: first in bits 16-23, second in 8-15, third in 0-7.
            // Because * binds tighter than <<, 2 * 8 is 16. A win with all objectives and two keys
            // gives 0x010100.
            starProgress |= starsGained << 2 * 8;
            starProgress |= starsGained2 << 1 * 8;
            starProgress |= starsGained3 << 0 * 8;

            // Unpacks the saved stars the same way. Since >> binds tighter than &, each value is
            // (progress >> n) & 0xFF.
            int oldStar1 = progress >> 2 * 8 & 0xFF;
            int oldStar2 = progress >> 1 * 8 & 0xFF;
            int oldStar3 = progress >> 0 * 8 & 0xFF;

            // The saved value keeps every star ever earned: a star already set stays set, and a
            // new one is added. For example, saved 0x010001 and this run 0x010100 give 0x010101.
            int starTopProgress = 0;
            starTopProgress |= starsGained << 2 * 8;
            if (oldStar2 == 0)
            {
                starTopProgress |= starsGained2 << 1 * 8;
            }
            else
            {
                starTopProgress |= oldStar2 << 1 * 8;
            }

            if (oldStar3 == 0)
            {
                starTopProgress |= starsGained3;
            }
            else
            {
                starTopProgress |= oldStar3;
            }

            if (!SniperGamePlayer.IsInWaveLevel)
            {
                // Receives both the best-ever stars and this run's stars. Wave levels skip it.
                levelRankAnimation.Init(starTopProgress, starProgress);
            }

            GamePlayerStats.SetProgressForScene(sceneName, starTopProgress);

            // A star is added to the player's total only if its slot was empty before, so
            // replaying never counts a star twice.
            if (oldStar1 == 0)
            {
                GamePlayerStats.AddStars(starsGained);
            }

            if (oldStar2 == 0)
            {
                GamePlayerStats.AddStars(starsGained2);
            }

            if (oldStar3 == 0)
            {
                GamePlayerStats.AddStars(starsGained3);
            }

            // Read before HandleLevelUp, so the bars below divide by the threshold that applied
            // before any level up.
            float expForNextLevel = GamePlayerStats.ExperienceForNextLevel;

            // With the defaults, chapter 2 and level 5 give 2*10 + 5*1 = 25 on a first clear and
            // (int)(25*0.2) = 5 on a replay.
            int expRewardAmount = ((int)((GamePlayerStats.ChapterIndex * xpChapterValue) +
                                         (GamePlayerStats.LevelIndex * xpLevelValue)));

            if (MenuManager.finishedLevelForFirstTime)
            {
                SniperGamePlayer.ExpReward = expRewardAmount;

                if (GamePlayerStats.InLastLevelInChapter)
                {
                    MenuManager.clearedNewChapter = true;
                }
            }
            else
            {
                SniperGamePlayer.ExpReward = (int)(expRewardAmount * xpPercentageAfterFirstWin);
            }

            // With the defaults and cashLevelValue 0, chapter 2 pays (2+1)*100 = 300 on a first
            // clear and (int)(300*0.25) = 75 on a replay.
            int cashRewardAmount = ((int)(((GamePlayerStats.ChapterIndex + 1) * cashChapterValue) +
                                          (GamePlayerStats.LevelIndex * cashLevelValue)));

            if (MenuManager.finishedLevelForFirstTime)
            {
                SniperGamePlayer.CashReward = cashRewardAmount;
            }
            else
            {
                SniperGamePlayer.CashReward = (int)(cashRewardAmount * cashPercentageAfterFirstWin);
            }

            // The shown experience adds the tech bonus: ExpReward plus ExpReward times the
            // multiplier indexed by TechXpMultiplier. With 25 and a 0.5 multiplier, (int)12.5 =
            // 12, so 37 is shown.
            int totalExp = SniperGamePlayer.ExpReward +
                           (int)(SniperGamePlayer.ExpReward * TechModifiers.xpMultiplier[GamePlayerStats.TechXpMultiplier]);

            // Experience and cash are applied only for non-wave missions whose summary is shown,
            // and HandleLevelUp is passed ExpReward. Otherwise only the wave experience text is
            // filled.
            if (!SniperGamePlayer.IsInWaveLevel && !GamePlayerStats.SkipSummary)
            {
                GamePlayerStats.HandleLevelUp(SniperGamePlayer.ExpReward);
                expGainedText.text = totalExp.ToString().ToUpper();

                int cashReward = SniperGamePlayer.CashReward;
                GamePlayerStats.AddCash(cashReward);
                cashRewardGained = cashReward;
                cashGainedText.text = cashReward.ToString().ToUpper();
            }
            else
            {
                expWaveGainedText.text = totalExp.ToString().ToUpper();
            }


            // Update animates from (experience - totalExp) toward the current experience, both
            // divided by expForNextLevel. For example, 77 experience, 37 gained and 100 needed
            // give 0.40 and 0.77.
            currentExpBar.value =
                (float)(GamePlayerStats.PlayerExperience - totalExp) / expForNextLevel;
            newExpBar.value = (float)GamePlayerStats.PlayerExperience / expForNextLevel;

            currentLevelText.text = GamePlayerStats.PlayerLevel.ToString();
            newLevelText.text = (GamePlayerStats.PlayerLevel + 1).ToString();

            // ChapterIndex advances on any win of a chapter's last level outside wave mode, except
            // on the game's final level.
            if (GamePlayerStats.InLastLevelInChapter && !SniperGamePlayer.IsInWaveLevel &&
                !GamePlayerStats.InFinalLevelInGame)
            {
                GamePlayerStats.ChapterIndex++;
                AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.ChapterFinished);
            }
        }
        else
        {
            Analytics.CustomEvent("Level Information",
                new Dictionary<string, object>()
                { { PlayerPrefs.GetString("LastSniperScene"), "Defeat" } });
            Analytics.CustomEvent("Level Information",
                new Dictionary<string, object>() { { "Outcome", "Defeat" } });
            // A defeat grants nothing: both bars show the current experience and the wave
            // experience text is 0.
            victoryScreen.SetActive(false);
            defeatScreen.SetActive(true);
            waveScreen.SetActive(false);
            SummaryText.SetActive(true);

            currentExpBar.value = ((float)GamePlayerStats.PlayerExperience /
                                   (float)GamePlayerStats.ExperienceForNextLevel);
            newExpBar.value = currentExpBar.value;

            currentLevelText.text = GamePlayerStats.PlayerLevel.ToString();
            newLevelText.text = (GamePlayerStats.PlayerLevel + 1).ToString();

            expWaveGainedText.text = "0";

            backgroundDefeatEffect.gameObject.SetActive(true);
        }

        if (SniperGamePlayer.IsInWaveLevel)
        {
            // Wave levels override the victory or defeat layout chosen above and show the wave
            // panel with per-run pickups and counters.
            victoryScreen.SetActive(false);
            defeatScreen.SetActive(false);
            waveScreen.SetActive(true);
            SummaryText.SetActive(false);
            sniperScreen.SetActive(false);
            gunshipScreen.SetActive(false);
            waveScreenpanel.SetActive(true);

            waveAirStrikeGainedObject.SetActive(true);
            waveAirStrikeGainedText.text = GamePlayerStats.WaveAirStrikeGained.ToString();

            waveAddMarkerGainedObject.SetActive(true);
            waveAddMarkerGainedText.text = GamePlayerStats.WaveAddMarkerGained.ToString();

            waveDamageBoostGainedObject.SetActive(true);
            waveDamageBoostGainedText.text = GamePlayerStats.WaveDamageBoostGained.ToString();

            waveWolfPackGainedObject.SetActive(true);
            waveWolfPackGainedText.text = GamePlayerStats.WaveWolfPackGained.ToString();

            wavePiercingGainedObject.SetActive(true);
            wavePiercingGainedText.text = GamePlayerStats.WavePiercingGained.ToString();

            // Same tech-boosted total as in the win branch. On a wave defeat this code never sets
            // ExpReward, so whatever value it already holds is used.
            int totalExp = SniperGamePlayer.ExpReward +
                           (int)(SniperGamePlayer.ExpReward * TechModifiers.xpMultiplier[GamePlayerStats.TechXpMultiplier]);

            waveCashGainedText.text = GamePlayerStats.WaveCashGained.ToString();
            waveDiamondGainedText.text = GamePlayerStats.WaveDiamondGained.ToString();
            waveTechGainedText.text = GamePlayerStats.WaveTechGained.ToString();

            waveCompletedText.text = GamePlayerStats.WavesSurvived.ToString();
            EnemyKilledText.text = GamePlayerStats.WaveEnemyKilled.ToString();
            supplyDropText.text = GamePlayerStats.WaveSupplyDrop.ToString();

            ExpEarnedText.text = totalExp.ToString().ToUpper();

            WaveText.text = LanguageManager.Instance.GetTextValue("M291");
            SupplyText.text = LanguageManager.Instance.GetTextValue("M292");
            EnemyText.text = LanguageManager.Instance.GetTextValue("M293");

            Analytics.CustomEvent("War Effort Information",
                new Dictionary<string, object>() { { "Wave Reached", waveNumberReached } });
            Analytics.CustomEvent("War Effort Information",
                new Dictionary<string, object>() { { "Record", bestWaveNum } });
            // A successful bail-out earns a medal by waves reached: 19 or more is platinum, 11-18
            // gold, 4-10 silver and 1-3 bronze. Wave 12, for example, gives gold, and 0 waves
            // shows no medal panel.
            if (GamePlayerStats.WaveSuccsessfulBailOut)
            {
                Analytics.CustomEvent("War Effort Information",
                    new Dictionary<string, object>() { { "Outcome", "Success" } });
                ResultText.text = LanguageManager.Instance.GetTextValue("M289");
                if (waveNumberReached >= 19)
                {
                    WaveBailedPanelPlatinum.SetActive(true);
                    WaveBailedTextPlatinum.text = LanguageManager.Instance.GetTextValue("warEffortRank004") + "\n" + LanguageManager.Instance.GetTextValue("warEffortCurrent") + waveNumberReached + "\n" + LanguageManager.Instance.GetTextValue("warEffortBest") + bestWaveNum;
                    Analytics.CustomEvent("War Effort Information",
                        new Dictionary<string, object>() { { "Medal", "Platinum" } });
                }
                else if (waveNumberReached >= 11)
                {
                    WaveBailedPanelGold.SetActive(true);
                    WaveBailedTextGold.text = LanguageManager.Instance.GetTextValue("warEffortRank003") + "\n" + LanguageManager.Instance.GetTextValue("warEffortCurrent") + waveNumberReached + "\n" + LanguageManager.Instance.GetTextValue("warEffortBest") + bestWaveNum;
                    Analytics.CustomEvent("War Effort Information",
                        new Dictionary<string, object>() { { "Medal", "Gold" } });
                }
                else if (waveNumberReached >= 4)
                {
                    WaveBailedPanelSilver.SetActive(true);
                    WaveBailedTextSilver.text = LanguageManager.Instance.GetTextValue("warEffortRank002") + "\n" + LanguageManager.Instance.GetTextValue("warEffortCurrent") + waveNumberReached + "\n" + LanguageManager.Instance.GetTextValue("warEffortBest") + bestWaveNum;
                    Analytics.CustomEvent("War Effort Information",
                        new Dictionary<string, object>() { { "Medal", "Silver" } });
                }
                else if (waveNumberReached >= 1)
                {
                    WaveBailedPanelBronze.SetActive(true);
                    WaveBailedTextBronze.text = LanguageManager.Instance.GetTextValue("warEffortRank001") + "\n" + LanguageManager.Instance.GetTextValue("warEffortCurrent") + waveNumberReached + "\n" + LanguageManager.Instance.GetTextValue("warEffortBest") + bestWaveNum;
                    Analytics.CustomEvent("War Effort Information",
                        new Dictionary<string, object>() { { "Medal", "Bronze" } });
                }
            }
            else
            {
                // Without a bail-out the defeated panel is shown, whatever WonLevel says.
                ResultText.text = LanguageManager.Instance.GetTextValue("M288");
                WaveDefeatedPanel.SetActive(true);
                Analytics.CustomEvent("War Effort Information",
                    new Dictionary<string, object>() { { "Outcome", "Defeat" } });
            }
        }
        else if (SniperGamePlayer.IsInSniperLevel)
        {
            // Sniper missions show the sniper panel, and anything that is neither wave nor sniper
            // falls to the gunship panel.
            sniperScreen.SetActive(true);
            gunshipScreen.SetActive(false);
            waveScreenpanel.SetActive(false);
            SummaryText.SetActive(true);
        }
        else
        {
            sniperScreen.SetActive(false);
            gunshipScreen.SetActive(true);
            waveScreenpanel.SetActive(false);
            SummaryText.SetActive(true);
        }

        // Cleared only after secretBgs were lit above.
        SniperGamePlayer.SecretIDs.Clear();
        GamePlayerStats.TutorialTriggerCount = 0;

        // Skipping hides every summary panel, shows the returning panel and destroys the music
        // object. It restores time before LoadMainMenu, because LoadWait waits with
        // WaitForSeconds, which uses scaled time and would stall at zero.
        if (GamePlayerStats.SkipSummary)
        {
            victoryScreen.SetActive(false);
            defeatScreen.SetActive(false);
            waveScreen.SetActive(false);
            SummaryText.SetActive(false);
            returningToMissionPanel.SetActive(true);

            GameObject soundObj = GameObject.Find("SummaryAndChestMusic");
            if (soundObj != null)
            {
                Destroy(soundObj);
            }

            for (int i = 0; i < gameObjectsToHideWhenSkippingSummary.Length; i++)
            {
                gameObjectsToHideWhenSkippingSummary[i].SetActive(false);
            }

            TimeScaleManager.SetTimeScale(1f);

            LoadMainMenu();
        }
    }

    private void OnDestroy()
    {
        // Also runs when the scene unloads, so leaving by any path ends the summary flags and
        // unfreezes time.
        SniperGameMode.IsInSummary = false;
        GunshipGameMode.IsInSummary = false;
        TimeScaleManager.SetTimeScale(1);
    }

    private void Update()
    {
        // Time scale is zero, so effects are stepped by hand with unscaledDeltaTime. With restart
        // false, Simulate continues from the current state.
        if (SniperGamePlayer.WonLevel)
        {
            for (int i = 0; i < backgroundVictoryEffect.Length; i++)
            {
                if (backgroundVictoryEffect[i] != null)
                {
                    backgroundVictoryEffect[i].Simulate(Time.unscaledDeltaTime, true, false);
                }
            }
        }
        else
        {
            if (backgroundDefeatEffect != null)
            {
                backgroundDefeatEffect.Simulate(Time.unscaledDeltaTime, true, false);
            }
        }

        // Runs once BuyEnergy or WatchedEnergyAd sets the flag.
        if (watchedEnergyAdEffect != null && simulateEnergyEffect)
        {
            watchedEnergyAdEffect[0].Simulate(Time.unscaledDeltaTime, true, false);
            watchedEnergyAdEffect[1].Simulate(Time.unscaledDeltaTime, true, false);
        }

        // Starts only once the fade-out has finished. The bar fills at 1/25 of its length per real
        // second, so a full bar takes 25 seconds, and it is clamped to newExpBar.
        if (FullscreenFader.IsFadedOut && currentExpBar.value < newExpBar.value)
        {
            currentExpBar.value += Time.unscaledDeltaTime / 25f;

            if (currentExpBar.value > newExpBar.value)
            {
                currentExpBar.value = newExpBar.value;
            }
        }
    }

    public void OnRestartButtonPressed()
    {
        // Restart is allowed with energy left or on a free level, and one energy is spent before
        // the fade. OnBlackScreenRestart reloads the scene; otherwise the buy-energy popup opens.
        if (GamePlayerStats.EnergyCurrency > 0 || !GamePlayerStats.CostsEnergy)
        {
            if (GamePlayerStats.CostsEnergy)
            {
                GamePlayerStats.UseEnergy(1);
            }

            FullscreenFader.FadeIn(1f, OnBlackScreenRestart);
        }
        else
        {
            popUpBuyEnergyMenu.gameObject.SetActive(true);
        }
    }

    public void OnContinueButtonPressed()
    {
        if (!continuePressed)
        {
            Debug.Log("OnContinueButtonPressed");
            // Time is restored before the fade starts, and the flag blocks a second fade from
            // extra clicks.
            TimeScaleManager.SetTimeScale(1f);
            FullscreenFader.FadeIn(1f, OnBlackScreenContinue);
            continuePressed = true;
        }
    }

    private void OnBlackScreenRestart()
    {
        // Reloads the last played mission scene once the fade reaches black, then destroys the
        // music object found in Start.
        string levelName = PlayerPrefs.GetString("LastSniperScene");

        if (levelName != null)
        {
            SceneManager.LoadScene(levelName);
            Destroy(soundObject);
        }
    }


    private void OnBlackScreenContinue()
    {
        Debug.Log("OnBlackScreenContinue");
        string newLevel;

        // A normal win goes to the chest scene and a skipped summary to the main menu. Otherwise
        // the main menu is loaded directly, except when coming from the war-effort panel: then the
        // summary and medal panels are hidden and LoadWait loads the menu asynchronously.
        if (SniperGamePlayer.WonLevel && !MenuManager.cameFromWarEffortPanel  && !GamePlayerStats.SkipSummary)
        {
            newLevel = "ChestOpening";
        }
        else if (GamePlayerStats.SkipSummary)
        {
            newLevel = "MainMenu";
            GameObject soundObj = GameObject.Find("SummaryAndChestMusic");
            if (soundObj != null)
            {
                Destroy(soundObj);
            }
        }
        else
        {
            if (MenuManager.cameFromWarEffortPanel)
            {
                if (summaryRootGameObject!=null)
                {
                    summaryRootGameObject.SetActive(false);
                }

                if (WaveBailedPanelBronze != null)
                {
                    WaveBailedPanelBronze.SetActive(false);
                }

                if (WaveBailedPanelSilver != null)
                {
                    WaveBailedPanelSilver .SetActive(false);
                }

                if (WaveBailedPanelGold != null)
                {
                    WaveBailedPanelGold.SetActive(false);
                }

                if (WaveBailedPanelPlatinum != null)
                {
                    WaveBailedPanelPlatinum.SetActive(false);
                }

                if (WaveDefeatedPanel != null)
                {
                    WaveDefeatedPanel.SetActive(false);
                }

                ShowMenu(loadingScreen);
                StartCoroutine("LoadWait", "MainMenu");
                // The empty name stops the direct load at the end from running, since LoadWait
                // already loads the menu.
                newLevel = string.Empty;
            }
            else
            {
                newLevel = "MainMenu";
            }


            GameObject soundObj = GameObject.Find("SummaryAndChestMusic");
            if (soundObj != null)
            {
                Destroy(soundObj);
            }
        }

        // Copies the came-from flags into the go-directly flags. With neither came-from flag set,
        // both go-directly flags keep their values.
        if (MenuManager.cameFromMissionPanel)
        {
            MenuManager.goDirectlyToMissionPanel = true;
            MenuManager.goDirectlyToWarEffortPanel = false;
        }
        else if (MenuManager.cameFromWarEffortPanel)
        {
            MenuManager.goDirectlyToWarEffortPanel = true;
            MenuManager.goDirectlyToMissionPanel = false;
        }

        // On a win the music object found in Start is not destroyed here.
        if (newLevel != null && newLevel.Length > 0 && !MenuManager.cameFromWarEffortPanel)
        {
            SceneManager.LoadScene(newLevel);
            if (!SniperGamePlayer.WonLevel)
            {
                Destroy(soundObject);
            }
        }
    }

    /// <summary>
    /// Keeps the image's colour and replaces only its alpha. Start uses it to hide the completion
    /// image on unfinished objective rows.
    /// </summary>
    private void SetImageAlpha(Image image, float alpha)
    {
        image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
    }

    public void PlayButtonClicked()
    {
        SoundManager.instance.PlaySound("button_click", 1f, 128); //play sound
    }


    public void CloseEnergyStore()
    {
        popUpBuyEnergyMenu.gameObject.SetActive(false);
    }

    public void BuyEnergy()
    {
        // Ten rubies buy five energy and start the energy effect. With fewer rubies the diamond
        // store opens instead, and both paths close the popup.
        if (GamePlayerStats.RubyCurrency >= 10)
        {
            GamePlayerStats.AddEnergy(5);
            GamePlayerStats.UseRubies(10);
            CloseEnergyStore();
            simulateEnergyEffect = true;
        }
        else
        {
            genericDiamondStore.SetActive(true);
            CloseEnergyStore();
        }
    }

    public void WatchedAd()
    {
        // The ad bonus is a truncated quarter of the cash earned this summary: 300 adds 75 and the
        // text shows 375. With no cash earned it adds nothing.
        int bonus = (int)(cashRewardGained * 0.25f);
        GamePlayerStats.AddCash((int)(cashRewardGained * 0.25f));
        if (cashGainedText)
        {
            cashGainedText.text = ((int)(cashRewardGained + (cashRewardGained * 0.25f))).ToString().ToUpper();
        }
    }

    public void WatchedEnergyAd()
    {
        simulateEnergyEffect = true;
        // Restarts both effects from time zero. Update then keeps stepping them because time is
        // frozen.
        watchedEnergyAdEffect[0].Simulate(0, true, true);
        watchedEnergyAdEffect[1].Simulate(0, true, true);
    }


    #region loading

    public void LoadMainMenu()
    {
        // Opens the loading menu first, so LoadWait can find its slider.
        ShowMenu(loadingScreen);
        StartCoroutine("LoadWait", "MainMenu");
    }

    /// <summary>
    /// Waits a quarter second of scaled time, then loads the scene asynchronously. Unity's load
    /// progress tops out at 0.9 before activation, so dividing by 0.9 maps loading onto the full
    /// slider.
    /// </summary>
    IEnumerator LoadWait(string level)
    {
        Slider slider = loadingScreen.GetComponentInChildren<Slider>();
        yield return new WaitForSeconds(.25f);

        async = SceneManager.LoadSceneAsync(level);
        Debug.Log("!Async loading");
        while (!async.isDone)
        {
            slider.value = async.progress / .9f;
            yield return null;
        }
    }

    public void ShowMenu(Menu menu)
    {
        // Opens the given menu and then has it refresh its item state. This class uses it for the
        // loading screen.
        menu.IsOpen = true;
        menu.SetMenuItemState();
    }

    #endregion
}
}
