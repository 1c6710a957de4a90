/*
 * Drives one level button on the mission select screen. Start reads saved progress, lays out the
 * star rank and mission-type icon, and points arrows toward the prerequisite buttons. It shows a
 * locked overlay while any prerequisite is uncleared. When the last played level was just cleared
 * for the first time and that clears every prerequisite, a coroutine chain begins.
 * StartUnlockEffect pans a shared crosshair onto this button, then RemoveLocket fades the overlay
 * out. Buttons unlocking together take turns through static MenuManager flags and counters. Update
 * plays the star fill-in animation after returning from this level, and ButtonClicked copies the
 * level settings into GamePlayerStats before starting play.
 */
using ch.sycoforge.Decal;
using System.Collections;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.scene;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/*
	Logic för en knapp i nivåselecten.

Sätter upp knappens utseende i Start()
Avgör om en låst nivå har klarats och eventuell låsning ska försvinna. Skickar då fram effekter och flygande kryss.
*/
public class LevelSelectButton : MonoBehaviour {
    /// <summary>
    /// Level data behind this button: scene name, localized name key, mission type, thumbnail,
    /// night and minigun flags, and the list of levels that must be cleared first.
    /// </summary>
    [SerializeField]
    public LevelInfoScriptableObject levelInfoScriptableObject;

    [SerializeField]
    private GameObject arrowRight;
    [SerializeField]
    private GameObject arrowLeft;
    [SerializeField]
    private GameObject arrowUp;
    [SerializeField]
    private GameObject arrowDown;
    [SerializeField]
    private GameObject unlockEffect;
    /// <summary>
    /// Spawned at the button once for each star filled in during the rank-up animation in Update.
    /// </summary>
    [SerializeField]
    private GameObject techpointProjectile;

    /// <summary>
    /// Seconds to wait before the first crosshair pan of a batch of unlocks begins.
    /// </summary>
    [SerializeField]
    private float unlockEffectFirstTimeOffset = 1f;
    [SerializeField]
    private float crosshairPanTime = 1f;
    /// <summary>
    /// Local z position given to the spawned unlock effect under this button.
    /// </summary>
    [SerializeField]
    private float unlockEffectZOffset;

    /// <summary>
    /// Pan speed in world units per second; pan duration is distance divided by this, e.g. 6 units
    /// at speed 2 gives 3 seconds.
    /// </summary>
    [SerializeField]
    private float unlockPanSpeed = 2f;

    /// <summary>
    /// When set, Start turns on the left arrow whatever the prerequisite positions are.
    /// </summary>
    [SerializeField]
    private bool firstLevelInChapter;

    /// <summary>
    /// When set, Start turns on the right arrow and marks it as the last mission arrow.
    /// ButtonClicked also passes this to GamePlayerStats.
    /// </summary>
    [SerializeField]
    private bool lastLevelInChapter;

    [SerializeField]
    private bool finalLevelInGame;

    /// <summary>
    /// Copied into GamePlayerStats.LevelIndex on click; GloballevelIndex goes to OverallLevelIndex.
    /// </summary>
    [SerializeField]
    private int levelIndex;

    [SerializeField]
    private int GloballevelIndex;

    [SerializeField]
    private int enemyHealth;

    /// <summary>
    /// Copied into GamePlayerStats.CostsEnergy when the level is started.
    /// </summary>
    [SerializeField]
    private bool costsEnergy = true;

    /// <summary>
    /// When false, stars are never shown; a cleared level shows the RankCleared child instead, and
    /// Update skips the rank-up animation.
    /// </summary>
    [SerializeField]
    private bool showRank = true;

    public bool LastLevelInChapter { get { return lastLevelInChapter; } set { lastLevelInChapter = value; } }
    public int LevelIndex { get { return levelIndex; } set { levelIndex = value; } }
    public int GlobalLevelIndex { get { return GloballevelIndex; } set { GloballevelIndex = value; } }
    public int EnemyHealth { get { return enemyHealth; } set { enemyHealth = value; } }
    public bool ShowRank { get { return showRank; } }

    bool firstPanFrame = true;

    Text levelNameText;
    Text rewardText;

    GameObject levelLockedOverlay;
    GameObject missionTypeOverlay;
    GameObject levelRankOverlay;


    MenuManager menuManager;
    MenuTutorial menuTutorial;
    string levelName;

