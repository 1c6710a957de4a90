/*
 * Debug actions exposed as public methods, each writing straight into static state on
 * StorageManager, GamePlayerStats and PinchSystem; the Start and Update bodies are empty.
 */
using tactical.persistentstorage;
using UnityEngine;
using tactical.gamemode;
using tactical.menu.pinch;

public class ResourceDebugHelper : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    public void ClearCloudData()
    {
        // Only raises a flag; the clearing itself happens wherever StorageManager checks
        // DbgClearCloudData.
        StorageManager.DbgClearCloudData = true;
    }

    public void ClearLocalData()
    {
        // Offers are reset before the local-data flag is raised.
        ResetAllOffers();
        StorageManager.DbgClearLocalDataImmediately = true;
    }

    public void SaveData()
    {
        StorageManager.SaveData2(true);
    }

    public void GainAllKindsOfResources(int value)
    {
        GamePlayerStats.AddCash(value);
        GamePlayerStats.AddGold(value);
        GamePlayerStats.AddRubies(value);
        GamePlayerStats.AddStars(value);
    }

    public void LevelUp()
    {
        // Passes one more than ExperienceForNextLevel, so the amount is always past that
        // threshold.
        GamePlayerStats.HandleLevelUp(GamePlayerStats.ExperienceForNextLevel + 1);
    }

    public void RefillEnergy()
    {
        GamePlayerStats.AddEnergy(1000);
    }

    public void GainSoftboost(int value)
    {
        // Adds value to each of the six boost counters; a negative value lowers all of them.
        GamePlayerStats.AddMarkersCount = GamePlayerStats.AddMarkersCount + value;
        GamePlayerStats.AirStrikeCount = GamePlayerStats.AirStrikeCount + value;
        GamePlayerStats.DamageBoostCount = GamePlayerStats.DamageBoostCount + value;
        GamePlayerStats.FollowTargetCount = GamePlayerStats.FollowTargetCount + value;
        GamePlayerStats.WolfPackCount = GamePlayerStats.WolfPackCount + value;
        GamePlayerStats.PenetratingBulletCount = GamePlayerStats.PenetratingBulletCount + value;
    }

    public void UnlockAllLevels()
    {
        // The flag covers buttons created later, while buttons already in the scene get their lock
        // overlay removed below. FindObjectsOfType returns only active objects, so inactive
        // buttons are skipped.
        GamePlayerStats.unlockAllLevels = true;
        LevelSelectButton[] levelSelectButtons = FindObjectsOfType<LevelSelectButton>();
        for(int i=0; i<levelSelectButtons.Length; ++i)
        {
            levelSelectButtons[i].RemoveLevelLockedOverlay();
        }
    }

    public void ResetAllOffers()
    {
        // Instance is tested with Unity's object truth check, so a PinchSystem that is missing,
        // destroyed or disabled only produces the log message.
        if (PinchSystem.Instance && PinchSystem.Instance.enabled)
        {
            PinchSystem.Instance.DebugResetAllPinchPoints();
        }
        else
        {
            Debug.Log("Please note that pinch system is disabled and thus, pinch points will not be reset.");
        }
    }
}
