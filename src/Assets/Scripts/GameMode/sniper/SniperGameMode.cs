/*
 * Coordinates a sniper level through a static singleton. Awake publishes the instance, and the
 * static properties read and write its fields, so they work only after Awake. Start runs a
 * one-second FadeOut, locks the cursor, clears flags, resets player stats and hides the loading
 * screen. Update dispatches on the game state until the summary opens. The failed and success
 * states count down two seconds, record the outcome and call SetupGameSummary, which tallies kills
 * and fades. Then OnBlackScreen hides the scene, stops the other audio and loads the summary
 * scene.
 */
using System;
using tactical.menu;

using UnityEngine;
using UnityEngine.SceneManagement;
using tactical.misc;
using tactical.objects.vehicles.drone;


namespace tactical.gamemode.sniper
{
	public class SniperGameMode : MonoBehaviour
	{
		public static Vector3 DroneOffset
		{
			get
			{
				// Like the other static accessors, this throws a NullReferenceException if it is
				// read before any instance's Awake has run.
				return SniperGameMode.instance.droneOffsetToPlayer;
			}
		}

		public static SniperGameMode Instance
		{
			get
			{
				return SniperGameMode.instance;
			}
		}

		public static SniperGameMode.SniperGameState GameState
		{
			get
			{
				return SniperGameMode.instance.gameState;
			}
		}

		public static bool IsAlerted
		{
			get
			{
				return SniperGameMode.instance.isAlerted;
			}
			set
			{
				SniperGameMode.instance.isAlerted = value;
			}
		}

		public static bool PlayerDetected
		{
			get
			{
				return SniperGameMode.instance.playerDetected;
			}
			set
			{
				SniperGameMode.instance.playerDetected = value;
			}
		}

		public static float PlayerHealth
		{
			get
			{
				return SniperGameMode.instance.playerHealth;
			}
			set
			{
				SniperGameMode.instance.playerHealth = value;
			}
		}

		private void Awake()
		{
			SniperGameMode.instance = this;
		}

		private void Start()
		{
			FullscreenFader.FadeOut(1f);

			this.mc = FindObjectOfType<MusicController>();

			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;

			this.gameState = SniperGameMode.SniperGameState.SNIPERGAME_NORMAL;
			SniperGameMode.IsAlerted = false;
			// IsInSummary is static and keeps its value across scene loads, so Start clears it for
			// the new level.
			SniperGameMode.IsInSummary = false;
			SniperGameMode.PlayerDetected = false;
			this.timeLeftToSummaryMenu = 2f;
			this.skipSummary = UnityEngine.Object.FindObjectOfType<SkipSummary>();
			this.sceneCommon = UnityEngine.Object.FindObjectOfType<tactical.scene.SceneCommon>();
			
			// Find resolution setter
			Camera cam = Camera.main;
			// Camera.main must exist here; its SetResolution is used later by OnBlackScreen to set
			// the loading-screen resolution.
			this.resolutionSetter = cam.GetComponent<SetResolution>();
			
			// Disable loading screen when level starts
			this.loadingScreen.gameObject.SetActive(false);

			// Safeguard so that the script does not end up triggering mission complete more than once
			this.doOnce = false;
			
			// Setup game parameters
			this.SetupGameParameters();

			// Reset player stats
			SniperGamePlayer.Reset(GamePlayerStats.CurrentLevel, true);
			this.missionStart = true;
		}

		private void OnDisable()
		{
		}