    /// <summary>
    /// Static, so one scan is shared by every button: the first Start to run fills buttons, and
    /// later ones reuse it. OnDestroy and OnDisable clear the flag, so the next Start after a
    /// disable scans again. A button created after that scan is missing from the array.
    /// </summary>
    private static bool DoOnes = false;
    private static LevelSelectButton[] buttons = null;

    GameObject myUnlockEffect;
    float unlockDuration;
    /// <summary>
    /// Set once the last star of the rank-up animation has played, which stops Update from
    /// repeating it.
    /// </summary>
    bool checkedRankUp;
    float rankUpDelay;
    bool justPlayedThisLevel;

    Image crosshair;
    /// <summary>
    /// True while StartUnlockEffect is moving the crosshair; LerpCrosshair clears it on arrival.
    /// </summary>
    bool paning;
    /// <summary>
    /// Accumulated pan time. It is never reset, so each button pans at most once per instance.
    /// </summary>
    float currentPanTime;
    float unlockEffectTimeOffset;

    /// <summary>
    /// Target alpha for the first pan, which starts the crosshair at alpha 0 and fades it in.
    /// </summary>
    float crosshairAlpha;

    /// <summary>
    /// Prerequisite button whose scene was the last one played; the first pan starts the crosshair
    /// from it.
    /// </summary>
    LevelSelectButton newlyFinishedLevelButton;

    float unlockTimer;

    /// <summary>
    /// True only when every prerequisite has saved progress. It gates the unlock sequence and lets
    /// CloseUnlockEffect hide the overlay.
    /// </summary>
    bool unlockedAll;

