/*
 * Tracks wall-clock time for energy regeneration, five soft-boost cooldowns and a daily login
 * streak, in one object that persists across scenes. Each frame, Update takes the system-clock
 * time since the previous frame and adds it to every timer. It then grants one energy for each
 * full interval, where the interval is 1800s shortened by the tech level. On pause, quit or scene
 * unload it writes the time, the energy timer and realTimePlayed to PlayerPrefs. Load reads them
 * back on start, resume and level load, credits the time spent away, and calls CalculateDays to
 * update the streak.
 */
using UnityEngine;
using tactical.gamemode;
using UnityEngine.UI;
using tactical.menu;

namespace tactical.storeandaccount
{
  /// <summary>
  /// Handles the general account timer.
  /// </summary>
  public class AccountTimer : MonoBehaviour
  {
    /// <summary>
    /// Base seconds per energy, before the tech reduction; 1800s is 30 minutes.
    /// </summary>
    [SerializeField]
    private float secondsUntilEnergy = 1800;
    /// <summary>
    /// Cooldown length of each soft boost in seconds; 18000s is 5 hours.
    /// </summary>
    [SerializeField]
    private float secondsAirStrikeUnlock = 18000;
    [SerializeField]
    private float secondsAutoScannerUnlock = 18000;
    [SerializeField]
    private float secondsDamageBoostUnlock = 18000;
    [SerializeField]
    private float secondsWolfpackUnlock = 18000;
    [SerializeField]
    private float secondsPiercingUnlock = 18000;

    [SerializeField]
    private ParticleSystem newEnergyEffect;
    [SerializeField]
    private MenuManager menuManager;

    /// <summary>
    /// This frame's and the previous frame's clock readings. Load overwrites currentDate so the
    /// first Update after a resume measures from that moment.
    /// </summary>
    System.DateTime currentDate;
    System.DateTime oldDate;

    /// <summary>
    /// oldDayCount is the streak read from PlayerPrefs, and currentDayCount is the value after
    /// CalculateDays. When the two differ, a daily reward is due.
    /// </summary>
    private int currentDayCount;
    private int oldDayCount;

    public int CurrentDay { get { return currentDayCount; } set { currentDayCount = value; } }

    /// <summary>
    /// Seconds accumulated toward the next energy. The five boost timers count up from the moment
    /// ResetCooldownTimer sets them to 0.
    /// </summary>
    private double timer;
    private double airStrikeTimer;
    private double autoScannerTimer;
    private double damageBoostTimer;
    private double wolfPackTimer;
    private double piercingBulletsTimer;

    /// <summary>
    /// Seconds that passed during the last Update; Load sets it to 0.
    /// </summary>
    private double timeDifference;
    private double realTimePlayed;

    public double TimeDifference { get { return timeDifference; } }
    public double RealTimePlayed{ get { return realTimePlayed; } }
    /// <summary>
    /// Set by CalculateDays to the seconds since the stored date of the last streak gain, or of the
    /// first run.
    /// </summary>
    [HideInInspector]  public double secondsSinceLastGameStart;

    /// <summary>
    /// Lets only the first AccountTimer survive; any later copy destroys itself in Awake.
    /// </summary>
    private static bool created = false;
    private static bool init = true;

    float timeUntilEnergy;

    #region Unity callback functions
    private void Awake()
    {
      if (!created)
      {
        DontDestroyOnLoad(gameObject);
        created = true;
      }

      else
      {
        Destroy(gameObject);
      }
    }

    // Use this for initialization
    void Start()
    {
      // Subscribes so the timer values are saved whenever a scene unloads.
      UnityEngine.SceneManagement.SceneManager.sceneUnloaded += OnSceneUnloaded;
      if (init == true)
      {
        Load();
      }
    }

    /// <summary>
    /// Reloads after each scene load, which turns the time since the unload save into timer
    /// progress.
    /// </summary>
    private void OnLevelWasLoaded()
    {
      Load();
    }

