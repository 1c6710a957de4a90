/*
 * Runs a predator-missile round as a small state machine. Update dispatches on GameState. While
 * PLAYING, it adds up game time, casts a ray down from the vehicle every heightCheckInterval
 * seconds, and marks the player vulnerable when the ground is more than maximumHeight below.
 * Staying vulnerable for shootdownTimerMax seconds kills the vehicle and fails the round. A
 * crashed vehicle fails, and an exploded one succeeds only if enough enemies were killed. In
 * FAILED or SUCCEDED, once WaitForCameraState is cleared, a two-second delay runs before the scene
 * name is stored, the screen fades and the summary scene loads.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;


namespace tactical.gamemode.predator
{
	public class PredatorGameMode : MonoBehaviour
	{
		public PredatorGameMode.PredatorGameState GameState { get; set; }

		public bool IsMissileVulnerable
		{
			get
			{
				return this.playerVulnerable;
			}
		}

		public bool WaitForCameraState
		{
			get
			{
				return this.waitForCameraState;
			}
			set
			{
				this.waitForCameraState = value;
			}
		}

		private void Awake()
		{
			this.vehicle = (UnityEngine.Object.FindObjectOfType(typeof(tactical.objects.vehicles.Predator)) as tactical.objects.vehicles.Predator);
			if (this.vehicle == null)
			{
				Debug.Log("Cannot find Predator in scene");
			}

			this.cameraController = (UnityEngine.Object.FindObjectOfType(typeof(tactical.camera.CameraController)) as tactical.camera.CameraController);
			if (this.cameraController == null)
			{
				Debug.Log("Cannot find CameraController in scene");
			}

			this.antiAirCannon = UnityEngine.Object.Instantiate(this.antiAirCannonPrefab);
			// The cannon exists from the start but stays inactive until the player first becomes
			// vulnerable.
			this.antiAirCannon.SetActiveRecursively(false);
		}

		private void Start()
		{
			this.heightCheckTimer = 0f;
			this.shootDownTimer = 0f;
			this.playerVulnerable = false;
			this.lastPlayerVulnerable = false;
			this.GameState = PredatorGameMode.PredatorGameState.PLAYING;
			// Start sets this to true, so the end states wait until WaitForCameraState is cleared
			// from outside before counting down.
			this.waitForCameraState = true;
			timeLeftToSummaryMenu = 2.0f;
			PredatorGamePlayer.Reset();

			tactical.misc.FullscreenFader.FadeOut(0.5f, OnGameFadeIn);
		}

		private void OnGameFadeIn()
		{
		}

		private void Update()
		{
			switch (this.GameState)
			{
				case PredatorGameMode.PredatorGameState.WARMUP:
					break;
				case PredatorGameMode.PredatorGameState.PLAYING:
					this.UpdatePlaying();
					break;
				case PredatorGameMode.PredatorGameState.FAILED:
					this.UpdateFailed();
					break;
				case PredatorGameMode.PredatorGameState.SUCCEDED:
					this.UpdateSuccess();
					break;
				case PredatorGameMode.PredatorGameState.RESTART:
					break;
			}
		}

		private void UpdateSuccess()
		{
			if (!this.waitForCameraState)
			{
				this.timeLeftToSummaryMenu -= Time.deltaTime;
				if (this.timeLeftToSummaryMenu <= 0.0f)
				{
					PredatorGamePlayer.Succeeded = true;
					this.SetupGameSummary();
				}
			}
		}

		private void UpdateFailed()
		{
			if (!this.waitForCameraState)
			{
				this.timeLeftToSummaryMenu -= Time.deltaTime;
				if (this.timeLeftToSummaryMenu <= 0.0f)
				{
					PredatorGamePlayer.Succeeded = false;
					this.SetupGameSummary();
				}
			}
		}

		private void UpdatePlaying()
		{
			PredatorGamePlayer.GameTime += (double)Time.deltaTime;
			this.heightCheckTimer += Time.deltaTime;
			if (this.heightCheckTimer >= this.heightCheckInterval)
			{
				// Subtracting the interval keeps the leftover time, so checks stay on the interval
				// grid; for example, 0.53 with an interval of 0.5 leaves 0.03.
				this.heightCheckTimer -= this.heightCheckInterval;
				this.CheckHeight();
			}

			if (this.IsMissileVulnerable)
			{
				// Comparing with last frame's flag finds the frame where vulnerability begins;
				// only then is the timer reset and the cannon moved to ground level under the
				// vehicle.
				if (!this.lastPlayerVulnerable)
				{
					this.shootDownTimer = 0f;
				}
				if (!this.lastPlayerVulnerable && this.vehicle != null && this.antiAirCannon != null)
				{
					Vector3 position = this.vehicle.transform.position;
					position.y = 0f;
					this.antiAirCannon.transform.position = position;
					this.antiAirCannon.SetActiveRecursively(true);
				}
				this.shootDownTimer += Time.deltaTime;
				if (this.shootDownTimer >= this.shootdownTimerMax)
				{
					Debug.Log("Missile is shot down");
					if (this.vehicle)
					{
						this.vehicle.Kill();
					}
					this.GameState = PredatorGameMode.PredatorGameState.FAILED;
				}
			}
			else if (this.lastPlayerVulnerable && this.antiAirCannon != null)
			{
				// The cannon is hidden on the frame vulnerability ends; the shoot-down timer keeps
				// its value until vulnerability begins again.
				this.antiAirCannon.SetActiveRecursively(false);
			}

			if (this.vehicle)
			{
				if (this.vehicle.CurrentState == tactical.objects.vehicles.Predator.PredatorState.Chrashed)
				{
					this.GameState = PredatorGameMode.PredatorGameState.FAILED;
				}
				else if (this.vehicle.CurrentState == tactical.objects.vehicles.Predator.PredatorState.Exploded)
				{
					// Success needs the kill target met: 3 kills against an EnemiesToKill of 3
					// succeeds, and while EnemiesToKill is still the 0 that Reset leaves, any
					// explosion counts.
					if (PredatorGamePlayer.EnemiesKilled >= PredatorGamePlayer.EnemiesToKill)
					{
						this.GameState = PredatorGameMode.PredatorGameState.SUCCEDED;
					}
					else
					{
						this.GameState = PredatorGameMode.PredatorGameState.FAILED;
					}
				}
			}
			// The flag is stored after all checks so the next frame can detect when vulnerability
			// starts or ends.
			this.lastPlayerVulnerable = this.playerVulnerable;
		}

		private void SetupGameSummary()
		{
			// The scene name is saved under LastMissileScene, and the summary scene loads only
			// when the fade-in completes.
			PlayerPrefs.SetString("LastMissileScene", SceneManager.GetActiveScene().name);
			tactical.misc.FullscreenFader.FadeIn(1f, OnBlackScreen);
		}

		private void OnBlackScreen()
		{
			SceneManager.LoadScene("MISSILE Summary Screen 001");
		}

		private void CheckHeight()
		{
			if (this.vehicle == null)
			{
				return;
			}

			RaycastHit raycastHit = default(RaycastHit);
			// Casts straight down against heightCheckLayerMask with no length limit; if nothing is
			// hit, the previous vulnerability stands.
			if (Physics.Raycast(this.vehicle.transform.position, -Vector3.up, out raycastHit, float.MaxValue, (int)this.heightCheckLayerMask))
			{
				Debug.Log("Predator is " + raycastHit.distance + " units above ground object");
				// For example, 120 units above ground with a maximumHeight of 100 makes the player
				// vulnerable, while exactly 100 does not.
				if (raycastHit.distance > this.maximumHeight)
				{
					this.playerVulnerable = true;
				}
				else
				{
					this.playerVulnerable = false;
				}
			}
		}

		[SerializeField]
		private tactical.objects.vehicles.Predator vehicle;

		[SerializeField]
		private tactical.camera.CameraController cameraController;

		[SerializeField]
		private float maximumHeight = 100f;

		[SerializeField]
		private float heightCheckInterval = 0.5f;

		[SerializeField]
		private LayerMask heightCheckLayerMask = 0;

		[SerializeField]
		private GameObject antiAirCannonPrefab;
		private GameObject antiAirCannon;

		[SerializeField]
		private float shootdownTimerMax = 10f;

		[SerializeField]
		private float heightCheckTimer;

		[SerializeField]
		private float shootDownTimer;

		[SerializeField]
		private int killsForSuccess;

		private bool playerVulnerable;

		private bool lastPlayerVulnerable;

		private bool waitForCameraState = true;

		private float timeLeftToSummaryMenu;

		public enum PredatorGameState
		{
			WARMUP,
			PLAYING,
			FAILED,
			SUCCEDED,
			RESTART
		}
	}
}
