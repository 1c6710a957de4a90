/*
 * Singleton that gameplay code calls to add one to the daily progress counter for a mission type
 * in GamePlayerStats.DailyValueList.
 */
using DailyMission;
using UnityEngine;
using tactical.gamemode;

public class DailyMissionPollingStation : MonoBehaviour
{
    public static DailyMissionPollingStation instance;

    private void Awake()
    {
        instance = this;
    }

    public void IncreaseDailyMissionCounter(DailyMissionTypes MissionType)
    {
        GamePlayerStats.DailyValueList[(int) MissionType]++;
    }
}
