/*
 * Runs the wave-survival mode's HUD and end-of-run flow on wave levels. Each frame, Update tints
 * and pulses the bail-out button from the player's health in SniperGameMode, fires a damage burst
 * when rounded health changes, times the reward banner and handles keyboard shortcuts. It then
 * calls CheckPlayerStatus, which pauses and shows the defeat menu once health reaches zero. A run
 * ends through GiveUp, BailOutNow or the ad path, where ShowAdForBailOut stores a multiplier that
 * ShownWholeAd applies. Each ending pays out the EnemyWaveController's accumulated rewards scaled
 * by a percentage, records wave statistics and experience, disables the soldiers and sets quit.
 */
using UnityEngine;
using UnityEngine.UI;

using tactical.gamemode.sniper;
using tactical.misc;

using tactical.objects.weapons;
using tactical.sound;
using tactical.characters.soldier2;

namespace tactical.gamemode
{
    public class WaveGameMode : MonoBehaviour
    {
        /// <summary>
        /// Gold per reward, indexed by the rewardIndex passed to AwardReward; an index past the end
        /// uses the last entry.
        /// </summary>
        [SerializeField]
        private int[] goldAwarded;
        /// <summary>
        /// Every ending grants startExperience + WaveNum * experiencePerWave + experiencePerChapter
        /// * ClearedChapters, truncated to int; e.g. 100 + 4 * 20 + 50 * 2 = 280.
        /// </summary>
        [SerializeField]
        private float startExperience;
        [SerializeField]
        private float experiencePerWave;
        [SerializeField]
        private float experiencePerChapter;
        /// <summary>
        /// Seconds the reward banner stays entered before Update switches its animator to Exit,
        /// counted in unscaled time so it also runs while paused.
        /// </summary>
        [SerializeField]
        private float timeToShowRewardMessage = 2.5f;

        [SerializeField]
        private RectTransform bailoutButton;
        [SerializeField]
        private GameObject bailoutMenu;

        [SerializeField]
        private Animator damageBurstImage;

        private EnemyWaveController waveController;

        /// <summary>
        /// Red tint weights indexed by rounded health 0 to 5, from full red at 0 to plain white at
        /// 5; used when initial health is 5 or less.
        /// </summary>
        private float[] colorLerp = { 1.0f, 0.9f, 0.5f, 0.35f, 0.2f, 0.0f };
        /// <summary>
        /// Ten-step table used when initial health is above 5; e.g. health 7 gives 0.3, a light red
        /// tint.
        /// </summary>
        private float[] colorLerp10 = { 1.0f, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f, 0.0f };
        private Image bailOutButtonImage;
        /// <summary>
        /// Starting health including the epipen bonus; Continue restores this value, and it picks
        /// which tint table Update uses.
        /// </summary>
        private float initialHealth;

        private GameObject continueScreen;
        private GameObject offerScreen;

        private GameObject rewardScreen;
        private Animator rewardScreenAnimator;
        private Text rewardScreenText;
        private float rewardScreenTimer;

        private int rewardsAwarded = 0;

        /// <summary>
        /// Rubies charged by Continue; it doubles after each paid continue, giving 1, 2, 4, 8 and
        /// so on.
        /// </summary>
        private int continueCost = 1;

        public float minBailoutScale = 0.47f;
        public float maxBailoutScale = 0.50f;
        public float pulseSpeed = 1.0f;

        /// <summary>
        /// Set by every ending path. While it is true, CheckPlayerStatus no longer pauses for
        /// defeat or reads the give-up keys, the fader is left alone, and ShowBailOutMenu does
        /// nothing.
        /// </summary>
        public bool quit = false;

        private int totalGoldReward = 0;

        /// <summary>
        /// Payout scale stored by ShowAdForBailOut and applied by ShownWholeAd.
        /// </summary>
        private float adWatchedMultiplier = 1.0f;

        /// <summary>
        /// Progress from 0 to 1 through the bail-out button's current half-pulse.
        /// </summary>
        private float lerpTimer;

        private ShowAds adManager;

        /// <summary>
        /// Set when an ad is requested with a multiplier below 1; it makes BailOutNow pay 25%
        /// instead of 100%.
        /// </summary>
        private bool defeated = false;

        /// <summary>
        /// Rounded health from the last frame, compared each frame to fire the damage burst.
        /// </summary>
        private float healthPreviousFrame = 0.0f;

