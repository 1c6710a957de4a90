/*
 * Builds and runs a seven-day reward calendar. When a cycle starts, or once the day count passes
 * seven, it picks one reward asset at random for each rank from 1 to 7 under Resources and stores
 * their names in PlayerPrefs. Each session it reloads those assets to fill the buttons with
 * thumbnails and amounts. The account timer's current day decides which button is live, which are
 * locked and which are checked. Claiming goes through CloseDailyReward, which grants the loot once
 * per day key, plays effects, closes the popup and then refreshes the daily missions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using SmartLocalization;

using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.storeandaccount;

public class DailyRewardManager : MonoBehaviour
{
    /// <summary>
    /// One button per day, with index 0 as day 1. LateStart pairs button i with loaded reward i and
    /// looks up the child objects "Thumbnail" and "Description" under each.
    /// </summary>
    [SerializeField] Button[] dailyRewardButtons;
    /// <summary>
    /// Templates cloned as overlays on past and future buttons. LateStart deactivates both
    /// templates only after cloning, so the clones are created active.
    /// </summary>
    [SerializeField] GameObject lockedImage;
    [SerializeField] GameObject checkedImage;
    /// <summary>
    /// Highlight moved onto today's button and resized to the first button's size.
    /// </summary>
    [SerializeField] GameObject currentImage;

    /// <summary>
    /// Text colours used for the amount when the reward is cash or diamonds.
    /// </summary>
    [SerializeField] Color cashColor;
    [SerializeField] Color diamondColor;

    [Header("Particle effects currency")]
    [SerializeField] GameObject cashParticle;
    [SerializeField] GameObject diamondParticle;
    [SerializeField] GameObject techParticle;

    [Header("Particle effects SoftBoosters")]
    [SerializeField] GameObject AirSrikeParticle;
    [SerializeField] GameObject penetratingBulletParticle;
    [SerializeField] GameObject WolfPackParticle;
    [SerializeField] GameObject DamageBoostParticle;
    [SerializeField] GameObject ScannerBoostParticle;


    /// <summary>
    /// Per-chapter bonus scale: the amount becomes base + base * multiplier * (ClearedChapters -
    /// 1). For example, base 100, multiplier 0.5 and 3 cleared chapters gives 100 + 100 * 0.5 * 2 =
    /// 200.
    /// </summary>
    [SerializeField] float chapterMultiplierCash;
    [SerializeField] float chapterMultiplierDiamonds;

    /// <summary>
    /// The seven rewards of the running cycle, in day order, loaded from the names stored in
    /// PlayerPrefs.
    /// </summary>
    List<DailyRewardScriptableObject> currentDailyRewards = new List<DailyRewardScriptableObject>();
    /// <summary>
    /// Filled only when a new cycle is rolled in LateStart and left unset otherwise.
    /// </summary>
    List<DailyRewardScriptableObject> allDailyRewards;

    /// <summary>
    /// Buckets of all reward assets grouped by their rank field, used only for the random pick.
    /// </summary>
    List<DailyRewardScriptableObject> rankOne = new List<DailyRewardScriptableObject>();
    List<DailyRewardScriptableObject> rankTwo = new List<DailyRewardScriptableObject>();
    List<DailyRewardScriptableObject> rankThree = new List<DailyRewardScriptableObject>();
    List<DailyRewardScriptableObject> rankFour = new List<DailyRewardScriptableObject>();
    List<DailyRewardScriptableObject> rankFive = new List<DailyRewardScriptableObject>();
    List<DailyRewardScriptableObject> rankSix = new List<DailyRewardScriptableObject>();
    List<DailyRewardScriptableObject> rankSeven = new List<DailyRewardScriptableObject>();

    /// <summary>
    /// Set by the first CloseDailyReward call so further taps on the same instance do nothing.
    /// </summary>
    bool hasUnlockAlready = false;
    bool hasInitializedAlready = false;

    AccountTimer accountTimer;

    /// <summary>
    /// Zero-based index of today's button, equal to CurrentDay - 1.
    /// </summary>
    int currentIndex;

    void Start()
    {
        // The timer is looked up by GameObject name, so a scene object called exactly
        // "AccountTimer" with that component must exist.
        accountTimer = GameObject.Find("AccountTimer").GetComponent<AccountTimer>();
        StartCoroutine(LateStart());
    }

	/// <summary>
	/// Only refreshes the timer reference and does not rebuild the buttons.
	/// </summary>
	public void MenuStart()
	{
		accountTimer = GameObject.Find("AccountTimer").GetComponent<AccountTimer>();
	}

	/// <summary>
	/// Setup is deferred by 0.05 seconds, so it runs after the Start calls of objects present when
	/// the scene loads.
	/// </summary>
	IEnumerator LateStart()
    {
        yield return new WaitForSeconds(0.05f);

        // Past day seven, the whole cycle is wiped and the calendar restarts at day 1, which also
        // removes the reward names so they are rerolled below.
        if (accountTimer.CurrentDay > 7)
        {
            ResetDailyPrefs();
        }

        // Only the first two name keys are checked; if either is missing, all seven are rerolled
        // and overwritten.
        if (!PlayerPrefs.HasKey("dailyReward1") || !PlayerPrefs.HasKey("dailyReward2"))
        {
            allDailyRewards = FindAssetsByType<DailyRewardScriptableObject>();
            SortDailyRewards();

            // Names are stored instead of references, so the next session reloads each reward from
            // Resources/DailyRewardScriptableObjects by that name.
            PlayerPrefs.SetString("dailyReward1", GetRandomDailyRewardByRank(1).name);
            PlayerPrefs.SetString("dailyReward2", GetRandomDailyRewardByRank(2).name);
            PlayerPrefs.SetString("dailyReward3", GetRandomDailyRewardByRank(3).name);
            PlayerPrefs.SetString("dailyReward4", GetRandomDailyRewardByRank(4).name);
            PlayerPrefs.SetString("dailyReward5", GetRandomDailyRewardByRank(5).name);
            PlayerPrefs.SetString("dailyReward6", GetRandomDailyRewardByRank(6).name);
            PlayerPrefs.SetString("dailyReward7", GetRandomDailyRewardByRank(7).name);
        }

        // The order of these adds sets the index, so index 0 is day 1 and index 6 is day 7.
        currentDailyRewards.Add(Resources.Load<DailyRewardScriptableObject>("DailyRewardScriptableObjects/" + PlayerPrefs.GetString("dailyReward1")));
        currentDailyRewards.Add(Resources.Load<DailyRewardScriptableObject>("DailyRewardScriptableObjects/" + PlayerPrefs.GetString("dailyReward2")));
        currentDailyRewards.Add(Resources.Load<DailyRewardScriptableObject>("DailyRewardScriptableObjects/" + PlayerPrefs.GetString("dailyReward3")));
        currentDailyRewards.Add(Resources.Load<DailyRewardScriptableObject>("DailyRewardScriptableObjects/" + PlayerPrefs.GetString("dailyReward4")));
        currentDailyRewards.Add(Resources.Load<DailyRewardScriptableObject>("DailyRewardScriptableObjects/" + PlayerPrefs.GetString("dailyReward5")));
        currentDailyRewards.Add(Resources.Load<DailyRewardScriptableObject>("DailyRewardScriptableObjects/" + PlayerPrefs.GetString("dailyReward6")));
        currentDailyRewards.Add(Resources.Load<DailyRewardScriptableObject>("DailyRewardScriptableObjects/" + PlayerPrefs.GetString("dailyReward7")));

        // For example, CurrentDay 3 gives currentIndex 2, the third button.
        currentIndex = accountTimer.CurrentDay - 1;

        RectTransform buttonRt = dailyRewardButtons[0].transform as RectTransform;
        Vector2 size = buttonRt.sizeDelta;
        RectTransform rt = currentImage.transform as RectTransform;
        rt.sizeDelta = size;
        currentImage.transform.position = dailyRewardButtons[currentIndex].transform.position;

        for (int i = 0; i < dailyRewardButtons.Length; i++)
        {
            dailyRewardButtons[i].gameObject.transform.Find("Thumbnail").GetComponent<Image>().sprite = currentDailyRewards[i].thumbnail;

            // Every day except today counts as locked, which leaves its reward icon at its
            // original alpha.
            bool locked = !(i + 1 == accountTimer.CurrentDay);
            UpdateDescription(currentDailyRewards[i].dailyRewardContent, dailyRewardButtons[i].gameObject, locked);


            // Future days are disabled and overlaid with a lock. With CurrentDay 3, indexes 3 to 6
            // (days 4 to 7) get this.
            if (i >= accountTimer.CurrentDay)
            {
                dailyRewardButtons[i].interactable = false;
                GameObject g = Instantiate(lockedImage);
                g.transform.SetParent(transform);
                g.transform.position = dailyRewardButtons[i].transform.position;
                g.transform.localScale = Vector3.one;

            }

            // Past days get a check overlay. With CurrentDay 3, indexes 0 and 1 get it, and
            // today's index 2 gets neither overlay.
            if(i + 1 < accountTimer.CurrentDay)
            {
                GameObject g = Instantiate(checkedImage);

                g.transform.SetParent(transform);
                g.transform.position = dailyRewardButtons[i].transform.position;
                g.transform.localScale = Vector3.one;
            }

            // Overrides the text UpdateDescription just wrote, so only today's button shows an
            // amount.
            if (i + 1 != accountTimer.CurrentDay)
            {
                dailyRewardButtons[i].gameObject.transform.Find("Description").GetComponent<Text>().text = " ";
            }
        }

        // Hidden only now because Instantiate copies the active state, and the clones above must
        // stay visible.
        lockedImage.SetActive(false);
        checkedImage.SetActive(false);
    }

    /// <summary>
    /// Deletes both the reward-name key and the claim key for days 1 to 7, resets the streak to 1
    /// and stores the current time as a binary DateTime string. It also sets the timer back to day
    /// 1.
    /// </summary>
    void ResetDailyPrefs()
    {
        for (int i = 1; i < 8; i++)
        {
            PlayerPrefs.DeleteKey("dailyReward" + i.ToString());
            PlayerPrefs.DeleteKey("daily" + i.ToString());
        }

        PlayerPrefs.SetInt("streakOfDays", 1);
        PlayerPrefs.SetString("oldDateSinceGainedDay", System.DateTime.Now.ToBinary().ToString());
        accountTimer.CurrentDay = 1;
    }

    /// <summary>
    /// Distributes allDailyRewards into the rank buckets. Assets whose rank is outside 1 to 7 are
    /// dropped.
    /// </summary>
    void SortDailyRewards()
    {
        for (int i = 0; i < allDailyRewards.Count; i++)
        {
            switch (allDailyRewards[i].rank)
            {
                case 1:
                    rankOne.Add(allDailyRewards[i]);
                    break;
                case 2:
                    rankTwo.Add(allDailyRewards[i]);
                    break;
                case 3:
                    rankThree.Add(allDailyRewards[i]);
                    break;
                case 4:
                    rankFour.Add(allDailyRewards[i]);
                    break;
                case 5:
                    rankFive.Add(allDailyRewards[i]);
                    break;
                case 6:
                    rankSix.Add(allDailyRewards[i]);
                    break;
                case 7:
                    rankSeven.Add(allDailyRewards[i]);
                    break;
            }
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so any element of the bucket can be
    /// chosen. Ranks outside 1 to 7 fall back to rank one.
    /// </summary>
    DailyRewardScriptableObject GetRandomDailyRewardByRank(int rank)
    {
        switch (rank)
        {
            case 1:
                return rankOne[Random.Range(0, rankOne.Count)];
            case 2:
                return rankTwo[Random.Range(0, rankTwo.Count)];
            case 3:
                return rankThree[Random.Range(0, rankThree.Count)];
            case 4:
                return rankFour[Random.Range(0, rankFour.Count)];
            case 5:
                return rankFive[Random.Range(0, rankFive.Count)];
            case 6:
                return rankSix[Random.Range(0, rankSix.Count)];
            case 7:
                return rankSeven[Random.Range(0, rankSeven.Count)];
            default:
                return rankOne[Random.Range(0, rankOne.Count)];
        }
    }

    /// <summary>
    /// Linear search of allDailyRewards by asset name; it logs and returns null when nothing
    /// matches.
    /// </summary>
    DailyRewardScriptableObject GetDailyRewardByName(string name)
    {
        for (int i = 0; i < allDailyRewards.Count; i++)
        {
            if (allDailyRewards[i].name == name)
            {
                return allDailyRewards[i];
            }
        }

        Debug.Log("no daily reward found with the name: " + name);
        return null;
    }

    /// <summary>
    /// Loads every asset of type T under Resources/DailyRewardScriptableObjects. The folder is
    /// fixed whatever T is.
    /// </summary>
    public static List<T> FindAssetsByType<T>() where T : Object
    {
        List<T> assets = new List<T>();
        T[] find = Resources.LoadAll<T>("DailyRewardScriptableObjects/");

        foreach (var q in find)
            assets.Add(q);

        return assets;
    }

    /// <summary>
    /// Writes the amount of only the first positive field, in the order cash, rubies, techs,
    /// energy, exp, airStrikes, addMarker, damageBoosts, autoAim, wolfPack, penetratingBullets.
    /// This is the same order GainLoot uses, so the shown amount matches what is granted. When
    /// unlocked, the matching icon's alpha is raised to 1; energy and every later type reuse the
    /// "Tech" icon.
    /// </summary>
    void UpdateDescription(DailyRewardContent content, GameObject buttonObj, bool locked)
    {
        Text descriptionText = GameHelpers.FindChildRecursive(buttonObj, "Description").GetComponent<Text>();
        if (descriptionText != null)
        {
            descriptionText.text = string.Empty;
        }

        if (content.cash > 0)
        {
            // Same scaling as GainLoot, so the display equals the cash actually added.
            float extra = content.cash * chapterMultiplierCash * (GamePlayerStats.ClearedChapters - 1);
            // The int cast truncates, so 150.7 is shown as 150, matching the truncated grant.
            descriptionText.text += ((int)(content.cash + extra)).ToString() + "\n";
            descriptionText.color = cashColor;

            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Cash").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.rubies > 0)
        {
            float extra = content.rubies * chapterMultiplierDiamonds * (GamePlayerStats.ClearedChapters - 1);
            descriptionText.text += ((int)(content.rubies + extra)).ToString() + "\n";
            descriptionText.color = diamondColor;

            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Diamonds").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.techs > 0)
        {
            descriptionText.text += content.techs.ToString() + "\n";

            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.energy > 0)
        {
            descriptionText.text += content.energy.ToString() + "\n";

            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.exp > 0)
        {
            descriptionText.text += content.exp.ToString() + "\n";

            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.airStrikes > 0)
        {
            descriptionText.text += content.airStrikes.ToString() + "\n";

            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.addMarker > 0)
        {
            descriptionText.text += content.addMarker.ToString() + "\n";
            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.damageBoosts > 0)
        {
            descriptionText.text += content.damageBoosts.ToString() + "\n";
            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.autoAim > 0)
        {
            descriptionText.text += content.autoAim.ToString() + "\n";
            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.wolfPack > 0)
        {
            descriptionText.text += content.wolfPack.ToString() + "\n";
            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }
        else if (content.penetratingBullets > 0)
        {
            descriptionText.text += content.penetratingBullets.ToString() + "\n";
            if (!locked)
            {
                Image img = GameHelpers.FindChildRecursive(buttonObj, "Tech").GetComponent<Image>();
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
            }
        }

        // Drops the trailing newline appended by whichever branch ran.
        descriptionText.text = descriptionText.text.Remove(descriptionText.text.Length - 1);
    }

    /// <summary>
    /// Reports the day as claimed when there is no timer, or when LootDaily has stored the "daily"
    /// key for the current day.
    /// </summary>
    public bool AlreadyTakenDaily()
    {
        if (!accountTimer)
        {
            return true;
        }

        if (PlayerPrefs.HasKey("daily" + accountTimer.CurrentDay.ToString()))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The guard is set before looting, so only the first call grants anything. The loot is granted
    /// before the effects coroutine starts, so it is kept even if the popup closes early.
    /// </summary>
    public void CloseDailyReward(MenuManager menuManager)
    {
        if (hasUnlockAlready)
        {
            return;
        }

        hasUnlockAlready = true;

        LootDaily(currentIndex);
        StartCoroutine(UnlockDaily(menuManager));
    }

    private IEnumerator UnlockDaily(MenuManager menuManager)
    {
        // Day 7 (currentIndex 6) also spawns the finale effect, and the wait below reads the
        // duration of that finale effect.
        GameObject firstUnlockEffect = Instantiate(Resources.Load("Effects/DailyUnlockParticle")) as GameObject;
        if (currentIndex + 1 >= 7)
        {
            firstUnlockEffect = Instantiate(Resources.Load("Effects/DailyUnlockFinaleParticle")) as GameObject;
        }

        firstUnlockEffect.transform.position = dailyRewardButtons[currentIndex].transform.position;

        GameObject unlockEffect = null;
        // The first matching reward type picks the particle. Energy, exp and autoAim rewards, and
        // any unassigned prefab, leave unlockEffect null.
        if (currentDailyRewards[currentIndex].dailyRewardContent.cash > 0 && cashParticle != null)
        {
            unlockEffect = Instantiate(cashParticle);
            // Unlike the other effects, the cash effect is placed one unit lower on z than the
            // button.
            unlockEffect.transform.position = new Vector3(dailyRewardButtons[currentIndex].transform.position.x, dailyRewardButtons[currentIndex].transform.position.y, dailyRewardButtons[currentIndex].transform.position.z - 1);
        }
        else if (currentDailyRewards[currentIndex].dailyRewardContent.rubies > 0 && diamondParticle != null)
        {
            unlockEffect = Instantiate(diamondParticle);
            unlockEffect.transform.position = dailyRewardButtons[currentIndex].transform.position;
        }
        else if (currentDailyRewards[currentIndex].dailyRewardContent.techs > 0 && techParticle != null)
        {
            unlockEffect = Instantiate(techParticle);
            unlockEffect.transform.position = dailyRewardButtons[currentIndex].transform.position;
        }
        else if (currentDailyRewards[currentIndex].dailyRewardContent.airStrikes > 0 && AirSrikeParticle != null)
        {
            unlockEffect = Instantiate(AirSrikeParticle);
            unlockEffect.transform.position = dailyRewardButtons[currentIndex].transform.position;
        }
        else if (currentDailyRewards[currentIndex].dailyRewardContent.wolfPack > 0 && WolfPackParticle != null)
        {
            unlockEffect = Instantiate(WolfPackParticle);
            unlockEffect.transform.position = dailyRewardButtons[currentIndex].transform.position;
        }
        else if (currentDailyRewards[currentIndex].dailyRewardContent.penetratingBullets > 0 && penetratingBulletParticle != null)
        {
            unlockEffect = Instantiate(penetratingBulletParticle);
            unlockEffect.transform.position = dailyRewardButtons[currentIndex].transform.position;
        }
        else if (currentDailyRewards[currentIndex].dailyRewardContent.addMarker > 0 && ScannerBoostParticle != null)
        {
            unlockEffect = Instantiate(ScannerBoostParticle);
            unlockEffect.transform.position = dailyRewardButtons[currentIndex].transform.position;
        }
        else if (currentDailyRewards[currentIndex].dailyRewardContent.damageBoosts > 0 && DamageBoostParticle != null)
        {
            unlockEffect = Instantiate(DamageBoostParticle);
            unlockEffect.transform.position = dailyRewardButtons[currentIndex].transform.position;
        }

        // When both effects exist, this waits for the main duration of the first effect's
        // ParticleSystem; otherwise it waits a fixed 0.5 seconds.
        if (unlockEffect != null && firstUnlockEffect != null)
        {
            yield return new WaitForSeconds(firstUnlockEffect.GetComponent<ParticleSystem>().main.duration);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        // After the wait, the popup closes, and then the daily mission stats are reset and a new
        // mission is set.
        menuManager.ClosePopUpMenu();
        DailyMissionManager.instance.ResetDailyStats();
        DailyMissionManager.instance.SetNewDailyMission();
    }


    /// <summary>
    /// The key is "daily" plus the one-based day, for example "daily3" for index 2, and it makes
    /// the grant happen once per day until ResetDailyPrefs clears it.
    /// </summary>
    void LootDaily(int dailyID)
    {
        string key = "daily" + (dailyID + 1).ToString();

        if (!PlayerPrefs.HasKey(key))
        {
            GainLoot(currentDailyRewards[dailyID].dailyRewardContent);
            PlayerPrefs.SetInt(key, 1);
        }
        // The day-seven achievement counter is raised whenever day seven is looted, outside the
        // check on the claim key.
        if (dailyID + 1 == 7)
        {
            AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.DailyRewards);
        }
    }

    /// <summary>
    /// Grants only the first positive field, in the same order as UpdateDescription. Cash and
    /// rubies are scaled by the chapter multiplier and truncated to int.
    /// </summary>
    void GainLoot(DailyRewardContent content)
    {
        if (content.cash > 0)
        {
            float extra = content.cash * chapterMultiplierCash * (GamePlayerStats.ClearedChapters - 1);
            GamePlayerStats.AddCash((int)(content.cash + extra));
        }
        else if (content.rubies > 0)
        {
            float extra = content.rubies * chapterMultiplierDiamonds * (GamePlayerStats.ClearedChapters - 1);
            GamePlayerStats.AddRubies((int)(content.rubies + extra));
        }
        else if (content.techs > 0)
        {
            GamePlayerStats.AddStars(content.techs);
        }
        else if (content.energy > 0)
        {
            GamePlayerStats.AddEnergy(content.energy);
        }
        else if (content.exp > 0)
        {
            GamePlayerStats.AddExp(content.exp);
        }
        else if (content.airStrikes > 0)
        {
            GamePlayerStats.AirStrikeCount += content.airStrikes;
        }
        else if (content.addMarker > 0)
        {
            GamePlayerStats.AddMarkersCount += content.addMarker;
        }
        else if (content.damageBoosts > 0)
        {
            GamePlayerStats.DamageBoostCount += content.damageBoosts;
        }
        else if (content.autoAim > 0)
        {
            GamePlayerStats.FollowTargetCount += content.autoAim;
        }
        else if (content.wolfPack > 0)
        {
            GamePlayerStats.WolfPackCount += content.wolfPack;
        }
        else if (content.penetratingBullets > 0)
        {
            GamePlayerStats.PenetratingBulletCount += content.penetratingBullets;
        }
    }
}