    void Start()
    {
        arrowRight.SetActive(false);
        arrowLeft.SetActive(false);
        arrowUp.SetActive(false);
        arrowDown.SetActive(false);

        // Requires a sibling named LevelUnlockReticle under the fourth ancestor; the crosshair is
        // shared by all buttons in the list.
        crosshair = transform.parent.parent.parent.parent.Find("LevelUnlockReticle").GetComponent<Image>();

        menuManager = FindObjectOfType<MenuManager>();
        menuTutorial = FindObjectOfType<MenuTutorial>();
        // True when the scene that was just left is this button's level. Start then hides the
        // stars so that Update can animate them in.
        justPlayedThisLevel = (levelInfoScriptableObject.sceneName == MenuManager.lastSceneName);
        if (MissionBriefingManager.Instance != null)
        {
            MissionBriefingManager.Instance.Init(menuManager);
        }

        if (!DoOnes)
        {
            buttons = FindObjectsOfType<LevelSelectButton>();
        }
        DoOnes = true;

        levelNameText = GameHelpers.FindChildRecursive(gameObject, "LevelNameText", false).GetComponent<Text>();
        if (levelNameText && levelInfoScriptableObject)
        {
            levelNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(levelInfoScriptableObject.levelName);
        }

        missionTypeOverlay = transform.Find("MissionTypeOverlay").gameObject;
        // Sniper levels show an icon only for minigun levels, and gunship levels always get the
        // gunship icon. Other mission types keep the overlay's default sprite.
        if (levelInfoScriptableObject.missionType == SceneCommon.SceneType.SCENE_SNIPER)
        {
            if(levelInfoScriptableObject.minigunLevel)
            {
                missionTypeOverlay.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("Textures/MachineGunIcon");
            }
            else
            {
                missionTypeOverlay.SetActive(false);
            }
        }
        else if (levelInfoScriptableObject.missionType == SceneCommon.SceneType.SCENE_GUNSHIP)
        {
            missionTypeOverlay.GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("Textures/GunshipIcon");
        }



        // Progress is packed as three byte fields, and the star count is their sum. For example,
        // 0x010100 gives 1 + 1 + 0 = 2 stars.
        int stars = GamePlayerStats.GetProgressForScene(levelInfoScriptableObject.sceneName);
        int numStars = ((stars >> 16) & 0x000000ff) + ((stars >> 8) & 0x000000ff) + (stars & 0x0000000ff);
        if(!justPlayedThisLevel)
        {
            // Each branch enables one Rank group with exactly that many fills and hides the other
            // groups. Counts above 3 match no branch.
            if (numStars == 1 && showRank)
            {
                GameObject rank1 = GameHelpers.FindChildRecursive(gameObject, "Rank1", true);
                rank1.SetActive(true);
                GameObject rank1Fill = GameHelpers.FindChildRecursive(rank1, "RankFill1", true);
                rank1Fill.SetActive(true);
                GameHelpers.FindChildRecursive(gameObject, "Rank2", true).SetActive(false);
                GameHelpers.FindChildRecursive(gameObject, "Rank3", true).SetActive(false);
            }
            else if(numStars == 2 && showRank)
            {
                GameHelpers.FindChildRecursive(gameObject, "Rank1", true).SetActive(false);
                GameObject rank2 = GameHelpers.FindChildRecursive(gameObject, "Rank2", true);
                rank2.SetActive(true);
                GameObject rank2Fill1 = GameHelpers.FindChildRecursive(rank2, "RankFill1", true);
                rank2Fill1.SetActive(true);
                GameObject rank2Fill2 = GameHelpers.FindChildRecursive(rank2, "RankFill2", true);
                rank2Fill2.SetActive(true);
                GameHelpers.FindChildRecursive(gameObject, "Rank3", true).SetActive(false);
            }
            else if(numStars == 3 && showRank)
            {
                GameHelpers.FindChildRecursive(gameObject, "Rank1", true).SetActive(false);
                GameHelpers.FindChildRecursive(gameObject, "Rank2", true).SetActive(false);
                GameObject rank3 = GameHelpers.FindChildRecursive(gameObject, "Rank3", true);
                rank3.SetActive(true);
                GameObject rank3Fill1 = GameHelpers.FindChildRecursive(rank3, "RankFill1", true);
                rank3Fill1.SetActive(true);
                GameObject rank3Fill2 = GameHelpers.FindChildRecursive(rank3, "RankFill2", true);
                rank3Fill2.SetActive(true);
                GameObject rank3Fill3 = GameHelpers.FindChildRecursive(rank3, "RankFill3", true);
                rank3Fill3.SetActive(true);
            }
        }
        

        // Nothing is shown for an uncleared level. After playing this level, Update reveals the
        // stars instead.
        if(numStars == 0 || justPlayedThisLevel)
        {
            GameHelpers.FindChildRecursive(gameObject, "Rank1", true).SetActive(false);
            GameHelpers.FindChildRecursive(gameObject, "Rank2", true).SetActive(false);
            GameHelpers.FindChildRecursive(gameObject, "Rank3", true).SetActive(false);
        }

        if(numStars != 0 && !showRank)
        {
            GameHelpers.FindChildRecursive(gameObject, "RankCleared", true).SetActive(true);
        }

        levelName = levelInfoScriptableObject.sceneName;
        // Hidden first; it is turned back on below if a prerequisite is uncleared, if a new unlock
        // is starting, or if night vision is missing.
        levelLockedOverlay = GameHelpers.FindChildRecursive(gameObject, "LockedOverlay", false);
        levelLockedOverlay.SetActive(false);

        // Only levels with prerequisites run the lock, arrow and unlock logic.
        if(levelInfoScriptableObject.lockedUntilTheseAreCleared.Count > 0) 
        {
            unlockedAll = true;

            bool isUnlocking = false;
            int numJustUnlocked = 0;

            // For each prerequisite, the first button showing that level sets one arrow. The arrow
            // is up or down when the vertical gap exceeds 10 units, and otherwise points by the
            // sign of the horizontal gap. Example: a prerequisite 15 units higher gives arrowUp.
            for (int i = 0; i < levelInfoScriptableObject.lockedUntilTheseAreCleared.Count; i++)
            {
                for(int j = 0; j < buttons.Length; ++j)
                {
                    if(buttons[j].levelInfoScriptableObject == levelInfoScriptableObject.lockedUntilTheseAreCleared[i])
                    {
                        Vector3 otherLevelPosition = buttons[j].transform.position;
                        if(buttons[j].levelInfoScriptableObject.sceneName == MenuManager.lastSceneName)
                        {
                            newlyFinishedLevelButton = buttons[j];
                        }
                        if (otherLevelPosition.y - transform.position.y > 10f)
                        {
                            arrowUp.SetActive(true);
                        }
                        else if (otherLevelPosition.y - transform.position.y < -10f)
                        {
                            arrowDown.SetActive(true);
                        }
                        else if (otherLevelPosition.x - transform.position.x > 0f)
                        {
                            arrowRight.SetActive(true);
                        }
                        else if(otherLevelPosition.x - transform.position.x < 0f)
                        {
                            arrowLeft.SetActive(true);
                        }

                        break;
                    }
                }

                //Check how many levels we unlock from this level.
                string sceneName = levelInfoScriptableObject.lockedUntilTheseAreCleared[i].sceneName;
                int stars2 = GamePlayerStats.GetProgressForScene(sceneName);
                // A zero progress value means this prerequisite is not cleared, so the level stays
                // locked.
                if (stars2 == 0)
                {
                    unlockedAll = false;
                    levelLockedOverlay.SetActive(true);
                }

                //Is this level locked due to the requirement of that level being cleared?
                if (sceneName == MenuManager.lastSceneName && MenuManager.finishedLevelForFirstTime && unlockedAll)
                {
                    //Yes, the level is locked because this level has been cleared.
                    levelLockedOverlay.SetActive(true);
                    // The overlay stays visible for now so that RemoveLocket can fade it out after
                    // the crosshair arrives.
                    isUnlocking = true;
                    numJustUnlocked++;
                }

            }

            // Both shared counters grow by the number of unlocks this button will play.
            // StartUnlockEffect uses them to pick the first unlock of the batch, and RemoveLocket
            // uses them to find the last.
            if(unlockedAll)
            {
                MenuManager.numberOfUnlocks += numJustUnlocked;
                MenuManager.unlocksLeft += numJustUnlocked;
            }
            else
            {
                isUnlocking = false;
            }

            if (unlockedAll && isUnlocking)
            {
                if (!crosshair.gameObject.activeSelf)
                {
                    crosshair.gameObject.SetActive(true);
                }
                StartCoroutine(StartUnlockEffect());
            }
        }

        // Chapter edge arrows are added on top of any arrows set from prerequisites.
        if(firstLevelInChapter)
        {
            arrowLeft.SetActive(true);
        }
        if(lastLevelInChapter)
        {
            arrowRight.SetActive(true);
            LevelArrowAutoPositioning levelArrowAutoPositioning = arrowRight.GetComponent<LevelArrowAutoPositioning>();
            if (levelArrowAutoPositioning)
            {
                levelArrowAutoPositioning.SetIsLastMissionArrow();
            }
        }

        // A night level also shows the lock until night-vision tech is owned, but only if it was
        // not already locked.
        if (levelLockedOverlay && !levelLockedOverlay.activeSelf && levelInfoScriptableObject.nightLevel && !GamePlayerStats.TechNightvisionUnlocked)
        {
            levelLockedOverlay.SetActive(true);
        }
        // Debug override that unlocks every button after all the checks above.
        if(levelLockedOverlay && GamePlayerStats.unlockAllLevels) //For testing
        {
            levelLockedOverlay.SetActive(false);
        }

        //Set's the level image
        GameHelpers.FindChildRecursive(gameObject, "LevelThumbnail", false).GetComponent<Image>().sprite = levelInfoScriptableObject.missionThumbnail;


        // Runs the prerequisite arrow check again 0.3 seconds after Start, using the button
        // positions at that moment.
        Invoke("ArrowFix", 0.3f);
    }

