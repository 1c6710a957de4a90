/*
 * Keeps one persistent object that starts the Facebook SDK once, when it is first created. On each
 * later resume it logs an app activation. A flag keeps a second FB.Init from starting while the
 * first is still waiting for its callback.
 */
using UnityEngine;
using Facebook.Unity;

namespace tactical.storeandaccount
{
  public class FacebookInit : MonoBehaviour
  {
    private static FacebookInit instance = null;
    /// <summary>
    /// True from FB.Init until InitCallback runs, whether the init succeeds or fails.
    /// </summary>
    private bool isBeingInitialized;
    [SerializeField]
    private bool printLog = false;

    private void LogString(string s)
    {
      if (printLog == false)
        return;

      Debug.Log("Facebook SDK: " + s);
    }

    #region Unity callback functions
    private void Awake()
    {
      if(instance != null)
      {
        Destroy(gameObject);
        return;
      }

      instance = this;
      DontDestroyOnLoad(gameObject);
      Initialize();
    }
    
    /// <summary>
    /// Calls Initialize again on each resume. Once the SDK is ready, that only activates the app.
    /// </summary>
    private void OnApplicationPause(bool pauseState)
    {
      if(pauseState == false)
      {
        Initialize();
      }
    }
    #endregion

    private void Initialize()
    {
      if(FB.IsInitialized == false && isBeingInitialized == false)
      {
        LogString("Start initialization");
        isBeingInitialized = true;
        FB.Init(InitCallback, OnHideUnity, null);
      }
      else if(isBeingInitialized == true)
      {
        LogString("Initialization already in progress");
      }
      else
      {
        LogString("Already initialized, activate app");
        FB.ActivateApp();
      }
    }

    private void InitCallback()
    {
      isBeingInitialized = false;

      if(FB.IsInitialized == true)
      {
        LogString("Initialization done, activate app");
        FB.ActivateApp();
      }
      else
      {
        LogString("Failed to initialize Facebook SDK");
      }
    }
    
    /// <summary>
    /// Called by the SDK when it hides or shows the game. Setting timeScale to 0 stops scaled game
    /// time while the game is hidden, and 1 restores it.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
      LogString("Hide (" + isGameShown + ")");

      // Pause the game - we will need to hide
      if (isGameShown == false)
      {
        Time.timeScale = 0;
      }
      else
      {
        Time.timeScale = 1;
      }
    }
  }
}
