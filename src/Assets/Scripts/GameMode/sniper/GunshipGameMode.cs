/*
 * Drives the end of a gunship mission as a singleton. Awake publishes the instance, and Start
 * fades in, locks the cursor and resets SniperGamePlayer for the current level. Other code ends
 * the mission through the static SwitchGameState, which only moves to a higher-valued state. Two
 * seconds after failure or success, the result goes to SniperGamePlayer and the screen fades to
 * black. The scene is then hidden, other audio is stopped, and a loading screen opens either the
 * summary additively or the main menu when a SkipSummary object exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using tactical.menu;
using tactical.misc;
using tactical.sound;
using tactical.scene;

namespace tactical.gamemode.sniper
{
	public class GunshipGameMode : MonoBehaviour
	{
		/** Object states. */
		public enum GunshipGameState
		{
			/// <summary>
			/// SwitchGameState compares these numerically. NORMAL can go to FAILED or SUCCESS, and
			/// FAILED can still become SUCCESS, but SUCCESS cannot go back.
			/// </summary>
			GUNSHIPGAME_NORMAL = 0, /** Default state; player doing his thing.        */
			GUNSHIPGAME_FAILED = 2,  /** Mission failed; player died.                 */
			GUNSHIPGAME_SUCCESS = 3 /** Mission success; player completed his goals. */
		}
		
		[SerializeField] private LoadingScreen loadingScreen;

		private GunshipGameState gameState;                 /** Current state of object. */
		private float timeLeftToSummaryMenu;
		private bool missionStart = true;
		private	bool doOnce = false;

		[HideInInspector]
		public static bool IsInSummary;
		private SkipSummary skipSummary;

		/// <summary>
		/// Written elsewhere; GunshipZoomHelper reads this and TouchIsMoving to block pinch zoom.
		/// </summary>
		public static bool HoldingFireButtonDown;
		public static bool TouchIsMoving;

		/** Instance of a singleton. */
		private static GunshipGameMode instance = null;
		public static GunshipGameMode Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Reads through the static instance, so it needs an instance whose Awake has run.
		/// </summary>
		public static GunshipGameMode.GunshipGameState GameState
		{
			get { return instance.gameState; }
		}

		private SceneCommon sceneCommon;
		private SetResolution resolutionSetter;
		
		/*****************************************************
		 * MonoBehaviour inherited
		 *****************************************************/
		/*****************************************************/
		void Awake()
		{
			// The last Awake to run becomes the instance; an existing one is not checked for.
			instance = this;
           
		}

		/*****************************************************/
		// Use this for initialization
		void Start()
		{
			FullscreenFader.FadeOut(1f);
			gameState = GunshipGameState.GUNSHIPGAME_NORMAL;
			sceneCommon = FindObjectOfType<SceneCommon>();
			skipSummary = FindObjectOfType<SkipSummary>();
			// Camera.main must carry SetResolution, which OnBlackScreen uses when switching to the
			// loading screen.
			this.resolutionSetter = Camera.main.GetComponent<SetResolution>();

			timeLeftToSummaryMenu = 2f;
			IsInSummary = false;

			loadingScreen.gameObject.SetActive(false);
			doOnce = false;

            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

            SetupGameParameters();
			SniperGamePlayer.Reset(GamePlayerStats.CurrentLevel, false);

			missionStart = true;

        }

		void OnDisable()
		{
		}


		private void OnApplicationFocus (bool hasFocus) 
		{
			if (IsInSummary) {
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
				return;
			}

			if ( hasFocus )
			{
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
			}
			else
			{
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
		}

		/// <summary>
		/// The only way back to NORMAL, because SwitchGameState refuses lower values.
		/// </summary>
		public void Reset()
		{
			gameState = GunshipGameState.GUNSHIPGAME_NORMAL;
		}

		void SetupGameParameters()
		{
		}

		/*****************************************************
		 * GunshipGameMode
		 *****************************************************/
		public static bool SwitchGameState(GunshipGameState newState)
		{
			// From FAILED (2), asking for SUCCESS (3) stores it and returns true. From SUCCESS,
			// asking for FAILED returns false with no change, and so does asking for the current
			// state.
			if (newState > instance.gameState)
			{
				instance.gameState = newState;
				return true;
			}
			return false;
		}

		private void UpdateNormalState()
		{

		}

		/*****************************************************/
		private void UpdateAlertState()
		{

		}

		/*****************************************************/
		private void UpdateFailedState()
		{
			timeLeftToSummaryMenu -= Time.deltaTime;
			if (timeLeftToSummaryMenu <= 0.0f)
			{
				SniperGamePlayer.WonLevel = false;
				SetupGameSummary();
			}
		}

		/*****************************************************/
		private void UpdateSuccessState()
		{
			timeLeftToSummaryMenu -= Time.deltaTime;
			if (timeLeftToSummaryMenu <= 0.0f)
			{
				SniperGamePlayer.WonLevel = true;
				SetupGameSummary();
			}
		}

		/*****************************************************/
		private void SetupGameSummary()
		{
			PlayerPrefs.SetString("LastSniperScene", SceneManager.GetActiveScene().name);
			FullscreenFader.FadeIn(1f, OnBlackScreen);
		}


		private void OnBlackScreen()
		{
			string sceneToLoad;

			if (skipSummary == null)
			{
				sceneToLoad = "SNIPER Summary Screen 001";
			}
			else
			{
				sceneToLoad = "MainMenu";
				if (MenuManager.cameFromMissionPanel == true)
				{
					MenuManager.goDirectlyToMissionPanel = true;
				}
				else if (MenuManager.cameFromWarEffortPanel == true)
				{
					MenuManager.goDirectlyToWarEffortPanel = true;
				}
			}
	

			// doOnce, cleared in Start, makes the teardown and scene load below run at most once
			// even if this callback fires again.
			if (doOnce == false)
			{
				doOnce = true;
				FullscreenFader.CloseFader();

				// Hides every direct child of the SceneCommon object before the loading screen
				// appears.
				for (int i = 0; i < sceneCommon.transform.childCount; i++)
				{
					sceneCommon.transform.GetChild(i).gameObject.SetActive(false);
				}
				resolutionSetter.SetInLoadingScreensResolution(1f);
 				
				loadingScreen.gameObject.SetActive(true);

                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;

				MusicController mc = FindObjectOfType<MusicController>();
				AudioSource[] sources = FindObjectsOfType<AudioSource>();

				for (int i = 0; i < sources.Length; i++)
				{
					// Sources are matched by hash code so that only the music controller's source
					// keeps playing.
					if (sources[i].GetHashCode() != mc.GetAudioSource().GetHashCode())
					{
						sources[i].Stop();
					}
				}

				// The additive summary keeps this scene loaded underneath, and IsInSummary then
				// stops Update. The single-mode main menu load replaces the scene, and the
				// MenuManager flags set above choose which panel it opens.
				if (skipSummary == null) 
				{
					loadingScreen.LoadScene (sceneToLoad, LoadSceneMode.Additive);
					IsInSummary = true;
				} 
				else 
				{
					loadingScreen.LoadScene (sceneToLoad, LoadSceneMode.Single);
				}
			}
		}

		/*****************************************************/
		// Update is called once per frame
		void Update()
		{
			if (IsInSummary)
			{
				return;
			}

			if (missionStart && FullscreenFader.IsFadedOut)
			{
				missionStart = false;
			}
			
			switch (GameState)
			{
				case GunshipGameState.GUNSHIPGAME_NORMAL:
					UpdateNormalState();
					break;
				case GunshipGameState.GUNSHIPGAME_FAILED:
					UpdateFailedState();
					break;
				case GunshipGameState.GUNSHIPGAME_SUCCESS:
					UpdateSuccessState();
					break;
			}
		}

		/*****************************************************/
		void OnGUI()
		{

		}
	}
}