        void Start()
        {
            // Disabling stops Update, and with it all per-frame handling, on non-wave levels.
            if (!GameHelpers.IsWaveLevel)
            {
                enabled = false;
            }

            adManager = GetComponent<ShowAds>();

            offerScreen = transform.Find("OfferMenu").gameObject;

            continueScreen = transform.Find( "DefeatMenu" ).gameObject;
            rewardScreen = transform.Find("RewardMenu").gameObject;
            rewardScreenAnimator = rewardScreen.GetComponent<Animator>();
            rewardScreenText = rewardScreen.transform.Find("Text").GetComponent<Text>();
            continueScreen.SetActive( false );
            offerScreen.SetActive(false);

            waveController = FindObjectOfType<EnemyWaveController>();

            Debug.Log( "SniperGameMode.PlayerHealth " + SniperGameMode.PlayerHealth );
            initialHealth = SniperGameMode.PlayerHealth;
            // An owned epipen adds 2 to the starting health, which is written back to
            // SniperGameMode so the bonus applies in play.
            if( GamePlayerStats.TechEpipen > 0 )
            {
                initialHealth += 2;
            }

            healthPreviousFrame = initialHealth;

            SniperGameMode.PlayerHealth = initialHealth;
            Debug.Log( "initialHealth " + initialHealth );
            Debug.Log( "SniperGameMode.PlayerHealth " + SniperGameMode.PlayerHealth );
            bailOutButtonImage = bailoutButton.GetComponent<Image>();

            // Per-run statistics are zeroed here and filled in by whichever ending path runs.
            GamePlayerStats.WaveCashGained = 0;
            GamePlayerStats.WaveDiamondGained = 0;
            GamePlayerStats.WaveTechGained = 0;
            GamePlayerStats.WavesSurvived = 0;
            GamePlayerStats.WaveEnemyKilled = 0;
            GamePlayerStats.WaveSupplyDrop = 0;
            GamePlayerStats.WaveAirStrikeGained = 0;
            GamePlayerStats.WaveAddMarkerGained = 0;
            GamePlayerStats.WaveDamageBoostGained = 0;
            GamePlayerStats.WaveWolfPackGained = 0;
            GamePlayerStats.WavePiercingGained = 0;
        }

        void Update()
        {
            // The cast truncates health toward zero, e.g. 3.8 becomes 3, and the clamp then keeps
            // it within the tint table's range.
            int healthRounded = (int)SniperGameMode.PlayerHealth;

            if( initialHealth > 5 )
            {
                healthRounded = Mathf.Clamp( healthRounded, 0, 10 );
                bailOutButtonImage.color = Color.Lerp( Color.white, Color.red, colorLerp10[healthRounded] );
            }
            else
            {
                healthRounded = Mathf.Clamp( healthRounded, 0, 5 );
                bailOutButtonImage.color = Color.Lerp( Color.white, Color.red, colorLerp[healthRounded] );
            }

            // Below 5 the button pulses faster as health drops. The timer advances at pulseSpeed
            // times (5 - health), e.g. 4x at health 1, and unscaled time keeps it pulsing while
            // the game is paused.
            if( bailoutButton && healthRounded < 5 )
            {
                float value = Mathf.Lerp( minBailoutScale, maxBailoutScale, lerpTimer );
                bailoutButton.localScale = new Vector3(value, value, 1);
                lerpTimer += pulseSpeed * Time.unscaledDeltaTime * (5 - healthRounded);
                // Swapping the endpoints when the timer passes 1 makes the scale ping-pong between
                // the two sizes.
                if (lerpTimer > 1.0f)
                {
                    float temp = maxBailoutScale;
                    maxBailoutScale = minBailoutScale;
                    minBailoutScale = temp;
                    lerpTimer = 0.0f;
                }
            }
            // Fires on any change of rounded health, including gains such as the restore in
            // Continue.
            if( healthRounded != healthPreviousFrame )
            {
                damageBurstImage.SetTrigger( "trigger" );
            }

            healthPreviousFrame = healthRounded;

            CheckPlayerStatus();

            // Counts the banner's display time only while its Enter flag is set; AwardReward sets
            // that flag and resets the timer.
            if (rewardScreenAnimator.GetBool("Enter"))
            {
                rewardScreenTimer += Time.unscaledDeltaTime;
                if (rewardScreenTimer >= timeToShowRewardMessage)
                {
                    rewardScreenTimer = 0.0f;
                    rewardScreenAnimator.SetBool("Enter", false);
                    rewardScreenAnimator.SetBool("Exit", true);
                }
            }

            // M toggles the cursor between visible and unlocked, and hidden and locked.
            if( Input.GetKeyDown( KeyCode.M ) )
            {
                Cursor.visible = !Cursor.visible;
                if( Cursor.visible )
                {
                    Cursor.lockState = CursorLockMode.None;
                }
                else
                {
                    Cursor.lockState = CursorLockMode.Locked;
                }
            }

            // The else-if chain handles at most one of B, C or P per frame. B opens the bail-out
            // menu, and pressing it again while the menu is open bails out.
            if (Input.GetKeyDown(KeyCode.B))
            {
                if( ( bailoutMenu.activeSelf ) )
                {
                    BailOutNow();
                }
                else
                {
                    ShowBailOutMenu();
                }
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                CancelBailOut();
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                // P requests the bail-out ad with a 1.25 multiplier, but only while the menu is
                // open.
                if( bailoutMenu.activeSelf )
                ShowAdForBailOut( 1.25f );
            }
        }

