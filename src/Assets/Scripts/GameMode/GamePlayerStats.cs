using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using tactical.persistentstorage;
using UnityEngine.SceneManagement;
using tactical.gamemode;
using tactical.menu;

namespace tactical.gamemode
{
    [Serializable]
    public class GamePlayerStats
    {
        #region Variables

        /// <summary>
        /// Dev tools
        /// </summary>
        [PersistentState(StorageType.STORAGE_CLOUD)]
        public static bool unlockAllLevels = false;
        public static bool testNewCamera = false;
        public static float cameraJoystickRadius = 20f;

        #region Persistent storage values
        /// <summary>
        /// Save file major version
        /// </summary>
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int majorSaveDataVersion = 1;
        /// <summary>
        /// Save file minor version
        /// </summary>
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int minorSaveDataVersion = 0;

        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int cashCurrency = 300;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int goldCurrency = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int rubyCurrency = 1;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int energyCurrency = 5;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int starCurrency = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int previousCashCurrency = 300;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int previousGoldCurrency = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int previousRubyCurrency = 1;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int previousEnergyCurrency = 5;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int previousStarCurrency = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int playerLevel = 1;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static long playerExp = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static long playerScore = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static long experienceForNextLevel = 120;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        public static List<int> weaponLevels = new List<int>(35);
        [PersistentState(StorageType.STORAGE_CLOUD)]
        public static List<int> AchivementDone = new List<int>(200);
        public static List<int> AchivementNotDone = new List<int>(200);
        [PersistentState(StorageType.STORAGE_CLOUD)]
        public static List<int> AchivementValueList = new List<int>();
        [PersistentState(StorageType.STORAGE_CLOUD)]
        public static List<int> sceneProgress = null;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        public static string pinchData = "{}";
        [PersistentState(StorageType.STORAGE_CLOUD)]
        public static List<sbyte> sceneKeyProgress = null;
        [PersistentState(StorageType.STORAGE_LOCAL)]
        public static List<int> DailyValueList = new List<int>();
        [PersistentState(StorageType.STORAGE_LOCAL)]
        public static int CurrentDailyMissionID = -1;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int weaponSelectedID = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int sbAirStrikeCount = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int sbAddMarkersCount = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int sbDamageBoostCount = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int sbFollowTargetCount = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int sbWolfPackCount = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int sbPenetratingBulletCount = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        public static List<int> levelStats = new List<int>(SceneManager.sceneCountInBuildSettings);
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int chapterIndex = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int clearedChapters = 1;

        //No persistent storage
        public static string sentAnalyticsLevelData = String.Empty;
        public static int tutorialFunnelProgress = -1;
        public static int starterPackFired = -1;

        private static bool justGainedLevel = false;
        private static bool costsEnergy = true;
        public static bool isMiniGunLevel = false;
        public static bool isGunShipLevel = false;

        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static float musicVolume = 0.5f;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static float sfxVolume = 0.5f;
        private static bool showNotifications = true;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool startedBefore = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool startedFirstLevel = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool seenWeaponStore = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int upgradeWeapon = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool seenTechTree = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool buyWeapon = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool seenTechStore = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool seenWarEffort = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int tutorialStage = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int seenChestTutorial = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int seenWarEffortTutorial = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int seenSummaryTutorial = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        [SerializeField]
        private static int warEffortWeekPlayed = 0;
        [SerializeField]
        private static int warEffortWeekCurrent = 0;
        private static int tutorialTriggerCount = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool skipTutorial = false;
        private static int levelCleared = 1000;
        private static int totalEnemiesKilled = 0;

        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int currentLevel = 0;
        private static int levelIndex = 0;
        private static int overAllLevelIndex = 0;
        private static int enemyHealthThisLevel = 0;
        private static bool justFinishedNewLevel = false;
        private static bool inLastLevelInChapter = false;
        private static bool inFinalLevelInGame = false;
        private static bool isTutorialDroneLevel = false;
        private static bool skipSummary = false;
        private static bool helpingTheWarEffort = false;

        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int totalStarsSpent = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techXpMultiplier = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techSwayDecrease = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techZoomIncrease = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techClipIncrease = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techEnergyRecovery = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool techDroneUnlocked = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool techAutoScanSecretUnlocked = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techCashMultiplier = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool techNightvisionUnlocked = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techTagNumberOfSoldiers = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techHoldBreathLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techReloadTime = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techPenetrationLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techDroneAccuracyLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techGoldMultiplierLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool techThermalUnlocked = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techWolfPackSniperLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techMinigunCoolingLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techMinigunSpreadLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techScanningSpeedLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techEvasiveDroneLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techDiamondMultiplierLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techPlayerCammoLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int tech25mmRoFLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techFriendliesArmorLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techFriendliesDmgLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techDroneSpeedLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techEpipen = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int tech40mmRoFLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int tech105mmRoFLevel = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techBaseDamage = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techDroneLiftBoost = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static bool techDroneExplodeOnDeath = false;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techAirStrikeAOE = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int tech40mmAOE = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int tech105mmAOE = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techHardTargetDamageBoost = 0;
        [PersistentState(StorageType.STORAGE_CLOUD)]
        private static int techAirStrikeTimeToImpact = 0;