		private void OnApplicationFocus(bool hasFocus)
		{
			// While the summary is open, the cursor stays free whatever the focus; otherwise it is
			// locked only while the window has focus.
			if (SniperGameMode.IsInSummary)
			{
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;

				return;
			}
			
			if (hasFocus)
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
		/// Unlike SwitchGameState, this sets the state directly, so it can move back to NORMAL.
		/// </summary>
		public void Reset()
		{
			this.gameState = SniperGameMode.SniperGameState.SNIPERGAME_NORMAL;

        }

		private void SetupGameParameters()
		{
        }

		public static bool SwitchGameState(SniperGameMode.SniperGameState newState)
		{
			// States can only move forward because enum values are compared: NORMAL (0) can go to
			// FAILED (2) or SUCCESS (3), FAILED can go to SUCCESS, and an equal state returns
			// false.
			if (newState > SniperGameMode.instance.gameState)
			{
				SniperGameMode.instance.gameState = newState;
				return true;
			}
			return false;
		}

		private void UpdateNormalState()
		{
		}

		private void UpdateAlertState()
		{
		}

		private void UpdateFailedState()
		{
			// Both end states share timeLeftToSummaryMenu, which Start sets to 2. Once it runs
			// out, they call SetupGameSummary every frame until the summary opens, and doOnce in
			// OnBlackScreen keeps the scene load from repeating.
			this.timeLeftToSummaryMenu -= Time.deltaTime;
			if (this.timeLeftToSummaryMenu <= 0f)
			{
				SniperGamePlayer.WonLevel = false;
				this.SetupGameSummary();
			}
		}

		private void UpdateSuccessState()
		{
			this.timeLeftToSummaryMenu -= Time.deltaTime;
			if (this.timeLeftToSummaryMenu <= 0f)
			{
				SniperGamePlayer.WonLevel = true;
				this.SetupGameSummary();
			}
		}

		private void SetupGameSummary()
		{
			SecretDroneController secretDroneController = FindObjectOfType<SecretDroneController>();
			if (secretDroneController != null)	secretDroneController.TurnOffDrone();

			// Kills are counted from GameHelpers' dead lists at this moment; for example, 4 dead
			// soldiers and 2 dead snipers give 6.
			SniperGamePlayer.EnemiesKilled = GameHelpers.DeadEnemySoldierList.Count + GameHelpers.DeadEnemySniperList.Count;
			SniperGamePlayer.FriendlyKilled = GameHelpers.DeadFriendlySoldierList.Count;
			string currentScene = SceneManager.GetActiveScene().name;
			// This is skipped once the summary is open, so LastSniperScene keeps the level's name.
			if (!SniperGameMode.IsInSummary)
			{
				PlayerPrefs.SetString("LastSniperScene", currentScene);
			}
			FullscreenFader.FadeIn(1f, new FullscreenFader.ImageFadeEvent(this.OnBlackScreen));
		}

		private void OnBlackScreen()
		{
			string sceneToLoad;
			// Both branches load the same summary scene. They differ in the SkipSummary flag and,
			// when a SkipSummary object exists, in asking MenuManager to reopen the panel the
			// player came from.
			if (this.skipSummary == null)
			{
				sceneToLoad = "SNIPER Summary Screen 001";
				GamePlayerStats.SkipSummary = false;
			}
			else
			{
				sceneToLoad = "SNIPER Summary Screen 001";
				GamePlayerStats.SkipSummary = true;
				if (MenuManager.cameFromMissionPanel)
					MenuManager.goDirectlyToMissionPanel = true;
				else if (MenuManager.cameFromWarEffortPanel)
					MenuManager.goDirectlyToWarEffortPanel = true;
			}
			if (!this.doOnce)
			{
				doOnce = true;
				FullscreenFader.CloseFader();
				// Deactivates every direct child of SceneCommon before the loading screen appears.
				for (int i = 0; i < this.sceneCommon.transform.childCount; i++)
				{
					this.sceneCommon.transform.GetChild(i).gameObject.SetActive(false);
				}
				this.resolutionSetter.SetInLoadingScreensResolution(1f);
				this.loadingScreen.gameObject.SetActive(true);

				// Unlock the curor and make it visible
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;

				// Stop all music except the music source in the MusicController
				AudioSource[] allAudioSources = FindObjectsOfType<AudioSource>();
				// If there is no MusicController, or it has no audio source, no audio is stopped.
				if (this.mc != null && this.mc.GetAudioSource() != null)
				{
					for (int i = 0; i < allAudioSources.Length; i++)
					{
						// Stops each source whose hash code differs from that of the
						// MusicController's source.
						if (allAudioSources[i].GetHashCode() != this.mc.GetAudioSource().GetHashCode())
						{
							allAudioSources[i].Stop();
						}
					}
				}

				// Without a SkipSummary, the summary loads on top of the level and IsInSummary
				// stops this Update; with one, it replaces the level.
				if (!this.skipSummary)
				{
					this.loadingScreen.LoadScene(sceneToLoad, LoadSceneMode.Additive);
					SniperGameMode.IsInSummary = true;
				}
				else
				{
					this.loadingScreen.LoadScene(sceneToLoad, LoadSceneMode.Single);
				}
			}
		}

		private void Update()
		{
			if (SniperGameMode.IsInSummary)
			{
				return;
			}
			switch (SniperGameMode.GameState)
			{
				case SniperGameMode.SniperGameState.SNIPERGAME_NORMAL:
					this.UpdateNormalState();
					break;
				case SniperGameMode.SniperGameState.SNIPERGAME_FAILED:
					this.UpdateFailedState();
					break;
				case SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS:
					this.UpdateSuccessState();
					break;
			}
			if (this.missionStart && tactical.misc.FullscreenFader.IsFadedOut)
			{
				this.missionStart = false;
			}
		}

		private void OnGUI()
		{
		}

		private void OnDrawGizmos()
		{
		}

		private static SniperGameMode instance = null;

		[SerializeField]
		private LoadingScreen loadingScreen;
		
		[SerializeField]
		private Vector3 droneOffsetToPlayer = new Vector3(-9.45f, 3.72f, -2.12f);

		private SniperGameMode.SniperGameState gameState;

		private bool isAlerted;

		private bool playerDetected;

		public int chapterHealthScaleIncrease = 0;

		public int levelHealthScaleIncrease = 0;

		private float playerHealth = 5f;

		private SkipSummary skipSummary;

		private tactical.scene.SceneCommon sceneCommon;

		private SetResolution resolutionSetter;

		private float timeLeftToSummaryMenu;

		private bool doOnce;

		[HideInInspector]
		public static bool IsInSummary;

		private bool missionStart = true;

		private MusicController mc;

		/// <summary>
		/// The values are ordered because SwitchGameState accepts only higher ones; 1 is not used.
		/// </summary>
		public enum SniperGameState
		{
			SNIPERGAME_NORMAL = 0,
			SNIPERGAME_FAILED = 2,
			SNIPERGAME_SUCCESS = 3,
		}
	}
}
