/*
 * Runs an endless wave mode: each wave gets a point budget that grows by one per wave up to a cap,
 * and Update keeps calling SpawnWave, which spends the budget on random enemies at random eligible
 * spawn points. Once a wave is fully spawned and enough of its enemies are gone, Update shows the
 * next wave banner, turns on scheduled scene objects, and then advances the wave counter, the
 * difficulty and the occasional supply drop. waveTimer and waveDone work together as state flags
 * for this cycle rather than as a real countdown. Spawned enemies get a reference back to this
 * controller through ResourceGiver, and the public reward counters are copied into the HUD texts
 * every frame.
 */
namespace tactical.gamemode {

    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using tactical.characters.soldier2;
    using tactical.objects.vehicles;
    using tactical.objects.weapons;
    using tactical.gamemode.sniper;
    using tactical.menu;
    using tactical.misc;
    using tactical.sound;

    public class EnemyWaveController : MonoBehaviour {

        /// <summary>
        /// Specifies the number of enemies left before the next wave start
        /// </summary>
        [SerializeField]
        private int spawnNewUnitsWhenThisNumberLeft = 2;

        /// <summary>
        /// Candidate spawn points. SpawnWave picks one uniformly at random on each attempt, so
        /// inactive or blocked points make spawning take longer without removing the point from the
        /// pool.
        /// </summary>
        [SerializeField]
        private WaveSpawnPoint[] spawnPoints = new WaveSpawnPoint[0];

        /// <summary>
        /// Point budget of the first wave. Each later wave adds one point until maxDifficultyPoints
        /// is reached; with the defaults the budgets are 2, 3, 4 … 8 and then stay at 8.
        /// </summary>
        [SerializeField]
        private int startDifficultyPoints = 2;

        [SerializeField]
        private int maxDifficultyPoints = 8;

        /// <summary>
        /// Fallback engage range, written in Start into every spawn point whose own value is below
        /// 0.1.
        /// </summary>
        [SerializeField]
        private float engagePlayerDistance = 30.0f;

        /// <summary>
        /// Objects that Start switches off and ActivateObjects switches on when the displayed wave
        /// number matches activateAtWaveNum.
        /// </summary>
        [SerializeField]
        private WaveActivation[] waveActivations = new WaveActivation[0];

        [SerializeField]
        private Text cashText;

        [SerializeField]
        private Text goldText;

        [SerializeField]
        private Text rubyText;

        [SerializeField]
        private Text techText;

        private int difficultyPoints;

        /// <summary>
        /// Budget left for the wave being spawned. It is reset from difficultyPoints and reduced by
        /// each spawned prefab's pointValue.
        /// </summary>
        private int currentWavePoints;

        /// <summary>
        /// Used only as a flag. It is 1 while spawning or waiting and -1 for the single frame that
        /// advances to the next wave; it is never reduced by time.
        /// </summary>
        private float waveTimer;

        private int waveNum;

        private int bestWaveNum;

        /// <summary>
        /// True once the current wave's budget is spent. It stays false across frames while
        /// SpawnWave keeps retrying.
        /// </summary>
        private bool waveDone;

        /// <summary>
        /// Set after the first new-record banner, so the record message is shown at most once for
        /// the life of this component.
        /// </summary>
        private bool toldAboutRecord;

        /// <summary>
        /// Marks that a record banner was just shown, so ShowWaveText plays the achievement sound;
        /// it is cleared after the sound.
        /// </summary>
        private bool toldAboutRecordSecondTrigger;

        /// <summary>
        /// Marks that a rank banner was just shown without a record; it is cleared once the
        /// achievement sound plays.
        /// </summary>
        private bool toldAboutMedal;

        private ScrollText waveScrollText;

        private Image waveBackgroundImg;

        private float textTimer;

        /// <summary>
        /// Number printed in the next "Wave N" banner. It starts at 1 and ShowWaveText increments
        /// it, so it runs one ahead of the wave just announced.
        /// </summary>
        private int waveTextShown = 1;

        private WaveGameMode waveGameMode;

        private SupplyDropManager supplyDropManager;

        /// <summary>
        /// Wave number that triggers the next supply drop. It starts at 2 or 3 and is moved 1 to 3
        /// waves further each time a drop happens.
        /// </summary>
        private int spawnResourcesAtWave;

        /// <summary>
        /// Running reward totals, reset in Start and shown in the HUD texts by Update. Other
        /// components can change them through the public setters.
        /// </summary>
        public int cashRewardGained { get; set; }
        public int goldRewardGained { get; set; }
        public int rubyRewardGained { get; set; }
        public int techRewardGained { get; set; }

