using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using System;
using tactical.characters.sniper;
using Random = UnityEngine.Random;

namespace tactical.debug.scenecommands {
    /// <summary>
    /// Base class for commands for scenes
    /// </summary>
    [Serializable]
    public abstract class BaseSceneCommand : MonoBehaviour {
        /// <summary>
        /// Run scene command. This will be implemented by inheriting classes
        /// </summary>
        /// <param name="sceneName">The name of the current (just opened) scene</param>
        /// <returns>Return a string result - No result = null</returns>
        internal abstract string RunCommand(string sceneName);
    }
    


    /// <summary>
    /// Scene command that reports how many sniper soldiers a scene contains
    /// </summary>
    public class EvaluateReferencesCommand : BaseSceneCommand {
        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only
        /// objects in the open scene.
        /// </summary>
        internal override string RunCommand(string sceneName) {
            //Just check the snipers - they've had a problem with this in the past
            SniperSoldierController[] snipers = Resources.FindObjectsOfTypeAll<SniperSoldierController>();
            if(snipers != null && snipers.Length > 0) {
                return "Scene (" + sceneName + ") contains + " + snipers.Length + " snipers";
            }
            // Null means there is nothing to report, so the result is not collected.
            return null;
        }
    }


    /// <summary>
	/// Gameobject to loop scenes and run some commands. This is very specialized - It is a debug
 	/// command, so I dont care if It become a hack. Might work for you
 	/// Remember to make the gameobject running this DontDestroyOnLoad (see Awake)
 	/// </summary>
	public class RunCommandOnScenes : MonoBehaviour {
        /// <summary>
        /// Loads each build-settings scene in the range in turn and runs every command on it.
        /// </summary>
        [SerializeField]
        private BaseSceneCommand[] commandArray;

        /// <summary>
        /// Both ends are inclusive. With the defaults 5..9, five scenes load. If start is greater
        /// than end, only the empty result header is logged.
        /// </summary>
        [Tooltip("Id in build-setting for where to start test (inclusive)")]
        [SerializeField]
        int buildSettingsStartIndex = 5;

        [Tooltip("Id in build-setting for where to stop test (inclusive)")]
        [SerializeField]
        int buildSettingsEndIndex = 9;

        string loadedSceneName = string.Empty;
        bool sceneWasLoaded;
        List<string> resultList = new List<string>();

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        void Awake() {
			DontDestroyOnLoad(gameObject);//this gameobject needs to be persistent between the scene changes, because we need it to keep iterating and collecting info.
        }

		// Subscribe to SceneManager.sceneLoaded when enabled
		void OnEnable() {
			// Subscribed before Start launches the coroutine, so the first load is caught.
			SceneManager.sceneLoaded += OnLevelJustLoaded;
		}


		// Start
		void Start () {
			// Started by name, so StopCoroutine("SceneLoadCoroutine") can stop it.
			StartCoroutine("SceneLoadCoroutine");
		}


		void OnLevelJustLoaded(Scene scene, LoadSceneMode mode)
		{
			// The callback only records the scene. The coroutine polls the flag.
			loadedSceneName = scene.name;
			sceneWasLoaded = true;
		}


		IEnumerator SceneLoadCoroutine()
		{
			for(int i=buildSettingsStartIndex; i<=buildSettingsEndIndex; i++) {
                // Reset before each load so the wait below waits for this scene's callback and not
                // the previous one.
                loadedSceneName = "Not set";
                sceneWasLoaded = false;
                // LoadScene replaces the open scenes. This object survives through
                // DontDestroyOnLoad, and the loop checks for the load every 0.5 s.
                SceneManager.LoadScene(i);
                while (!sceneWasLoaded)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                //The scene has finished loading, carry on:
                Debug.Log("SceneCommand: Scene loaded: " + loadedSceneName + " (id=" + i + ")");
                Debug.Log("SceneCommand:   - Start running commands");
                // Null entries are skipped. A command that throws is logged, and the remaining
                // commands still run.
                for (int j = 0; j < commandArray.Length; j++) {
                    if(commandArray[j] != null) {
                        string result = null;
                        try {
                            result = commandArray[j].RunCommand(loadedSceneName);
                            if(result != null) {
                                resultList.Add(result);
                            }
                        } catch {
                            Debug.LogError("SceneCommand:   - Command (" + commandArray[j] + ") failed");
                        }
                    }
                }
                Debug.Log("SceneCommand:   - Done running commands");
            }
            // Results are printed only after the last scene in the range.
            Debug.Log("- RESULT -");
            for (int j = 0; j < resultList.Count; j++) {
                Debug.Log(resultList[j]);
            }
		}
	}	
}
