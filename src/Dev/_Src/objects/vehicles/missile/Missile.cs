/*
 * Drives a player-steered missile through three flight stages, each advanced by releasing Fire1.
 * InFlight steers and moves. InFlightArmed also measures distance and angle to the tagged target
 * centre to drive lock sounds and HUD marks. InFlightLocked steers at 5 percent strength and moves
 * at five times speed. In every state, Update also runs roll levelling, a timed altitude raycast
 * and a timed nearest-target search. Kill, reached by the last Fire1 release or a collision
 * sensor, frees the body to physics and silences sounds; in armed states it probes an explosion
 * sphere for targets to pick success or failure effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using tactical.hud.missile;
using tactical.misc;
using tactical.sound;
using tactical.utility;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace tactical.objects.vehicles.missile {

	public class Missile : MonoBehaviour {

		public enum MissileState {

			Unknown = 0,
			InFlight,
			InFlightArmed,
			InFlightLocked,
			Chrashed,
			Exploded

		}

		private Rigidbody rigidBdy;

		private float verticalInputRatio;
		private float horizontalInputRatio;

		private float reorientationTimer;
		private Vector3 adjustedOrientationVelocity;

		private Vector3 orientationDirection = Vector3.one;
		private Vector3 orientationVelocity = Vector3.zero;

		private float currentAltitude;
		private float currentClosestTargetDistance = 0.0f;
		/// <summary>
		/// Index into targets of the nearest one, held as a float; it is -1 until the first search
		/// finds one.
		/// </summary>
		private float currentClosestTargetIndex = -1;

		/// <summary>
		/// Seconds between lock-tracking beeps, read by TargetTrackBeep before every wait.
		/// </summary>
		private float targetTrackSoundInterval = 1.0f;

		private GameObject[] targets;
		private GameObject targetCenter;

		private MissileHud hud;
		private float altitudeCheckTimer;
		private float targetCheckTimer;
		private float proximityCheckTimer;
		private bool soundBeeping;
		private AudioSource lockedAudio;
		/// <summary>
		/// True while the nose is within the inner lock angle; it decides whether firing shows the
		/// final lock on the HUD.
		/// </summary>
		private bool lockable;

		[SerializeField]
		private MissileState currentState = MissileState.Unknown;

		[Header("Misc settings")]
		[SerializeField]
		private bool immortal = false;
		[SerializeField]
		private GameObject explosionParticleSystemPrefab;
		[SerializeField]
		private GameObject crashedParticleSystemPrefab;

		[Header("Movement settings")]
		[SerializeField]
		private float moveVelocity = 100.0f;
		[SerializeField]
		private Vector3 orientationSpeed = Vector3.one;
		[SerializeField]
		private Vector3 orientationAngularDampening = Vector3.one;
		[SerializeField]
		private float orientationSpeedMultiplier = 1.0f;

		[Header("Reorientation settings")]
		[SerializeField]
		private bool automaticReorientation = false;

		[Header("Tags & masks")]
		[SerializeField]
		private LayerMask altitudeCheckLayerMask = 0;
		[SerializeField]
		private string targetTag = "MissileTarget";
		[SerializeField]
		private string targetCenterTag = "MissileTargetCenter";
		[SerializeField]
		private string approachPointTag = "MissileApproachPoint";

		[SerializeField]
		private bool movementDisabled = true;
		[SerializeField]
		private float altitudeCheckInterval = 0.5f;
		[SerializeField]
		private float altitudeWarningThreshold = 25.0f;
		[SerializeField]
		private float targetCheckInterval = 0.5f;
		[SerializeField]
		private float targetLockDistanceThreshold = 250.0f;
		[SerializeField]
		private float targetLockInnerAngleThreshold = 10.0f;
		[SerializeField]
		private float targetLockOuterAngleThreshold = 45.0f;
		[SerializeField]
		private float explosionRadius = 1.0f;
		[SerializeField]
		private float explosionForce = 100.0f;
		[SerializeField]
		private float reorientationSpeed = 1.0f;
		[SerializeField]
		private float reorientationVelocityThreshold = 0.01f;
		[SerializeField]
		private float timeUntilReorientation = 2.0f;

		[Header("Audio settings")]
		[SerializeField]
		private float[] targetTrackSoundIntervals = new float[] { 1.0f, 0.75f, 0.5f, 0.25f, 0.1f };
		[SerializeField]
		private AudioSource afterburner1;
		[SerializeField]
		private AudioSource afterburner2;


		public float CurrentClosestTargetDistance {

			get {

				return this.currentClosestTargetDistance;

			}
		}

		public float CurrentAltitude {

			get {

				return this.currentAltitude;

			}
		}

		public MissileState CurrentState {

			get {

				return this.currentState;

			}
		}

		public float YawAngularDampening {

			get {

				return this.orientationAngularDampening.y;

			}

			set {

				this.orientationAngularDampening.y = value;

			}
		}

		public float PitchAngularDampening {

			get {

				return this.orientationAngularDampening.x;

			}

			set {

				this.orientationAngularDampening.x = value;

			}
		}

		public float RollAngularDampening {

			get {

				return this.orientationAngularDampening.z;

			}

			set {

				this.orientationAngularDampening.z = value;

			}
		}

		public bool MovementDisabled {

			get {

				return this.movementDisabled;

			}

			set {

				this.movementDisabled = value;

			}
		}

		public bool Immortal {

			get {
				return immortal;
			}

			set {
				immortal = value;
			}
		}

		public float YawSpeed {

			get {

				return this.orientationSpeed.y;

			}

			set {

				this.orientationSpeed.y = value;

			}
		}

		public float PitchSpeed {

			get {

				return this.orientationSpeed.x;

			}

			set {

				this.orientationSpeed.x = value;

			}
		}

		public float RollSpeed {

			get {

				return this.orientationSpeed.z;

			}

			set {

				this.orientationSpeed.z = value;

			}
		}

		public float SpeedMultiplier {

			get {

				return this.orientationSpeedMultiplier;

			}

			set {

				this.orientationSpeedMultiplier = value;

			}
		}

		private void Awake() {

			this.rigidBdy = this.GetComponent<Rigidbody>();
			// The HUD may be absent; each use below checks it for null first.
			this.hud = GameObject.FindObjectOfType<MissileHud>();

		}

		private void Start() {

			this.orientationVelocity = Vector3.zero;
			this.orientationDirection.z = -1.0f;
			this.verticalInputRatio = 0.0f;
			this.horizontalInputRatio = 0.0f;
			this.altitudeCheckTimer = 0.0f;
			this.currentClosestTargetDistance = 0.0f;
			this.currentClosestTargetIndex = -1;
			this.targetCheckTimer = 0.0f;
			this.proximityCheckTimer = 0.0f;

			if (this.hud != null) {

				// Every group is hidden first and then the minimal group is shown, so only that
				// group is visible at launch.
				this.hud.ToggleVisibility(false, MissileHud.HudGroup.All);
				this.hud.ToggleVisibility(true, MissileHud.HudGroup.Minimal);

			}

			this.currentState = MissileState.InFlight;

			// Targets are collected once here, so objects tagged later are not seen by
			// UpdateTargetDistance.
			this.targets = GameObject.FindGameObjectsWithTag(targetTag);
			if (this.targets != null) {

				Debug.Log("Missile: Found " + this.targets.Length + " targets");

			}

			this.targetCenter = GameObject.FindGameObjectWithTag(targetCenterTag);
			if (this.targetCenter != null) {

				Debug.Log("Missile: Found " + this.targetCenter.tag);

			}

		}

		/// <summary>
		/// An endless beep loop, started once from InFlightArmed and stopped by name in Kill. Each
		/// pass waits the current interval, so a changed interval takes effect after the wait in
		/// progress ends.
		/// </summary>
		private IEnumerator TargetTrackBeep() {

			while (true) {

				yield return new WaitForSeconds(this.targetTrackSoundInterval);
				SoundManager.instance.PlaySound("missile_target_beep", 1.0f, 128);

			}
		}

		private void Update() {

			this.horizontalInputRatio = CrossPlatformInputManager.GetAxis("Mouse X");
			this.verticalInputRatio = CrossPlatformInputManager.GetAxis("Mouse Y");

			// Only one case runs per frame, and each state change happens inside its case, so a
			// single Fire1 release advances only one stage.
			switch (currentState) {

				case MissileState.InFlight:

					UpdateOrientation(this.horizontalInputRatio, this.verticalInputRatio, Vector3.one);
					UpdateTranslation();

					if (CrossPlatformInputManager.GetButtonUp("Fire1")) {

						// OnInFlightArmedFadedOut is passed as the FadeIn callback. The state
						// switches at once, without waiting for that callback.
						FullscreenFader.FadeIn(0.1f, OnInFlightArmedFadedOut);
						this.currentState = MissileState.InFlightArmed;

						if (hud) {

							this.hud.SetWeaponArmed(true);

						}
					}

					break;

				case MissileState.InFlightArmed:

					UpdateOrientation(this.horizontalInputRatio, this.verticalInputRatio, Vector3.one);
					UpdateTranslation();

					Vector3 toTarget = this.targetCenter != null ? this.targetCenter.transform.position - this.transform.position : Vector3.zero;
					// Compares squared lengths to avoid a square root: with a threshold of 250,
					// the target must be within 62500 squared units.
					if (this.targetCenter != null && toTarget.sqrMagnitude <= this.targetLockDistanceThreshold * this.targetLockDistanceThreshold) {

						Debug.Log("Missile: ********* Target within distance *********");

						Debug.DrawLine(this.transform.position, this.transform.position + this.transform.forward * toTarget.magnitude, Color.yellow);
						Debug.DrawLine(this.transform.position, toTarget, Color.green);

						if (!soundBeeping) {

							soundBeeping = true;
							StartCoroutine("TargetTrackBeep");

						}

						float targetToMissileAngle = Vector3.Angle(this.transform.forward, toTarget.normalized);

						if (targetToMissileAngle <= targetLockInnerAngleThreshold) {

							Debug.Log("Missile: ********* Target within angle *********");

							this.lockable = true;
							if (this.lockable) {

								if (hud) { this.hud.SetTargetLocked(true, false); }
								if (this.lockedAudio == null || !this.lockedAudio.isPlaying) {

									this.lockedAudio = SoundManager.instance.PlayLoopedSound("missile_target_lock", 1.0f, 128);

								}
							}

						} else {

							if (this.hud && lockable) {

								this.lockable = false;
								this.hud.SetTargetLocked(false, false);

							}

							// Maps angles between the inner and outer limits to a range from 1 to
							// 0, then to an interval index. Example with inner 10, outer 45 and
							// the five default intervals: 27.5 degrees gives 1 - 17.5/35 = 0.5,
							// index round(0.5 * 4) = 2, so 0.5 s. At 45 degrees or more the index
							// is 0 (1.0 s); just over 10 degrees it is 4 (0.1 s).
							float targetRange = 1.0f - Mathf.Clamp01((targetToMissileAngle - targetLockInnerAngleThreshold) / (targetLockOuterAngleThreshold - targetLockInnerAngleThreshold));
							this.targetTrackSoundInterval = this.targetTrackSoundIntervals[Mathf.RoundToInt(targetRange * (this.targetTrackSoundIntervals.Length - 1))];

							if (this.lockedAudio && this.lockedAudio.isPlaying) {

								SoundManager.instance.StopLoopedSound(this.lockedAudio);
							}

							if (!soundBeeping) {

								soundBeeping = true;
								StartCoroutine("TargetTrackBeep");

							}

						}

					}

					// Firing from armed always moves to InFlightLocked. The HUD lock marks change
					// only if the nose was within the inner angle.
					if (CrossPlatformInputManager.GetButtonUp("Fire1")) {

						this.currentState = MissileState.InFlightLocked;

						if (this.afterburner1 != null) {

							this.afterburner1.Play();

						}

						if (this.afterburner2 != null) {

							this.afterburner2.Play();

						}

						if (this.hud && lockable) {

							this.hud.SetTargetLocked(false, false);
							this.hud.SetTargetLocked(true, true);

						}
					}

					break;

				case MissileState.InFlightLocked:

					// Steering input is scaled to 5 percent and the forward step is multiplied by
					// five, so the final run is fast and nearly straight.
					UpdateOrientation(this.horizontalInputRatio, this.verticalInputRatio, Vector3.one * 0.05f);
					UpdateTranslation(5.0f);

					if (CrossPlatformInputManager.GetButtonUp("Fire1")) {

						Kill();
					}

					break;

			}

			// These run in every state, including Chrashed and Exploded, for as long as the object
			// is active.
			UpdateAutomaticReorientation();
			UpdateAltitude();
			UpdateTargetDistance();

		}

		private void UpdateTranslation(float velocityScale = 1.0f) {

			if (!this.movementDisabled) {

				Vector3 target = this.rigidBdy.position + this.rigidBdy.transform.forward * (Time.deltaTime * this.moveVelocity * velocityScale);
				// Moves 20 percent of the way toward a point one step ahead, with velocityScale
				// multiplying the step. Example: moveVelocity 100, deltaTime 0.02 and scale 5 give
				// a 10-unit step and a 2-unit move.
				this.rigidBdy.position = Vector3.Lerp(this.rigidBdy.position, target, 0.2f);

			}
		}

		private void UpdateOrientation(float horizontalInputRatio, float verticalInputRatio, Vector3 scale) {

			// scale.x scales yaw, scale.y scales pitch and scale.z scales roll; every call in this
			// class passes a uniform vector. Horizontal input feeds yaw and roll, and vertical
			// input feeds pitch.
			this.orientationVelocity.y += horizontalInputRatio * (Time.deltaTime * this.orientationSpeed.y * this.orientationSpeedMultiplier * scale.x);
			this.orientationVelocity.x += verticalInputRatio * (Time.deltaTime * this.orientationSpeed.x * this.orientationSpeedMultiplier * scale.y);
			this.orientationVelocity.z += horizontalInputRatio * (Time.deltaTime * this.orientationSpeed.z * this.orientationSpeedMultiplier * scale.z);

			// Damping uses the multiplier but not scale, so a small scale weakens input without
			// slowing the decay.
			this.orientationVelocity.y = Mathf.Lerp(this.orientationVelocity.y, 0.0f, Time.deltaTime * this.orientationAngularDampening.y * this.orientationSpeedMultiplier);
			this.orientationVelocity.x = Mathf.Lerp(this.orientationVelocity.x, 0.0f, Time.deltaTime * this.orientationAngularDampening.x * this.orientationSpeedMultiplier);
			this.orientationVelocity.z = Mathf.Lerp(this.orientationVelocity.z, 0.0f, Time.deltaTime * this.orientationAngularDampening.z * this.orientationSpeedMultiplier);

			this.adjustedOrientationVelocity = this.orientationVelocity;
			// orientationDirection.z is -1 after Start, so roll is applied with the opposite sign
			// to its accumulated value.
			this.adjustedOrientationVelocity.Scale(this.orientationDirection);

			Quaternion toTargetTransform = Quaternion.identity;
			toTargetTransform.eulerAngles = this.adjustedOrientationVelocity;

			this.rigidBdy.rotation = this.rigidBdy.rotation * toTargetTransform;

		}

		private void UpdateAutomaticReorientation() {

			if (this.automaticReorientation) {

				// Roll is levelled only after its velocity has stayed within the threshold for
				// timeUntilReorientation seconds. Any larger roll velocity resets the wait.
				if (Mathf.Abs(this.orientationVelocity.z) <= this.reorientationVelocityThreshold) {

					this.reorientationTimer += Time.deltaTime;

					if (this.reorientationTimer >= this.timeUntilReorientation) {

						Vector3 euler = this.rigidBdy.rotation.eulerAngles;
						euler.z = Mathf.LerpAngle(euler.z, 0.0f, Time.deltaTime * this.reorientationSpeed);

						this.rigidBdy.rotation = Quaternion.Euler(euler);
					}

				} else {

					this.reorientationTimer = 0.0f;
				}
			}
		}

		/// <summary>
		/// Public so it can serve as the fade callback; it reveals the extra HUD group and fades
		/// the screen back out over one second.
		/// </summary>
		public void OnInFlightArmedFadedOut() {

			if (this.hud != null) {

				this.hud.ToggleVisibility(true, MissileHud.HudGroup.Extra);

			}

			FullscreenFader.FadeOut(1.0f);

		}

		private void FailedCrashFX() {

			if (crashedParticleSystemPrefab != null) {

				Vector3 dir = Vector3.up;
				Vector3 pos = this.transform.position;

				GameObject expObj = GameObject.Instantiate(crashedParticleSystemPrefab);
				KillMe killMe = expObj.AddComponent<KillMe>();
				ParticleSystem expPartSys = expObj.GetComponentInChildren<ParticleSystem>();

				// The prefab must contain a ParticleSystem in its hierarchy, whose duration
				// becomes the KillMe lifetime.
				killMe.LifeTime = expPartSys.duration;

				expObj.transform.position = pos;
				expObj.transform.up = dir;
				expObj.SetActive(true);


			}

			SoundManager.instance.PlaySound("missile_crash", 1.0f, this.transform.position, 100.0f, 128);

		}

		private void SuccessCrashFX() {

			if (explosionParticleSystemPrefab != null) {

				Vector3 dir = Vector3.up;
				Vector3 pos = this.transform.position;

				GameObject expObj = GameObject.Instantiate(explosionParticleSystemPrefab);
				KillMe killMe = expObj.AddComponent<KillMe>();
				ParticleSystem expPartSys = expObj.GetComponentInChildren<ParticleSystem>();

				killMe.LifeTime = expPartSys.duration;

				expObj.transform.position = pos;
				expObj.transform.up = dir;
				expObj.SetActive(true);

				Destroy(this.gameObject, 0.1f);

			}

			SoundManager.instance.PlaySound("missile_explosion_combined", 1.0f, this.transform.position, 300.0f, 128);
			SoundManager.instance.PlaySound("missile_explosion_distant", 1.0f, this.transform.position, 300.0f, 128);
		}

		public void Kill() {

			// An immortal missile ignores Kill entirely and keeps its state, HUD and sounds.
			if (this.immortal) {

				return;
			}


			if (this.rigidBdy) {

				this.rigidBdy.AddTorque(UnityEngine.Random.rotation.eulerAngles);
				this.rigidBdy.isKinematic = false;
				this.rigidBdy.useGravity = true;

			}

			if (this.hud) {

				this.hud.ToggleVisibility(false, MissileHud.HudGroup.All);

			}

			if (this.lockedAudio) {

				SoundManager.instance.StopLoopedSound(this.lockedAudio);

			}

			// This name must match the one passed to StartCoroutine in Update.
			StopCoroutine("TargetTrackBeep");

			// Only the flight states change anything here. From Chrashed or Exploded, the steps
			// above still run but no effects are spawned.
			switch (this.currentState) {

				case MissileState.InFlight:

					this.currentState = MissileState.Chrashed;
					FailedCrashFX();
					this.gameObject.SetActive(false);
					break;

				case MissileState.InFlightArmed:
				case MissileState.InFlightLocked:

					this.currentState = MissileState.Chrashed;
					int successCounter = 0;

					// The overlap count decides the first branch: one or zero overlapping
					// colliders counts as a miss, whatever their tags.
					var colliders = Physics.OverlapSphere(this.transform.position, explosionRadius);
					if (colliders.Length > 1) {

						for (int i = 0; i < colliders.Length; i++) {

							if (colliders[i].attachedRigidbody != null) {

								// Every body in range is pushed with ten times explosionForce,
								// from a point 2 units below the missile.
								colliders[i].attachedRigidbody.AddExplosionForce(this.explosionForce * 10.0f, this.transform.position - Vector3.up * 2.0f, this.explosionRadius);

							}

							if (colliders[i].CompareTag("MissileTarget")) {

								// Any collider tagged MissileTarget marks the missile Exploded and
								// counts a hit. The target's HitByExplosion receives the unscaled
								// force.
								this.currentState = MissileState.Exploded;

								MissileTarget targetObj = colliders[i].GetComponent<MissileTarget>();

								targetObj.HitByExplosion(this.explosionForce, this.transform.position, this.explosionRadius);

								successCounter++;

								Debug.Log("Explosion overlaps Target:" + targetObj.tag);
							}
						}

						if (successCounter > 0) {

							SuccessCrashFX();

						} else {

							FailedCrashFX();

						}

					} else {

						FailedCrashFX();

					}

					// Deactivation comes after the effects are spawned, so they are placed at the
					// missile's current position.
					this.gameObject.SetActive(false);
					break;

				case MissileState.Unknown:
				default:
					break;
			}

		}

		private void UpdateAltitude() {

			this.altitudeCheckTimer += Time.deltaTime;

			// Subtracting the interval instead of zeroing keeps the leftover time: with an
			// interval of 0.5 and a timer of 0.52, the next check counts from 0.02.
			if (this.altitudeCheckTimer >= this.altitudeCheckInterval) {

				this.altitudeCheckTimer -= this.altitudeCheckInterval;
				RaycastHit hit;
				// A downward ray is cast against altitudeCheckLayerMask. With no hit, the world y
				// coordinate is used as the altitude instead.
				if (Physics.Raycast(transform.position, -Vector3.up, out hit, float.MaxValue, this.altitudeCheckLayerMask)) {

					this.currentAltitude = hit.distance;

				} else {

					Debug.Log("Missile is not above ground object, using y compontent of transformation instead");

					this.currentAltitude = this.transform.position.y;

				}

			}

			// The HUD gets the last measured altitude every frame, though altitude is measured
			// only on the interval. Below altitudeWarningThreshold it shows PULL UP; otherwise the
			// warning is cleared every frame.
			if (this.hud) {

				this.hud.SetAltitude(this.currentAltitude);

				if (this.currentAltitude < this.altitudeWarningThreshold) {

					this.hud.SetWarning(true, "PULL UP");
				} else {

					this.hud.SetWarning(false, string.Empty);
				}

			}

		}

		private void UpdateTargetDistance() {

			this.targetCheckTimer += Time.deltaTime;

			if (this.targetCheckTimer >= this.targetCheckInterval) {

				this.targetCheckTimer -= this.targetCheckInterval;

				this.currentClosestTargetDistance = -100.0f;

				float closestTargetSqrDist = float.MaxValue;
				// A linear search over the targets found in Start, comparing squared distances;
				// the square root is taken once for the nearest. With no targets, the distance
				// becomes the square root of float.MaxValue, about 1.8e19.
				for (int i = 0; i < this.targets.Length; i++) {

					float sqrDist = Vector3.SqrMagnitude(this.targets[i].transform.position - this.transform.position);
					if (sqrDist < closestTargetSqrDist) {

						closestTargetSqrDist = sqrDist;
						this.currentClosestTargetIndex = i;

					}

				}

				this.currentClosestTargetDistance = Mathf.Sqrt(closestTargetSqrDist);

				if (this.hud) {

					this.hud.SetTargetDistance(this.currentClosestTargetDistance);

				}
			}
		}
	}
}
