/*
 * Runs one missile mission as a per-frame state machine. Awake finds the scene's missile, camera
 * controller and targets and spawns a hidden anti-air cannon; Start resets the shared
 * MissileGamePlayer record and enters the playing state; Update then dispatches to a handler for
 * the current state. While playing, an altitude above a threshold makes the missile vulnerable,
 * shows the cannon beneath it and runs a shoot-down timer, and a crash or explosion ends the
 * mission, with success decided by how many targets are dead. After an end state, once
 * WaitForCameraState is cleared and two seconds pass, the result goes to MissileGamePlayer and a
 * fade leads to the summary scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityStandardAssets.CrossPlatformInput;

using tactical.menu;
using tactical.misc;
using tactical.camera;
using tactical.objects;
using tactical.objects.vehicles.missile;
using tactical.hud.missile;

namespace tactical.gamemode.missile 
{
	public class MissileGameMode : MonoBehaviour 
	{
		/*****************************************************
		 * Private members
		 *****************************************************/
		/*****************************************************/
		public enum MissileGameState
		{
			/// <summary>
			/// Only PLAYING, FAILED and SUCCEDED have handlers in Update; WARMUP and RESTART do
			/// nothing there, and Start goes straight to PLAYING.
			/// </summary>
			MISSILEGAME_WARMUP, 	/** Time before game starts.               */
			MISSILEGAME_PLAYING,	/** Game in play mode.                     */
			MISSILEGAME_FAILED,		/** Mission failed; Player died!           */
			MISSILEGAME_SUCCEDED,	/** Mission completed; Player won!         */
			MISSILEGAME_RESTART,	/** Game to restarting                     */
		}

		/// <summary>
		/// UpdatePlaying sets this on crash, explosion or shoot-down; the setter is public, and
		/// Update follows whatever value it holds on the next frame.
		/// </summary>
		public MissileGameState GameState
		{
			get;
			set;
		}
			
		/// <summary>
		/// Seconds between an end state, with the camera wait cleared, and the start of the summary
		/// transition; Start sets it to 2.
		/// </summary>
		private float timeLeftToSummaryMenu;


		/*****************************************************
		 * Inspector
		 *****************************************************/
		[SerializeField] private Missile missile;
		/// <summary>
		/// Dead targets needed for success; Start caps it at the number of targets found, so 5 with
		/// only 3 targets in the scene requires 3.
		/// </summary>
		[SerializeField] private int killsForGameSuccess;

		/// <summary>
		/// Instantiated once in Awake; the instance stays inactive until the missile is vulnerable.
		/// </summary>
		[SerializeField] private GameObject antiAirCannonPrefab;
		/// <summary>
		/// Every MissileTarget present at Awake; they are counted when the missile explodes to
		/// decide success.
		/// </summary>
		private MissileTarget[] missileTargets;

		private CameraController cameraController;

		/// <summary>
		/// Only the debug overlay uses these two, reading and writing their centre offset and
		/// full-tilt angle.
		/// </summary>
		[SerializeField] private TiltInput rollTiltInput;
		[SerializeField] private TiltInput pitchTiltInput;

		private GameObject antiAirCannon;

		/// <summary>
		/// Altitude strictly above this makes the missile vulnerable; at exactly 100 it is not.
		/// </summary>
		[SerializeField] private float heightThresholdShotDown = 100.0f;
		/// <summary>
		/// Seconds of uninterrupted vulnerability before the missile is killed and the mission
		/// fails; a single frame at or below the threshold resets the count.
		/// </summary>
		[SerializeField] private float timeUntilShotDown = 10.0f;
		private float shootDownTimer = 0.0f;

		/// <summary>
		/// Written by CheckHeight inside UpdatePlaying after the vulnerability branch has run, so
		/// that branch always acts on the previous frame's altitude result.
		/// </summary>
		private bool missileVulnerable = false;

		/// <summary>
		/// Copy of missileVulnerable taken at the end of each playing frame; UpdatePlaying uses it
		/// to decide when to show and hide the cannon.
		/// </summary>
		private bool lastMissileVulnerable = false;
		public bool IsMissileVulnerable
		{
			get{
				return missileVulnerable;
			}
		}

		/// <summary>
		/// When set, Update hides and locks the cursor again on every frame.
		/// </summary>
		[SerializeField] private bool DEBUG_LockAndHideMouseCursor = true;

		/*****************************************************/
		void Awake()
		{
			// The inspector value is replaced by the scene search; a missing missile is only
			// logged, and UpdatePlaying and CheckHeight test for null before using it.
			this.missile = FindObjectOfType<Missile>();

			if (this.missile == null)
			{
				Debug.Log("Cannot find Missile in scene");
			}

			cameraController = FindObjectOfType<CameraController>();

			if (cameraController == null)
			{
				Debug.Log ("Cannot find CameraController in scene");
			}

			// FindObjectsOfType returns an empty array when nothing matches, so the Length checks
			// here and in Start need no null test.
			missileTargets = FindObjectsOfType<MissileTarget>();

			if (missileTargets.Length <= 0)
			{
				Debug.Log ("Cannot find MissileTargets in scene");
			}


			// Deactivated at once so the cannon stays hidden until the missile becomes vulnerable.
			antiAirCannon = Instantiate(antiAirCannonPrefab);
			antiAirCannon.SetActiveRecursively(false);
		}

		/*****************************************************/
		void Start()
		{
			// The shoot-down timer and both vulnerability flags start cleared, so the first
			// playing frame takes the not-vulnerable branch.
			this.shootDownTimer = 0.0f;
			this.missileVulnerable = false;
			this.lastMissileVulnerable = false;


			this.GameState = MissileGameState.MISSILEGAME_PLAYING;
			// End states do nothing until another component sets WaitForCameraState to false.
			this.waitForCameraState = true;

			this.timeLeftToSummaryMenu = 2.0f;

			// MissileGamePlayer is a static record shared with other scenes; it is reset before
			// the per-mission values are filled in. With no targets, Enemies and EnemiesToKill
			// keep whatever Reset leaves.
			MissileGamePlayer.Reset();


			/* Set up player info. */
			if (missileTargets.Length > 0)
			{
				MissileGamePlayer.Enemies = missileTargets.Length;
				MissileGamePlayer.EnemiesToKill = Mathf.Min(this.killsForGameSuccess, missileTargets.Length);
			}

			// Fades in from black over half a second; the callback has an empty body.
			FullscreenFader.FadeOut(0.5f, OnGameFadeIn);
		}

		private void OnGameFadeIn()
		{
		}

		/*****************************************************/
		void Update()
		{
			if (this.DEBUG_LockAndHideMouseCursor)
			{
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
			}

		    // WARMUP and RESTART fall through with no work, so a game left in either state stands
		    // still.
		    switch (GameState)
			{
				case MissileGameState.MISSILEGAME_WARMUP:

					break;
				case MissileGameState.MISSILEGAME_PLAYING:
					UpdatePlaying();
					break;
				case MissileGameState.MISSILEGAME_FAILED:
					UpdateFailed();
					break;
				case MissileGameState.MISSILEGAME_SUCCEDED:
					UpdateSuccess();
					break;
				case MissileGameState.MISSILEGAME_RESTART:

					break;
			}
		}

	
		/// <summary>
		/// Set to true in Start and read only by the two end-state handlers, which hold their
		/// countdown until outside code clears it through the property.
		/// </summary>
		private bool waitForCameraState = true;
		public bool WaitForCameraState {
			get {
				return this.waitForCameraState;
			}
			set {
				this.waitForCameraState = value;
			}
		}

		
		/// <summary>
		/// Same as UpdateFailed except for the Succeeded value stored. At 60 fps the 2 s countdown
		/// takes about 120 frames after the camera wait clears.
		/// </summary>
		private void UpdateSuccess()
		{
			if (this.waitForCameraState == false)
			{
				this.timeLeftToSummaryMenu -= Time.deltaTime;
				if (this.timeLeftToSummaryMenu <= 0.0f)
				{
					MissileGamePlayer.Succeeded = true;
					this.SetupGameSummary();
				}
			}
		}

		
		private void UpdateFailed()
		{
			if (this.waitForCameraState == false)
			{
				this.timeLeftToSummaryMenu -= Time.deltaTime;
				if (this.timeLeftToSummaryMenu <= 0.0f)
				{
					MissileGamePlayer.Succeeded = false;
					this.SetupGameSummary();
				}
			}
		}

		/*****************************************************/
		void UpdatePlaying()
		{

			// Counts only in PLAYING, so the recorded game time stops once any end state is
			// reached.
			MissileGamePlayer.GameTime += Time.deltaTime;

			if (this.IsMissileVulnerable)
			{

				// Since lastMissileVulnerable copies the flag at the end of each frame, the cannon
				// appears from the second vulnerable frame. After that it is moved to ground level
				// (y = 0) beneath the missile on every frame.
				if (lastMissileVulnerable && missile != null && antiAirCannon != null)
				{
					Vector3 position = this.missile.transform.position;
					position.y = 0.0f;
					antiAirCannon.transform.position = position;
					antiAirCannon.SetActiveRecursively(true);
				}

				this.shootDownTimer += Time.deltaTime;

				// At 60 fps with the default 10 s, this takes about 600 consecutive vulnerable
				// frames. The crash and explosion checks below can still replace this failure in
				// the same frame.
				if (this.shootDownTimer >= this.timeUntilShotDown)
				{
					Debug.Log("Missile is shot down");

					if (missile)
						this.missile.Kill();

					GameState = MissileGameState.MISSILEGAME_FAILED;
				}
			}
			else
			{
				// Dropping to or below the threshold discards all accumulated time; there is no
				// partial credit.
				this.shootDownTimer = 0.0f;

				// The cannon is hidden once the missile has spent a full frame below the
				// threshold.
				if (!lastMissileVulnerable && antiAirCannon != null)
				{
					antiAirCannon.SetActiveRecursively(false);
				}
			}


			if (missile) {
				// Updates vulnerability after the branch above, so the new result takes effect
				// next frame.
				this.CheckHeight();

				// Crash is checked before explosion, and either result overwrites a shoot-down
				// failure set earlier in this frame.
				if (this.missile.CurrentState == Missile.MissileState.Chrashed) {
					GameState = MissileGameState.MISSILEGAME_FAILED;
				} else if (this.missile.CurrentState == Missile.MissileState.Exploded) {
					
					// Counts the targets dead when the explosion state is first seen in PLAYING.
					// For example, with EnemiesToKill 3 and 2 dead, the mission fails; the count
					// is not repeated after the state changes.
					int deadTargetsCount = 0;
					foreach (MissileTarget target in this.missileTargets) {
						if (target.IsDead) {
							deadTargetsCount++;
						}
					}
					
					MissileGamePlayer.EnemiesKilled = deadTargetsCount;
					
					if (deadTargetsCount >= MissileGamePlayer.EnemiesToKill) {
						GameState = MissileGameState.MISSILEGAME_SUCCEDED;
					} else {
						GameState = MissileGameState.MISSILEGAME_FAILED;
					}
				}
			}


			// Saves this frame's vulnerability for the cannon logic on the next frame.
			this.lastMissileVulnerable = this.missileVulnerable;

		}

		/*****************************************************/
		private void SetupGameSummary()
		{
			// Frees the cursor for the menu and stores this scene's name before a one-second fade
			// to black; the scene switch happens in OnBlackScreen when the fade completes.
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;

			PlayerPrefs.SetString("LastMissileScene", SceneManager.GetActiveScene().name);
			FullscreenFader.FadeIn(1.0f, OnBlackScreen);
		}

		private void OnBlackScreen()
		{
			// Loads by name in the default single mode, replacing the mission scene.
			SceneManager.LoadScene("MISSILE Summary Screen 001");
		}

		/*****************************************************/
		private void CheckHeight()
		{
			// Without a missile, missileVulnerable keeps its last value.
			if (this.missile == null)
			{
				return;
			}

			if (this.missile.CurrentAltitude > this.heightThresholdShotDown)
			{
				this.missileVulnerable = true;
			}
			else
			{
				this.missileVulnerable = false;
			}
		}


		/*****************************************************
		 * DEBUG CODE
		 *****************************************************/
		/*****************************************************/
		[SerializeField] private bool debug;
		bool showDebugControls = false;
		private float inputDeltaValue = 0.1f;
		private float missileDeltaValue = 0.1f;

		float buttonHeight = 80.0f;
		float buttonWidth = 160.0f;

		// debug
		GUIStyle guiStyle = new GUIStyle();
		/// <summary>
		/// Runs only when debug is set. It copies missile and tilt tuning into locals, lets buttons
		/// change those locals by the slider step, and then writes every value back at the end of
		/// each call, changed or not. For example, speed multiplier 1.0 with step 0.1 becomes 1.1
		/// after one ++ press. The missile and both tilt inputs must be assigned while debug is on.
		/// </summary>
		protected void OnGUI()
		{
			if (!debug)
				return;

			float yawSpeed = this.missile.YawSpeed;
			float pitchSpeed = this.missile.PitchSpeed;
			float rollSpeed = this.missile.RollSpeed;

			float yawAngularDampening = this.missile.YawAngularDampening;
			float pitchAngularDampening = this.missile.PitchAngularDampening;
			float rollAngularDampening = this.missile.RollAngularDampening;

			float speedMulti = this.missile.SpeedMultiplier;
			bool immortal = this.missile.Immortal;
			bool movementDisabled = this.missile.MovementDisabled;

			float centreAngleOffsetRoll = rollTiltInput.centreAngleOffset;
			float fullTiltAngleRoll = rollTiltInput.fullTiltAngle;

			float centreAngleOffsetPitch = pitchTiltInput.centreAngleOffset;
			float fullTiltAnglePitch = pitchTiltInput.fullTiltAngle;

			// Debug text
			GUILayout.BeginHorizontal();

			guiStyle.fontSize = 24;
			guiStyle.normal.textColor = Color.white;
			// Rough FPS from the last frame only: a delta of 0.02 s shows 50.
			GUILayout.Label("FPS: " + Mathf.Round(1.0f / Time.deltaTime), guiStyle);

			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Show/hide debug controls", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
			{
				// Hiding the panels skips only the buttons; the write-back below still runs.
				this.showDebugControls = !this.showDebugControls;
			}

			GUILayout.EndHorizontal();

			if (showDebugControls) {
				GUILayout.BeginHorizontal();


				guiStyle.fontSize = 18;
				guiStyle.normal.textColor = Color.white;

				GUILayout.BeginVertical();

				GUILayout.Label("Missile settings", guiStyle);

				GUILayout.Label("Button delta value (" + missileDeltaValue + ")", guiStyle);
				// Step for missile buttons, from 0 to 1; at 0 the ++ and -- buttons change
				// nothing.
				this.missileDeltaValue = GUILayout.HorizontalSlider(this.missileDeltaValue, 0.0f, 1.0f, new GUILayoutOption[] { GUILayout.Height(40), GUILayout.Width(160) });


				GUILayout.BeginHorizontal();
				{
					if (GUILayout.Button((immortal) ? "Immortal" : "Mortal", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						immortal = !immortal;
					}

					if (GUILayout.Button("Movement " + ((movementDisabled) ? "disabled" : "enabled"), GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						movementDisabled = !movementDisabled;
					}

					if (GUILayout.Button("Speed multiplier++ (" + speedMulti + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						speedMulti += this.missileDeltaValue;
					}
					if (GUILayout.Button("Speed multiplier-- (" + speedMulti + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						speedMulti -= this.missileDeltaValue;
					}
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				{
					if (GUILayout.Button("Yaw speed ++ (" + yawSpeed + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						yawSpeed += this.missileDeltaValue;
					}
					if (GUILayout.Button("Yaw speed -- (" + yawSpeed + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						yawSpeed -= this.missileDeltaValue;
					}

					if (GUILayout.Button("Yaw damp ++ (" + yawAngularDampening + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						yawAngularDampening += this.missileDeltaValue;
					}
					if (GUILayout.Button("Yaw damp -- (" + yawAngularDampening + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						yawAngularDampening -= this.missileDeltaValue;
					}
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				{
					if (GUILayout.Button("Pitch speed ++ (" + pitchSpeed + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						pitchSpeed += this.missileDeltaValue;
					}
					if (GUILayout.Button("Pitch speed -- (" + pitchSpeed + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						pitchSpeed -= this.missileDeltaValue;
					}


					if (GUILayout.Button("Pitch damp ++ (" + pitchAngularDampening + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						pitchAngularDampening += this.missileDeltaValue;
					}
					if (GUILayout.Button("Pitch damp -- (" + pitchAngularDampening + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						pitchAngularDampening -= this.missileDeltaValue;
					}
				}
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal();
				{
					if (GUILayout.Button("Roll speed ++ (" + rollSpeed + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						rollSpeed += this.missileDeltaValue;
					}
					if (GUILayout.Button("Roll speed -- (" + rollSpeed + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						rollSpeed -= this.missileDeltaValue;
					}


					if (GUILayout.Button("Roll damp ++ (" + rollAngularDampening + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						rollAngularDampening += this.missileDeltaValue;
					}
					if (GUILayout.Button("Roll damp -- (" + rollAngularDampening + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						rollAngularDampening -= this.missileDeltaValue;
					}
				}
				GUILayout.EndHorizontal();

				GUILayout.EndVertical();


				//right side
				GUILayout.BeginVertical();

				GUILayout.Label("Input settings", guiStyle);

				GUILayout.Label("Button delta value (" + inputDeltaValue + ")", guiStyle);
				// Separate step for the tilt-input buttons, so angle and missile tuning can use
				// different increments.
				this.inputDeltaValue = GUILayout.HorizontalSlider(this.inputDeltaValue, 0.0f, 1.0f, new GUILayoutOption[] { GUILayout.Height(40), GUILayout.Width(160) });

				guiStyle.fontSize = 12;
				GUILayout.Label("Tilt - roll settings", guiStyle);

				GUILayout.BeginHorizontal();
				{
					if (GUILayout.Button("Centre Angle offset++ (" + centreAngleOffsetRoll + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						centreAngleOffsetRoll += this.inputDeltaValue;
					}
					if (GUILayout.Button("Centre Angle offset-- (" + centreAngleOffsetRoll + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						centreAngleOffsetRoll -= this.inputDeltaValue;
					}

					if (GUILayout.Button("Full tilt Angle++ (" + fullTiltAngleRoll + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						fullTiltAngleRoll += this.inputDeltaValue;
					}
					if (GUILayout.Button("Full tilt Angle-- (" + fullTiltAngleRoll + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						fullTiltAngleRoll -= this.inputDeltaValue;
					}
				}
				GUILayout.EndHorizontal();


				GUILayout.Label("Tilt - pitch settings", guiStyle);

				GUILayout.BeginHorizontal();
				{
					if (GUILayout.Button("Centre Angle offset++ (" + centreAngleOffsetPitch + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						centreAngleOffsetPitch += this.inputDeltaValue;
					}
					if (GUILayout.Button("Centre Angle offset-- (" + centreAngleOffsetPitch + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						centreAngleOffsetPitch -= this.inputDeltaValue;
					}

					if (GUILayout.Button("Full tilt Angle++ (" + fullTiltAnglePitch + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						fullTiltAnglePitch += this.inputDeltaValue;
					}
					if (GUILayout.Button("Full tilt Angle-- (" + fullTiltAnglePitch + ")", GUILayout.Height(this.buttonHeight), GUILayout.Width(this.buttonWidth)))
					{
						fullTiltAnglePitch -= this.inputDeltaValue;
					}
				}
				GUILayout.EndHorizontal();

				GUILayout.EndVertical();
				GUILayout.EndHorizontal();
			}
			// The write-back happens whether or not the panels are shown, so values set elsewhere
			// are reapplied from this call's snapshot.
			this.missile.YawSpeed = yawSpeed;
			this.missile.PitchSpeed = pitchSpeed;
			this.missile.RollSpeed = rollSpeed;

			this.missile.SpeedMultiplier = speedMulti;
			this.missile.Immortal = immortal;
			this.missile.MovementDisabled = movementDisabled;

			this.missile.YawAngularDampening = yawAngularDampening;
			this.missile.PitchAngularDampening = pitchAngularDampening;
			this.missile.RollAngularDampening = rollAngularDampening;

			rollTiltInput.centreAngleOffset = centreAngleOffsetRoll;
			rollTiltInput.fullTiltAngle = fullTiltAngleRoll;

			pitchTiltInput.centreAngleOffset = centreAngleOffsetPitch;
			pitchTiltInput.fullTiltAngle = fullTiltAnglePitch;
		}
	}
}
