/*
 * Keeps fields marked with PersistentStateAttribute in step with a per-user save file, reading and
 * writing them through reflection. Awake registers one persistent instance, gathers marked static
 * fields from the whole assembly and, off mobile, loads at once; TrackObject adds fields of live
 * objects later. Loading makes a default file and a user file when the user file is missing, then
 * copies each stored "PS"-prefixed value into its field. Saving writes every tracked field plus a
 * timestamp between StartSaveData and StopSaveData. Failed file creation, loading or saving, and
 * detected corruption, show an error toast and turn saving off.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using tactical.menu.pinch;
using tactical.misc.message;
using tactical.storeandaccount;

using SmartLocalization;

namespace tactical.persistentstorage
{
    /// <summary>
    /// Most public entry points are static and go through the single instance set in Awake, so they
    /// assume Awake has already run on an active StorageManager.
    /// </summary>
    public class StorageManager : MonoBehaviour
    {
        /// <summary>
        /// Binds one reflected field to its owner and stores the value it had at the last load or
        /// save. DiffersFromSaveFile compares the field's current value with that stored value.
        /// </summary>
        class TrackedField
        {
            public FieldInfo TargetFieldInfo;
            /// <summary>
            /// Left null for static fields, since FieldInfo.GetValue and SetValue ignore the target
            /// object for static members.
            /// </summary>
            public UnityEngine.Object TargetObject;
            public Type TargetOwnerType;
            public StorageType TargetStorageType;

            /// <summary>
            /// Scratch values shared by every TrackedField; each DiffersFromSaveFile call
            /// overwrites them before it reads them.
            /// </summary>
            static bool localBoolValueTemp = false;
            static int localIntValueTemp = 0;
            static long localLongValueTemp = 0L;
            static float localFloatValueTemp = 0.0f;
            static double localDoubleValueTemp = 0.0d;
            static string localStringValueTemp;
            static List<int> localIntListValueTemp;
            static List<float> localFloatListValueTemp;
            static List<sbyte> localSByteListValueTemp;

            /// <summary>
            /// Baseline per field, set by CopyFromLocalData and SaveToLocalData. Only the slot that
            /// matches the field's type is ever used.
            /// </summary>
            bool lastSavedLocalBoolValue = false;
            int lastSavedLocalIntValue = 0;
            long lastSavedLocalLongValue = 0L;
            float lastSavedLocalFloatValue = 0.0f;
            double lastSavedLocalDoubleValue = 0.0d;
            string lastSavedLocalStringValue;
            List<int> lastSavedLocalIntListValue;
            List<float> lastSavedLocalFloatListValue;
            List<sbyte> lastSavedLocalSByteListValue;
            
            public string Name
            {
                get
                {
                    return TargetFieldInfo.Name;
                }
            }
            public object Value
            {
                get
                {
                    return TargetFieldInfo.GetValue(TargetObject);
                }
            }
            /// <summary>
            /// Returns true when the live value no longer equals the baseline and logs the first
            /// difference it finds. A field type with no branch here always reports no difference.
            /// </summary>
            public bool DiffersFromSaveFile()
            {
                if (TargetFieldInfo.FieldType == typeof(bool))
                {
                    localBoolValueTemp = (bool)Value;
                    if (localBoolValueTemp != lastSavedLocalBoolValue)
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud (" + localBoolValueTemp + " / " + lastSavedLocalBoolValue + ")");
                    }
                    return localBoolValueTemp != lastSavedLocalBoolValue;
                }
                else if (TargetFieldInfo.FieldType == typeof(int))
                {
                    localIntValueTemp = (int)Value;
                    if (localIntValueTemp != lastSavedLocalIntValue)
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud (" + localIntValueTemp + " / " + lastSavedLocalIntValue + ")");
                    }
                    return localIntValueTemp != lastSavedLocalIntValue;
                }
                else if (TargetFieldInfo.FieldType == typeof(long))
                {
                    localLongValueTemp = (long)Value;
                    if (localLongValueTemp != lastSavedLocalLongValue)
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud (" + localLongValueTemp + " / " + lastSavedLocalLongValue + ")");
                    }
                    return localLongValueTemp != lastSavedLocalLongValue;
                }
                else if (TargetFieldInfo.FieldType == typeof(float))
                {
                    localFloatValueTemp = (float)Value;
                    if (localFloatValueTemp != lastSavedLocalFloatValue)
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud (" + localFloatValueTemp + " / " + lastSavedLocalFloatValue + ")");
                    }
                    return localFloatValueTemp != lastSavedLocalFloatValue;
                }
                else if (TargetFieldInfo.FieldType == typeof(double))
                {
                    localDoubleValueTemp = (double)Value;
                    if (localDoubleValueTemp != lastSavedLocalDoubleValue)
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud (" + localDoubleValueTemp + " / " + lastSavedLocalDoubleValue + ")");
                    }
                    return localDoubleValueTemp != lastSavedLocalDoubleValue;
                }
                else if (TargetFieldInfo.FieldType == typeof(string))
                {
                    localStringValueTemp = (string)Value;
                    // Equals on the live string is an ordinal value comparison, so an identical
                    // copy held in a different string instance counts as unchanged.
                    if (!localStringValueTemp.Equals(lastSavedLocalStringValue))
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud (" + localStringValueTemp + " / " + lastSavedLocalStringValue + ")");
                    }
                    return !localStringValueTemp.Equals(lastSavedLocalStringValue);
                }
                else if (TargetFieldInfo.FieldType == typeof(List<int>))
                {
                    localIntListValueTemp = (List<int>)Value;
                    // A change in length counts as a difference at once. Only lists of equal
                    // length are compared element by element.
                    if (localIntListValueTemp.Count != lastSavedLocalIntListValue.Count)
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud size (" + localIntListValueTemp.Count + " / " + lastSavedLocalIntListValue.Count + ")");
                        return true;
                    }
                    else
                    {
                        // Stops at the first differing index. For live [1,2,3] against saved
                        // [1,5,3], it logs index 1 (2 / 5) and returns true.
                        for (int i = 0; i < localIntListValueTemp.Count; i++)
                        {
                            if (localIntListValueTemp[i] != lastSavedLocalIntListValue[i])
                            {
                                Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud at index " + i + " (" + localIntListValueTemp[i] + " / " + lastSavedLocalIntListValue[i] + ")");
                                return true;
                            }
                        }
                        return false;
                    }
                }
                else if (TargetFieldInfo.FieldType == typeof(List<float>))
                {
                    localFloatListValueTemp = (List<float>)Value;
                    if (localFloatListValueTemp.Count != lastSavedLocalFloatListValue.Count)
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud size (" + localFloatListValueTemp.Count + " / " + lastSavedLocalFloatListValue.Count + ")");
                        return true;
                    }
                    else
                    {
                        for (int i = 0; i < localFloatListValueTemp.Count; i++)
                        {
                            if (localFloatListValueTemp[i] != lastSavedLocalFloatListValue[i])
                            {
                                Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud at index " + i + " (" + localFloatListValueTemp[i] + " / " + lastSavedLocalFloatListValue[i] + ")");
                                return true;
                            }
                        }
                        return false;
                    }
                }
                else if (TargetFieldInfo.FieldType == typeof(List<sbyte>))
                {
                    localSByteListValueTemp = (List<sbyte>)Value;
                    if (localSByteListValueTemp.Count != lastSavedLocalSByteListValue.Count)
                    {
                        Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud size (" + localSByteListValueTemp.Count + " / " + lastSavedLocalSByteListValue.Count + ")");
                        return true;
                    }
                    else
                    {
                        for (int i = 0; i < localSByteListValueTemp.Count; i++)
                        {
                            if (localSByteListValueTemp[i] != lastSavedLocalSByteListValue[i])
                            {
                                Debug.Log("LoadSave: Data mismatch " + Name + " local / cloud at index " + i + " (" + localSByteListValueTemp[i] + " / " + lastSavedLocalSByteListValue[i] + ")");
                                return true;
                            }
                        }
                        return false;
                    }
                }

                // Reached only by types that have no branch above.
                return false;
            }
            /// <summary>
            /// Expects LocalDataHandler.LoadData to have filled the handler first, as LoadDataLocal
            /// does. Each value is looked up under "PS" plus the field name.
            /// </summary>
            public void CopyFromLocalData()
            {
                // When a key is missing, the field and its baseline both keep their current
                // values, so the field keeps whatever it held before the load.
                if (!LocalDataHandler.HasField("PS" + Name))
                {
                    Debug.LogError("Storage: No data found for field: " + Name);
                    return;
                }

                if (TargetFieldInfo.FieldType == typeof(bool))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<bool>("PS" + Name));

                    // The baseline is read back from the field after SetValue, so it matches
                    // exactly what the field now holds.
                    lastSavedLocalBoolValue = (bool)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(int))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<int>("PS" + Name));

                    lastSavedLocalIntValue = (int)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(long))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<long>("PS" + Name));

                    lastSavedLocalLongValue = (long)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(float))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<float>("PS" + Name));

                    lastSavedLocalFloatValue = (float)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(double))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<double>("PS" + Name));

                    lastSavedLocalDoubleValue = (double)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(string))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<string>("PS" + Name));

                    lastSavedLocalStringValue = (string)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(List<int>))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<List<int>>("PS" + Name));

                    lastSavedLocalIntListValue = CopyOfList<int>(Value);
                }
                else if (TargetFieldInfo.FieldType == typeof(List<float>))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<List<float>>("PS" + Name));

                    lastSavedLocalFloatListValue = CopyOfList<float>(Value);
                }
                else if (TargetFieldInfo.FieldType == typeof(List<sbyte>))
                {
                    TargetFieldInfo.SetValue(TargetObject, LocalDataHandler.GetFieldValue<List<sbyte>>("PS" + Name));

                    lastSavedLocalSByteListValue = CopyOfList<sbyte>(Value);
                }
            }
            // the last saved list is a copy, so that a change made in place to the tracked list shows against it
            static List<T> CopyOfList<T>(object list)
            {
                return list == null ? null : new List<T>((List<T>)list);
            }
            /// <summary>
            /// The baseline is updated before the write and stays updated even if the write fails.
            /// Must run between LocalDataHandler.StartSaveData and StopSaveData, as CreateSaveFile
            /// and SaveDataLocal do.
            /// </summary>
            public bool SaveToLocalData()
            {
                if (TargetFieldInfo.FieldType == typeof(bool))
                {
                    lastSavedLocalBoolValue = (bool)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(int))
                {
                    lastSavedLocalIntValue = (int)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(long))
                {
                    lastSavedLocalLongValue = (long)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(float))
                {
                    lastSavedLocalFloatValue = (float)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(double))
                {
                    lastSavedLocalDoubleValue = (double)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(string))
                {
                    lastSavedLocalStringValue = (string)Value;
                }
                else if (TargetFieldInfo.FieldType == typeof(List<int>))
                {
                    lastSavedLocalIntListValue = CopyOfList<int>(Value);
                }
                else if (TargetFieldInfo.FieldType == typeof(List<float>))
                {
                    lastSavedLocalFloatListValue = CopyOfList<float>(Value);
                }
                else if (TargetFieldInfo.FieldType == typeof(List<sbyte>))
                {
                    lastSavedLocalSByteListValue = CopyOfList<sbyte>(Value);
                }

                // Returns whether the handler accepted the item. Both callers close the stream and
                // abort on false.
                return LocalDataHandler.SaveDataItem("PS" + Name, Value);
            }
        }

        /// <summary>
        /// Every field is keyed only by its name, so each name may appear once in this list, even
        /// across different owner types.
        /// </summary>
        List<TrackedField> trackedFieldsArray;
        /// <summary>
        /// Filled in Awake. A marked field whose exact type is not in this list is logged and never
        /// tracked.
        /// </summary>
        List<System.Type> validFieldTypesArray;

        [Header("Misc")]
        [SerializeField]
        bool handleClassVariables = true;
        [SerializeField]
        bool handleInstanceVariables;
        [SerializeField]
        bool debugPrint;
        [SerializeField]
        bool cloudAutoSync;

        [Header("Cloud")]
        [SerializeField]
        float cloudSyncTimeout = 10f;
        [SerializeField]
        float timeBetweenCloudDataPush = 5f;

        [Header("Debug")]
        [SerializeField]
        bool dbgSimulateCreateFileError1;
        [SerializeField]
        bool dbgSimulateCreateFileError2;
        [SerializeField]
        bool dbgSimulateLoadError;
        [SerializeField]
        bool dbgSimulateCorrupted1;
        [SerializeField]
        bool dbgSimulateCorrupted2;
        [SerializeField]
        bool dbgSimulateSaveError1;
        [SerializeField]
        bool dbgSimulateSaveError2;
        [SerializeField]
        bool dbgSimulateSaveError3;
        [SerializeField]
        bool dbgSimulateSaveError4;
        [SerializeField]
        bool dbgSimulateCloudTimeout;
        [SerializeField]
        bool dbgSimulateCloudSyncFail;

        /// <summary>
        /// Set true when this load had to create the user file.
        /// </summary>
        bool localDataJustCreated = false;
        bool loadInProgress = false;
        bool saveInProgress = false;

        /// <summary>
        /// Debug switches. While either is set, SaveData2 returns early; Update clears them and
        /// turns saving off for the session.
        /// </summary>
        public static bool DbgClearCloudData = false;
        public static bool DbgClearLocalData = false;

        /// <summary>
        /// Once true, SaveData2 returns early. Nothing in this class sets it back to false.
        /// </summary>
        bool saveDisabled = false;

        private float timeLeftToCloudDataPush = 0.0f;
        bool localDataJustOverwritten = false;

        public static StorageManager Instance
        {
            get { return instance; }
        }

        public static event DataCreatedHandler OnDataCreated;

        /// <summary>
        /// Any assigned value, true or false, sets the local-clear flag and wipes local data
        /// straight away instead of waiting for Update.
        /// </summary>
        public static bool DbgClearLocalDataImmediately
        {
            set
            {
                DbgClearLocalData = true;
                LocalDataHandler.ClearAllLocalData();
            }
        }
        /// <summary>
        /// Reads through instance, so it assumes the singleton exists.
        /// </summary>
        public static bool SaveInProgress
        {
            get
            {
                return instance.saveInProgress;
            }
        }
        public static bool LoadInProgress
        {
            get
            {
                return instance.loadInProgress;
            }
        }

        /// <summary>
        /// When true, OnApplicationPause neither saves nor loads.
        /// </summary>
        static bool disableLoadSaveOnPauseResume = false;
        public static bool DisableLoadSaveOnPauseResume
        {
            get { return disableLoadSaveOnPauseResume; }
            set
            {
                disableLoadSaveOnPauseResume = value;
                Debug.Log("LoadSave: DisableLoadSaveOnPauseResume = " + disableLoadSaveOnPauseResume);
            }
        }

        /// <summary>
        /// Numbers each MemoryTraceSaveCoroutine run so that the log lines of separate runs can be
        /// told apart.
        /// </summary>
        static int tempCoroutineCounter = 0;
        /// <summary>
        /// Counts every SaveData2 call, including calls that return early.
        /// </summary>
        static int tempSaveCounter = 0;

        /// <summary>
        /// State shared by the memory-trace coroutine: a pending save, its countdown, and a flag
        /// for one frame that reports the finished save.
        /// </summary>
        bool memoryTraceSaveData;
        float memoryTraceSaveDataTimer;
        bool memoryTraceWaitSaveDataDone;

        static bool memoryTraceEnabled = false;
        /// <summary>
        /// Starting and stopping by method name lets StopCoroutine(string) stop the run that
        /// StartCoroutine(string) began. The setter does nothing until an instance exists.
        /// </summary>
        public static bool MemoryTraceEnabled
        {
            get { return memoryTraceEnabled; }
            set
            {
                if (instance == null) return;

                memoryTraceEnabled = value;
                if (memoryTraceEnabled)
                {
                    instance.StartCoroutine("MemoryTraceSaveCoroutine");
                }
                else
                {
                    instance.StopCoroutine("MemoryTraceSaveCoroutine");
                }
            }
        }

        /// <summary>
        /// Singleton reference. Awake sets it, and every static member dereferences it.
        /// </summary>
        static StorageManager instance = null;

        /// <summary>
        /// Builds the tracked-field list before any load, because LoadDataLocal and CreateSaveFile
        /// walk that list.
        /// </summary>
        void Awake()
        {
            // A second StorageManager, for example one in a scene loaded later, destroys its own
            // GameObject, so the first instance and its tracked fields stay in use.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                instance = this;
            }

            // Keeps the manager, and the tracked-field state it holds, alive across scene loads.
            DontDestroyOnLoad(gameObject);

            trackedFieldsArray = new List<TrackedField>();

            //All valid field-types must be added to this array
            validFieldTypesArray = new List<System.Type>();
            validFieldTypesArray.Add(typeof(float));
            validFieldTypesArray.Add(typeof(int));
            validFieldTypesArray.Add(typeof(long));
            validFieldTypesArray.Add(typeof(string));
            validFieldTypesArray.Add(typeof(bool));
            validFieldTypesArray.Add(typeof(List<int>));
            validFieldTypesArray.Add(typeof(List<float>));
            validFieldTypesArray.Add(typeof(List<sbyte>));
            
            // Static fields are found only here, once. Instance fields need explicit TrackObject
            // calls.
            if (handleClassVariables)
            {
                LocateStaticFields();
            }

            // Load and Save only if not on mobile as they have the PinchSystem which handles this 
            if (!Application.isMobilePlatform) {
                LoadData2(true);
            }
        }

        /// <summary>
        /// Clears loadInProgress on both outcomes. A failed load has already disabled saving in
        /// LoadLocalData2.
        /// </summary>
        public void LoadData2(bool isInitialSync)
        {
            loadInProgress = true;

            bool loadSuccess = LoadLocalData2();

            if (!loadSuccess)
            {
                loadInProgress = false;
                return;
            }

            loadInProgress = false;
        }
        
        /*
         * LOCAL LOAD/SAVE
         */
        bool LoadLocalData2()
        {            
            // Reset on every load, so it reports only whether this load created the user file.
            localDataJustCreated = false;

            // The user file is named after Social.localUser.id. The default file is checked and
            // created only when the user file is missing.
            if (!LocalDataHandler.HasData(Application.persistentDataPath + "/" + Social.localUser.id + ".dat"))
            {
                // Check if default-user-file is available
                if (!LocalDataHandler.HasData(Application.persistentDataPath + "/default.dat"))
                {
                    // Create default-user-file
                    if (!CreateSaveFile() || dbgSimulateCreateFileError1)
                    {
                        // Removes any partial default file after a failed creation.
                        LocalDataHandler.DeleteData(Application.persistentDataPath + "/default.dat");

                        string title = LanguageManager.Instance.GetTextValue("error");
                        string error = LanguageManager.Instance.GetTextValue("errorCreatingSaveFile");
                        string errorAppExit = LanguageManager.Instance.GetTextValue("applicationWillExit");
                        MessageManager.CreateErrorToast(title, error, errorAppExit, 4.0f, true);
                        // Saving stays off after this error, so the missing file is not written by
                        // a later save.
                        saveDisabled = true;

                        return false;
                    }
                }

                //Create file for this user
                if (!LocalDataHandler.CreateSaveFileForCurrentUser() || dbgSimulateCreateFileError2)
                {
                    // Removes any partial user file before reporting the error.
                    string path = Application.persistentDataPath + "/" + Social.localUser.id + ".dat";
                    LocalDataHandler.DeleteData(path);

                    string title = LanguageManager.Instance.GetTextValue("error");
                    string error = LanguageManager.Instance.GetTextValue("errorCreatingSaveFile");
                    string errorAppExit = LanguageManager.Instance.GetTextValue("applicationWillExit");
                    MessageManager.CreateErrorToast(title, error, errorAppExit, 4.0f, true);
                    saveDisabled = true;

                    return false;
                }

                // Both files exist at this point, so the load below runs against the user file.
                localDataJustCreated = true;
            }           
 
            // Also reached when the user file already existed. A failure here disables saving, so
            // the fields, which may be partly loaded, are not written back over the file.
            if (!LoadDataLocal() || dbgSimulateLoadError)
            {
                string title = LanguageManager.Instance.GetTextValue("error");
                string error = LanguageManager.Instance.GetTextValue("errorLoadingProgress");
                string errorAppExit = LanguageManager.Instance.GetTextValue("applicationWillExit");
                MessageManager.CreateErrorToast(title, error, errorAppExit, 4.0f, true);

                loadInProgress = false;
                saveDisabled = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pausing saves, with a cloud sync requested; resuming reloads, but only for an
        /// authenticated account. Both are skipped while another load or save is running.
        /// </summary>
        void OnApplicationPause(bool isBeingPaused)
        {
            Debug.Log("LoadSave: StorageManager:OnApplicationPause(" + isBeingPaused + ")");

            if (disableLoadSaveOnPauseResume)
            {
                Debug.Log("LoadSave: StorageManager:OnApplicationPause - load/save is disabled");
                return;
            }

            // Windows editor and player builds skip pause handling entirely, so their only
            // automatic save in this class comes from OnApplicationQuit.
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return;
            }

            if ((saveInProgress || loadInProgress))
            {
                if (saveInProgress)
                {
                    Debug.Log("LoadSave: Save already in progress");
                }
                else
                {
                    Debug.Log("LoadSave: Load already in progress");
                }
                return;
            }

            if (isBeingPaused)
            {
                SaveData2(true);
            }
            else
            {
                // An unauthenticated resume keeps the in-memory values and does not reload.
                if (AccountManager.IsAuthenticated)
                {
                    LoadData2(false);
                }
            }
        }

        /// <summary>
        /// Mobile builds return at once and rely on the pause save instead.
        /// </summary>
        void OnApplicationQuit()
        {
            Debug.Log("LoadSave: StorageManager:OnApplicationQuit()");

            if (Application.isMobilePlatform)
            {
                return;
            }

            SaveData2(false);
        }

        void LoadAll()
        {
            
        }

        /// <summary>
        /// Static, so it works through instance and requires Awake to have run. Checks run in
        /// order: the debug clear flags, the disabled flag, corruption, then the save itself.
        /// </summary>
        public static void SaveData2(bool forceCloudSync)
        {
            // Counted before any early return, so rejected calls are included.
            tempSaveCounter++;

            Debug.Log("LoadSave: Save counter = " + tempSaveCounter);
            Debug.Log("LoadSave: SaveData()");

            if (DbgClearLocalData)
            {
                Debug.Log("LoadSave: Save is disabled because we're clearing local-data");
                return;
            }

            if (DbgClearCloudData)
            {
                Debug.Log("LoadSave: Save is disabled because we're clearing cloud-data");
                return;
            }

            if (instance.saveDisabled)
            {
                Debug.Log("LoadSave:SaveData2(): Save is disabled");
                return;
            }

            // Corruption found by the handler stops the save and disables saving, so the corrupted
            // file is not written over.
            if (LocalDataHandler.DataIsCorrupted || instance.dbgSimulateCorrupted1)
            {
                string title = LanguageManager.Instance.GetTextValue("error");
                string error = LanguageManager.Instance.GetTextValue("saveDataIsCorrupted");
                string errorAppExit = LanguageManager.Instance.GetTextValue("applicationWillExit");
                MessageManager.CreateErrorToast(title, error, errorAppExit, 4.0f, true);
                instance.saveDisabled = true;
                return;
            }

            instance.saveInProgress = true;
            // Set before the local write, because SaveDataLocal stores this value as the
            // "Timestamp" item.
            LocalDataHandler.TimeStamp = DateTime.Now;

            // The cloud push starts before the local write and does not depend on whether that
            // write succeeds.
            if (PinchSystem.Instance != null && PinchSystem.Instance.enabled)
            {
                PinchSystem.Instance.SaveToCloud();
            }

            // save locally
            if (!SaveDataLocal() || instance.dbgSimulateSaveError1)
            {
                string title = LanguageManager.Instance.GetTextValue("error");
                string error = LanguageManager.Instance.GetTextValue("errorSavingProgress");
                string errorAppExit = LanguageManager.Instance.GetTextValue("applicationWillExit");
                MessageManager.CreateErrorToast(title, error, errorAppExit, 4.0f, true);

                // Clears the in-progress flag and disables further saves, so pause handling is not
                // blocked by a stale flag.
                instance.saveInProgress = false;
                instance.saveDisabled = true;
                return;
            }

            instance.saveInProgress = false;
        }



        //Internal tracking related utility functions
        bool IsTrackingFieldWithName(string name)
        {
            // Linear scan by name only, so two owner types that share a field name count as
            // duplicates.
            for (int i = 0; i < trackedFieldsArray.Count; i++)
            {
                if (trackedFieldsArray[i].Name == name)
                    return true;
            }
            return false;
        }

        void LocateStaticFields()
        {        
            // Only types in the assembly that contains StorageManager are scanned for marked
            // static fields.
            Assembly Asm = Assembly.GetAssembly(GetType());

            foreach (Type classType in Asm.GetTypes())
            {
                // Both public and non-public static fields are checked. The inherit flag passed to
                // IsDefined also accepts the attribute from a derived attribute type.
                foreach (FieldInfo field in classType.GetFields( BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic ))
                {                
                    if (field.IsDefined(typeof(PersistentStateAttribute),true))
                    {
                        // The first field found under a name wins. Later ones with the same name
                        // are logged and skipped, so their values are not loaded or saved.
                        if (IsTrackingFieldWithName(field.Name))
                        {
                            Debug.LogError("Storage: Already tracking field with name: " + field.Name);
                            continue;
                        }

                        if (!validFieldTypesArray.Contains(field.FieldType))
                        {
                            Debug.LogError("Storage: Field of type " + field.FieldType + " is not supported");
                            continue;
                        }

                        // Only true moves the field to cloud storage. Otherwise TargetStorageType
                        // keeps the enum's default value.
                        bool cloudStorage = ((PersistentStateAttribute)Attribute.GetCustomAttribute(field, typeof(PersistentStateAttribute))).UseCloudStorage;

						TrackedField newTrackedField = new TrackedField ();
                        newTrackedField.TargetFieldInfo = field;
                        // Static field, so no owner object is needed.
                        newTrackedField.TargetObject = null;
                        newTrackedField.TargetOwnerType = classType;

                        if (cloudStorage)
                        {
                            newTrackedField.TargetStorageType = StorageType.STORAGE_CLOUD;
                        }
                        
                        instance.trackedFieldsArray.Add(newTrackedField);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless handleInstanceVariables is set. Static fields of the type are
        /// scanned here too, and any already found by LocateStaticFields are rejected as duplicates
        /// by name.
        /// </summary>
        public static void TrackObject(UnityEngine.Object objectToTrack)
        {
            if (!instance.handleInstanceVariables)
                return;

            Type objectToTrackType = objectToTrack.GetType();

            // Fields found through this call keep objectToTrack, which the manager continues to
            // use for every later load and save.
            FieldInfo[] fields = objectToTrackType.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

            foreach (FieldInfo field in fields)
            {
                if (field.IsDefined(typeof(PersistentStateAttribute),true))
                {
					// Because the check is by name alone, tracking two objects of the same type
					// adds only the first object's fields.
					if (instance.IsTrackingFieldWithName(field.Name))
                    {
                        Debug.LogError("Storage: Already tracking field with name: " + field.Name);
                        continue;
                    }

					if (!instance.validFieldTypesArray.Contains(field.FieldType))
                    {
                        Debug.LogError("Storage: Field of type " + field.FieldType + " is not supported");
                        continue;
                    }

					bool cloudStorage = ((PersistentStateAttribute)Attribute.GetCustomAttribute(field, typeof(PersistentStateAttribute))).UseCloudStorage;

					TrackedField newTrackedField = new TrackedField ();
                    newTrackedField.TargetFieldInfo = field;
                    newTrackedField.TargetObject = objectToTrack;
                    newTrackedField.TargetOwnerType = objectToTrackType;

                    if (cloudStorage)
                    {
                        newTrackedField.TargetStorageType = StorageType.STORAGE_CLOUD;
                    }

					instance.trackedFieldsArray.Add(newTrackedField);
                }
            }
        }

        /// <summary>
        /// Scans 10 tracked fields per frame, round-robin. After a full pass in which any field
        /// differed from its baseline, it saves 0.33 s later; the save refreshes the baselines, so
        /// the same change does not trigger again.
        /// </summary>
        IEnumerator MemoryTraceSaveCoroutine()
        {
            int myIndex = tempCoroutineCounter;
            tempCoroutineCounter++;

            Debug.Log("LoadSave: MemoryTraceSave(" + myIndex + "): - Starting coroutine -");

            // With 25 fields, frame 1 checks indices 0–9, frame 2 checks 10–19, and frame 3 checks
            // 20–24, wraps, then checks 0–4.
            int numVariablesEachFrame = 10;
            int currentVariableIndex = 0;
            bool mismatchFoundLastLoop = false;

            // Re-checked every frame, so setting MemoryTraceEnabled to false also ends the loop
            // between frames.
            while(memoryTraceEnabled)
            {
                if (memoryTraceSaveData)
                {
                    // Unscaled time, so the delay still runs out when Time.timeScale is 0.
                    memoryTraceSaveDataTimer -= Time.unscaledDeltaTime;
                    if(memoryTraceSaveDataTimer <= 0.0f)
                    {
                        Debug.Log("LoadSave: MemoryTraceSave(" + myIndex + "): Saving");
                        SaveData2(true);
                        memoryTraceSaveData = false;
                        memoryTraceWaitSaveDataDone = true;
                    }
                    else
                    {
                        Debug.Log("LoadSave: MemoryTraceSave(" + myIndex + "): Waiting for 'static' timer");
                    }
                }
                else if(memoryTraceWaitSaveDataDone)
                {
                    Debug.Log("LoadSave: MemoryTraceSave(" + myIndex + "): Local save is done");
                    memoryTraceWaitSaveDataDone = false;
                }
                else
                {
                    // Scanning pauses while a save is pending and for one frame after it.
                    for (int i = 0; i < numVariablesEachFrame; i++)
                    {
                        if (trackedFieldsArray[currentVariableIndex].DiffersFromSaveFile())
                        {
                            mismatchFoundLastLoop = true;
                        }
                        currentVariableIndex++;

                        // A mismatch seen anywhere in the pass is acted on when the index wraps,
                        // at the end of that pass.
                        if (currentVariableIndex >= trackedFieldsArray.Count)
                        {
                            currentVariableIndex = 0;

                            if (mismatchFoundLastLoop)
                            {
                                Debug.Log("LoadSave: MemoryTraceSave(" + myIndex + "): Starting new trace save");
                                mismatchFoundLastLoop = false;
                                memoryTraceSaveData = true;
                                // Delay in seconds before the save, counted down above.
                                memoryTraceSaveDataTimer = 0.33f;
                            }
                        }
                    }
                }

                yield return null;
            }

            Debug.Log("LoadSave: MemoryTraceSave(" + myIndex + "): - Stopping coroutine -");
        }

        /// <summary>
        /// The debug clear flags are consumed here once per frame. After either one, saving stays
        /// disabled.
        /// </summary>
        void Update()
        {
            if(cloudAutoSync)
            {
            }

            // Clearing the flag lets the SaveData2 early return be replaced by the permanent
            // saveDisabled check.
            if (DbgClearCloudData)
            {
                DbgClearCloudData = false;
                saveDisabled = true;
            }

            // Local data is wiped after the flag is cleared.
            if (DbgClearLocalData)
            {
                DbgClearLocalData = false;
                saveDisabled = true;
                LocalDataHandler.ClearAllLocalData();
            }

            //Debug
            if (debugPrint)
            {
                debugPrint = false;
                PrintTracked();
            }
        }

        /// <summary>
        /// Triggered from Update when debugPrint is set in the inspector. It logs each field's
        /// name, value, type, owner type, attributes and storage type.
        /// </summary>
        public void PrintTracked()
        {
            Debug.Log("---- PRINTING TRACKED VARIABLES ----");
            for (int i = 0; i < trackedFieldsArray.Count; i++)
            {
                TrackedField trackedField = trackedFieldsArray[i];
                string name = trackedField.TargetFieldInfo.Name;
                string value = string.Empty;
                // Lists of ints are printed as a placeholder rather than their contents.
                if (trackedField.TargetFieldInfo.FieldType == typeof(List<int>))
                {
                    value = "<array>";
                }
                else
                {
                    value = trackedField.TargetFieldInfo.GetValue(trackedField.TargetObject).ToString();
                }

                string type = trackedField.TargetFieldInfo.FieldType.ToString();
                string owner = trackedField.TargetOwnerType.Name;
                string attributes = trackedField.TargetFieldInfo.Attributes.ToString();
                string storageType = "Local storage";

                if (trackedField.TargetStorageType == StorageType.STORAGE_CLOUD)
                {
                    storageType = "Cloud storage";
                }

                Debug.Log("  Name: " + name + ",  Value: " + value + ",  Type: " + type + ",  Owner: " + owner + ",  Attributes: " + attributes + ",  Storage: " + storageType);
            }
            Debug.Log("---- DONE PRINTING TRACKED VARIABLES ----");
        }

        /*
         * LOCAL FILE HANDLING
         */
        static bool CreateSaveFile()
        {
            // Writes the default file from the current field values, which at startup are the
            // fields' initial values. Each write also becomes that field's baseline through
            // SaveToLocalData.
            Debug.Log("LoadSave: Create default save-file");

            // Opening the stream must come first. Every failure after this point closes it before
            // returning false.
            if (!LocalDataHandler.StartSaveData(Application.persistentDataPath + "/default.dat"))
            {
                Debug.Log("LoadSave: Unable to open local filestream for default save-file");
                return false;
            }

            // A field is written under "PS" plus its name, the same key that CopyFromLocalData
            // reads.
            for (int i = 0; i < instance.trackedFieldsArray.Count; i++)
            {
                TrackedField trackedField = instance.trackedFieldsArray[i];

                if (!trackedField.SaveToLocalData())
                {
                    Debug.Log("LoadSave: Unable to save local data for default save-file");
                    LocalDataHandler.StopSaveData();
                    return false;
                }
            }

            // The default file stores a timestamp of 0 as an int.
            if (!LocalDataHandler.SaveDataItem("Timestamp", (int)0))
            {
                Debug.Log("LoadSave: Unable to save local timestamp for default save-file");
                LocalDataHandler.StopSaveData();
                return false;
            }

            // A failure to close the stream also counts as a failed creation.
            if (!LocalDataHandler.StopSaveData())
            {
                Debug.Log("LoadSave: Unable to close local filestream for default save-file");
                return false;
            }

            Debug.Log("LoadSave: Default save-file created");

            return true;
        }
        /// <summary>
        /// Writes to the user's own file, named by Social.localUser.id. The order is every tracked
        /// field, then "Timestamp" as DateTime ticks, then close.
        /// </summary>
        static bool SaveDataLocal()
        {
            Debug.Log("LoadSave: Start saving local data");

            // Returns false without touching any baseline if the stream cannot be opened.
            if (!LocalDataHandler.StartSaveData(Application.persistentDataPath + "/" + Social.localUser.id + ".dat"))
            {
                Debug.Log("LoadSave: Unable to open local filestream");
                return false;
            }

            for (int i = 0; i < instance.trackedFieldsArray.Count; i++)
            {
                TrackedField trackedField = instance.trackedFieldsArray[i];

                if (!trackedField.SaveToLocalData())
                {
                    Debug.Log("LoadSave: Unable to save local data (" + trackedField.Name + ", " + trackedField.Value + ")");
                    LocalDataHandler.StopSaveData();
                    return false;
                }
            }

            // Stores the ticks that SaveData2 set just before this write.
            if (!LocalDataHandler.SaveDataItem("Timestamp", LocalDataHandler.TimeStamp.Ticks))
            {
                Debug.Log("LoadSave: Unable to save local timestamp");
                LocalDataHandler.StopSaveData();
                return false;
            }

            if (!LocalDataHandler.StopSaveData())
            {
                Debug.Log("LoadSave: Unable to close local filestream");
                return false;
            }
            Debug.Log("LoadSave: Local data saved with timestamp: " + LocalDataHandler.TimeStamp.ToString());

            return true;
        }
        /// <summary>
        /// Loads the user file, copies every tracked field from it and restores the timestamp. A
        /// field missing from the file only logs an error and does not fail the load.
        /// </summary>
        static bool LoadDataLocal()
        {
            Debug.Log("LoadSave: Start loading local data");

            // Only failure to read the file as a whole returns false.
            if (!LocalDataHandler.LoadData(Application.persistentDataPath + "/" + Social.localUser.id + ".dat"))
            {
                Debug.Log("LoadSave: Unable to load local data");
                return false;
            }

            // Each successful copy also resets that field's baseline, so the memory trace sees no
            // difference right after a load.
            for (int i = 0; i < instance.trackedFieldsArray.Count; i++)
            {
                TrackedField trackedField = instance.trackedFieldsArray[i];
                trackedField.CopyFromLocalData();
            }

            // The stored ticks are read back as a long and turned into the handler's timestamp.
            DateTime localTimeStamp = new DateTime(LocalDataHandler.GetFieldValue<long>("Timestamp"));
            LocalDataHandler.TimeStamp = localTimeStamp;

            Debug.Log("LoadSave: Local data loaded with timestamp: " + LocalDataHandler.TimeStamp.ToString());

            return true;
        }

        /// <summary>
        /// Signature of the static OnDataCreated event.
        /// </summary>
        public delegate void DataCreatedHandler();
    }
}