        private static int waveCashGained = 0;
        private static int waveDiamondGained = 0;
        private static int waveTechGained = 0;
        private static int wavesSurvived = 0;
        private static int waveSupplyDrop = 0;
        private static int waveEnemyKilled = 0;
        private static int waveAirStrikeGained = 0;
        private static int waveAddMarkerGained = 0;
        private static int waveDamageBoostGained = 0;
        private static int waveWolfPackGained = 0;
        private static int wavePiercingGained = 0;
        private static bool waveSuccsessfulBailOut = false;
        private static int waveNumberReached = 0;

        #endregion

        #endregion

        #region Properties
        public static bool CostsEnergy
        {
            get { return costsEnergy; }
            set { costsEnergy = value; }
        }
        public static bool StartedBefore
        {
            get { return startedBefore; }
            set { startedBefore = value; }
        }
        public static bool StartedFirstLevel
        {
            get { return startedFirstLevel; }
            set { startedFirstLevel = value; }
        }
        public static bool SeenWeaponStore
        {
            get { return seenWeaponStore; }
            set { seenWeaponStore = value; }
        }
        public static int UpgradeWeapon
        {
            get { return upgradeWeapon; }
            set { upgradeWeapon = value; }
        }
        public static bool SeenTechTree
        {
            get { return seenTechTree; }
            set { seenTechTree = value; }
        }
        public static bool BuyWeapon
        {
            get { return buyWeapon; }
            set { buyWeapon = value; }
        }
        public static bool SeenTechStore
        {
            get { return seenTechStore; }
            set { seenTechStore = value; }
        }
        public static bool SeenWarEffort
        {
            get { return seenWarEffort; }
            set { seenWarEffort = value; }
        }
        public static int TutorialStage
        {
            get { return tutorialStage; }
            set { tutorialStage = value; }
        }
        public static int SeenChestTutorial
        {
            get { return seenChestTutorial; }
            set
            {
                seenChestTutorial = value;
                AchivementPollingStation.instance.ActivateAchivments();
            }
        }
        public static int SeenWarEffortTutorial
        {
            get { return seenWarEffortTutorial; }
            set { seenWarEffortTutorial = value; }
        }
        public static int SeenSummaryTutorial
        {
            get { return seenSummaryTutorial; }
            set { seenSummaryTutorial = value; }
        }
        public static int TutorialTriggerCount
        {
            get { return tutorialTriggerCount; }
            set { tutorialTriggerCount = value; }
        }

        public static string SaveDataVersion { get { return majorSaveDataVersion + "." + minorSaveDataVersion; } }