    /// <summary>
    /// Clears the shared scan flag and the unlock lock so that a rebuilt screen starts fresh.
    /// </summary>
    void OnDestroy()
    {
        DoOnes = false;
        MenuManager.isUnlockingLevel = false;
    }

    /// <summary>
    /// Also ends any unlock in progress through CloseUnlockEffect, which resets the shared counters
    /// and flags.
    /// </summary>
    void OnDisable()
    {
        DoOnes = false;
        MenuManager.isUnlockingLevel = false;
        CloseUnlockEffect();
    }

    /// <summary>
    /// Repeats only the arrow part of Start. It neither sets newlyFinishedLevelButton nor touches
    /// the lock. It only turns arrows on, never off.
    /// </summary>
    void ArrowFix()
    {
        if (levelInfoScriptableObject.lockedUntilTheseAreCleared.Count > 0)
        {
            for (int i = 0; i < levelInfoScriptableObject.lockedUntilTheseAreCleared.Count; i++)
            {
                for (int j = 0; j < buttons.Length; ++j)
                {
                    if (buttons[j].levelInfoScriptableObject == levelInfoScriptableObject.lockedUntilTheseAreCleared[i])
                    {
                        Vector3 otherLevelPosition = buttons[j].transform.position;
                        if (otherLevelPosition.y - transform.position.y > 10f)
                        {
                            arrowUp.SetActive(true);
                        }
                        else if (otherLevelPosition.y - transform.position.y < -10f)
                        {
                            arrowDown.SetActive(true);
                        }
                        else if (otherLevelPosition.x - transform.position.x > 0f)
                        {
                            arrowRight.SetActive(true);
                        }
                        else if (otherLevelPosition.x - transform.position.x < 0f)
                        {
                            arrowLeft.SetActive(true);
                        }

                        break;
                    }
                }

            }
        }

    }

