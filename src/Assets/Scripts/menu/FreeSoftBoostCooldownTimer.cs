/*
 * Controls one free soft-boost button. While the PlayerPrefs flag for the selected boost reads 0,
 * the button is usable and the countdown is hidden; otherwise the button is disabled and a
 * countdown to unlock from AccountTimer is shown. Update runs only while the load screen is the
 * current menu: it redraws the countdown, and once the remaining time reaches zero it resets the
 * flag to 0, so the next frame calls CheckStatus and re-enables the button. CheckStatus also
 * refreshes the owned count from GamePlayerStats and is public, so it can be called again after
 * the flag changes.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Text;

using SmartLocalization;

using tactical.storeandaccount;
using tactical.gamemode;

public class FreeSoftBoostCooldownTimer : MonoBehaviour {

    //Soft Boost Each has an int assigned to it
    //Air Strike = 0
    //Auto Scanner = 1
    //Damage Boost = 2
    //Wolf Pack = 3
    //Penetrating Bullets = 4

    public int selectSoftBoost;


    /// <summary>
    /// Shown only while the selected boost is locked; CheckStatus hides it otherwise.
    /// </summary>
    public Text countdownText;
    private string mainText;


    /// <summary>
    /// Shows how many of the selected boost the player owns, refreshed on every CheckStatus.
    /// </summary>
    public Text currentAmountText;


    private string timeToUnlockText;
    /// <summary>
    /// True while the boost is locked and the countdown runs; while false, Update polls CheckStatus
    /// each frame instead.
    /// </summary>
    private bool goTime;

    private AccountTimer timer;

    [SerializeField]
    private MenuManager menuManager = null;
    [SerializeField]
    private Menu loadScreen = null;


    [SerializeField]
    private Button button;


    /// <summary>
    /// Reused across frames and cleared before each rebuild.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();

    private void Start()
    {
        timer = FindObjectOfType<AccountTimer>();

        if (countdownText != null)
        {
            mainText = countdownText.text;
        }


        if (menuManager == null || loadScreen == null)
        {
            Debug.LogWarning("There is no assigned reffrence in SoftBoostUnlockReplenishCounter. please assign this");
        }

        // Sets the initial button, countdown and count state before the first Update.
        CheckStatus();
    }

    public void CheckStatus()
    {

        // Each branch handles one boost with its own PlayerPrefs key, and a missing key reads as
        // 0, so a boost never claimed starts unlocked. A selectSoftBoost outside 0 to 4 matches no
        // branch and leaves everything unchanged.
        if (selectSoftBoost == 0){

            if (PlayerPrefs.GetInt("FreeSoftBoostAirStrike", 0) == 0)
            {
                // Flag 0 means the free boost is available now.
                button.interactable = true;  // turn on button
                countdownText.gameObject.SetActive(false);   // turn off text based on time
                goTime = false;
            }

            else
            {
                // Any nonzero flag means it was claimed and is waiting for its cooldown.
                button.interactable = false;  // turn off button
                countdownText.gameObject.SetActive(true);   // turn on text based on time
                goTime = true;

            }

            // The owned count is refreshed whichever way the flag reads.
            currentAmountText.text = GamePlayerStats.AirStrikeCount.ToString();
        }


        if (selectSoftBoost == 1)
        {

            if (PlayerPrefs.GetInt("FreeSoftBoostAutoScanner", 0) == 0)
            {
                button.interactable = true; 
                countdownText.gameObject.SetActive(false);   
                goTime = false;
            }


            else
            {
                button.interactable = false; 
                countdownText.gameObject.SetActive(true);  
                goTime = true;

            }

            currentAmountText.text = GamePlayerStats.AddMarkersCount.ToString();
        }


        if (selectSoftBoost == 2)
        {

            if (PlayerPrefs.GetInt("FreeSoftBoostDamageBoost", 0) == 0)
            {
                button.interactable = true; 
                countdownText.gameObject.SetActive(false);  
                goTime = false;
            }


            else
            {
                button.interactable = false;  
                countdownText.gameObject.SetActive(true);   
                goTime = true;

            }


            currentAmountText.text = GamePlayerStats.DamageBoostCount.ToString();
        }


        if (selectSoftBoost == 3)
        {

            if (PlayerPrefs.GetInt("FreeSoftBoostWolfPack", 0) == 0)
            {
                button.interactable = true;  
                countdownText.gameObject.SetActive(false);  
                goTime = false;
            }

            else
            {
                button.interactable = false;  
                countdownText.gameObject.SetActive(true);   
                goTime = true;

            }

            currentAmountText.text = GamePlayerStats.WolfPackCount.ToString();
        }
        
        if (selectSoftBoost == 4)
        {

            if (PlayerPrefs.GetInt("FreeSoftBoostPiercingBullets", 0) == 0)
            {
                button.interactable = true; 
                countdownText.gameObject.SetActive(false);  
                goTime = false;
            }

            else
            {
                button.interactable = false;  
                countdownText.gameObject.SetActive(true);   
                goTime = true;

            }


            currentAmountText.text = GamePlayerStats.PenetratingBulletCount.ToString();
        }

    }

    private void Update()
    {
        // if not the correct menu, stop timer
        if (menuManager != null && menuManager.CurrentMenu != loadScreen)
        {
            // Stops both the countdown and the CheckStatus polling below while another menu is
            // current; with menuManager unassigned the check is skipped entirely.
            return;
        }

        if (timer != null && goTime == true)
        {
            stringBuilder.Length = 0;


            // Example: 185 seconds left gives 3 minutes and 5 seconds, shown as 3:05 under the
            // heading.
            int minutes = (int)((timer.GetTimeUntilSoftBoostUnlock(selectSoftBoost) / 60) % 60);
            int seconds = (int)((timer.GetTimeUntilSoftBoostUnlock(selectSoftBoost) % 60));
            stringBuilder.Append("Next Supply Drop" + "\n");
            stringBuilder.Append(timeToUnlockText);
            stringBuilder.Append(minutes);
            stringBuilder.Append(":");
            if (seconds < 10)
            {
                stringBuilder.Append("0");
                stringBuilder.Append(seconds);
            }
            else
            {
                stringBuilder.Append(seconds);
            }
            countdownText.text = stringBuilder.ToString();


            // The cast truncates, so the unlock fires as soon as less than one second remains,
            // e.g. 0.6 becomes 0.
            if ((int)(timer.GetTimeUntilSoftBoostUnlock(selectSoftBoost)) <= 0)
            {

                if (selectSoftBoost == 0)
                {
                    // Resetting the key to 0 is what CheckStatus later reads as available.
                    PlayerPrefs.SetInt("FreeSoftBoostAirStrike", 0);
                }

                if (selectSoftBoost == 1)
                {
                    PlayerPrefs.SetInt("FreeSoftBoostAutoScanner", 0);
                }

                if (selectSoftBoost == 2)
                {
                    PlayerPrefs.SetInt("FreeSoftBoostDamageBoost", 0);
                }

                if (selectSoftBoost == 3)
                {
                    PlayerPrefs.SetInt("FreeSoftBoostWolfPack", 0);
                }

                if (selectSoftBoost == 4)
                {
                    PlayerPrefs.SetInt("FreeSoftBoostPiercingBullets", 0);
                }

                // Clearing goTime sends the next frame to the else branch, where CheckStatus reads
                // the flag just reset and re-enables the button.
                goTime = false;
            }


        }



        else if (goTime == false)
        {
            // Runs every frame while unlocked, so a flag set to nonzero elsewhere disables the
            // button on the next frame.
            CheckStatus();
        }
    }
}
