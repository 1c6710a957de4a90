/*
 * Shows scene-loading progress. LoadScene starts a coroutine that waits a quarter second and loads
 * the named scene asynchronously. While loading, it drives a child slider from the load progress,
 * then makes that scene active and hides itself.
 */
using System.Collections;

using tactical.misc;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace tactical.menu
{
    public class LoadingScreen : MonoBehaviour
    {
        private Slider slider;

        private AsyncOperation async = null; // When assigned, load is in progress

        private FullscreenFader thisScenesFader;

        private void Start()
        {
            thisScenesFader = FindObjectOfType<FullscreenFader>();
        }

        private void Update()
        {
            // Fetched again every frame, so LoadWait writes to whichever child Slider exists at
            // that moment.
            slider = GetComponentInChildren<Slider>();
        }

        public void LoadScene(string sceneName, LoadSceneMode sceneMode)
        {
            StartCoroutine(LoadWait(sceneName, sceneMode));
        }

        IEnumerator LoadWait(string scene, LoadSceneMode sceneMode)
        {
            yield return new WaitForSeconds(0.25f);

            // Begin to load the Scene you specify
            async = SceneManager.LoadSceneAsync(scene, sceneMode);

            // Wait until the asynchronous scene fully loads
            while (!async.isDone)
            {
                // Load progress stops at 0.9 before activation, so dividing rescales it to fill
                // the bar: for example, 0.45 shows as 0.5 and 0.9 shows as 1.
                slider.value = async.progress / 0.9f;
                yield return null;
            }

            // Uses the name passed to LoadSceneAsync; in Additive mode this makes the new scene
            // active instead of the one already open.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));

            // Deactivating
            gameObject.SetActive(false);
        }
    }
}