	void Update ()
    {
        //If just has played this mission, check if stars should be shown.
        if(justPlayedThisLevel && FullscreenFader.IsFadedOut && !checkedRankUp && showRank)
        {
            rankUpDelay += Time.deltaTime;
            if(rankUpDelay > 0.1f)
            {
                int stars = GamePlayerStats.GetProgressForScene(levelInfoScriptableObject.sceneName);
                int numStars = ((stars >> 16) & 0x000000ff) + ((stars >> 8) & 0x000000ff) + (stars & 0x0000000ff);

                if (numStars == 1)
                {
                    GameObject rank1 = GameHelpers.FindChildRecursive(gameObject, "Rank1", true);
                    rank1.SetActive(true);
                    // A single star finishes the sequence at 0.3 s.
                    if (rankUpDelay > 0.3f)
                    {
                        GameObject rank1Fill = GameHelpers.FindChildRecursive(rank1, "RankFill1", true);
                        rank1Fill.SetActive(true);
                        rank1Fill.GetComponentInChildren<ParticleSystem>().Play();
                        rank1Fill.GetComponentInChildren<AudioSource>().Play();
                        checkedRankUp = true;
                        Instantiate(techpointProjectile, transform.position, transform.rotation);
                    }
                }
                else if (numStars == 2)
                {
                    GameObject rank2 = GameHelpers.FindChildRecursive(gameObject, "Rank2", true);
                    rank2.SetActive(true);

                    if (rankUpDelay > 0.3f)
                    {
                        GameObject rank2Fill1 = GameHelpers.FindChildRecursive(rank2, "RankFill1", true);
                        // The activeSelf check lets the first fill's effects and projectile fire
                        // once, although this block runs every frame after 0.3 s.
                        if(!rank2Fill1.activeSelf)
                        {
                            rank2Fill1.SetActive(true);
                            rank2Fill1.GetComponentInChildren<ParticleSystem>().Play();
                            rank2Fill1.GetComponentInChildren<AudioSource>().Play();
                            Instantiate(techpointProjectile, transform.position, transform.rotation);
                        }
                        
                        rank2Fill1.SetActive(true);
                    }
                    GameObject rank2Fill2 = GameHelpers.FindChildRecursive(rank2, "RankFill2", true);
                    // The second fill ends the sequence for two stars.
                    if (!rank2Fill2.activeSelf && rankUpDelay >= 0.8)
                    {
                        rank2Fill2.SetActive(true);
                        rank2Fill2.GetComponentInChildren<ParticleSystem>().Play();
                        rank2Fill2.GetComponentInChildren<AudioSource>().Play();
                        checkedRankUp = true;
                        Instantiate(techpointProjectile, transform.position, transform.rotation);
                    }
                }
                else if (numStars == 3)
                {
                    GameObject rank3 = GameHelpers.FindChildRecursive(gameObject, "Rank3", true);
                    rank3.SetActive(true);

                    if (rankUpDelay > 0.3f)
                    {
                        GameObject rank3Fill1 = GameHelpers.FindChildRecursive(rank3, "RankFill1", true);
                        if(!rank3Fill1.activeSelf)
                        {
                            rank3Fill1.SetActive(true);
                            rank3Fill1.GetComponentInChildren<ParticleSystem>().Play();
                            rank3Fill1.GetComponentInChildren<AudioSource>().Play();
                            rank3Fill1.SetActive(true);
                            Instantiate(techpointProjectile, transform.position, transform.rotation);
                        }
                        
                    }
                    // The second fill can only appear in the 0.8 to 1.0 s window. The third at 1.1
                    // s ends the sequence.
                    if (rankUpDelay >= 0.8f && rankUpDelay < 1f)
                    {
                        GameObject rank3Fill2 = GameHelpers.FindChildRecursive(rank3, "RankFill2", true);
                        if(!rank3Fill2.activeSelf)
                        {

                            rank3Fill2.SetActive(true);
                            rank3Fill2.GetComponentInChildren<ParticleSystem>().Play();
                            rank3Fill2.GetComponentInChildren<AudioSource>().Play();
                            Instantiate(techpointProjectile, transform.position, transform.rotation);
                        }
                        
                    }
                    if (rankUpDelay >= 1.1f)
                    {
                        GameObject rank3Fill3 = GameHelpers.FindChildRecursive(rank3, "RankFill3", true);
                        rank3Fill3.SetActive(true);
                        rank3Fill3.GetComponentInChildren<ParticleSystem>().Play();
                        rank3Fill3.GetComponentInChildren<AudioSource>().Play();
                        checkedRankUp = true;
                        Instantiate(techpointProjectile, transform.position, transform.rotation);
                    }
                }
            }
            
        }
    }