    /// <summary>
    /// Saves the same three values as pause and quit. The time is stored as the string form of
    /// DateTime.ToBinary.
    /// </summary>
    private void OnSceneUnloaded(UnityEngine.SceneManagement.Scene current)
    {
      PlayerPrefs.SetString("oldDateTime", System.DateTime.Now.ToBinary().ToString());
      PlayerPrefs.SetString("oldTimerValue", timer.ToString());
      PlayerPrefs.SetString("realTimePlayed", realTimePlayed.ToString());
    }

    // Update is called once per frame
    void Update()
    {
      // Uses the system clock rather than Time.deltaTime, so device clock changes also move the
      // timers.
      oldDate = currentDate;
      currentDate = System.DateTime.Now;

      System.TimeSpan deltaTime = currentDate.Subtract(oldDate);
      // TotalMilliseconds / 1000 gives fractional seconds; for example, 16ms becomes 0.016.
      timeDifference = deltaTime.TotalMilliseconds / 1000.0;
      timer += timeDifference;

      airStrikeTimer += timeDifference;
      autoScannerTimer += timeDifference;
      damageBoostTimer += timeDifference;
      wolfPackTimer += timeDifference;
      piercingBulletsTimer += timeDifference;

      realTimePlayed += timeDifference;

      // When a boost is flagged free and its timer reaches the cooldown, one period is removed and
      // the overflow is kept. For example, 18010 becomes 10 when the cooldown is 18000.
      if (PlayerPrefs.GetInt("FreeSoftBoostAirStrike", 0) == 1)
      {
        if (airStrikeTimer >= secondsAirStrikeUnlock)
        {
          airStrikeTimer -= secondsAirStrikeUnlock;
        }
        else if (airStrikeTimer <= 0)
        {
        }
      }

      if (PlayerPrefs.GetInt("FreeSoftBoostAutoScanner", 0) == 1)
      {
        if (autoScannerTimer >= secondsAutoScannerUnlock)
        {
          autoScannerTimer -= secondsAutoScannerUnlock;
        }
        else if (autoScannerTimer <= 0)
        {
        }
      }

      if (PlayerPrefs.GetInt("FreeSoftBoostDamageBoost", 0) == 1)
      {
        if (damageBoostTimer >= secondsDamageBoostUnlock)
        {
          damageBoostTimer -= secondsDamageBoostUnlock;
        }
        else if (damageBoostTimer <= 0)
        {
        }
      }

      if (PlayerPrefs.GetInt("FreeSoftBoostWolfPack", 0) == 1)
      {
        if (wolfPackTimer >= secondsWolfpackUnlock)
        {
        }
        else if (wolfPackTimer <= 0)
        {
          PlayerPrefs.SetInt("FreeSoftBoostWolfPack", 0);
        }
      }

      if (PlayerPrefs.GetInt("FreeSoftBoostPiercingBullets", 0) == 1)
      {
        if (piercingBulletsTimer >= secondsPiercingUnlock)
        {
          piercingBulletsTimer -= secondsPiercingUnlock;
        }
        else if (piercingBulletsTimer <= 0)
        {
        }
      }

      // The interval is shortened by a fraction from the tech table. For example, an entry of 0.2
      // gives 1800 - 360 = 1440s.
      timeUntilEnergy = secondsUntilEnergy - (secondsUntilEnergy * TechModifiers.energyTimeDecrease[GamePlayerStats.TechEnergyRecovery]);

      // A loop rather than an if, because after time away the timer can hold several intervals.
      // For example, a timer of 4000 with an interval of 1440 grants 2 energy and leaves 1120.
      while (timer >= timeUntilEnergy)
      {
        timer -= timeUntilEnergy;
        GamePlayerStats.AddEnergy(1);

        // The particle effect plays only while the level-select menu is open.
        if (newEnergyEffect != null && menuManager != null && menuManager.LevelSelect.IsOpen == true)
        {
          newEnergyEffect.Play();
        }
      }
    }

    /// <summary>
    /// Seconds left until the next energy, using the interval worked out in the most recent Update.
    /// </summary>
    public double GetTimeUntilEnergy()
    {
      return timeUntilEnergy - timer;
    }