        public int WaveNum {
            get { return waveNum; }
            set { waveNum = value; }
        }

        private void Start () {
            cashRewardGained = 0;
            goldRewardGained = 0;
            rubyRewardGained = 0;
            techRewardGained = 0;

            // The first wave is spawned at waveNum 0 using this starting budget; later budgets are
            // set when Update advances the wave.
            difficultyPoints = startDifficultyPoints;
            currentWavePoints = difficultyPoints;

            waveTimer = 1.0f;

            // UI objects are looked up by scene name. Any that are missing leave their field null,
            // and every later use of them checks for null first, except the ruby and tech texts
            // set just below.
            GameObject waveText = GameObject.Find("CurrentWaveText");

            if (waveText) {
                waveScrollText = waveText.GetComponent<ScrollText>();
                waveBackgroundImg = waveText.transform.parent.GetComponent<Image>();
            }

            GameObject cashAmountText = GameObject.Find("CashAmountText");

            if (cashAmountText) {
                cashText = cashAmountText.GetComponent<Text>();
            }

            GameObject rubyAmountText = GameObject.Find("DiamondsAmountText");

            if (rubyAmountText) {
                rubyText = rubyAmountText.GetComponent<Text>();
            }

            GameObject techAmountText = GameObject.Find("TechPointsAmountText");

            if (techAmountText) {
                techText = techAmountText.GetComponent<Text>();
            }

            if (cashText) {
                cashText.text = "0";
                rubyText.text = "0";
                techText.text = "0";
            }

            waveGameMode = FindObjectOfType<WaveGameMode>();

            // Scheduled objects start hidden, so only ActivateObjects can reveal them.
            for (int w = 0; w < waveActivations.Length; w++) {
                waveActivations[w].objectToActivate.SetActive(false);
            }

            for (int e = 0; e < spawnPoints.Length; e++) {
                if (spawnPoints[e].engagePlayerDistance < 0.1f) {
                    spawnPoints[e].engagePlayerDistance = engagePlayerDistance;
                }
            }

            supplyDropManager = FindObjectOfType<SupplyDropManager>();

            //Spawn random bunch of resources, at wave number 2 or 3
            spawnResourcesAtWave = UnityEngine.Random.Range(2, 4);

            // Read only once, here. A value of -1 means no record is stored, so any wave counts as
            // a new record.
            bestWaveNum = PlayerPrefs.GetInt("BestWave", -1);
        }

        private void Update() {
            // Nothing runs, and the HUD is not updated, until the fader reports being faded out.
            if (!FullscreenFader.IsFadedOut) {
                return;
            }

            if (cashText) {
                cashText.text = cashRewardGained.ToString();
            }

            if (rubyText) {
                rubyText.text = rubyRewardGained.ToString();
            }

            if (techText) {
                techText.text = techRewardGained.ToString();
            }

            // Wave logic, including spawning, pauses while the sniper bullet camera is active; the
            // HUD counters above still refresh.
            if (ActiveSniperRifle.Instance.InBulletCamera) {
                return;
            }

            if (waveScrollText && waveScrollText.isActiveAndEnabled) {
                if (waveScrollText.done) {
                    // Unscaled time keeps the banner timing independent of slow motion or a paused
                    // timeScale.
                    textTimer += Time.unscaledDeltaTime;
                    if (textTimer > 1.5f) {
                        textTimer = 0.0f;
                        waveScrollText.HideText();
                    }
                }

                waveBackgroundImg.color = new Color(0.235f, 0.235f, 0.235f, waveScrollText.currentAlpha * 0.52f);
            }

            // With waveTimer positive, a finished wave waits here until the kill condition holds.
            // An unfinished wave keeps calling SpawnWave each frame.
            if (waveTimer > 0) {
                // spawnNewUnitsWhenThisNumberLeft is compared with both the wave number and the
                // enemy count. With the default of 2, waves 0 to 2 need every enemy gone, and from
                // wave 3 the next wave starts once 2 or fewer remain.
                if (waveDone && waveNum <= spawnNewUnitsWhenThisNumberLeft && GameHelpers.EnemiesInScene == 0) {
                    waveTimer = -1.0f;

                    // The banner is shown while waveNum still holds the finished wave's number, so
                    // the rank checks in ShowWaveText compare against that number.
                    ShowWaveText(true);

                    ActivateObjects();

                } else if (waveDone && waveNum > spawnNewUnitsWhenThisNumberLeft && GameHelpers.EnemiesInScene <= spawnNewUnitsWhenThisNumberLeft) {
                    waveTimer = -1.0f;

                    ShowWaveText(true);

                    ActivateObjects();

                } else if (waveDone == false) {
                    SpawnWave();
                } else {
                    waveTimer = 1.0f;
                }

            } else if (waveDone == false) {
                SpawnWave();

            } else if (waveDone == true) {
                // Runs on the frame after waveTimer was set to -1. It bumps the wave, raises the
                // budget up to the cap, and resets the flags so spawning resumes on the next
                // frame.
                if (waveTimer < 0.0f) {
                    waveNum++;

                    GamePlayerStats.WaveNumberReached = waveNum;

                    if (difficultyPoints < maxDifficultyPoints) {
                        difficultyPoints++;
                    }

                    currentWavePoints = difficultyPoints;

                    if (waveNum == spawnResourcesAtWave) {
                        SpawnResourceDrop();
                    }

                    waveTimer = 1.0f;
                    waveDone = false;
                }
            }
        }

