/*
 * Tracks a level's secrets: HiddenIdentifier tags each one with an ID and a key object, and
 * SecretHelper, one scene instance reached through static methods, hides secrets already found,
 * uncovers new ones and records pickups. Found secrets are kept per scene as bits of one integer
 * in GamePlayerStats, under the LastSniperScene preference that Start writes. In sniper scenes a
 * drone is sent to each uncovered key in turn from a queue; in gunship scenes uncovering and
 * removal happen at once. When the summary is reached after a win, the picked-up IDs are set in
 * those bits and saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using tactical.gamemode.sniper;
using tactical.objects.vehicles.drone;
using UnityEngine;

namespace tactical.objects.secrets
{
    public class HiddenIdentifier : MonoBehaviour
    {
        /// <summary>
        /// Bit index of this secret in the scene's saved progress; it also matches the secret to
        /// its key and to entries in the helper's lists.
        /// </summary>
        public short ID;
        /// <summary>
        /// Returned by GetHiddenObject; it becomes the drone's pickup target and the entry placed
        /// in the uncovered queue.
        /// </summary>
        public GameObject key;
        /// <summary>
        /// When set, Start hides the first child of the tagged object and shows its second child.
        /// </summary>
        public bool pickUpOnActive;
        public bool activeOnStart = true;
    }

    public class SecretHelper : MonoBehaviour
    {
        private static SecretHelper instance;

        /// <summary>
        /// Passed to the drone's enable and disable calls; Awake overwrites the inspector value
        /// from TechDroneExplodeOnDeath.
        /// </summary>
        [SerializeField]
        private bool isSilent;

        /// <summary>
        /// When set, sniper scenes keep secrets already found instead of destroying them, and the
        /// flag is saved as IsTutorialDroneLevel after a won level.
        /// </summary>
        [SerializeField]
        private bool isTutorialDrone;

        [SerializeField]
        private AudioClip uncoverSound;

        [SerializeField]
        private AudioClip deliverSound;

        [SerializeField]
        private Transform spawnPoint;

        [SerializeField]
        private Transform deliverPoint;
        private SecretDroneController dc;
        private Observer observer;
        /// <summary>
        /// While this is false and the drone object is active and not parked, the sniper update
        /// treats the current delivery as finished and picks the next target.
        /// </summary>
        private static bool droneIsActive;
        private static bool idleAtSpawn;
        
		private static bool uncoverdNewSecret;
        /// <summary>
        /// Holds a just-uncovered ID until the sniper update hands it on and resets it to -1;
        /// TurnOffDrone sets it to the delivered ID, which that update then removes from the lists.
        /// </summary>
        static short currentID = -1;

        /// <summary>
        /// Uncovered keys in the order they were found; the drone is sent to element 0 next.
        /// </summary>
        private List<GameObject> allUncoverdObjects = new List<GameObject>();
        private List<GameObject> allHiddenObjects = new List<GameObject>();
        private Vector3 idlePos;
        private bool spawnDrone = false;
		private bool enteredSummary;
		private bool doOncePerLevel;
        private bool isSniperScene;
        /// <summary>
        /// IDs picked up this level, written into the saved bits after a win.
        /// </summary>
        private List<int> allSuccessfullyPickedUpID = new List<int>();

        public static AudioClip DeliverSound
        {
            get
            {
                return instance.deliverSound;
            }
        }

        private void Awake()
        {
            instance = this;
            if (tactical.gamemode.GamePlayerStats.TechDroneExplodeOnDeath)
            {
                isSilent = true;
            }
            else
            {
                isSilent = false;
            }
        }

        /// <summary>
        /// Sniper scenes queue the found secret for the drone, gunship scenes collect it
        /// immediately; this relies on Start having already set isSniperScene.
        /// </summary>
        public static void StartDrone(short ID)
        {
            if (instance.isSniperScene)
                instance.UncoverSecretSniperScene(ID);
            else
                instance.UncoverSecretGunshipScene(ID);
        }

        /// <summary>
        /// Only records the ID and flags, so the object is uncovered by the next UpdateSniperScene;
        /// a disabled drone also gets a spawn request.
        /// </summary>
        void UncoverSecretSniperScene(short ID)
        {
            droneIsActive = true;
            uncoverdNewSecret = true;
            SecretHelper.currentID = ID;

            if (instance.dc.isActiveAndEnabled == false)
            {
                DeployDrone();
            }
        }

        /// <summary>
        /// Uncovering adds the key to the queue and removal takes it out again, counting the
        /// pickup, so a gunship secret is collected at once.
        /// </summary>
        void UncoverSecretGunshipScene(short ID)
        {
            UncoverSecret(ID);
            RemoveHiddenObject(ID);
        }

        /// <summary>
        /// Clearing both flags lets the next sniper update remove this ID and either fetch another
        /// key or park the drone.
        /// </summary>
        public static void TurnOffDrone(short ID)
        {
            droneIsActive = false;
            idleAtSpawn = false;
            currentID = ID; //because the tutorial
        }

        public static void DeployDrone()
        {
            instance.spawnDrone = true;
        }

        /// <summary>
        /// An inactive drone is first moved to spawnPoint, when one is set, and is brought back
        /// only while its VehicleHealth is above zero.
        /// </summary>
        private void SpawnDrone()
        {
            if (dc.isActiveAndEnabled)
            {
                dc.RealEnable(isSilent, deliverPoint);
                // Within the same update, the check that follows then treats the drone as free and
                // gives it the first queued key or parks it.
                droneIsActive = false;
            }
            else
            {
                if (dc.GetComponent<tactical.objects.vehicles.VehicleHealth>().health > 0f)
                {
                    if (spawnPoint != null)
                    {
                        dc.gameObject.transform.position = spawnPoint.position;
                        dc.gameObject.transform.rotation = spawnPoint.rotation;
                    }
                    dc.gameObject.SetActive(true);
                    dc.RealEnable(isSilent, deliverPoint);
                    droneIsActive = false;
                }

            }
        }

        /// <summary>
        /// Runs on destruction and is also called by the update methods when the summary starts;
        /// doOncePerLevel stops the save from running twice.
        /// </summary>
        void OnDestroy()
        {
            if (isSniperScene)
            {
                OnDestroySniperScene();
            }
            else
            {
                OnDestroyGunshipScene();
            }
        }

        /// <summary>
        /// Saves only after the summary was entered and the level was won. SecretIDs is rebuilt
        /// from this level's pickups, and their bits are set on top of the stored bits, so earlier
        /// finds are kept; e.g. stored bits 0 and 2 plus a pickup of ID 1 leave bits 0, 1 and 2
        /// set.
        /// </summary>
        void OnDestroySniperScene()
        {
            bool wonLevel = tactical.gamemode.sniper.SniperGamePlayer.WonLevel;
            
            if (enteredSummary && wonLevel && doOncePerLevel == false)
            {
                doOncePerLevel = true;
                BitArray br = GetLevelSecrets();
                tactical.gamemode.sniper.SniperGamePlayer.SecretIDs.Clear();
                for (int i = 0; i < allSuccessfullyPickedUpID.Count; ++i)
                {
                    tactical.gamemode.sniper.SniperGamePlayer.SecretIDs.Add(allSuccessfullyPickedUpID[i]);
                    br.Set(allSuccessfullyPickedUpID[i], true);
                }
                SetLevelSecrets(br);
                tactical.gamemode.GamePlayerStats.IsTutorialDroneLevel = isTutorialDrone;
            }
        }

        void OnDestroyGunshipScene()
        {
            bool wonLevel = tactical.gamemode.sniper.SniperGamePlayer.WonLevel;

            if (enteredSummary && wonLevel && doOncePerLevel == false)
            {
                doOncePerLevel = true;
                BitArray br = GetLevelSecrets();
                tactical.gamemode.sniper.SniperGamePlayer.SecretIDs.Clear();
                for (int i = 0; i < allSuccessfullyPickedUpID.Count; ++i)
                {
                    tactical.gamemode.sniper.SniperGamePlayer.SecretIDs.Add(allSuccessfullyPickedUpID[i]);
                    br.Set(allSuccessfullyPickedUpID[i], true);
                }
                SetLevelSecrets(br);
            }
        }

        void Start()
        {
            if (tactical.gamemode.sniper.SniperGameMode.Instance)
            {
                isSniperScene = true;
            }
            else
            {
                isSniperScene = false;
            }
            if (isSniperScene)
                StartSniperScene();
            else
                StartGunshipScene();
        }

        /// <summary>
        /// Stores the active scene's name as LastSniperScene first, because GetLevelSecrets and
        /// SetLevelSecrets read progress under that name; the drone child is then found and
        /// deactivated until it is needed.
        /// </summary>
        void StartSniperScene()
        {
            if (PlayerPrefs.HasKey("LastSniperScene"))
            {
                string thisScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                string lastScene = PlayerPrefs.GetString("LastSniperScene");
                if (thisScene != lastScene)
                {
                    PlayerPrefs.SetString("LastSniperScene", thisScene);
                }
            }
            else
            {
                PlayerPrefs.SetString("LastSniperScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
            dc = GetComponentInChildren<SecretDroneController>();
            observer = GetComponent<Observer>();

            dc.gameObject.SetActive(false);
            if (tactical.objects.weapons.ActiveSniperRifle.Instance)
            {
                // Each axis of the forward vector is scaled by the matching DroneOffset axis; e.g.
                // forward (0, 0, 1) with offset (2, 3, 4) gives (0, 0, 4).
                Vector3 offset = new Vector3(tactical.objects.weapons.ActiveSniperRifle.Instance.transform.forward.x * tactical.gamemode.sniper.SniperGameMode.DroneOffset.x, tactical.objects.weapons.ActiveSniperRifle.Instance.transform.forward.y * tactical.gamemode.sniper.SniperGameMode.DroneOffset.y, tactical.objects.weapons.ActiveSniperRifle.Instance.transform.forward.z * tactical.gamemode.sniper.SniperGameMode.DroneOffset.z);
                idlePos = tactical.objects.weapons.ActiveSniperRifle.Instance.transform.position + offset;
            }
            else
            {
                Vector3 offset = new Vector3(Camera.main.transform.forward.x * tactical.gamemode.sniper.SniperGameMode.DroneOffset.x, Camera.main.transform.forward.y * tactical.gamemode.sniper.SniperGameMode.DroneOffset.y, Camera.main.transform.forward.z * tactical.gamemode.sniper.SniperGameMode.DroneOffset.z);
                idlePos = Camera.main.transform.position + offset;
            }

            // Each tagged object needs a HiddenIdentifier on itself or a parent, because the loop
            // reads its ID without a null check.
            allHiddenObjects = new List<GameObject>(GameObject.FindGameObjectsWithTag("HiddenObject"));

            BitArray br = GetLevelSecrets();

            for (int i = 0; i < allHiddenObjects.Count; ++i)
            {
                HiddenIdentifier hiddenIdentifier = allHiddenObjects[i].GetComponentInParent<HiddenIdentifier>();
                // A secret whose bit is set is destroyed unless this is a tutorial drone level,
                // and i steps back so the element moved into slot i is not skipped.
                if (isTutorialDrone == false && br.Get(hiddenIdentifier.ID))
                {
                    Destroy(hiddenIdentifier.gameObject);
                    allHiddenObjects.RemoveAt(i);
                    i--;
                }
                else
                {
                    if (hiddenIdentifier.pickUpOnActive == true)
                    {
                        allHiddenObjects[i].transform.GetChild(0).gameObject.SetActive(false);
                        allHiddenObjects[i].transform.GetChild(1).gameObject.SetActive(true);
                    }

                    if (hiddenIdentifier.activeOnStart == false)
                    {
                        allHiddenObjects[i].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Same setup without the drone, and every secret whose bit is set is destroyed.
        /// </summary>
        void StartGunshipScene()
        {
            if (PlayerPrefs.HasKey("LastSniperScene"))
            {
                string thisScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
                string lastScene = PlayerPrefs.GetString("LastSniperScene");
                if (thisScene != lastScene)
                {
                    PlayerPrefs.SetString("LastSniperScene", thisScene);
                }
            }
            else
            {
                PlayerPrefs.SetString("LastSniperScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
            observer = GetComponent<Observer>();

            allHiddenObjects = new List<GameObject>(GameObject.FindGameObjectsWithTag("HiddenObject"));

            BitArray br = GetLevelSecrets();

            for (int i = 0; i < allHiddenObjects.Count; ++i)
            {
                HiddenIdentifier hiddenIdentifier = allHiddenObjects[i].GetComponentInParent<HiddenIdentifier>();
                if (br.Get(hiddenIdentifier.ID))
                {
                    Destroy(hiddenIdentifier.gameObject);
                    allHiddenObjects.RemoveAt(i);
                    i--;
                }
                else
                {
                    if (hiddenIdentifier.pickUpOnActive == true)
                    {
                        allHiddenObjects[i].transform.GetChild(0).gameObject.SetActive(false);
                        allHiddenObjects[i].transform.GetChild(1).gameObject.SetActive(true);
                    }

                    if (hiddenIdentifier.activeOnStart == false)
                    {
                        allHiddenObjects[i].SetActive(false);
                    }
                }
            }
        }

        void Update()
        {
            if (isSniperScene)
                UpdateSniperScene();
            else
                UpdateGunshipScene();
        }

        void UpdateSniperScene()
        {
			if (enteredSummary == false)
            {
                if (tactical.gamemode.sniper.SniperGameMode.IsInSummary)
                {
                    enteredSummary = true;
                    OnDestroy();
                }
            }
            // The ID is uncovered here; a drone with no target is sent to that key at once,
            // otherwise the key waits in the queue.
            if (currentID != -1 && uncoverdNewSecret == true)
            {
                UncoverSecret(currentID);
                if (dc.secretToPickUp == null)
                {
                    dc.secretToPickUp = GetHiddenObject(currentID);
                    currentID = -1;
                    if (dc.GetComponent<tactical.objects.vehicles.VehicleHealth>().health > 0f)
                    {
                        dc.gameObject.SetActive(true);
                        dc.RealEnable(isSilent, deliverPoint);
                    }
                }
                else
                {
                    currentID = -1;
                }
            }

            //remove the new one from the list
            if (dc != null)
            {
                if (spawnDrone)
                {
                    spawnDrone = false;
                    SpawnDrone();
                }

                // An active drone that is neither fetching nor parked has finished, so the
                // delivered ID is removed and counted, then the drone parks if the queue is empty
                // or is restarted toward the next queued key.
                if (dc.gameObject.activeSelf && droneIsActive == false && idleAtSpawn == false)
                {
                    RemoveHiddenObject(currentID);
                    if (allUncoverdObjects.Count == 0)
                    {
                        if (idleAtSpawn == false)
                        {
                            idleAtSpawn = true;
                            dc.RealDisable(isSilent);
                            dc.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        droneIsActive = true;

                        if (allUncoverdObjects[0].GetComponentInParent<HiddenIdentifier>() != null)
                        {
                            dc.secretToPickUp = GetHiddenObject(allUncoverdObjects[0].GetComponentInParent<HiddenIdentifier>().ID);
                        }
                        dc.RealDisable(isSilent);
                        dc.RealEnable(isSilent, deliverPoint);
                    }
                }
            }
        }

        void UpdateGunshipScene()
        {
            if (enteredSummary == false)
            {
                if (tactical.gamemode.sniper.GunshipGameMode.IsInSummary)
                {
                    enteredSummary = true;
                    OnDestroy();
                }
            }
        }

        /// <summary>
        /// Linear search by ID; gives the key of the first match, or null when no entry has that
        /// ID, e.g. -1 or a secret already removed.
        /// </summary>
        GameObject GetHiddenObject(short ID)
        {
            for (int i = 0; i < allHiddenObjects.Count; ++i)
            {
                short currentID = allHiddenObjects[i].GetComponentInParent<HiddenIdentifier>().ID;
                if (currentID == ID)
                {
                    return allHiddenObjects[i].GetComponentInParent<HiddenIdentifier>().key;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes at most one entry from each list: the first hidden entry that is null or has
        /// this ID, which also records the ID and notifies the observer, raising its trigger count,
        /// and then the first matching or null queued entry.
        /// </summary>
        void RemoveHiddenObject(short ID)
        {
            for (int i = 0; i < allHiddenObjects.Count; ++i)
            {
                if (allHiddenObjects[i] == null || allHiddenObjects[i].GetComponent<HiddenIdentifier>().ID == ID)
                {
                    allHiddenObjects.Remove(allHiddenObjects[i]);
                    allSuccessfullyPickedUpID.Add(ID);
                    observer.Notify(NotifierEvents.NOTIFIER_ACTIVATED);
                    break;
                }
            }

            for (int i = 0; i < allUncoverdObjects.Count; ++i)
            {
                if (allUncoverdObjects[i] == null || (allUncoverdObjects[i].GetComponentInParent<HiddenIdentifier>() != null && allUncoverdObjects[i].GetComponentInParent<HiddenIdentifier>().ID == ID))
                {
                    allUncoverdObjects.Remove(allUncoverdObjects[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// The newest queue entry must be a real key, since its Rigidbody and Collider are used
        /// without a null check.
        /// </summary>
        void UncoverSecret(short ID)
        {
            allUncoverdObjects.Add(GetHiddenObject(ID));

            uncoverdNewSecret = false;

            GameObject secretObj = allUncoverdObjects[allUncoverdObjects.Count - 1];

            if (isSniperScene)
            {
                secretObj.GetComponentInChildren<Rigidbody>().useGravity = false;
                secretObj.GetComponentInChildren<Rigidbody>().isKinematic = true;
            }
            secretObj.GetComponentInChildren<Collider>().isTrigger = true;

            tactical.sound.SoundManager.instance.PlaySound(uncoverSound, 0.5f);
        }

        /// <summary>
        /// Turns the saved integer into bits, with bit 0 the lowest bit of the first byte; e.g. a
        /// stored 5 sets bits 0 and 2 on a little-endian platform. When nothing is saved the value
        /// is -1, which gives 24 cleared bits.
        /// </summary>
        BitArray GetLevelSecrets()
        {
            BitArray br;
            int progress = tactical.gamemode.GamePlayerStats.GetKeyProgressForScene(PlayerPrefs.GetString("LastSniperScene"));
            if (progress != -1)
                br = new BitArray(BitConverter.GetBytes(progress));
            else
                br = new BitArray(new byte[3]); //add more if we need more
            return br;
        }

        void SetLevelSecrets(BitArray br)
        {
            int value = tactical.gamemode.sniper.GameHelpers.ConvertBitArrayToInt(br);
            tactical.gamemode.GamePlayerStats.SetKeyProgressForScene(PlayerPrefs.GetString("LastSniperScene"), value);
        }

        void DEBUG_EraseUncoverdSecretsPlayerPrefs()
        {
            string currentLevel = PlayerPrefs.GetString("LastSniperScene") + "SecretsUnlocked";

            if (PlayerPrefs.HasKey(currentLevel))
            {
                PlayerPrefs.DeleteKey(currentLevel);
            }
        }
    }
}