        public static int CashCurrency { get { return cashCurrency; } }
        public static int GoldCurrency { get { return goldCurrency; } }
        public static int RubyCurrency { get { return rubyCurrency; } }
        public static int StarsCurrency { get { return starCurrency; } }
        public static int EnergyCurrency { get { return energyCurrency; } }
        public static int PreviousCashCurrency
        {
            get { return previousCashCurrency; }
            set { previousCashCurrency = value; }
        }
        public static int PreviousGoldCurrency
        {
            get { return previousGoldCurrency; }
            set { previousGoldCurrency = value; }
        }
        public static int PreviousRubyCurrency
        {
            get { return previousRubyCurrency; }
            set { previousRubyCurrency = value; }
        }
        public static int PreviousStarsCurrency
        {
            get { return previousStarCurrency; }
            set { previousStarCurrency = value; }
        }
        public static int PreviousEnergyCurrency
        {
            get { return previousEnergyCurrency; }
            set { previousEnergyCurrency = value; }
        }
        public static int PlayerLevel { get { return playerLevel; } }
        public static long PlayerExperience { get { return playerExp; } }
        public static long ExperienceForNextLevel { get { return experienceForNextLevel; } }
        public static long PlayerScore { get { return playerScore; } }

        public static int AirStrikeCount
        {
            set
            {
                sbAirStrikeCount = value;
            }
            get
            {
                return sbAirStrikeCount;
            }
        }
        public static int AddMarkersCount
        {
            set
            {
                sbAddMarkersCount = value;
            }
            get
            {
                return sbAddMarkersCount;
            }
        }
        public static int DamageBoostCount
        {
            set
            {
                sbDamageBoostCount = value;
            }
            get
            {
                return sbDamageBoostCount;
            }
        }
        public static int FollowTargetCount
        {
            set
            {
                sbFollowTargetCount = value;
            }
            get
            {
                return sbFollowTargetCount;
            }
        }
        public static int WolfPackCount
        {
            set
            {
                sbWolfPackCount = value;
            }
            get
            {
                return sbWolfPackCount;
            }
        }
        public static int PenetratingBulletCount
        {
            set
            {
                sbPenetratingBulletCount = value;
            }
            get
            {
                return sbPenetratingBulletCount;
            }
        }
        public static int ChapterIndex
        {
            set
            {
                chapterIndex = value;
            }
            get
            {
                return chapterIndex;
            }
        }
        public static int LevelIndex
        {
            set
            {
                levelIndex = value;
            }
            get
            {
                return levelIndex;
            }
        }
        public static int OverallLevelIndex
        {
            set
            {
                overAllLevelIndex = value;
            }
            get
            {
                return overAllLevelIndex;
            }
        }

        public static int EnemyHealthThisLevel
        {
            set
            {
                enemyHealthThisLevel = value;
            }
            get
            {
                return enemyHealthThisLevel;
            }
        }
        public static bool JustGainedLevel
        {
            set
            {
                justGainedLevel = value;
            }
            get
            {
                return justGainedLevel;
            }
        }
        public static int ClearedChapters
        {
            set
            {
                clearedChapters = value;
            }
            get
            {
                return clearedChapters;
            }
        }

        public static int WeaponSelectedID
        {
            set
            {
                weaponSelectedID = value;
            }
            get
            {
                return weaponSelectedID;
            }
        }
        public static int WarEffortWeekPlayed
        {
            set
            {
                warEffortWeekPlayed = value;
            }
            get
            {
                return warEffortWeekPlayed;
            }
        }
        public static int WarEffortWeekCurrent
        {
            set
            {
                warEffortWeekCurrent = value;
            }
            get
            {
                return warEffortWeekCurrent;
            }
        }
        public static float MusicVolume
        {
            set
            {
                musicVolume = value;
            }
            get
            {
                return musicVolume;
            }
        }
        public static float SfxVolume
        {
            set
            {
                sfxVolume = value;
            }
            get
            {
                return sfxVolume;
            }
        }
        public static bool ShowNotifications
        {
            set
            {
                showNotifications = value;
            }
            get
            {
                return showNotifications;
            }
        }
        public static bool SkipTutorial
        {
            set
            {
                skipTutorial = value;
            }
            get
            {
                return skipTutorial;
            }
        }
        public static int LevelCleared
        {
            set
            {
                levelCleared = value;
            }
            get
            {
                return levelCleared;
            }
        }
        public static int TotalEnemiesKilled
        {
            set
            {
                totalEnemiesKilled = value;
            }
            get
            {
                return totalEnemiesKilled;
            }
        }
        public static int CurrentLevel
        {
            set
            {
                currentLevel = value;
            }
            get
            {
                return currentLevel;
            }
        }
        public static bool JustFinishedNewLevel
        {
            set
            {
                justFinishedNewLevel = value;
            }
            get
            {
                return justFinishedNewLevel;
            }
        }
        public static bool InLastLevelInChapter
        {
            set
            {
                inLastLevelInChapter = value;
            }
            get
            {
                return inLastLevelInChapter;
            }
        }
        public static bool InFinalLevelInGame
        {
            set
            {
                inFinalLevelInGame = value;
            }
            get
            {
                return inFinalLevelInGame;
            }
        }
        public static bool IsTutorialDroneLevel
        {
            set
            {
                isTutorialDroneLevel = value;
            }
            get
            {
                return isTutorialDroneLevel;
            }
        }
        public static bool SkipSummary
        {
            set
            {
                skipSummary = value;
            }
            get
            {
                return skipSummary;
            }
        }
        public static bool HelpingTheWarEffort
        {
            set { helpingTheWarEffort = value; }
            get { return helpingTheWarEffort; }
        }