        /// <summary>
        /// Treats health below 0.0001 as defeat: it pauses, shows the continue screen unless the
        /// bail-out menu is open, and lets a held Y or U give up with 50% or 25% of the rewards.
        /// Because it runs every frame, the defeat pause is reapplied until health is restored or
        /// quit is set.
        /// </summary>
        private void CheckPlayerStatus()
        {
            if ( SniperGameMode.PlayerHealth < 0.0001f )
            {
                if( continueScreen != null && !quit )
                {
                    PauseGame.paused = true;
                    TimeScaleManager.SetTimeScale( 0.0f );
                    // With the bail-out menu open the method returns here, so for this frame the
                    // continue screen stays hidden and the give-up keys and fader check are
                    // skipped.
                    if( bailoutMenu.activeSelf )
                    {
                        return;
                    }
                    continueScreen.SetActive( true );
                    Time.timeScale = 0;
                }

                // GetKey fires on every frame the key is held, but GiveUp sets quit, so only the
                // first frame pays.
                if ( !quit && Input.GetKey( KeyCode.Y ) )
                {
                    GiveUp(0.50f);
                }

                if (!quit && Input.GetKey(KeyCode.U))
                {
                    GiveUp(0.25f);
                }
            }

            // Runs on every frame before the mode quits: once the fader reports faded in, as after
            // Continue's FadeIn, it is faded back out.
            if( FullscreenFader.IsFadedIn && !quit )
            {
                FullscreenFader.FadeOut(1);
            }
        }

        /// <summary>
        /// Buys a revive with rubies: it restores initial health, resets the current wave through
        /// the wave controller, unpauses, doubles the next cost and fades in. Without enough rubies
        /// it only hides the continue screen.
        /// </summary>
        public void Continue()
        {
            if (GamePlayerStats.RubyCurrency >= continueCost)
            {
                GamePlayerStats.UseRubies(continueCost);
                Debug.Log("Spent " + continueCost + " diamonds to continue");
                PauseGame.paused = false;
                TimeScaleManager.SetTimeScale(1.0f);
                SniperGameMode.PlayerHealth = initialHealth;
                waveController.ResetWave();
                continueCost *= 2;
                continueScreen.SetActive(false);
                FullscreenFader.FadeIn(1.0f);
            }
            else
            {
                continueScreen.SetActive(false);
            }
        }

