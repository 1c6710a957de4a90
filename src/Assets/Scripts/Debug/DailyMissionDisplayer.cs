/*
 * Fills a daily-mission panel from DailyMissionManager.instance.PlayersDailyMission. It shows the
 * localized title and description, plus one row each for cash, diamonds and tech points. Start
 * fills the panel once, and UpdateInfo repeats the same steps for later refreshes, so the two must
 * be changed together. Cash and diamonds are scaled the same way CollectReward scales them when
 * granting, so the panel shows what will be paid out. With no current mission, every field keeps
 * what it showed before.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using tactical.gamemode;
using Random = UnityEngine.Random;

public class DailyMissionDisplayer : MonoBehaviour
{
    [SerializeField] 
    private Text Title;
    [SerializeField]
    private Text Desc;

    [SerializeField]
    private Text TextCash;
    [SerializeField]
    private Text TextDimonds;
    [SerializeField]
    private Text TextTechPoints;

    [SerializeField]
    private GameObject Cash;
    [SerializeField]
    private GameObject Dimonds;
    [SerializeField]
    private GameObject Techpoint;

    void Start()
    {
        // Needs the manager's Awake to have set instance already; without a mission the panel is
        // left as it is.
        if (DailyMissionManager.instance.PlayersDailyMission != null)
        {
            Title.text = LanguageManager.Instance.GetTextValue(DailyMissionManager.instance.PlayersDailyMission.missionTitle);
            Desc.text = LanguageManager.Instance.GetTextValue(DailyMissionManager.instance.PlayersDailyMission.missionDescription);
            // The cleared-chapter count scales cash and diamonds, so with zero cleared chapters
            // those rows show 0 but stay visible, because visibility depends only on the unscaled
            // base reward.
            var multiplier = GamePlayerStats.ClearedChapters;

            //Cash
            if (DailyMissionManager.instance.PlayersDailyMission.reward.Cash < 1)
            {
                // A base reward under 1 hides the whole cash row rather than showing 0.
                Cash.SetActive(false);
            }
            else
            {
                Cash.SetActive(true);
                // Base times (CashMultiplier times cleared chapters), truncated toward zero: base
                // 100, multiplier 1.5 and 2 chapters give 100 * 3 = 300.
                int playerCash = (int)(DailyMissionManager.instance.PlayersDailyMission.reward.Cash * (DailyMissionManager.instance.CashMultiplier * multiplier));
                TextCash.text = playerCash.ToString();
            }

            //Dimond
            if (DailyMissionManager.instance.PlayersDailyMission.reward.Dimonds < 1)
            {
                Dimonds.SetActive(false);
            }
            else
            {
                Dimonds.SetActive(true);
                // Same formula with DimondMultiplier: base 5, multiplier 0.5 and 3 chapters give 5
                // * 1.5 = 7.5, shown as 7.
                int playerDimond = (int)(DailyMissionManager.instance.PlayersDailyMission.reward.Dimonds * (DailyMissionManager.instance.DimondMultiplier * multiplier));
                TextDimonds.text = playerDimond.ToString();
            }

            //Tech
            if (DailyMissionManager.instance.PlayersDailyMission.reward.TechPoints < 1)
            {
                Techpoint.SetActive(false);
            }
            else
            {
                Techpoint.SetActive(true);
                // Tech points are not multiplied, matching the unscaled AddStars call in
                // CollectReward.
                TextTechPoints.text = DailyMissionManager.instance.PlayersDailyMission.reward.TechPoints.ToString();
            }
        }
    }

    /// <summary>
    /// Same steps as Start, for refreshing after the mission or chapter count changes once the
    /// panel is already showing.
    /// </summary>
    public void UpdateInfo()
    {
        if (DailyMissionManager.instance.PlayersDailyMission != null)
        {
            Title.text = LanguageManager.Instance.GetTextValue(DailyMissionManager.instance.PlayersDailyMission.missionTitle);
            Desc.text = LanguageManager.Instance.GetTextValue(DailyMissionManager.instance.PlayersDailyMission.missionDescription);

            var multiplier = GamePlayerStats.ClearedChapters;

            //Cash
            if (DailyMissionManager.instance.PlayersDailyMission.reward.Cash < 1)
            {
                Cash.SetActive(false);
            }
            else
            {
                Cash.SetActive(true);
                int playerCash = (int)(DailyMissionManager.instance.PlayersDailyMission.reward.Cash *
                                       (DailyMissionManager.instance.CashMultiplier * multiplier));
                TextCash.text = playerCash.ToString();
            }

            //Dimond
            if (DailyMissionManager.instance.PlayersDailyMission.reward.Dimonds < 1)
            {
                Dimonds.SetActive(false);
            }
            else
            {
                Dimonds.SetActive(true);
                int playerDimond = (int)(DailyMissionManager.instance.PlayersDailyMission.reward.Dimonds *
                                         (DailyMissionManager.instance.DimondMultiplier * multiplier));
                TextDimonds.text = playerDimond.ToString();
            }

            //Tech
            if (DailyMissionManager.instance.PlayersDailyMission.reward.TechPoints < 1)
            {
                Techpoint.SetActive(false);
            }
            else
            {
                Techpoint.SetActive(true);
                TextTechPoints.text = DailyMissionManager.instance.PlayersDailyMission.reward.TechPoints.ToString();
            }
        }
    }
}