        public static int TotalStarsSpent
        {
            set { totalStarsSpent = value; }
            get { return totalStarsSpent; }
        }

        public static int TechXpMultiplier
        {
            set { techXpMultiplier = value; }
            get { return techXpMultiplier; }
        }
        public static int TechSwayDecrease
        {
            set { techSwayDecrease = value; }
            get { return techSwayDecrease; }
        }
        public static int TechZoomIncrease
        {
            set { techZoomIncrease = value; }
            get { return techZoomIncrease; }
        }
        public static int TechClipIncrease
        {
            set { techClipIncrease = value; }
            get { return techClipIncrease; }
        }
        public static int TechEnergyRecovery
        {
            set { techEnergyRecovery = value; }
            get { return techEnergyRecovery; }
        }
        public static bool TechDroneUnlocked
        {
            set { techDroneUnlocked = value; }
            get { return techDroneUnlocked; }
        }
        public static bool TechAutoScanSecretUnlocked
        {
            set { techAutoScanSecretUnlocked = value; }
            get { return techAutoScanSecretUnlocked; }
        }
        public static int TechCashMultiplier
        {
            set { techCashMultiplier = value; }
            get { return techCashMultiplier; }
        }
        public static bool TechNightvisionUnlocked
        {
            set { techNightvisionUnlocked = value; }
            get { return techNightvisionUnlocked; }
        }
        public static int TechTagNumberOfSoldiers
        {
            set { techTagNumberOfSoldiers = value; }
            get { return techTagNumberOfSoldiers; }
        }
        public static int TechHoldBreathLevel
        {
            set { techHoldBreathLevel = value; }
            get { return techHoldBreathLevel; }
        }
        public static int TechReloadTime
        {
            set { techReloadTime = value; }
            get { return techReloadTime; }
        }
        public static int TechPenetrationLevel
        {
            set { techPenetrationLevel = value; }
            get { return techPenetrationLevel; }
        }
        public static int TechDroneAccuracyLevel
        {
            set { techDroneAccuracyLevel = value; }
            get { return techDroneAccuracyLevel; }
        }
        public static int TechGoldMultiplierLevel
        {
            set { techGoldMultiplierLevel = value; }
            get { return techGoldMultiplierLevel; }
        }
        public static bool TechThermalUnlocked
        {
            set { techThermalUnlocked = value; }
            get { return techThermalUnlocked; }
        }
        public static int TechWolfPackSniperLevel
        {
            set { techWolfPackSniperLevel = value; }
            get { return techWolfPackSniperLevel; }
        }
        public static int TechMinigunCoolingLevel
        {
            set { techMinigunCoolingLevel = value; }
            get { return techMinigunCoolingLevel; }
        }
        public static int TechMinigunSpreadLevel
        {
            set { techMinigunSpreadLevel = value; }
            get { return techMinigunSpreadLevel; }
        }
        public static int TechScanningSpeedLevel
        {
            set { techScanningSpeedLevel = value; }
            get { return techScanningSpeedLevel; }
        }
        public static int TechEvasiveDroneLevel
        {
            set { techEvasiveDroneLevel = value; }
            get { return techEvasiveDroneLevel; }
        }
        public static int TechDiamondMultiplierLevel
        {
            set { techDiamondMultiplierLevel = value; }
            get { return techDiamondMultiplierLevel; }
        }
        public static int TechPlayerCammoLevel
        {
            set { techPlayerCammoLevel = value; }
            get { return techPlayerCammoLevel; }
        }
        public static int Tech25mmRoFLevel
        {
            set { tech25mmRoFLevel = value; }
            get { return tech25mmRoFLevel; }
        }
        public static int TechFriendliesArmorLevel
        {
            set { techFriendliesArmorLevel = value; }
            get { return techFriendliesArmorLevel; }
        }
        public static int TechFriendliesDmgLevel
        {
            set { techFriendliesDmgLevel = value; }
            get { return techFriendliesDmgLevel; }
        }
        public static int TechDroneSpeedLevel
        {
            set { techDroneSpeedLevel = value; }
            get { return techDroneSpeedLevel; }
        }
        public static int TechEpipen
        {
            set { techEpipen = value; }
            get { return techEpipen; }
        }
        public static int Tech40mmRoFLevel
        {
            set { tech40mmRoFLevel = value; }
            get { return tech40mmRoFLevel; }
        }
        public static int Tech105mmRoFLevel
        {
            set { tech105mmRoFLevel = value; }
            get { return tech105mmRoFLevel; }
        }
        public static int TechBaseDamage
        {
            set { techBaseDamage = value; }
            get { return techBaseDamage; }
        }
        public static int TechDroneLiftBoost
        {
            set { techDroneLiftBoost = value; }
            get { return techDroneLiftBoost; }
        }
        public static bool TechDroneExplodeOnDeath
        {
            set { techDroneExplodeOnDeath = value; }
            get { return techDroneExplodeOnDeath; }
        }
        public static int TechAirStrikeAOE
        {
            set { techAirStrikeAOE = value; }
            get { return techAirStrikeAOE; }
        }
        public static int Tech40mmAOE
        {
            set { tech40mmAOE = value; }
            get { return tech40mmAOE; }
        }
        public static int Tech105mmAOE
        {
            set { tech105mmAOE = value; }
            get { return tech105mmAOE; }
        }
        public static int TechHardTargetDamageBoost
        {
            set { techHardTargetDamageBoost = value; }
            get { return techHardTargetDamageBoost; }
        }
        public static int TechAirStrikeTimeToImpact
        {
            set { techAirStrikeTimeToImpact = value; }
            get { return techAirStrikeTimeToImpact; }
        }

