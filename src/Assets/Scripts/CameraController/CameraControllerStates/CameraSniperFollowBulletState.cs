/*
 * Plays a slow-motion shot that follows a spawned bullet from the rifle to the chosen aim point.
 * Start saves and detaches the camera, spawns the bullet, hides the sniper HUD and fades the
 * music. Each Update then advances one clock in unscaled seconds. From that clock it moves the
 * bullet along a straight line, shakes and rolls it, places the camera, raycasts the segment flown
 * this frame for hits, applies impact damage and sets the game time scale. TransferToState hands
 * back to the sniper rifle state after BulletCameraTime, and Stop undoes what Start changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using tactical.characters;
using tactical.gamemode.sniper;
using tactical.hud.sniper;
using tactical.menu;
using tactical.misc;
using tactical.objects.weapons;
using tactical.sound;
using UnityStandardAssets.ImageEffects;

namespace tactical.camera
{
	public class CameraSniperFollowBulletState : CameraBaseState
	{
		/// <summary>
		/// Every curve here is evaluated against seconds of unscaled time since Start.
		/// </summary>
		[Serializable]
		public class SniperFollowBulletProperties
		{
			/// <summary>
			/// The output is a fraction of the start-to-end path, not a speed: 0.5 puts the bullet
			/// halfway. The time of its last key is taken as the moment of impact.
			/// </summary>
			public AnimationCurve BulletVelocityCurve;
			/// <summary>
			/// These offsets are in world units along the flattened right, world up and flattened
			/// forward axes picked in Start.
			/// </summary>
			public AnimationCurve CameraOffsetCurveX;
			public AnimationCurve CameraOffsetCurveY;
			public AnimationCurve CameraOffsetCurveZ;
			public AnimationCurve TimeScaleCurve;
			public AnimationCurve CameraFOVCurve;

			/// <summary>
			/// This is the time at which TransferToState leaves the state; it is independent of the
			/// impact time.
			/// </summary>
			public float BulletCameraTime = 8.0f;
			/// <summary>
			/// The random shake per axis is drawn from plus or minus this value, then multiplied by
			/// the scaled change in path fraction.
			/// </summary>
			public float BulletShakeFactor = 0.0015f;
			public float BulletSpinFactor = 10.0f;
			public float BulletSpawnForwardDistance = 2f;
			public float MaxBulletShakeAmount = 0.004f;
		}

		public SniperFollowBulletProperties Properties
		{
			get;
			set;
		}

		private GameObject bulletToFollow;
		private ParticleSystem inAirParticleSystem;

		private Vector3 startPosition;
		private Vector3 endPosition;

		private Vector3 endCameraLookPosition;

		private float currentBulletCameraTime;
		private Vector3 lastBulletPosition;
		private float bulletImpactTime;

		private Vector3 bulletTransformRightVector;
		private Vector3 bulletTransformUpVector;
		private Vector3 bulletTransformForwardVector;

		private float currentBulletRoll = 0;

		private MusicController music;

		/// <summary>
		/// Living characters already damaged during this flight. A character with several body-part
		/// colliders on the ray, or one crossed over several frames, is damaged once.
		/// </summary>
		private List<InteractiveObject> hitBlockedObjectsList;

		/// <summary>
		/// Set once the bullet is within 1.5 units of the target. It switches the camera from
		/// rigidly trailing the bullet to easing around the target.
		/// </summary>
		private bool hasReachedTarget = false;

		private float startCameraFOV;
		private Transform cameraStartParent;
		private Vector3 cameraStartPosition;
		private Quaternion cameraStartRotation;

		VignetteAndChromaticAberration vignetteEffect;

		private Vector3 currentBulletShakeOffset = Vector3.zero;
		private float bulletVelocityLastFrame;
		private float timeToNextBulletShakeUpdate;

		private int counter;

		public CameraSniperFollowBulletState ()
		{
		}

		public override void Start ()
		{
			CameraShake.StopShake();

			// The parent and local pose are kept so Stop can reattach the camera exactly.
			// Detaching lets the camera be placed in world space.
			cameraStartParent = CameraController.transform.parent;
			cameraStartPosition = CameraController.transform.localPosition;
			cameraStartRotation = CameraController.transform.localRotation;
			CameraController.transform.SetParent(null);

			ActiveSniperRifle.Instance.InBulletCamera = true;

			if (GameHelpers.IsHoldingBreath)
			{
				GameHelpers.StopHoldBreath(false);
			}

			currentBulletCameraTime = 0f;
			startPosition = ActiveSniperRifle.Instance.transform.position;

			Vector3 cameraDirection = ActiveSniperRifle.Instance.CurrentAimProperties.AimRay.direction.normalized;
			// The bullet starts ahead of the rifle along the aim ray, for example 2 units with the
			// default spawn distance.
			startPosition += cameraDirection * Properties.BulletSpawnForwardDistance;

			int aimHitTargetIndex = ActiveSniperRifle.Instance.CurrentAimProperties.GetBulletCameraTargetIndex();
			endPosition = ActiveSniperRifle.Instance.CurrentAimProperties.AimHitPointList[aimHitTargetIndex].AimPoint;
			endCameraLookPosition = endPosition;

			hasReachedTarget = false;

			bulletToFollow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("SniperRifleFollowBullet"));
			bulletToFollow.transform.position = startPosition;
			bulletToFollow.transform.forward = ActiveSniperRifle.Instance.CurrentAimProperties.AimRay.direction;
			inAirParticleSystem = bulletToFollow.GetComponentInChildren<ParticleSystem> ();

			lastBulletPosition = startPosition;

			vignetteEffect = Camera.main.GetComponent<VignetteAndChromaticAberration>();
			bool vignetteEnabled = PlayerPrefs.GetInt(tactical.menu.QualitySettings.VignetteName, 1) == 1;
			vignetteEffect.enabled = vignetteEnabled;

			// This needs at least one key on the velocity curve; an empty curve would index
			// position -1 and throw.
			bulletImpactTime = Properties.BulletVelocityCurve.keys[Properties.BulletVelocityCurve.length-1].time;

			startCameraFOV = CameraComponent.fieldOfView;
			// The FOV of 60 only lasts until the first Update, which overwrites it from the FOV
			// curve.
			CameraComponent.fieldOfView = 60;

			SniperHud.Instance.gameObject.SetActive(false);

			// Forward and right are flattened to the horizontal plane so camera offsets don't tilt
			// with the bullet's pitch. Up is then replaced by world up.
			bulletTransformForwardVector = bulletToFollow.transform.forward;
			bulletTransformForwardVector.y = 0f;
			bulletTransformForwardVector.Normalize();

			bulletTransformRightVector = bulletToFollow.transform.right;
			bulletTransformRightVector.y = 0f;
			bulletTransformRightVector.Normalize();

			bulletTransformUpVector = bulletToFollow.transform.up;
			bulletTransformUpVector = Vector3.up;

			// Range(0, 2) on ints returns 0 or 1, so about half the shots flip which side the
			// camera sits on.
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				bulletTransformRightVector = -bulletToFollow.transform.right;
			}

			currentBulletRoll = 0f;

			// Gives the first shake refresh a baseline, so its velocity difference is measured
			// from the curve's start.
			bulletVelocityLastFrame = Properties.BulletVelocityCurve.Evaluate(0);

			timeToNextBulletShakeUpdate = 0f;

			counter = 0;

			SoundManager.instance.PlaySound("bullet_cam_start", 1f, 128);

			hitBlockedObjectsList = new List<InteractiveObject>();

			music = UnityEngine.Object.FindObjectOfType<MusicController>();
			if (music)
			{
				music.FadeOutMusic(false);
			}
		}

		public override void Stop ()
		{
			if (music)
			{
				music.FadeInMusic();
			}

			// The vignette is switched off here whatever the player's setting that Start applied.
			vignetteEffect.enabled = false;

			CameraController.transform.SetParent(cameraStartParent);
			CameraController.transform.localPosition = cameraStartPosition;
			CameraController.transform.localRotation = cameraStartRotation;

			ActiveSniperRifle.Instance.InBulletCamera = false;

			// Update keeps overwriting the time scale from the curve, so normal speed must be
			// restored on exit.
			TimeScaleManager.SetTimeScale(1.0f);

			CameraComponent.fieldOfView = startCameraFOV;

			SniperHud.Instance.gameObject.SetActive(true);
		}

		public override void Update ()
		{
			Vector3 bulletPositionBeforeUpdate = Vector3.zero;
			Vector3 newBulletPosition = Vector3.zero;

			// The sound plays on the single frame whose time interval straddles three seconds
			// before impact. With impact at 5 s, a frame going from 1.98 to 2.01 plays it. If
			// impact is under 3 s, the mark is negative and never crossed.
			float impactWarningTime = bulletImpactTime-3f;
			float bulletTimeBeforeUpdate = currentBulletCameraTime;
			// Unscaled time keeps the sequence at real-time pace while TimeScaleCurve slows the
			// game.
			currentBulletCameraTime += Time.unscaledDeltaTime;
			float bulletTimeAfterUpdate = currentBulletCameraTime;

			if (bulletTimeBeforeUpdate <= impactWarningTime && bulletTimeAfterUpdate >= impactWarningTime)
			{
				SoundManager.instance.PlaySound("bullet_cam_air", 1f, 128);
			}

			if (bulletToFollow != null)
			{
				float bulletSpeed = Properties.BulletVelocityCurve.Evaluate(currentBulletCameraTime);
				// With start (0,0,0), end (0,0,100) and a curve value of 0.25, the bullet sits at
				// (0,0,25).
				Vector3 bulletPos = startPosition + (endPosition - startPosition) * bulletSpeed;
				bulletPositionBeforeUpdate = bulletToFollow.transform.position;
				newBulletPosition = bulletPos;

				float distFromLastFrame = Vector3.Distance(bulletPos, lastBulletPosition);
				Vector3 directionFromLastFrame = (bulletPos - lastBulletPosition).normalized;

				lastBulletPosition = bulletPos;
				bulletToFollow.transform.position = lastBulletPosition;

				if (Vector3.Distance(bulletToFollow.transform.position, endCameraLookPosition) <= 1.5f)
				{
					hasReachedTarget = true;
				}

				// A normalized vector has a squared length of either 1 or 0, so this only skips
				// frames where the bullet did not move.
				if (directionFromLastFrame.sqrMagnitude > 0.01f)
				{
					bulletToFollow.transform.LookAt(endCameraLookPosition);
				}

				// Roll accumulates with distance travelled. After a LookAt resets the orientation,
				// the total roll is applied again.
				currentBulletRoll += distFromLastFrame * Properties.BulletSpinFactor;
				bulletToFollow.transform.Rotate(0, 0, currentBulletRoll);

				timeToNextBulletShakeUpdate += Time.unscaledDeltaTime;
				// Shake is refreshed every 0.05 s rather than every frame. A change of 0.02 in
				// path fraction becomes 1.0 after the ×50, giving up to ±0.0015 per axis, which is
				// then clamped to MaxBulletShakeAmount.
				if (timeToNextBulletShakeUpdate > 0.05f)
				{
					counter++;

					float bulletVelocityDifference = bulletSpeed - bulletVelocityLastFrame;
					bulletVelocityDifference *= 50;

					currentBulletShakeOffset = Vector3.zero;

					currentBulletShakeOffset += bulletTransformUpVector * (UnityEngine.Random.Range(-Properties.BulletShakeFactor, Properties.BulletShakeFactor) * bulletVelocityDifference);
					currentBulletShakeOffset += bulletTransformRightVector * (UnityEngine.Random.Range(-Properties.BulletShakeFactor, Properties.BulletShakeFactor) * bulletVelocityDifference);
					currentBulletShakeOffset += bulletTransformForwardVector * (UnityEngine.Random.Range(-Properties.BulletShakeFactor, Properties.BulletShakeFactor) * bulletVelocityDifference);

					if (currentBulletShakeOffset.magnitude > Properties.MaxBulletShakeAmount)
					{
						currentBulletShakeOffset = currentBulletShakeOffset.normalized * Properties.MaxBulletShakeAmount;
					}

					bulletVelocityLastFrame = bulletSpeed;

					timeToNextBulletShakeUpdate = 0f;
				}

				// Shake is added after lastBulletPosition was stored, so the camera trails the
				// unshaken path while the bullet model jitters.
				bulletToFollow.transform.position += currentBulletShakeOffset;

				// The in-air particles are hidden 0.75 s before impact.
				if (inAirParticleSystem && currentBulletCameraTime >= bulletImpactTime - 0.75f)
				{
					inAirParticleSystem.gameObject.SetActive(false);
				}
			}

			Vector3 cameraPos = Vector3.zero;
			cameraPos.x = Properties.CameraOffsetCurveX.Evaluate(currentBulletCameraTime);
			cameraPos.y = Properties.CameraOffsetCurveY.Evaluate(currentBulletCameraTime);
			cameraPos.z = Properties.CameraOffsetCurveZ.Evaluate(currentBulletCameraTime);

			if (hasReachedTarget)
			{
				Vector3 cameraWantedPosition = endCameraLookPosition;
				cameraWantedPosition += bulletTransformRightVector * cameraPos.x;
				cameraWantedPosition += bulletTransformUpVector * cameraPos.y;
				cameraWantedPosition += bulletTransformForwardVector * cameraPos.z;

				// The blend factor is scaled deltaTime, so the camera eases toward the target more
				// slowly while the game is slowed.
				CameraComponent.transform.position = Vector3.Lerp(CameraComponent.transform.position, cameraWantedPosition, Time.deltaTime);

				if (bulletToFollow != null)
				{
					CameraComponent.transform.LookAt(bulletToFollow.transform.position);
				}
				else
				{
					CameraComponent.transform.LookAt(endCameraLookPosition);
				}
			}
			else
			{
				Vector3 cameraWantedPosition = lastBulletPosition;
				cameraWantedPosition += bulletTransformRightVector * cameraPos.x;
				cameraWantedPosition += bulletTransformUpVector * cameraPos.y;
				cameraWantedPosition += bulletTransformForwardVector * cameraPos.z;

				// Before reaching the target, the camera is locked rigidly to the bullet's path
				// with no smoothing.
				CameraComponent.transform.position = cameraWantedPosition;

				if (bulletToFollow != null)
				{
					CameraComponent.transform.LookAt(bulletToFollow.transform.position);
				}
				else
				{
					CameraComponent.transform.LookAt(endCameraLookPosition);
				}
			}

			CameraComponent.fieldOfView = Properties.CameraFOVCurve.Evaluate(currentBulletCameraTime);

			if (bulletToFollow != null)
			{
				// Impact damage goes to the aim's last character. Nulling the bullet makes later
				// frames skip movement and hit tests, and aim the camera at the target point.
				if (currentBulletCameraTime >= bulletImpactTime)
				{
					// IMPACT!
					ActiveSniperRifle.Instance.HandleHitDamage(ActiveSniperRifle.Instance.CurrentAimProperties.GetLastCharacter());

					UnityEngine.Object.Destroy(bulletToFollow);
					bulletToFollow = null;
				}
				else
				{
					// Intersect on the way!

					Vector3 direction = newBulletPosition - bulletPositionBeforeUpdate;
					float distanceToClosestObject = direction.magnitude;

					Ray rayFromWeaponBarrel = new Ray(bulletPositionBeforeUpdate, direction);
					RaycastHit[] hitInfoArray = Physics.RaycastAll(rayFromWeaponBarrel, distanceToClosestObject, (int)GameHelpers.BulletCollisionLayerMask);

					List<RaycastHit> hitList = new List<RaycastHit>();
					for (int i = 0; i < hitInfoArray.Length; ++i)
					{
						hitList.Add(hitInfoArray[i]);
					}
					// Hits are sorted nearest first, so damage is applied in the order the bullet
					// meets them.
					hitList.Sort(delegate(RaycastHit A, RaycastHit B)
					{
						return (A.point - bulletPositionBeforeUpdate).sqrMagnitude.CompareTo((B.point - bulletPositionBeforeUpdate).sqrMagnitude);
					} );

					PhysicsHelpers.AimHitProperties aimHitProperties = new PhysicsHelpers.AimHitProperties();

					for (int i = 0; i < hitList.Count; ++i)
					{
						RaycastHit hitInfo = hitList[i];

						// Colliders under a BulletBlocker, and colliders without a BodyPart, skip
						// the character checks and take damage on every frame they lie on the
						// segment. Body parts of dead or unowned characters are skipped.
						BulletBlocker bulletBlocked = hitInfo.collider.gameObject.GetComponentInParent<BulletBlocker>();
						if (bulletBlocked == null)
						{
							BodyPart bodyPart = hitInfo.collider.gameObject.GetComponent<BodyPart>();
							if (bodyPart)
							{
								if (bodyPart.CivilianController && bodyPart.CivilianController.IsAlive)
								{
									if (hitBlockedObjectsList.Contains(bodyPart.CivilianController))
									{
										continue;
									}

									hitBlockedObjectsList.Add(bodyPart.CivilianController);
								}
								else if (bodyPart.SniperController && bodyPart.SniperController.IsAlive)
								{
									if (hitBlockedObjectsList.Contains(bodyPart.SniperController))
									{
										continue;
									}

									hitBlockedObjectsList.Add(bodyPart.SniperController);
								}
								else if (bodyPart.SoldierController && bodyPart.SoldierController.IsAlive)
								{
									if (hitBlockedObjectsList.Contains(bodyPart.SoldierController))
									{
										continue;
									}

									hitBlockedObjectsList.Add(bodyPart.SoldierController);
								}
								else
								{
									continue;
								}
							}
						}

						aimHitProperties.AimObject = hitInfo.collider.gameObject;
						aimHitProperties.AimNormal = hitInfo.normal;
						aimHitProperties.AimPoint = hitInfo.point;
						aimHitProperties.AimRay.origin = bulletPositionBeforeUpdate;
						// The hit ray uses the bullet's current facing, which LookAt points toward
						// the target.
						aimHitProperties.AimRay.direction = bulletToFollow.transform.forward;

						ActiveSniperRifle.Instance.HandleHitDamage(aimHitProperties);
					}
				}
			}

			// The game's time scale follows the curve each frame until Stop resets it to 1.
			float timeScale = Properties.TimeScaleCurve.Evaluate(currentBulletCameraTime);
			TimeScaleManager.SetTimeScale(timeScale);
		}

		public override CameraStateType TransferToState()
		{
			// The exit depends only on elapsed unscaled time, not on whether the bullet has hit.
			if (currentBulletCameraTime >= Properties.BulletCameraTime)
			{
				return CameraStateType.STATE_SNIPER_RIFLE;
			}

			return CameraStateType.STATE_NONE;
		}
	}
}
