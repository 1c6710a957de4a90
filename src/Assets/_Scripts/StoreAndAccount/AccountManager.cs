/*
 * Keeps one persistent object that gets the player signed in before it loads "ProgressLoadScene".
 * On desktop and in the editor it marks the player as authenticated and loads that scene at once.
 * On mobile, Start sets up Google Play Games and runs HandleSignIn. HandleSignIn shows a sign-in
 * panel, calls SignIn, and polls a flag that the Authenticate callback clears. It repeats this
 * until sign-in succeeds. A later copy of this component does not stay; it restarts the flow on
 * the kept instance and destroys itself.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using tactical.menu;
using tactical.misc.message;
using Facebook.Unity;
using SmartLocalization;

namespace tactical.storeandaccount
{
  public class AccountManager : MonoBehaviour
  {
    /// <summary>
    /// The first copy that survives Awake; any later copy hands its work to this one.
    /// </summary>
    private static AccountManager instance = null;
    /// <summary>
    /// Static so other code can read it without a reference. On mobile it becomes true only when
    /// the user is already authenticated or the Authenticate callback reports success.
    /// </summary>
    public static bool IsAuthenticated { get; private set; }
    private bool isSigningIn;
    private bool isSigningOut;
    private bool signInFailed;
    private static bool isChangingAccount;
    private bool ignoreSignInMessage;

    #region Unity callback functions
    private void Awake()
    {
      // A second AccountManager appears when a scene holding one is loaded again. The coroutine is
      // started on the kept instance, so it keeps running after this object is destroyed.
      if (instance != null && instance != this)
      {
        if (Application.isMobilePlatform == false)
        {
          IsAuthenticated = true;
          instance.IsSignedIn();
        }
        else
        {
          IsAuthenticated = false;

          if (isChangingAccount == true)
          {
            isChangingAccount = false;
            ignoreSignInMessage = true;
            instance.StartCoroutine("ChangeAccountCoroutine");
          }
          else
          {
            ignoreSignInMessage = false;
            instance.StartCoroutine("HandleSignIn");
          }
        }

        Destroy(gameObject);
        return;
      }

      // Stays across scene loads so the sign-in coroutine and the static state outlive the scenes.
      DontDestroyOnLoad(gameObject);
      instance = this;
      IsAuthenticated = false;
      isSigningIn = false;
      isSigningOut = false;
      signInFailed = false;
      isChangingAccount = false;
      ignoreSignInMessage = false;

      // Platforms that are not mobile skip sign-in entirely and go straight on to the next scene.
      if (Application.isMobilePlatform == false)
      {
        IsAuthenticated = true;
        IsSignedIn();
      }
      else
      {
        IsAuthenticated = false;
      }
    }

    private void Start()
    {
      if (Application.isMobilePlatform == false)
        return;

      // Saved games are enabled in the configuration before InitializeInstance. Activate must come
      // after it so that Social.localUser goes through Google Play Games.
      PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
        .EnableSavedGames()
        .Build();

      PlayGamesPlatform.InitializeInstance(config);

      // Activate the Google Play Games platform
      PlayGamesPlatform.Activate();

      StartCoroutine("HandleSignIn");
    }

    private void OnApplicationPause(bool isBeingPaused)
    {
    }
    #endregion

    #region Authenication functions
    /// <summary>
    /// Loads the scene that follows a successful sign-in. It is reached from Awake on desktop, from
    /// the already-authenticated check and from the end of the retry loop.
    /// </summary>
    private void IsSignedIn()
    {
      UnityEngine.SceneManagement.SceneManager.LoadScene("ProgressLoadScene");
    }

    private IEnumerator HandleSignIn()
    {
      Debug.Log("LoadSave: AccountManager: HandleSignIn");
      IsAuthenticated = false;

      // If a user is already signed in, no panel is shown and no new authentication is started.
      if (Social.localUser.authenticated == true)
      {
        Debug.Log("LoadSave: AccountManager: Already signed in as " + Social.localUser.userName);
        IsAuthenticated = true;
        IsSignedIn();
        yield break;
      }

      isSigningIn = false;

      bool isSignInRetry = false;
      // Each pass waits 0.5s, then shows the panel for 3s (the retry variant after the first
      // failure), then authenticates. The loop ends only on success, so failed sign-ins are
      // retried with no limit.
      while (IsAuthenticated == false)
      {
        yield return new WaitForSeconds(0.5f);

        if (ignoreSignInMessage == false)
        {
          if (isSignInRetry == true)
          {
            SignInPanel.ShowPanel(true, true);
            yield return new WaitForSeconds(3f);
            SignInPanel.ShowPanel(false, false);
            yield return new WaitForSeconds(0.5f);
          }
          else
          {
            SignInPanel.ShowPanel(true, false);
            yield return new WaitForSeconds(3f);
            SignInPanel.ShowPanel(false, false);
            yield return new WaitForSeconds(0.5f);
          }
        }

        // The request to skip the panel applies to one pass only; later retries show it again.
        ignoreSignInMessage = false;

        // Set before SignIn so the polling loop below waits for the asynchronous callback, which
        // clears the flag on both success and failure.
        isSigningIn = true;

        SignIn();

        while (isSigningIn == true)
          yield return new WaitForSeconds(0.25f);

        if (IsAuthenticated == false)
        {
          isSignInRetry = true;
        }
        else
        {
          IsSignedIn();
          break;
        }
      }
    }

    private void SignIn()
    {
      Debug.Log("LoadSave: AccountManager: Starting sign in");
      Social.localUser.Authenticate((bool success, string error) => 
      {
        if (success == true)
        {
          Debug.Log("LoadSave: AccountManager: Sign in successful as " + Social.localUser.userName);
          IsAuthenticated = true;
        }
        else
        {
          Debug.Log("LoadSave: AccountManager: Sign in failed");

          // Failures on Android also show an error toast built from the localized keys M323, M324
          // and applicationWillExit.
          if (Application.platform == RuntimePlatform.Android)
          {
            string titleSuccess = LanguageManager.Instance.GetTextValue("M323");
            string messageSuccess = LanguageManager.Instance.GetTextValue("M324");
            string bottomText = LanguageManager.Instance.GetTextValue("applicationWillExit");

            MessageManager.CreateErrorToast(titleSuccess, messageSuccess, bottomText, 5f, true);
          }
        }
        // Cleared after either outcome, which ends the 0.25s polling loop in HandleSignIn.
        isSigningIn = false;
      });
    }

    public static void ChangeAccount()
    {
      throw new UnityException("Not implemented");
    }
    #endregion
  }
}
