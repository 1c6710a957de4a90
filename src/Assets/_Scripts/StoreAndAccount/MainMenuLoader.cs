using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using tactical.menu;

namespace tactical.storeandaccount
{
  public class MainMenuLoader : MonoBehaviour
  {
    [SerializeField]
    private Transform loadScreenTransform;
    [SerializeField]
    private Slider progressSlider;
    private bool loadInProgress;

    #region Unity callback functions
    void Awake()
    {
      // Init the load screen and the slider
      // Load in progress is set to false
      progressSlider.value = 0;
      loadScreenTransform.gameObject.SetActive(false);
      loadInProgress = false;
    }

    void Update()
    {
      // Set true before starting, so the coroutine starts only once. It is cleared only after the
      // scene load completes.
      if (loadInProgress == false)
      {
        loadInProgress = true;
        // If there is a PlayerPrefs object with the key InitialSyncDone
        // The player is supposed to go directly to the main menu.
        if (PlayerPrefs.HasKey("InitialSyncDone") == true)
        {
          MenuManager.goDirectlyToMainMenu = true;
        }

        PlayerPrefs.SetInt("InitialSyncDone", 79952);

        StartCoroutine("LoadMainMenu");
      }
    }
    #endregion

    IEnumerator LoadMainMenu()
    {
      // Turns on the load screen
      loadScreenTransform.gameObject.SetActive(true);

      // The short wait lets the load screen appear before loading begins.
      yield return new WaitForSeconds(0.25f);

      MenuManager.Reset();

      // Starts to load the menu scene when the load screen is shown
      AsyncOperation async = SceneManager.LoadSceneAsync("IntroSplash");
      while (!async.isDone)
      {
        // Updates the slider
        // The asyncOperation.progress is a value between 0 and 0.9
        progressSlider.value = async.progress / 0.9f;
        yield return null;
      }

      // And when the scene has been loaded loadInProgress is set to false
      loadInProgress = false;
    }
  }
}