    /// <summary>
    /// Indexes 0–4 select air strike, auto scanner, damage boost, wolfpack and piercing bullets.
    /// Any other index returns a fixed constant.
    /// </summary>
    public double GetTimeUntilSoftBoostUnlock(int SOFTBOOST)
    {
      if (SOFTBOOST == 0)
      {
        return secondsAirStrikeUnlock - airStrikeTimer;
      }
      else if (SOFTBOOST == 1)
      {
        return secondsAutoScannerUnlock - autoScannerTimer;
      }
      else if (SOFTBOOST == 2)
      {
        return secondsDamageBoostUnlock - damageBoostTimer;
      }
      else if (SOFTBOOST == 3)
      {
        return secondsWolfpackUnlock - wolfPackTimer;
      }
      else if (SOFTBOOST == 4)
      {
        return secondsPiercingUnlock - piercingBulletsTimer;
      }
      else
      {
        return 1337;
      }

    }

    /// <summary>
    /// Restarts the chosen boost's cooldown from zero, using the same index mapping; any other
    /// index is ignored.
    /// </summary>
    public void ResetCooldownTimer(int SOFTBOOST)
    {
      if (SOFTBOOST == 0)
      {
        airStrikeTimer = 0;
      }
      else if (SOFTBOOST == 1)
      {
        autoScannerTimer = 0;
      }
      else if (SOFTBOOST == 2)
      {
        damageBoostTimer = 0;
      }
      else if (SOFTBOOST == 3)
      {
        wolfPackTimer = 0;
      }
      else if (SOFTBOOST == 4)
      {
        piercingBulletsTimer = 0;
      }
    }

    /// <summary>
    /// On pause it saves the values; on resume it calls Load, which credits the time spent away.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
      //If pausestatus is paused save else load
      if (pauseStatus == true)
      {
        PlayerPrefs.SetString("oldDateTime", System.DateTime.Now.ToBinary().ToString());
        PlayerPrefs.SetString("oldTimerValue", timer.ToString());
        PlayerPrefs.SetString("realTimePlayed", realTimePlayed.ToString());
        print("Saving this date to prefs: " + System.DateTime.Now);
      }
      else
      {
        Load();
      }
    }

    private void OnApplicationQuit()
    {
      // Nothing is written while MenuManager.resetPlayerPrefs is set, so the reset keys stay
      // absent.
      if (MenuManager.resetPlayerPrefs == true)
        return;

      PlayerPrefs.SetString("oldDateTime", System.DateTime.Now.ToBinary().ToString());
      PlayerPrefs.SetString("oldTimerValue", timer.ToString());
      PlayerPrefs.SetString("realTimePlayed", realTimePlayed.ToString());
      print("Saving this date to prefs: " + System.DateTime.Now);
    }
    #endregion