        public static int WaveCashGained
        {
            set { waveCashGained = value; }
            get { return waveCashGained; }
        }
        public static int WaveDiamondGained
        {
            set { waveDiamondGained = value; }
            get { return waveDiamondGained; }
        }
        public static int WaveTechGained
        {
            set { waveTechGained = value; }
            get { return waveTechGained; }
        }
        public static int WavesSurvived
        {
            set { wavesSurvived = value; }
            get { return wavesSurvived; }
        }
        public static int WaveSupplyDrop
        {
            set { waveSupplyDrop = value; }
            get { return waveSupplyDrop; }
        }
        public static int WaveEnemyKilled
        {
            set { waveEnemyKilled = value; }
            get { return waveEnemyKilled; }
        }
        public static int WaveAirStrikeGained
        {
            set { waveAirStrikeGained = value; }
            get { return waveAirStrikeGained; }
        }
        public static int WaveAddMarkerGained
        {
            set { waveAddMarkerGained = value; }
            get { return waveAddMarkerGained; }
        }
        public static int WaveDamageBoostGained
        {
            set { waveDamageBoostGained = value; }
            get { return waveDamageBoostGained; }
        }
        public static int WaveWolfPackGained
        {
            set { waveWolfPackGained = value; }
            get { return waveWolfPackGained; }
        }
        public static int WavePiercingGained
        {
            set { wavePiercingGained = value; }
            get { return wavePiercingGained; }
        }
        public static bool WaveSuccsessfulBailOut
        {
            set { waveSuccsessfulBailOut = value; }
            get { return waveSuccsessfulBailOut; }
        }
        public static int WaveNumberReached
        {
            set { waveNumberReached = value; }
            get { return waveNumberReached; }
        }
        #endregion