	public void SetButtonInfo(string name, int cashReward,int levelIndex)
    {
	}

	/// <summary>
	/// A locked button only clears the briefing. An unlocked one writes this level's settings into
	/// static GamePlayerStats fields, which the started level reads, and then asks MenuManager to
	/// play.
	/// </summary>
	public void ButtonClicked()
    {
        if (levelLockedOverlay == null || !levelLockedOverlay.activeSelf)
        {
            MenuManager.cameFromMissionPanel = true;
            MenuManager.cameFromWarEffortPanel = false;
            GamePlayerStats.EnemyHealthThisLevel = enemyHealth;
            GamePlayerStats.LevelIndex = levelIndex;
            GamePlayerStats.OverallLevelIndex = GloballevelIndex;
            Debug.Log(GloballevelIndex);
            GamePlayerStats.InLastLevelInChapter = lastLevelInChapter;
            GamePlayerStats.InFinalLevelInGame = finalLevelInGame;

            MissionBriefingManager.Instance.SetScriptableInfo(levelInfoScriptableObject, this);

            // Both mode flags are cleared first so that a previous selection does not carry over.
            // A minigun level wins over the gunship check.
            GamePlayerStats.isMiniGunLevel = false;
            GamePlayerStats.isGunShipLevel = false;
            if (menuTutorial && !menuTutorial.TutorialDone())
            {
                menuTutorial.ButtonClicked(GetComponent<Button>());
            }
            if (levelInfoScriptableObject.minigunLevel)
            {
                GamePlayerStats.isMiniGunLevel = true;
            }
            else if (levelInfoScriptableObject.missionType == SceneCommon.SceneType.SCENE_GUNSHIP)
            {
                GamePlayerStats.isGunShipLevel = true;
            }
            GamePlayerStats.CostsEnergy = costsEnergy;

            if (menuManager != null)
            {
                menuManager.PlayButtonClicked();
            }
        }
        else
        {
            MissionBriefingManager.Instance.SetScriptableInfo(null, null);
        }
        
    }