        /// <summary>
        /// Ends the run as given up; the game state still switches to success, but the bailout is
        /// flagged unsuccessful. Each reward total from the wave controller is multiplied by
        /// percentageReward and truncated, e.g. 250 cash at 0.25 pays 62.
        /// </summary>
        public void GiveUp( float percentageReward )
        {
            SniperGameMode.SwitchGameState( SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS );
            GamePlayerStats.WaveSuccsessfulBailOut = false;

            DeactivateSoldiers();

            TimeScaleManager.SetTimeScale( 1.0f );
            continueScreen.SetActive( false );
            bailoutMenu.SetActive( false );

            GamePlayerStats.AddCash( (int)( waveController.cashRewardGained * percentageReward ) );
            GamePlayerStats.AddGold( (int)( waveController.goldRewardGained * percentageReward ) );
            GamePlayerStats.AddRubies( (int)( waveController.rubyRewardGained * percentageReward ) );
            GamePlayerStats.AddStars( (int)( waveController.techRewardGained * percentageReward ) );

            GamePlayerStats.WaveCashGained = (int)(waveController.cashRewardGained * percentageReward);
            GamePlayerStats.WaveDiamondGained = (int)(waveController.rubyRewardGained * percentageReward);
            GamePlayerStats.WaveTechGained = (int)(waveController.techRewardGained * percentageReward);
            GamePlayerStats.WavesSurvived = waveController.WaveNum;
            GamePlayerStats.WaveEnemyKilled = GameHelpers.AllDeadSoldiersList.Count;

            float experience = startExperience + (waveController.WaveNum * experiencePerWave) + (experiencePerChapter * GamePlayerStats.ClearedChapters);
            GamePlayerStats.AddExp( (int)experience );

            // Marks the rifle as bailed out; quit then stops further defeat handling.
            ActiveSniperRifle.Instance.hasBailedOut = true;

            quit = true;
        }