        #region Methods
        static GamePlayerStats()
        {
            PlayerPrefs.SetInt("ShownSplash", 0);

            if (weaponLevels.Count == 0)
            {
                for (int weapon = 0; weapon < 35; weapon++)
                {
                    weaponLevels.Add(0);
                }
                weaponLevels[0] = 1;
            }

            if (levelStats.Count == 0)
            {
                for (int scene = 0; scene < SceneManager.sceneCountInBuildSettings; scene++)
                {
                    levelStats.Add(0);
                }
            }

            if (PlayerPrefs.GetString("level_index", String.Empty) == String.Empty)
            {
                StringBuilder levelData = new StringBuilder();
                for (int level = 0; level < 200; level++)
                {
                    levelData.Append('0');
                }
                sentAnalyticsLevelData = levelData.ToString();
            }
            else
            {
                sentAnalyticsLevelData = PlayerPrefs.GetString("level_index");
            }

            tutorialFunnelProgress = PlayerPrefs.GetInt("tutorial_funnel", -1);
            starterPackFired = PlayerPrefs.GetInt("StarterPackFired", -1);

            int sceneCount = SceneId.GetSceneCount();
            sceneProgress = new List<int>();
            sceneKeyProgress = new List<sbyte>();
            for (int scene = 0; scene < sceneCount; scene++)
            {
                sceneProgress.Add(0);
                sceneKeyProgress.Add(0);
            }

            if (AchivementDone.Count == 0)
            {
                AchivementDone.Add(0);
            }
            if (AchivementNotDone.Count == 0)
            {
                AchivementNotDone.Add(0);
            }
            if (AchivementValueList.Count == 0)
            {
                int achivementTypeCount = Enum.GetNames(typeof(eAchivementType)).Length;
                for (int achivement = 0; achivement < achivementTypeCount; achivement++)
                {
                    AchivementValueList.Add(0);
                }
            }
            if (DailyValueList.Count == 0)
            {
                int dailyMissionTypeCount = Enum.GetNames(typeof(DailyMission.DailyMissionTypes)).Length;
                for (int mission = 0; mission < dailyMissionTypeCount; mission++)
                {
                    DailyValueList.Add(0);
                }
            }
        }

        public static void SetKeyProgressForScene(string sceneName, int progress)
        {
            int sceneId = SceneId.GetIdForScene(sceneName);
            if (sceneId == -1 || sceneId >= sceneProgress.Count)
            {
                Debug.LogError("Scene progress: Error setting key progress for scene, invalid scene " + sceneId);
            }
            else
            {
                sceneKeyProgress[sceneId] = Convert.ToSByte(progress);
            }
        }

        /// <summary>
        /// Returns the key progress of a scene
        /// </summary>
        /// <param name="sceneName">The requested scene in string form</param>
        /// <returns></returns>
        public static int GetKeyProgressForScene(string sceneName)
        {
            int sceneId = SceneId.GetIdForScene(sceneName);
            if (sceneId == -1 || sceneId >= sceneProgress.Count)
            {
                Debug.LogError("Scene progress: Error getting key progress for scene, invalid scene " + sceneId);
            }
            else
            {
                return Convert.ToInt32(sceneKeyProgress[sceneId]);
            }
            return -1;
        }
        /// <summary>
        /// Sets the progress of a scene
        /// </summary>
        /// <param name="sceneName">The scene to update</param>
        /// <param name="progress">The value to give witch percentage</param>
        public static void SetProgressForScene(string sceneName, int progress)
        {
            int sceneId = SceneId.GetIdForScene(sceneName);
            if (sceneId == -1 || sceneId >= sceneProgress.Count)
            {
                Debug.LogError("Scene progress: Error setting progress for scene, invalid scene " + sceneId);
            }
            else{
                sceneProgress[sceneId] = progress;
            }
        }

        /// <summary>
        /// Returns the progress [0-100%] of a scene
        /// </summary>
        /// <param name="sceneName">The requested scene in string form</param>
        /// <returns></returns>
        public static int GetProgressForScene(string sceneName)
        {
            int sceneId = SceneId.GetIdForScene(sceneName);
            if (sceneId == -1 || sceneId >= sceneProgress.Count)
            {
                Debug.LogError("Scene progress: Error getting progress for scene, invalid scene " + sceneId);
            }
            else
            {
                return sceneProgress[sceneId];
            }
            return -1;
        }