    /// <summary>
    /// Runs the crosshair pan for one newly unlocked button. Several buttons can run this at once;
    /// the static MenuManager.isUnlockingLevel lets only one pan and fade at a time. Leaving the
    /// level select at any wait point calls CloseUnlockEffect and ends the coroutine.
    /// </summary>
    IEnumerator StartUnlockEffect()
    {
        // While the level select is closed, the unlock state is torn down each frame. The
        // coroutine then continues once the screen opens.
        while(!menuManager.LevelSelect.IsOpen)
        {
            StopCoroutine(StartUnlockEffect());
            StopCoroutine(RemoveLocket());
            crosshair.gameObject.SetActive(false);
            CloseUnlockEffect();
            yield return null;
        }

        // Checked once, when the coroutine reaches here. The effect and RemoveLocket are started
        // only if unlockTimer is already past 5 seconds.
        if(MenuManager.unlocksLeft == 1)
        {
            unlockTimer += Time.deltaTime;
            if(unlockTimer > 5f)
            {
                if (unlockEffect)
                {
                    myUnlockEffect = Instantiate(unlockEffect, new Vector3(0f, 0f, 0f), Quaternion.identity);
                    myUnlockEffect.transform.parent = transform;
                    myUnlockEffect.transform.localPosition = new Vector3(0f, 0f, unlockEffectZOffset);
                    unlockDuration = myUnlockEffect.GetComponent<ParticleSystem>().main.duration;
                }
                unlockTimer = 0f;
                StartCoroutine(RemoveLocket());
            }
        }
        
        // Waits out any popup except the narrator, then raises BlockPanel for the rest of the
        // sequence.
        while (menuManager.IsPopUpActive() && !menuManager.IsNarratorActive())
        {
            yield return new WaitForSeconds(0.0001f);
        }
        if(MenuManager.BlockPanel != null)
        {
            MenuManager.BlockPanel.SetActive(true);
        }

        while (MenuManager.isUnlockingLevel)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // This tests for the first unlock of a batch. Example: two buttons each unlocking one
        // level start with numberOfUnlocks = 2 and unlocksLeft = 2. The first gets 3 > 2, so it
        // takes the lock, is marked first and drops back to 2. RemoveLocket then lowers it to 1,
        // so the second gets 2, which is not greater than 2, and it pans as not first.
        MenuManager.unlocksLeft++;

        bool isFirst = false;
        if (MenuManager.unlocksLeft > MenuManager.numberOfUnlocks)
        {
            MenuManager.isUnlockingLevel = true;
            MenuManager.unlocksLeft--;
            isFirst = true;
            crosshairAlpha = 1f;
            crosshair.color = new Color(crosshair.color.r, crosshair.color.g, crosshair.color.b, 0f);
            yield return new WaitForSeconds(unlockEffectFirstTimeOffset);
        }
        else
        {
            MenuManager.unlocksLeft--;
        }
        

        // Holds until no other button is moving the crosshair.
        while (MenuManager.isPaningCrosshair)
        {
            yield return new WaitForSeconds(0.0001f);
            if (menuManager.CurrentMenu != menuManager.LevelSelect)
            {
                CloseUnlockEffect();
                yield break;
            }
        }

        // Buttons after the first wait for the previous unlock, whose RemoveLocket clears the flag
        // when it finishes.
        if(!isFirst)
        {
            while(MenuManager.isUnlockingLevel)
            {
                yield return new WaitForSeconds(0.00001f);
                if (menuManager.CurrentMenu != menuManager.LevelSelect)
                {
                    CloseUnlockEffect();
                    yield break;
                }
            }
        }

        MenuManager.isUnlockingLevel = true;

        paning = true;
        MenuManager.isPaningCrosshair = true;
        // The pan duration is taken from where the crosshair is now. LerpCrosshair recomputes it
        // for the first pan after moving the crosshair to its start point.
        unlockEffectTimeOffset = Vector3.Distance(crosshair.transform.position, transform.position) / unlockPanSpeed;
        while(paning)
        {
            LerpCrosshair(isFirst);
            if (menuManager.CurrentMenu != menuManager.LevelSelect)
            {
                CloseUnlockEffect();
                yield break;
            }
            yield return new WaitForSeconds(0.0001f);
        }

        // The effect's particle duration becomes unlockDuration, which sets how long RemoveLocket
        // fades the lock.
        if (unlockEffect)
        {
            myUnlockEffect = Instantiate(unlockEffect, new Vector3(0f, 0f, 0f), Quaternion.identity);
            myUnlockEffect.transform.parent = transform;
            myUnlockEffect.transform.localPosition = new Vector3(0f, 0f, unlockEffectZOffset);
            unlockDuration = myUnlockEffect.GetComponent<ParticleSystem>().main.duration;
        }

        StartCoroutine(RemoveLocket());
    }

    /// <summary>
    /// Fades this button's locked overlay over unlockDuration seconds, then hides it. The alpha is
    /// lerped from its current value, so it eases out. The last unlock of a batch, when unlocksLeft
    /// reaches 0, also fades and hides the crosshair, zeroes both counters and drops BlockPanel.
    /// Clearing isUnlockingLevel at the end lets the next waiting button start.
    /// </summary>
    IEnumerator RemoveLocket()
    {
        while (!menuManager.LevelSelect.IsOpen)
        {
            StopCoroutine(StartUnlockEffect());
            StopCoroutine(RemoveLocket());
            crosshair.gameObject.SetActive(false);
            CloseUnlockEffect();
            Debug.Log("---------------------IN ANOTHER SCREEN---------------------");
            yield return null;
        }

        bool fadeOutLocket = true, alsoRemoveCrosshair = false;
        Image locket = levelLockedOverlay.GetComponent<Image>();
        float fadeOutTimer = 0f;

        MenuManager.unlocksLeft--;
        if (MenuManager.unlocksLeft <= 0)
        {
            alsoRemoveCrosshair = true;
        }
        while (fadeOutLocket)
        {
            if (menuManager.CurrentMenu != menuManager.LevelSelect)
            {
                CloseUnlockEffect();
                yield break;
            }
            fadeOutTimer += Time.deltaTime;
            float newAlpha = locket.color.a;
            newAlpha = Mathf.Lerp(newAlpha, 0f, fadeOutTimer / unlockDuration);
            locket.color = new Color(locket.color.r, locket.color.g, locket.color.b, newAlpha);

            if (!alsoRemoveCrosshair)
            {
                if (fadeOutTimer >= unlockDuration)
                {
                    fadeOutLocket = false;
                    levelLockedOverlay.SetActive(false);
                }
            }
            else
            {
                newAlpha = crosshair.color.a;
                newAlpha = Mathf.Lerp(newAlpha, 0f, fadeOutTimer / unlockDuration);
                crosshair.color = new Color(crosshair.color.r, crosshair.color.g, crosshair.color.b, newAlpha);

                if (fadeOutTimer >= unlockDuration)
                {
                    fadeOutLocket = false;
                    Color lockedColor = new Color(crosshair.color.r, crosshair.color.g, crosshair.color.b, 1f);
                    crosshair.color = lockedColor;
                    levelLockedOverlay.SetActive(false);
                    crosshair.gameObject.SetActive(false);
                    MenuManager.numberOfUnlocks = 0;
                    MenuManager.unlocksLeft = 0;
                    if(MenuManager.BlockPanel != null)
                    {
                        MenuManager.BlockPanel.SetActive(false);
                    }                    
                }
            }

            yield return new WaitForSeconds(0.000001f);
        }
        MenuManager.isUnlockingLevel = false;
    }