    private void Load()
    {
      timeDifference = 0;

      // The clock reading that Update last advanced the boost timers to. On the first Load it is
      // DateTime's default value.
      System.DateTime advancedTo = currentDate;
      currentDate = System.DateTime.Now;

      // Defaults to now, so a missing saved time counts as zero time away.
      long oldTimeBinary = currentDate.ToBinary();
      double oldTimerValue = 0;
      long oldTimeSinceLastDayBinary = oldTimeBinary;
      // Cleared first so that, without a saved value, play time starts again from 0.
      realTimePlayed = 0;

      if (PlayerPrefs.HasKey("oldDateTime"))
      {
        oldTimeBinary = System.Convert.ToInt64(PlayerPrefs.GetString("oldDateTime"));
      }

      if (PlayerPrefs.HasKey("oldTimerValue"))
      {
        oldTimerValue = System.Convert.ToDouble(PlayerPrefs.GetString("oldTimerValue"));
      }

      if (PlayerPrefs.HasKey("realTimePlayed"))
      {
        realTimePlayed = System.Convert.ToDouble(PlayerPrefs.GetString("realTimePlayed"));
      }

      // The streak defaults to 1 on first run.
      if (PlayerPrefs.HasKey("streakOfDays"))
      {
        oldDayCount = PlayerPrefs.GetInt("streakOfDays");
      }
      else
      {
        oldDayCount = 1;
      }

      if (PlayerPrefs.HasKey("oldDateSinceGainedDay"))
      {
        oldTimeSinceLastDayBinary = System.Convert.ToInt64(PlayerPrefs.GetString("oldDateSinceGainedDay"));
      }
      else
      {
        // On first run, now is stored as the streak's starting date.
        PlayerPrefs.SetString("oldDateSinceGainedDay", System.DateTime.Now.ToBinary().ToString());
      }

      System.DateTime oldTime = System.DateTime.FromBinary(oldTimeBinary);
      System.DateTime oldDay = System.DateTime.FromBinary(oldTimeSinceLastDayBinary);

      System.TimeSpan deltaTime = currentDate.Subtract(oldTime);

      // The energy timer is replaced, not added to: time away plus the saved progress. For
      // example, 1000s away with 600 saved gives 1600, and Update then grants energy for it.
      timer = deltaTime.TotalSeconds + oldTimerValue;

      // The later of the saved time and the last Update reading is used, so time already counted
      // by Update is not counted again. For example, a save at 12:00:00, a last Update at
      // 12:00:00.5 and a resume at 12:10 credit 599.5s.
      double boostDelta = currentDate.Subtract(oldTime > advancedTo ? oldTime : advancedTo).TotalSeconds;
      airStrikeTimer += boostDelta;
      autoScannerTimer += boostDelta;
      damageBoostTimer += boostDelta;
      wolfPackTimer += boostDelta;
      piercingBulletsTimer += boostDelta;

      // The streak is measured from the date of the last gain, not from the last session.
      CalculateDays(oldDay, currentDate);
    }

    /// <summary>
    /// True whenever the latest CalculateDays left the count different from the stored value.
    /// </summary>
    public bool ShouldPlayerGainDailyReward()
    {
      if (oldDayCount != currentDayCount)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Compares day of year and year between the last streak date and now. For example, day 62 to
    /// day 63 of the same year raises the streak by 1 and stores the new date. The same day changes
    /// nothing. Any other gap sets the count to 8.
    /// </summary>
    private void CalculateDays(System.DateTime oldTime, System.DateTime newTime)
    {
      int currentDay = newTime.DayOfYear - oldTime.DayOfYear;
      int currentYear = newTime.Year - oldTime.Year;
      currentDayCount = oldDayCount;

      // A stored streak of 0 is treated as 1.
      if (currentDayCount == 0)
      {
        currentDayCount = 1;
      }

      if (currentDay == 1 && currentYear == 0)
      {
        currentDayCount++;

        PlayerPrefs.SetString("oldDateSinceGainedDay", System.DateTime.Now.ToBinary().ToString());
      }
      else if (currentDay == 0 && currentYear == 0)
      {

      }
      else
      {
        //Special case where only the year changes, the old day was the last day of the year
        if (newTime.DayOfYear == 1 && (oldTime.DayOfYear == 365 || oldTime.DayOfYear == 366) && currentYear == 1)
        {
          // Moving from the last day of a year to 1 January also counts as the next day.
          currentDayCount++;
          PlayerPrefs.SetString("oldDateSinceGainedDay", System.DateTime.Now.ToBinary().ToString());
        }
        //To combat weird date changes while playing. never seen this happen but its better to be safe than sorry
        else if (currentDay < 0 && currentYear != 0)
        {
          // A date that went backwards across a year stores now as the new date and sets
          // oldDayCount to 8.
          PlayerPrefs.SetString("oldDateSinceGainedDay", System.DateTime.Now.ToBinary().ToString());
          oldDayCount = 8;
        }
        else
        {
          currentDayCount = 8;
        }
      }

      // The result is written back on every path, including when nothing changed.
      PlayerPrefs.SetInt("streakOfDays", currentDayCount);

      System.TimeSpan deltaTime = newTime.Subtract(oldTime);
      secondsSinceLastGameStart = deltaTime.TotalSeconds;
    }
  }
}