        /// <summary>
        /// Awards once per new reward index. It succeeds only when rewardIndex exceeds the count
        /// already awarded, and each success adds one to that count. E.g. with none awarded, index
        /// 1 pays goldAwarded[1] and returns true, while a second call with 1 returns false. The
        /// gold is added to the wave controller's total, so later payouts scale it along with the
        /// rest.
        /// </summary>
        public bool AwardReward(int rewardIndex)
        {
            if(rewardsAwarded < rewardIndex)
            {
                Debug.Log("Award reward " + rewardIndex);
                // Shows the banner; Update hides it again after timeToShowRewardMessage.
                rewardScreenAnimator.SetBool("Enter", true);
                rewardScreenAnimator.SetBool("Exit", false);

                if(rewardIndex > (goldAwarded.Length - 1))
                {
                    rewardIndex = goldAwarded.Length - 1;
                }

                rewardScreenText.text = goldAwarded[rewardIndex].ToString();
                waveController.goldRewardGained += goldAwarded[rewardIndex];
                totalGoldReward += goldAwarded[rewardIndex];
                rewardScreenTimer = 0.0f;
                rewardsAwarded += 1;
                SoundManager.instance.PlaySound("reward_gained", 1.5f, 128 );
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the bail-out menu and pauses, unless the run has ended or the defeat screen is
        /// showing.
        /// </summary>
        public void ShowBailOutMenu()
        {
            if( quit )
            {
                return;
            }

            if( continueScreen.activeSelf )
            {
                return;
            }

            bailoutMenu.SetActive( true );
            PauseGame.paused = true;
            TimeScaleManager.SetTimeScale( 0.0f );
        }

        /// <summary>
        /// Ends the run as a successful bailout. It pays 100% of the accumulated rewards, or 25%
        /// once an ad has been requested with a multiplier below 1. Payout, statistics and
        /// experience follow the same steps as GiveUp.
        /// </summary>
        public void BailOutNow()
        {
            float percentage = 1.0f;
            if( defeated ) percentage = 0.25f;

            TimeScaleManager.SetTimeScale(1.0f);
            SniperGameMode.SwitchGameState(SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS);
            GamePlayerStats.WaveSuccsessfulBailOut = true;
            DeactivateSoldiers();
            bailoutMenu.SetActive(false);
            continueScreen.SetActive(false);

            GamePlayerStats.AddCash( (int)( waveController.cashRewardGained  * percentage ) );
            GamePlayerStats.AddGold( (int)( waveController.goldRewardGained  * percentage ) );
            GamePlayerStats.AddRubies( (int)( waveController.rubyRewardGained  * percentage ) );
            GamePlayerStats.AddStars( (int)( waveController.techRewardGained  * percentage ) );

            GamePlayerStats.WaveCashGained = (int)(waveController.cashRewardGained * percentage);
            GamePlayerStats.WaveDiamondGained = (int)(waveController.rubyRewardGained * percentage);
            GamePlayerStats.WaveTechGained = (int)(waveController.techRewardGained * percentage);
            GamePlayerStats.WavesSurvived = waveController.WaveNum;
            GamePlayerStats.WaveEnemyKilled = GameHelpers.AllDeadSoldiersList.Count;

            float experience = startExperience + (waveController.WaveNum * experiencePerWave) + (experiencePerChapter * GamePlayerStats.ClearedChapters);
            GamePlayerStats.AddExp( (int)experience );

            ActiveSniperRifle.Instance.hasBailedOut = true;

            quit = true;
        }

        /// <summary>
        /// Closes the bail-out menu and unpauses.
        /// </summary>
        public void CancelBailOut()
        {
            bailoutMenu.SetActive( false );
            PauseGame.paused = false;
            TimeScaleManager.SetTimeScale( 1.0f );
        }

        /// <summary>
        /// Starts the bail-out ad through ShowAds, passing this component. A multiplier below 1
        /// marks the run defeated and the bailout unsuccessful. The multiplier is kept for
        /// ShownWholeAd, and the cursor is freed for the ad UI.
        /// </summary>
        public void ShowAdForBailOut( float multiplier )
        {
            if( multiplier < 1.0f )
            {
                defeated = true;
                GamePlayerStats.WaveSuccsessfulBailOut = false;
            }
            else
            {
                GamePlayerStats.WaveSuccsessfulBailOut = true;

            }
            adWatchedMultiplier = multiplier;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            adManager.ShowBailOutAd( this );

            ActiveSniperRifle.Instance.hasBailedOut = true;
        }

        /// <summary>
        /// Pays out scaled by the stored ad multiplier, e.g. 200 cash at 1.25 gives 250. It then
        /// records statistics and experience, re-locks the cursor and ends the run.
        /// </summary>
        public void ShownWholeAd()
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

            GamePlayerStats.AddCash( (int)( waveController.cashRewardGained * adWatchedMultiplier ) );
            GamePlayerStats.AddGold( (int)( waveController.goldRewardGained * adWatchedMultiplier ) );
            GamePlayerStats.AddRubies( (int)( waveController.rubyRewardGained * adWatchedMultiplier ) );
            GamePlayerStats.AddStars( (int)( waveController.techRewardGained * adWatchedMultiplier ) );

            GamePlayerStats.WaveCashGained = (int)(waveController.cashRewardGained * adWatchedMultiplier);
            GamePlayerStats.WaveDiamondGained = (int)(waveController.rubyRewardGained * adWatchedMultiplier);
            GamePlayerStats.WaveTechGained = (int)(waveController.techRewardGained * adWatchedMultiplier);
            GamePlayerStats.WavesSurvived = waveController.WaveNum;
            GamePlayerStats.WaveEnemyKilled = GameHelpers.AllDeadSoldiersList.Count;

            float experience = startExperience + ( waveController.WaveNum * experiencePerWave ) + ( experiencePerChapter * GamePlayerStats.ClearedChapters );
            GamePlayerStats.AddExp( (int)experience );

            TimeScaleManager.SetTimeScale(1.0f);
            bailoutMenu.SetActive(false);
            continueScreen.SetActive( false );
            quit = true;
            SniperGameMode.SwitchGameState( SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS );
            DeactivateSoldiers();
        }

        /// <summary>
        /// Falls back to BailOutNow, so a cancelled ad still pays 100%, or 25% if the ad request
        /// marked the run defeated.
        /// </summary>
        public void AdCancelled()
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            quit = true;
            BailOutNow();
        }

        /// <summary>
        /// Disables every Soldier2Controller in the scene and resets achievement value 33. It also
        /// increments the WarEffertPlayed achievement counter and the WarEfforPlayed daily mission
        /// counter. Each ending path calls it.
        /// </summary>
        void DeactivateSoldiers()
        {
            Soldier2Controller[] soldierControllers = FindObjectsOfType<Soldier2Controller>();
            for( int i = 0; i < soldierControllers.Length; ++i )
            {
                soldierControllers[i].enabled = false;
            }  

            GamePlayerStats.AchivementValueList[33] = 0;
            AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.WarEffertPlayed);
            DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.WarEfforPlayed);
        }

        /// <summary>
        /// Resets the same achievement value whenever the component is disabled, including the
        /// self-disable in Start on non-wave levels.
        /// </summary>
        void OnDisable()
        {
            GamePlayerStats.AchivementValueList[33] = 0;
        }

        public void PlayBailOutSound()
        {
            SoundManager.instance.PlaySound( "bailout", 1.5f, 128 );
        }
    }
}