        public static void SaveValues()
        { }
        public static void LoadValues()
        {
            //By default, players are allowed to start on any level. other levels will be locked out...
            levelCleared = 1000;
        }

        public static void HandleLevelUp(long exp)
        {
            playerExp += exp + (int)((float)exp * TechModifiers.xpMultiplier[techXpMultiplier]);
            if (playerExp >= experienceForNextLevel)
            {
                Debug.Log("--------------Gained level, had " + playerExp + " needed " + experienceForNextLevel + " --------------");
                playerLevel++;
                playerExp = playerExp - experienceForNextLevel;
                Debug.Log("--------------now have " + playerExp + " xp --------------");
                if (playerLevel == 1)
                {
                    experienceForNextLevel = (int)(experienceForNextLevel * 1.35f);
                }
                else if (playerLevel == 2)
                {
                    experienceForNextLevel = (int)(experienceForNextLevel * 1.45f);
                }
                else if (playerLevel == 3)
                {
                    experienceForNextLevel = (int)(experienceForNextLevel * 1.4f);
                }
                else if (playerLevel == 4)
                {
                    experienceForNextLevel = (int)(experienceForNextLevel * 1.35f);
                }
                else if (playerLevel == 5)
                {
                    experienceForNextLevel = (int)(experienceForNextLevel * 1.15f);
                }
                else
                {
                    experienceForNextLevel = (int)(experienceForNextLevel * 1.05f);
                }
                AddEnergy(5);
                AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.LevelReached);
                justGainedLevel = true;
            }
        }
        public static void PlayerClearedLevel(int level)
        {
            if (level > levelCleared)
            {
                levelCleared = level;
            }
        }

        /// <summary>
        /// Updates the players energy total
        /// </summary>
        /// <param name="value">+/- value for the energy</param>
        public static void AddEnergy(int value)
        {
            energyCurrency += value;
            energyCurrency = Mathf.Clamp(energyCurrency, 0, 5);
        }
        public static void UseEnergy(int value)
        {
            energyCurrency -= value;
            energyCurrency = Mathf.Clamp(energyCurrency, 0, 5);
        }

        /// <summary>
        /// Updates the players rubies total
        /// </summary>
        /// <param name="value">+/- value for the rubies</param>
        public static void AddRubies(int value)
        {
            rubyCurrency += value + (int)((float)value * TechModifiers.diamondMultiplier[techDiamondMultiplierLevel]);
        }
        public static void UseRubies(int value)
        {
            rubyCurrency -= value;
        }
        public static void AddCash(int value)
        {
            cashCurrency += value + (int)((float)value * TechModifiers.cashMultiplier[techCashMultiplier]);
        }
        public static void UseCash(int value)
        {
            cashCurrency -= value;
        }
        public static void AddGold(int value)
        {
            goldCurrency += value + (int)((float)value * TechModifiers.goldMultiplier[techGoldMultiplierLevel]);
        }
        public static void UseGold(int value)
        {
            goldCurrency -= value;
        }

        /// <summary>
        /// Wrapper function. For tracking and to keep classes as static.
        /// </summary>
        /// <param name="exp"></param>
        public static void AddExp(int exp)
        {
            HandleLevelUp(exp);
        }
        public static void AddScore(float scoreToAdd)
        {
            playerScore += Convert.ToInt64(scoreToAdd);
#if !UNITY_EDITOR
			if (Application.isMobilePlatform) {
				LeaderBoardHandler.PostScore(playerScore);
			}
#endif
        }
        public static void AddStars(int stars)
        {
            starCurrency += stars;
        }
        public static void UseStars(int stars)
        {
            starCurrency -= stars;
            totalStarsSpent += stars;
        }
        public static void SetMusicVolume(float value)
        {
            musicVolume = value;
        }
        public static void SetSoundVolume(float value)
        {
            sfxVolume = value;
        }
        public static void SetShowNotifications(bool show)
        {
            showNotifications = show;
        }
        #endregion
    }
}