        /// <summary>
        /// Spends currentWavePoints in a loop. Any rejected attempt (inactive point, point not yet
        /// unlocked by activeAfterWave, occupied point, or a vehicle prefab at a point not cleared
        /// for vehicles) leaves the loop, and Update retries on the next frame because waveDone is
        /// still false. A wave may therefore take several frames to spawn.
        /// </summary>
        private void SpawnWave() {
            while (true) {
                if (currentWavePoints >= 1) {
                    int random = UnityEngine.Random.Range(0, spawnPoints.Length);

                    if (spawnPoints[random].gameObject.activeSelf &&
                        spawnPoints[random].activeAfterWave <= waveNum &&
                        Physics.CheckBox(spawnPoints[random].transform.position, new Vector3(1.0f, 0.0f, 1.0f)) == false) {
                        int random2 = UnityEngine.Random.Range(0, spawnPoints[random].wavePrefabs.Length);

                        // Vehicle prefabs need the point's vehicle flag. Spawning a vehicle clears
                        // that flag below, so one point holds at most one such vehicle until
                        // something sets the flag again.
                        if (spawnPoints[random].wavePrefabs[random2].gameObject.GetComponent<Vehicle>() && !spawnPoints[random].isWaypointOKForVehicles) {
                            break;
                        } else {
                            // Adds a random offset of up to 1 unit on x and z so that units from
                            // the same point do not stack exactly.
                            GameObject spawnedObject = Instantiate(spawnPoints[random].wavePrefabs[random2].gameObject,
                                spawnPoints[random].transform.position + new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f, UnityEngine.Random.Range(-1.0f, 1.0f)), spawnPoints[random].transform.rotation);

                            Soldier2Controller soldier2 = spawnedObject.GetComponentInChildren<Soldier2Controller>();

                            if (soldier2) {
                                soldier2.PlayerTargetRange = spawnPoints[random].engagePlayerDistance;
                                // Soldier prefabs are expected to carry a ResourceGiver on their
                                // root; for other prefabs it is optional and checked below.
                                spawnedObject.GetComponent<ResourceGiver>().waveController = this;

                            } else {
                                ResourceGiver resourceGiver = spawnedObject.GetComponent<ResourceGiver>();

                                if (resourceGiver != null) {
                                    resourceGiver.waveController = this;
                                }
                            }

                            Vehicle vehicle = spawnedObject.GetComponent<Vehicle>();

                            if (vehicle) {
                                vehicle.SetNewPath(spawnPoints[random].vehiclePath);
                                spawnPoints[random].vehicleHealth = vehicle.HealthComponent;
                                spawnPoints[random].isWaypointOKForVehicles = false;
                            }

                            // The budget can go below zero when a prefab costs more than what is
                            // left. For example, 1 point left and a 2-point prefab gives -1, and
                            // the next pass then ends the wave.
                            currentWavePoints -= spawnPoints[random].wavePrefabs[random2].pointValue;
                        }
                    } else {
                        break;
                    }
                } else if (currentWavePoints <= 0) {
                    waveDone = true;
                    break;
                }
            }
        }