    /// <summary>
    /// The first pan places the crosshair on the newly cleared level's button, or at (-10, 0, 0) if
    /// there is none, and fades its alpha up toward crosshairAlpha. Later pans start from wherever
    /// the last one left it. Each step lerps from the current position by currentPanTime /
    /// unlockEffectTimeOffset, and the pan ends when that ratio reaches 1 or the crosshair is
    /// within 0.11 units.
    /// </summary>
    void LerpCrosshair(bool isFirst)
    {
        if (isFirst)
        {
            if (firstPanFrame)
            {
                firstPanFrame = false;
                crosshair.gameObject.SetActive(true);
                if (newlyFinishedLevelButton != null)
                {
                    crosshair.transform.position = newlyFinishedLevelButton.transform.position;
                }
                else
                {
                    crosshair.transform.position = new Vector3(-10f, 0f, 0f);
                }
                
                unlockEffectTimeOffset = Vector3.Distance(transform.position, crosshair.transform.position) / unlockPanSpeed;
            }
                
            currentPanTime += Time.deltaTime;
            crosshair.transform.position = Vector3.Lerp(crosshair.transform.position, transform.position, currentPanTime / unlockEffectTimeOffset);
            float newAlpha = Mathf.Lerp(crosshair.color.a, crosshairAlpha, currentPanTime / unlockEffectTimeOffset);
            Color newColor = new Color(crosshair.color.r, crosshair.color.g, crosshair.color.b, newAlpha);
            crosshair.color = newColor;
            if (currentPanTime >= unlockEffectTimeOffset || Vector3.Distance(transform.position, crosshair.transform.position) < 0.11f)
            {
                paning = false;
                MenuManager.isPaningCrosshair = false;
            }
        }
        else
        {
            currentPanTime += Time.deltaTime;
            crosshair.transform.position = Vector3.Lerp(crosshair.transform.position, transform.position, currentPanTime / unlockEffectTimeOffset);
            if (currentPanTime >= unlockEffectTimeOffset || Vector3.Distance(transform.position, crosshair.transform.position) < 0.11f)
            {
                paning = false;
                MenuManager.isPaningCrosshair = false;
            }
        }
        
    }

    /// <summary>
    /// Before Start has found the overlay, the button counts as unlocked.
    /// </summary>
    public bool IsLocked()
    {
        if(levelLockedOverlay == null)
        {
            return false;
        }
        return levelLockedOverlay.activeSelf;
    }

    public void RemoveLevelLockedOverlay()
    {
        levelLockedOverlay.SetActive(false);
    }

    /// <summary>
    /// Aborts any unlock in progress. It restores full crosshair alpha before hiding it, so the
    /// next use starts visible, and it resets every shared counter and flag. The lock is hidden
    /// only when all prerequisites are cleared, so an unfinished fade still ends unlocked.
    /// </summary>
    void CloseUnlockEffect()
    {
        if (crosshair != null)
        {
            Color lockedColor = new Color(crosshair.color.r, crosshair.color.g, crosshair.color.b, 1f);
            crosshair.color = lockedColor;
            crosshair.gameObject.SetActive(false);
        }
        if (levelLockedOverlay != null && unlockedAll)
        {
            levelLockedOverlay.SetActive(false);
        }
        MenuManager.numberOfUnlocks = 0;
        MenuManager.unlocksLeft = 0;
        MenuManager.isUnlockingLevel = false;
        paning = false;
        MenuManager.isPaningCrosshair = false;
        if(myUnlockEffect != null)
        {
            Destroy(myUnlockEffect);
        }
        if(MenuManager.BlockPanel != null)
        {
            MenuManager.BlockPanel.SetActive(false);
        }
    }
}
