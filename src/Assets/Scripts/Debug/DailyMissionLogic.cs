/*
 * Keeps the player's current daily mission as a singleton. It loads every mission asset from
 * Resources, restores the saved mission by ID and keeps a status text and panel in step with it.
 * Progress lives in GamePlayerStats.DailyValueList, one counter per DailyMissionTypes value, and
 * is compared against the mission's value as its goal. New missions are picked at random.
 * Completing one opens a reward pop-up, and CollectReward pays out and clears the mission by
 * storing -1 as the saved ID.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using DailyMission;
using tactical.gamemode;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class DailyMissionManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances neither replace it nor load anything.
    /// </summary>
    public static DailyMissionManager instance;
    public GameObject MissionPanel;
    /// <summary>
    /// Each multiplier scales its base reward together with GamePlayerStats.ClearedChapters.
    /// </summary>
    [Header("Reward multiplier")]
    public float CashMultiplier;
    public float DimondMultiplier;
    public float ExpMultiplier;

    /// <summary>
    /// Both random picks and ID lookups read this list, so LoadDailyMissions must run before
    /// either.
    /// </summary>
    private Object[] AllTheMissionsToChooseFrom;
    [SerializeField]
    private Text DailyMissionText;

    [HideInInspector]
    public DailyMissionScriptableObject PlayersDailyMission;

	private void Awake()
	{
		if (Application.isEditor)
			Application.runInBackground = true;
		if (instance == null)
		{
			instance = this;
			// Loading must come first, because CheckForMission searches the loaded list.
			LoadDailyMissions();
			CheckForMission();
		}
	}

    public void CheckForMission()
    {
        // An ID of -1 means no saved mission, and a mission already assigned is kept. If several
        // assets share the ID, the last match in the list wins.
        if (!PlayersDailyMission && GamePlayerStats.CurrentDailyMissionID != -1)
        {
            foreach (DailyMissionScriptableObject mission in AllTheMissionsToChooseFrom)
            {
                if (mission.missionID == GamePlayerStats.CurrentDailyMissionID)
                {
                    PlayersDailyMission = mission;
                }
            }
        }

        UpdateDailyMissionText();
    }

    private void UpdateDailyMissionText()
    {
        if (instance.PlayersDailyMission == null)
        {
            DailyMissionText.text = "You do not have a mission right now";
            if (MissionPanel)
            {
                MissionPanel.SetActive(false);
            }
        }
        else
        {
            if (MissionPanel)
            {
                MissionPanel.SetActive(true);
            }
            string title = PlayersDailyMission.missionTitle;
            string description = PlayersDailyMission.missionDescription;
            int goal = PlayersDailyMission.value;

            // Shows the counter for this mission's type against its goal, e.g. "Title:
            // Description. 3/5".
            DailyMissionText.text = LanguageManager.Instance.GetTextValue(title) + ": " + LanguageManager.Instance.GetTextValue(description) + ". " + GamePlayerStats.DailyValueList[(int)PlayersDailyMission.missionType] + "/" + goal;
        }
    }

    private void Update()
    {
        // Debug keys: L zeroes all counters and picks a new mission; J logs the current mission.
        if (Input.GetKeyDown(KeyCode.L))
        {
            Debug.Log("Reset the daily mission system");
            instance.ResetDailyStats();
            instance.SetNewDailyMission();
        }

        if (Input.GetKeyDown(KeyCode.J))
        {
            if (PlayersDailyMission != null)
            {
                Debug.Log("Current Mission: " + PlayersDailyMission.missionTitle);
            }
            else
            {
                Debug.Log("There is no Mission");
            }
        }
    }

    public void CheckDailyMissionStatus()
    {
        UpdateDailyMissionText();

        if (PlayersDailyMission != null)
        {
            if (HasCompletedDailyMission())
            {
                Debug.Log("The Player Finnished a Daily Mission and should be rewarded for it!!");
                ShowPopUp();
            }
            else
            {
                Debug.Log("The Player has not finnished the missinn :" + GamePlayerStats.DailyValueList[(int) PlayersDailyMission.missionType] + "/ " + PlayersDailyMission.value);
            }
        }

    }

    //This is a bit overkill in this case, but could be used if you want to make masses of missions to choose from. 
    public void LoadDailyMissions()
    {
        // Loads every DailyMissionScriptableObject found under a Resources folder named
        // DailyMission.
        AllTheMissionsToChooseFrom = Resources.LoadAll("DailyMission", typeof(DailyMissionScriptableObject));
        foreach (DailyMissionScriptableObject i in AllTheMissionsToChooseFrom)
        {
            Debug.Log("Daily Missions Loaded: " + i.missionTitle);
        }
    }

    public void SetNewDailyMission()
    {
        // A mission is picked only at this tutorial stage; at any other stage only the text is
        // refreshed.
        if (GamePlayerStats.TutorialStage == 10000)
        {
            int n = AllTheMissionsToChooseFrom.Length;
            // Integer Random.Range excludes its upper bound, so r is a valid index as long as at
            // least one mission is loaded.
            int r = Random.Range(0, n);
            PlayersDailyMission = AllTheMissionsToChooseFrom[r] as DailyMissionScriptableObject;
            GamePlayerStats.CurrentDailyMissionID = PlayersDailyMission.missionID;
            Debug.Log("You mission today is: " + PlayersDailyMission.missionTitle);
            MenuManager.Instance.ShowPopUpMenu(PopUpMenu.DAILY_MISSION);
        }
        UpdateDailyMissionText();
    }

    /// <summary>
    /// Unlike SetNewDailyMission, this picks a mission whatever the tutorial stage.
    /// </summary>
    public void SetFirstDailyMission()
    {
        //Choose a random daily mission to be active for today
        int n = AllTheMissionsToChooseFrom.Length;
        int r = Random.Range(0, n);
        PlayersDailyMission = AllTheMissionsToChooseFrom[r] as DailyMissionScriptableObject;
        GamePlayerStats.CurrentDailyMissionID = PlayersDailyMission.missionID;
        Debug.Log("You mission today is: " + PlayersDailyMission.missionTitle);
        MenuManager.Instance.ShowPopUpMenu(PopUpMenu.DAILY_MISSION);
        UpdateDailyMissionText();
    }

    public bool HasCompletedDailyMission()
    {
        // The mission counts as complete once the counter reaches or passes the goal: with goal 5,
        // a counter of 5 or 6 completes it and 4 does not.
        if (PlayersDailyMission && PlayersDailyMission.value <= GamePlayerStats.DailyValueList[(int) PlayersDailyMission.missionType])
        {
            return true;
        }
        return false;
    }

    public void ResetDailyStats()
    {
        // Clears one counter per DailyMissionTypes name, so DailyValueList needs at least that
        // many slots.
        int amount = System.Enum.GetNames(typeof(DailyMissionTypes)).Length;

        for (int i = 0; i < amount; i++)
        {
            GamePlayerStats.DailyValueList[i] = 0;
        }
    }

    public void ShowPopUp()
    {
        MenuManager.Instance.ShowPopUpMenu(PopUpMenu.DAILY_MISSION_REWARD);
    }

    public void ClearMission()
    {
        if (PlayersDailyMission)
        {
            PlayersDailyMission = null;
        }

        // -1 is the value CheckForMission treats as no saved mission.
        GamePlayerStats.CurrentDailyMissionID = -1;

    }

    public void CloseMission()
    {
        MenuManager.Instance.ClosePopUpMenu();
        GamePlayerStats.WarEffortWeekPlayed = -1;
    }

    /// <summary>
    /// Pays out with the same formula the displayer shows: cash, diamonds and XP are scaled by
    /// their multiplier times cleared chapters, and tech points are paid unscaled. The mission is
    /// then cleared and the pop-up closed even when there was no mission.
    /// </summary>
    public void CollectReward()
    {

        if (PlayersDailyMission)
        {
            float multiplier = GamePlayerStats.ClearedChapters;

            GamePlayerStats.AddCash((int) (PlayersDailyMission.reward.Cash * (CashMultiplier * multiplier)));
            GamePlayerStats.AddRubies((int)(PlayersDailyMission.reward.Dimonds * (DimondMultiplier * multiplier)));
            GamePlayerStats.AddStars(PlayersDailyMission.reward.TechPoints);
            GamePlayerStats.AddExp((int) (PlayersDailyMission.reward.XP * (ExpMultiplier * multiplier)));
        }

        ClearMission();
        MenuManager.Instance.ClosePopUpMenu();

        UpdateDailyMissionText();
    }
}