        private void ShowWaveText(bool playSound) {
            if (waveScrollText) {
                waveScrollText.gameObject.SetActive(true);

                //Check for war effort
                if (GameHelpers.IsWaveLevel) {
                    // A record needs the finished wave to beat the stored best. waveNum values 1,
                    // 4, 11 and 19 also add a rank line to the banner.
                    if (bestWaveNum < waveNum && !toldAboutRecord) {

                        if (waveNum == 1) {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRecord") + "\n" +
                                SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRank001"));

                            toldAboutRecordSecondTrigger = true;
                            
                        } else if (waveNum == 4) {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRecord") + "\n" +
                                SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRank002"));
                            
                            toldAboutRecordSecondTrigger = true;

                        } else if (waveNum == 11) {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRecord") + "\n" +
                                SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRank003"));

                            toldAboutRecordSecondTrigger = true;

                        } else if (waveNum == 19) {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRecord") + "\n" +
                                SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRank004"));
                            
                            toldAboutRecordSecondTrigger = true;

                        } else {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRecord"));

                            toldAboutRecordSecondTrigger = true;
                        }

                        PlayerPrefs.SetInt("BestWave", GamePlayerStats.WaveNumberReached);

                        toldAboutRecord = true;

                    } else {
                        if (waveNum == 1) {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRank001"));

                            toldAboutMedal = true;

                        } else if (waveNum == 4) {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRank002"));

                            toldAboutMedal = true;

                        } else if (waveNum == 11) {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRank003"));

                            toldAboutMedal = true;

                        } else if (waveNum == 19) {
                            waveScrollText.ShowText("Wave " + waveTextShown++ + "\n" + SmartLocalization.LanguageManager.Instance.GetTextValue("warEffortRank004"));

                            toldAboutMedal = true;

                        } else {
                            waveScrollText.ShowText("Wave " + waveTextShown++);
                        }
                    }

                    // After the first record, each later banner writes the best wave again,
                    // because bestWaveNum is never refreshed from PlayerPrefs.
                    if (bestWaveNum < waveNum && toldAboutRecord) {
                        PlayerPrefs.SetInt("BestWave", GamePlayerStats.WaveNumberReached);
                    }

                    AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.WarEfforWaves);

                } else {
                    waveScrollText.ShowText("Wave " + waveTextShown++);
                }

                // Sound priority: the plain wave sound plays only when no banner flag is set. A
                // record takes precedence over a medal, and each flag is cleared once its sound
                // has played.
                if (playSound) {
                    if (toldAboutMedal == false && toldAboutRecordSecondTrigger == false) {
                        SoundManager.instance.PlaySound("new_wave", 1.5f, 128);

                    } else if (toldAboutMedal == true && toldAboutRecordSecondTrigger == false) {
                        SoundManager.instance.PlaySound("achievement", 1.5f, 128);

                        toldAboutMedal = false;

                    } else if (toldAboutRecordSecondTrigger == true) {
                        SoundManager.instance.PlaySound("achievement", 1.5f, 128);

                        toldAboutRecordSecondTrigger = false;
                    }
                }
            }
        }

        /// <summary>
        /// Steps the wave counters and the budget back by one and disables every Soldier2Controller
        /// in the scene. waveDone and waveTimer are left untouched.
        /// </summary>
        public void ResetWave() {
            waveTextShown--;
            waveNum--;

            difficultyPoints--;
            currentWavePoints = difficultyPoints;

            Soldier2Controller[] enemies = FindObjectsOfType<Soldier2Controller>();

            for (int e = 0; e < enemies.Length; e++) {
                GameHelpers.SetTargetDeactive(enemies[e]);
                enemies[e].gameObject.SetActive(false);
            }         
        }

        private bool AwardReward() {
            if (!GameHelpers.IsWaveLevel) {
                return false;
            }

            // Only every fifth banner counter gives a reward. For example, waveTextShown 10 passes
            // tier 10 / 5 = 2 to the game mode.
            if (waveGameMode && waveTextShown % 5 == 0) {
                return waveGameMode.AwardReward(waveTextShown / 5);
            }

            return false;
        }

        private void ActivateObjects() {
            for (int w = 0; w < waveActivations.Length; w++) {
                // ShowWaveText runs first and increments waveTextShown when the scroll text
                // exists, so subtracting one gives the number just shown. A banner reading "Wave
                // 3" activates entries whose activateAtWaveNum is 3.
                if ((waveTextShown - 1) == waveActivations[w].activateAtWaveNum) {
                    waveActivations[w].objectToActivate.SetActive(true);
                }
            }
        }

        private void SpawnResourceDrop() {
            if (!supplyDropManager) {
                return;
            }

            supplyDropManager.ActivateSupplyDrop();

            // Schedules the next drop 1 to 3 waves later. For example, a first drop at wave 3
            // moves the next one to wave 4, 5 or 6.
            spawnResourcesAtWave += UnityEngine.Random.Range(1, 4);
        }
    }

}
