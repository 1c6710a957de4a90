/*
 * Runs a spinning-barrel automatic weapon on top of the Rifle base class. Awake and Start look up
 * scene objects by name. Activate must run before any shot, because it builds the bullet and
 * muzzle flash pools and the cartridge emission that Fire uses. Each frame Update shows the heat
 * level, sends the normal state to trigger handling and the reload state to a countdown, and then
 * cools the gun. Fire waits for the barrel to spin up, adds heat, casts a ray with spread,
 * launches pooled effects and enters the reload state, which paces the shots. HandleHitDamage
 * works out what a hit point touched and applies damage, effects, sounds and enemy alerts.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.characters;
using tactical.characters.soldier2;
using tactical.characters.sniper;
using tactical.characters.civilian;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.hud.sniper;
using tactical.objects;
using tactical.objects.vehicles;
using tactical.scene;
using tactical.softboost;
using tactical.sound;
using tactical.utility;

//Namespace of game
namespace tactical.objects.weapons
{
	public class AssaultRifle : Rifle
	{
		private ParticleSystem.EmissionModule muzzleFlashEmission;
		private ParticleSystem muzzleParticleSystem;
		/// <summary>
		/// Cartridge casing emission created in Activate. Fire turns it on for each shot, and it is
		/// turned off whenever the trigger is released or the gun overheats.
		/// </summary>
		private ParticleSystem.EmissionModule cartridgeEmission;
		private ParticleSystem cartridgeParticleSystem;

		private GameObject muzzleFlashAnchor;
		private Vector3 muzzleFlashAnchorPos;

		private Animator hitCrossAnimator;

		/// <summary>
		/// Spinning barrel. Awake stores its authored speed as maxRotationSpeed and sets the speed
		/// to zero, so the barrel starts still and Fire spins it up toward that stored speed.
		/// </summary>
		private RotateObject rotateObject;
		private float maxRotationSpeed;

		private GameObjectPool bulletPool;
		private GameObjectPool muzzleFlashPool;

		/// <summary>
		/// Heat model: Fire adds heating to overheatingLevel on each shot and caps it at
		/// maxOverheat. Update lowers it per second by cooling while firing, or by coolingReplenish
		/// otherwise. With the defaults, about five shots with no cooling in between reach the cap.
		/// </summary>
		private float maxOverheat = 1.0f;
		private float cooling = 1.0f;
		private float coolingReplenish = 1.0f;
		private float heating = 0.2f;

		private float overheatingLevel;
		/// <summary>
		/// Seconds the level is held at maxOverheat after overheating before it starts to drain.
		/// coolTimer counts up toward this and is reset when the level reaches zero.
		/// </summary>
		private float overHeatedTimer = 2.0f;
		private float coolTimer;
		private bool overheated;

		/// <summary>
		/// Passed to FindRandomAimTarget as the random deviation around the rifle's forward
		/// direction. It is zero by default, so there is no spread unless it is set.
		/// </summary>
		private float weaponSpread = 0.0f;

		/// <summary>
		/// Edge flags. justStartedFiring makes the next Fire play the spin-up sound once.
		/// justStopedFiring is set on every trigger frame, so the first frame without the trigger
		/// plays the stop sound a single time.
		/// </summary>
		private bool justStartedFiring;
		private bool justStopedFiring;

		/// <summary>
		/// Set by Fire and cleared only on release. Update uses it to choose between cooling and
		/// coolingReplenish.
		/// </summary>
		private bool firing;

		private AudioSource fireBackgroundSoundSource;

		/// <summary>
		/// Trigger state. On the Windows editor and player it is overwritten from the mouse on
		/// every normal-state frame. On other platforms only ShootRifle and StopShooting change it.
		/// </summary>
		private bool fire;
		private UnityEngine.UI.Image sliderImage;
		private UnityEngine.UI.Slider overheatSlider;

		/// <summary>
		/// Empty marker objects parented to the objects hit by the latest shot. DestroyHitMarkers
		/// clears them before the next ray is cast.
		/// </summary>
		private List<Transform> bulletTransformArray = new List<Transform>();

		/// <summary>
		/// Barrel renderer whose material receives the heat level as _Heating in UpdateNormalState.
		/// </summary>
		private Renderer barrelMesh;

		public float Cooling
		{
			get
			{
				return cooling;
			}
			set
			{
				cooling = value;
			}
		}

		public float CoolingReplenish
		{
			get
			{
				return coolingReplenish;
			}
			set
			{
				coolingReplenish = value;
			}
		}

		public float Heating
		{
			get
			{
				return heating;
			}
			set
			{
				heating = value;
			}
		}

		public float OverHeatedTimer
		{
			get
			{
				return overHeatedTimer;
			}
			set
			{
				overHeatedTimer = value;
			}
		}

		public float WeaponSpread
		{
			get
			{
				return weaponSpread;
			}
			set
			{
				weaponSpread = value;
			}
		}

		/// <summary>
		/// The starting clip count comes from SniperSceneParameters only when an instance exists.
		/// The scope and hit cross are optional, and a missing one leaves its animator null, which
		/// HitCross and the reload code check for.
		/// </summary>
		private void Awake()
		{
			this.rifleType = RifleType.RIFLE_ASSAULT;

			if (SniperSceneParameters.Instance)
			{
				this.currentClipCount = SniperSceneParameters.Instance.InitialClipCount;
			}

			this.StartBulletCamera = false;
			this.InBulletCamera = false;

			this.weaponAnimator = this.rifleMeshObject.GetComponent<Animator>();
            GameObject scopeMesh = GameObject.Find("ScopeMesh");
			
            GameObject hitCross = GameObject.Find("hitcross");

			if(hitCross != null)
				this.hitCrossAnimator = hitCross.GetComponent<Animator>();

			if (scopeMesh)
			{
				this.scopeAnimator = scopeMesh.GetComponent<Animator>();
			}

			this.rotateObject = this.GetComponentInChildren<RotateObject>();

			if (this.rotateObject)
			{
				this.maxRotationSpeed = this.rotateObject.RotationSpeed;
				this.rotateObject.RotationSpeed = 0.0f;
			}
		}

		private void Start()
		{
			//Disable the weapon once, this is done because the physical weapon and it's UI
			//is not updated correctly when added directly by code (without selecting-animation)
			Activate(false);

			this.music = GameObject.FindObjectOfType<MusicController>();

			// Needs a scene object named OverheatSliderPanel that has a Slider child with a Fill
			// object under it. Update tints that Fill image by the heat level.
			this.overheatSlider = GameObject.Find("OverheatSliderPanel").GetComponentInChildren<UnityEngine.UI.Slider>();
			this.overheatSlider.value = this.overheatingLevel;

			this.sliderImage = GameHelpers.FindChildRecursive(this.overheatSlider.gameObject, "Fill", false).GetComponent<UnityEngine.UI.Image>();

			GameObject barrel = GameObject.Find("MinigunBarrel");

			if (barrel)
			{
				this.barrelMesh = barrel.GetComponent<Renderer>();
			}
		}

		/// <summary>
		/// Does nothing when Awake found no hitcross object.
		/// </summary>
		public void HitCross()
		{
			if (this.hitCrossAnimator)
			{
				this.hitCrossAnimator.SetTrigger("hit");
			}
		}

		/// <summary>
		/// Moves the weapon to the main camera, refills the clip count, returns to the normal state
		/// with every HUD bullet shown, and then builds the cartridge effect and the pools (25
		/// bullets, 15 muzzle flashes) that Fire draws from.
		/// </summary>
		protected override void Activate(bool translate)
		{
			this.justStartedFiring = true;
			this.transform.position = Camera.main.transform.position;
			this.transform.rotation = Camera.main.transform.rotation;

			this.currentClipSize = this.rifleProperties.General.ClipSize;

			this.currentClipChangeTimeLeft = this.rifleProperties.General.ClipChangeTime;

			this.rifleState = RifleState.RIFLESTATE_NORMAL;

			this.UpdateHUD(true);

			GameObject bulletEject = GameObject.Find("BulletEject");
			Vector3 bulletEjectPos = bulletEject.transform.position;

			if (bulletEject && this.cartridgeEffect)
			{
				GameObject cartridgeGameObject = GameObject.Instantiate<GameObject>(this.cartridgeEffect, bulletEjectPos, this.cartridgeEffect.transform.localRotation);
				cartridgeGameObject.transform.parent = bulletEject.transform;
				cartridgeGameObject.transform.localPosition = Vector3.zero;
				cartridgeGameObject.transform.localScale = Vector3.one;
				cartridgeGameObject.transform.localRotation = this.cartridgeEffect.transform.localRotation;

				this.cartridgeParticleSystem = cartridgeGameObject.GetComponent<ParticleSystem>();
				this.cartridgeEmission = this.cartridgeParticleSystem.emission;
				// Two casings per ReloadTime. For example, with ReloadTime 0.1 s the gun fires 10
				// shots per second and the emission rate is 20 casings per second.
				this.cartridgeEmission.rate = new ParticleSystem.MinMaxCurve(2.0f / this.rifleProperties.General.ReloadTime, 2.0f / this.rifleProperties.General.ReloadTime);
				this.cartridgeEmission.enabled = false;
			}

			bulletEject.transform.position = bulletEjectPos;

			this.muzzleFlashAnchor = GameObject.Find("PlayerMuzzleFlash");
			this.muzzleFlashAnchorPos = this.muzzleFlashAnchor.transform.localPosition;

			this.bulletPool = this.gameObject.AddComponent<GameObjectPool>();
			this.bulletPool.Init((GameObject)GameObject.Instantiate(Resources.Load("SniperRifleBullet")), 25);

			this.muzzleFlashPool = this.gameObject.AddComponent<GameObjectPool>();
			this.muzzleFlashPool.Init(GameObject.Instantiate<GameObject>(this.muzzleFlash), 15);
		}

		/// <summary>
		/// Handles overheat recovery, or else reads the trigger and either fires or spins down. In
		/// both cases it pushes the heat level to the barrel shader.
		/// </summary>
		protected override void UpdateNormalState()
		{
			if (this.overheated)
			{
				// Recovery trace with the defaults: the level stays pinned at 1.0 for 2 s, then
				// drains at 1 per second, so the gun is usable again after about 3 s.
				this.coolTimer += Time.deltaTime;

				if (this.coolTimer <= this.overHeatedTimer)
				{
					this.overheatingLevel = this.maxOverheat;
				}
				else
				{
					this.overheatingLevel -= this.coolingReplenish * Time.deltaTime;

					if (this.overheatingLevel <= 0.0f)
					{
						this.overheated = false;
						this.overheatingLevel = 0.0f;
						this.coolTimer = 0.0f;
					}
				}

				// Plays the stop sound and ends the looping run sound, but only when the loop is
				// still playing, so this happens once per overheat.
				if (this.fireBackgroundSoundSource != null && this.fireBackgroundSoundSource.isPlaying)
				{
					SoundManager.instance.PlaySound("gatling_gun_stop", 0.25f, 128);
					SoundManager.instance.StopLoopedSound(this.fireBackgroundSoundSource);
				}

				this.cartridgeEmission.enabled = false;
				// A lerp factor of deltaTime*5 removes about 8% of the remaining spin each frame
				// at 60 fps, so the barrel winds down gradually.
				this.rotateObject.RotationSpeed = Mathf.Lerp(this.rotateObject.RotationSpeed, 0.0f, Time.deltaTime * 5);
			}
			else
			{
				// Mouse input is read only on Windows. GetKeyDown gives one shot per click, while
				// autoFire uses GetKey so the gun fires as long as the button is held.
				if (Application.platform == RuntimePlatform.WindowsEditor ||
					Application.platform == RuntimePlatform.WindowsPlayer)
				{
				this.fire = Input.GetKeyDown(KeyCode.Mouse0);

				if (this.autoFire)
				{
					this.fire = Input.GetKey(KeyCode.Mouse0);
				}
				}

				// A trigger counts only when an event system exists and the pointer is not over a
				// UI element. Otherwise the frame is handled as a release.
				if (this.fire && UnityEngine.EventSystems.EventSystem.current != null && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
				{
					// An active air strike takes the trigger instead, and the rifle does not fire.
					if (AirStrikeBoost.Instance != null && AirStrikeBoost.Instance.IsActive)
					{
						AirStrikeBoost.Instance.Fire();
					}
					else
					{
						// Set on every trigger frame, so the release branch below knows that
						// firing happened.
						this.justStopedFiring = true;
						bool result = this.Fire();

						if (result)
						{
							this.StartBulletCamera = true;
						}
					}
				}
				else
				{
					// Release edge: clears firing and re-arms the spin-up sound for the next
					// burst.
					if (this.justStopedFiring)
					{
						this.firing = false;
						this.justStopedFiring = false;
						this.justStartedFiring = true;

						SoundManager.instance.PlaySound("gatling_gun_stop", 0.25f, 128);

						if (this.fireBackgroundSoundSource != null && this.fireBackgroundSoundSource.isPlaying)
						{
							SoundManager.instance.StopLoopedSound(this.fireBackgroundSoundSource);
						}
					}

					this.cartridgeEmission.enabled = false;
					this.rotateObject.RotationSpeed = Mathf.Lerp(this.rotateObject.RotationSpeed, 0.0f, Time.deltaTime * 5);
				}
			}

			if (this.barrelMesh)
			{
				// The shader receives the raw level, so with maxOverheat 1.0 it gets a value from
				// 0 to 1.
				this.barrelMesh.material.SetFloat("_Heating", this.overheatingLevel);
			}
		}

		/// <summary>
		/// The zoom divides a 60 degree base field of view. For example, MinZoom 2 gives 30
		/// degrees.
		/// </summary>
		protected override void UpdateFadeInScope()
		{
			this.previousRifleState = this.rifleState;
			this.rifleState = RifleState.RIFLESTATE_IN_SCOPE;

			Camera.main.fieldOfView = 60.0f / (this.RifleProperties.General.MinZoom);
		}

		protected override void UpdateReloadState()
		{
			this.StartRecoil = false;

			// Outside the bullet camera the countdown uses unscaled time, so slow motion does not
			// change the fire interval. Inside the bullet camera it follows scaled time.
			if (!this.InBulletCamera)
			{
				this.currentReloadTimeLeft -= Time.unscaledDeltaTime;
			}
			else
			{
				this.currentReloadTimeLeft -= Time.deltaTime;
			}

			if (!this.playedReloadSound)
			{
				// The reload animation starts once, when half of ReloadTime remains.
				// playedReloadSound stops it from restarting.
				if (this.currentReloadTimeLeft <= (this.RifleProperties.General.ReloadTime * 0.5f))
				{
					this.playedReloadSound = true;
					if (this.scopeAnimator)
					{
						this.scopeAnimator.Play("Base Layer.ScopeAimingReload", -1, 0.0f);
					}
				}
			}

			// When the countdown ends the state returns to normal, so the next frame reads the
			// trigger again.
			if (this.currentReloadTimeLeft <= 0.0f)
			{
				this.previousRifleState = this.rifleState;
				this.rifleState = RifleState.RIFLESTATE_NORMAL;
				this.playedReloadSound = false;
			}
		}

		/// <summary>
		/// During a clip change, bullets reappear in proportion to the time elapsed. For example,
		/// ClipChangeTime 3 and ClipSize 30 give 0.1 s per bullet, so after 1.25 s the first 12
		/// slots are enabled.
		/// </summary>
		protected override void UpdateHUD(bool enableAllInClip)
		{
			if (this.rifleState == RifleState.RIFLESTATE_CLIP_CHANGE)
			{				
				float timeForEachBullet = this.RifleProperties.General.ClipChangeTime / RifleProperties.General.ClipSize;
				float timeGone = this.RifleProperties.General.ClipChangeTime - this.currentClipChangeTimeLeft;

				int bulletsShown = (int)(timeGone / timeForEachBullet);
				Vector2 position = new Vector2(10, Screen.height - 30);

				for (int bulletIter = 0; bulletIter < bulletsShown; ++bulletIter)
				{
					SniperHud.SetBulletState(bulletIter, SniperHud.BulletState.BULLET_ENABLED);
				}
			}
			else if (enableAllInClip)
			{
				for (int bulletIter = 0; bulletIter < this.currentClipSize; ++bulletIter)
				{
					SniperHud.SetBulletState(bulletIter, SniperHud.BulletState.BULLET_ENABLED);
				}
			}
		}

		/// <summary>
		/// Refreshes currentAimProperties from FindAimTarget, which takes no spread argument,
		/// unlike the FindRandomAimTarget call in Fire.
		/// </summary>
		protected override void CheckAimImpact()
		{
			Transform cameraTransform = Camera.main.transform;
			this.currentAimProperties = PhysicsHelpers.FindAimTarget();
		}

		private void Update()
		{
			// While the bullet camera is active, the loop sound is stopped and everything else is
			// skipped, so heat, input and the reload countdown pause here.
			if (this.InBulletCamera)
			{
				if (this.fireBackgroundSoundSource && this.fireBackgroundSoundSource.isPlaying)
				{
					SoundManager.instance.StopLoopedSound(this.fireBackgroundSoundSource);
				}

				return;
			}

			this.overheatSlider.value = this.overheatingLevel;
			// Color.Lerp clamps its factor, so any level at or above 1 shows full red.
			this.sliderImage.color = Color.Lerp(Color.white, Color.red, this.overheatingLevel);

			// Only the normal and reload states do anything in this dispatch.
			switch (this.rifleState)
			{
				case RifleState.RIFLESTATE_NORMAL:
				{
					this.UpdateNormalState();
				}
				break;

				case RifleState.RIFLESTATE_RELOAD:
				{
					this.UpdateReloadState();
				}
				break;
			}

			// While overheated, UpdateNormalState handles the drain instead, which keeps the level
			// pinned during overHeatedTimer. Clamping at zero stops the level from going negative
			// between bursts.
			if (!this.overheated)
			{
				if (this.firing)
				{
					this.overheatingLevel -= this.cooling * Time.deltaTime;
				}
				else
				{
					this.overheatingLevel -= this.coolingReplenish * Time.deltaTime;
				}

				this.overheatingLevel = Mathf.Max(0.0f, this.overheatingLevel);
			}
		}

		/// <summary>
		/// Picks the first component type that matches the hit object, applies HitDamage times
		/// DamageBoostFactor, and chooses a particle and a sound. A surface effect or the pooled
		/// particle is placed along the hit normal. If no body part or dodger or heavy object was
		/// hit, nearby soldiers get a zero-damage near-miss notification. Enemies in range of the
		/// impact are alerted last.
		/// </summary>
		public override void HandleHitDamage(PhysicsHelpers.AimHitProperties hitProperties)
		{
			bool foundBodypart = false;
			bool playDefaultSound = true;
			float soundVolume = 1.0f;

			ParticleType particleType = ParticleType.DIRT_IMPACT_MINIGUN;

			Terrain isTerrain = hitProperties.AimObject.GetComponent<Terrain>();
			SurfaceImpactEffect surfaceImpactComponent = hitProperties.AimObject.GetComponent<SurfaceImpactEffect>();

			// Terrain gets only an impact effect. The dirt sound plays only when the pooled
			// particle is used.
			if (isTerrain)
			{
				if (surfaceImpactComponent)
				{
					GameObject impactEffectNew = GameObject.Instantiate<GameObject>(surfaceImpactComponent.surfaceImpactEffect);
					impactEffectNew.transform.position = hitProperties.AimPoint;

					Vector3 impactNormal = hitProperties.AimNormal;

					// A zero normal would make LookRotation degenerate, so the effect faces back
					// along the ray instead.
					if (impactNormal.sqrMagnitude == 0.0f)
					{
						impactNormal = -hitProperties.AimRay.direction;
					}

					impactEffectNew.transform.rotation = Quaternion.LookRotation(impactNormal);
				}
				else
				{
					GameObject impactEffectNew = CommonParticlePool.GetPooledEffect(particleType);
					impactEffectNew.transform.position = hitProperties.AimPoint;

					Vector3 impactNormal = hitProperties.AimNormal;

					if (impactNormal.sqrMagnitude == 0.0f)
					{
						impactNormal = -hitProperties.AimRay.direction;
					}

					impactEffectNew.transform.rotation = Quaternion.LookRotation(impactNormal);

					if (hitProperties.AimObject != null)
					{
						SoundManager.instance.PlaySound("player_bullet_impact_on_dirt", soundVolume, hitProperties.AimPoint, 300.0f, 128);
					}
				}
			}
			else
			{
				// A body part routes damage to every controller it references: soldier, sniper and
				// civilian.
				BodyPart bodyPart = hitProperties.AimObject.GetComponent<BodyPart>();

				if (bodyPart != null)
				{
					if (bodyPart.BodyPartType == BodyPart.BodyPartId.BODYPART_HEAD)
					{
						AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.HeadShoot);
						DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.HeadshotEnemys);
						SoundManager.instance.PlaySound("player_bullet_impact_on_head_in_helmet", soundVolume, hitProperties.AimPoint, 200.0f, 128);
					}
					else
					{
						SoundManager.instance.PlaySound("player_bullet_impact_on_body_in_uniform", soundVolume, hitProperties.AimPoint, 200.0f, 128);
					}

					Soldier2Controller soldierController = bodyPart.SoldierController;

					if (soldierController != null)
					{
						// Damage is HitDamage * DamageBoostFactor. For example, 50 with a 1.5
						// boost deals 75. The result is passed with the body part type, so the
						// controller can weight it.
						soldierController.IsHitBy(null, hitProperties.AimRay, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor), bodyPart.BodyPartType);
					}

					SniperSoldierController sniperController = bodyPart.SniperController;

					if (sniperController != null)
					{
						sniperController.IsHitBy(null, hitProperties.AimRay, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor), bodyPart.BodyPartType);
					}

					CivilianController civilianController = bodyPart.CivilianController;

					// Civilians are hit only when the body part also has a body collider script,
					// which the ragdoll reaction needs.
					if (civilianController != null)
					{
						MLSpace.BodyColliderScript bodyColliderScript = bodyPart.BodyColliderScript;

						if (bodyColliderScript != null)
						{
							civilianController.IsHitBy(null, hitProperties.AimRay,
								this.transform.position, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor));

							civilianController.HandleReactionToRagdoll(bodyColliderScript, hitProperties.AimRay.direction, false);
						}						
					}

					// Blood replaces the dirt particle. foundBodypart skips the near-miss sweep,
					// because the target was hit directly.
					particleType = ParticleType.BLOOD;
					playDefaultSound = false;
					foundBodypart = true;

					HitCross();

				}
				else
				{
					VehicleHealth vehicleHealth = hitProperties.AimObject.GetComponent<VehicleHealth>();
					Vehicle vehicle = null;

					if (vehicleHealth != null)
					{
						// Vehicles take a fixed 20 * DamageBoostFactor, not the rifle's HitDamage.
						vehicleHealth.TakeDamage(20.0f * this.DamageBoostFactor, default(Vector3));
						particleType = ParticleType.METAL_IMPACT_MINIGUN;
						SoundManager.instance.PlaySound("player_bullet_impact_on_metall_object", soundVolume, hitProperties.AimPoint, 200.0f, 128);

						vehicle = hitProperties.AimObject.GetComponent<Vehicle>();
						playDefaultSound = false;

						HitCross();
					}
					else
					{
						InteractiveObject hitObject = hitProperties.AimObject.transform.GetComponent<InteractiveObject>();

						if (hitObject != null)
						{
							// Dodger and heavy objects count as direct hits, so no near-miss sweep
							// follows. Both use the default particle with no impact sound.
							if (hitObject.ObjectType == InteractiveObject.InteractiveObjectType.DODGER)
							{
								hitObject.IsHitBy(null, hitProperties.AimRay, this.transform.position, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor));
								hitObject.IsShotAt(null, this.transform.position);
								playDefaultSound = false;
								foundBodypart = true;
							}
							else if (hitObject.ObjectType == InteractiveObject.InteractiveObjectType.HEAVY)
							{
								hitObject.IsHitBy(null, hitProperties.AimRay, this.transform.position, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor));
								hitObject.IsShotAt(null, this.transform.position);
								playDefaultSound = false;
								foundBodypart = true;
							}
							else if (hitObject.ObjectType == InteractiveObject.InteractiveObjectType.HELICOPTER)
							{
								hitObject.TakeDamage(this.rifleProperties.General.HitDamage * this.DamageBoostFactor, default(Vector3));
								hitObject.IsShotAt(null, this.transform.position);
								particleType = ParticleType.METAL_IMPACT_MINIGUN;
								SoundManager.instance.PlaySound("player_bullet_impact_on_metall_object", soundVolume, hitProperties.AimPoint, 200.0f, 128);

								playDefaultSound = false;
							}
							else if (hitObject.IsDrone)
							{
								hitObject.TakeDamage(this.rifleProperties.General.HitDamage * this.DamageBoostFactor, default(Vector3));
								hitObject.IsShotAt(null, this.transform.position);
								particleType = ParticleType.METAL_IMPACT_MINIGUN;
								SoundManager.instance.PlaySound("player_bullet_impact_on_metall_object", soundVolume, hitProperties.AimPoint, 200.0f, 128);

								playDefaultSound = false;
							}

							// The hit cross plays for any interactive object, even one whose type
							// matches none of the branches above.
							HitCross();

						}
						else
						{
							ShieldComponent shield = hitProperties.AimObject.transform.GetComponent<ShieldComponent>();

							if (shield != null)
							{
								shield.HandleDamage(null, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor));

								HitCross();
							}
							else
							{
								PowerBag powerBag = hitProperties.AimObject.transform.GetComponent<PowerBag>();

								if (powerBag != null)
								{
									powerBag.TakeDamage(null, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor));

									HitCross();
								}
							}
						}
					}
				}

				// Ragdoll hits show blood no matter which branch ran above.
				GameObject ragdoll = GameHelpers.FindParentRecursive(hitProperties.AimObject, "AlienSoldierRagdoll");

				if (ragdoll)
				{
					particleType = ParticleType.BLOOD;
					playDefaultSound = false;
				}
				else
				{
					// This check runs for every non-terrain, non-ragdoll hit, so it can override a
					// particle type chosen above with metal.
					InvestigateObject investigationObject = hitProperties.AimObject.GetComponent<InvestigateObject>();

					if (investigationObject != null)
					{
						investigationObject.IsHitBy(null, hitProperties.AimRay, this.rifleProperties.General.HitDamage * this.DamageBoostFactor);
						particleType = ParticleType.METAL_IMPACT_MINIGUN;
						SoundManager.instance.PlaySound("player_bullet_impact_on_metal", soundVolume, hitProperties.AimPoint, 200.0f, 128);

						playDefaultSound = false;
					}
				}

				// A SurfaceImpactEffect prefab takes precedence over the pooled particle for the
				// type chosen above.
				SurfaceImpactEffect surface = hitProperties.AimObject.GetComponent<SurfaceImpactEffect>();

				if (surface)
				{
					GameObject impactEffectNew = GameObject.Instantiate<GameObject>(surface.surfaceImpactEffect);
					impactEffectNew.transform.position = hitProperties.AimPoint;

					Vector3 impactNormal = hitProperties.AimNormal;

					if (impactNormal.sqrMagnitude == 0.0f)
					{
						impactNormal = -hitProperties.AimRay.direction;
					}

					impactEffectNew.transform.rotation = Quaternion.LookRotation(impactNormal);
				}
				else
				{
					GameObject impactEffectNew = CommonParticlePool.GetPooledEffect(particleType);
					impactEffectNew.transform.position = hitProperties.AimPoint;

					Vector3 impactNormal = hitProperties.AimNormal;

					if (impactNormal.sqrMagnitude == 0.0f)
					{
						impactNormal = -hitProperties.AimRay.direction;
					}

					impactEffectNew.transform.rotation = Quaternion.LookRotation(impactNormal);
				}

				if (playDefaultSound && hitProperties.AimObject != null)
				{
					SoundManager.instance.PlaySound("player_bullet_impact_on_dirt", soundVolume, hitProperties.AimPoint, 300.0f, 128);
				}
			}

			// Near-miss sweep within 5 m. Each collider with a soldier controller, or with a body
			// part whose soldier or sniper controller is set, gets a zero-damage hit along a ray
			// from the rifle. Several colliders of one soldier mean several notifications.
			if (!foundBodypart)
			{				
				Collider[] colliderArray = Physics.OverlapSphere(hitProperties.AimPoint, 5.0f);

				for (int colliderIter = 0; colliderIter < colliderArray.Length; ++colliderIter)
				{
					SoldierBaseController soldierController = colliderArray[colliderIter].GetComponent<SoldierBaseController>();
					BodyPart bodyPart = colliderArray[colliderIter].GetComponent<BodyPart>();

					if (soldierController)
					{
						soldierController.IsHitBy(null, new Ray(this.transform.position, (soldierController.transform.position - this.transform.position)), 0.0f, BodyPart.BodyPartId.BODYPART_NOT_SET);
					}
					else if (bodyPart)
					{
						if (bodyPart.SoldierController)
						{
							bodyPart.SoldierController.IsHitBy(null, new Ray(this.transform.position,
								(bodyPart.transform.position - this.transform.position)), 0.0f, BodyPart.BodyPartId.BODYPART_NOT_SET);
						}
						else if (bodyPart.SniperController)
						{
							bodyPart.SniperController.IsHitBy(null, new Ray(this.transform.position,
								(bodyPart.transform.position - this.transform.position)), 0.0f, BodyPart.BodyPartId.BODYPART_NOT_SET);
						}
					}
				}
			}

			// Alerts enemy-team targets within InformObjectsOnFiredAtRange of the impact,
			// including after direct hits.
			GameHelpers.AlertTargetsInRange(null, hitProperties.AimPoint, InteractiveObject.InformObjectsOnFiredAtRange, TeamIdentifier.Team.TEAM_ENEMY);
		}

		/// <summary>
		/// Raises the trigger for non-mouse input. On Windows the mouse read in UpdateNormalState
		/// overwrites it.
		/// </summary>
		public override void ShootRifle()
		{
			this.fire = true;
		}

		public override void StopShooting()
		{
			this.fire = false;
		}

		/// <summary>
		/// Called each trigger frame in the normal state. No shot is fired until the barrel nears
		/// full speed or while the shot would reach the heat cap. A shot that goes off switches the
		/// rifle to the reload state for ReloadTime.
		/// </summary>
		protected override bool Fire()
		{
			this.rotateObject.RotationSpeed = Mathf.Lerp(this.rotateObject.RotationSpeed, this.maxRotationSpeed, Time.deltaTime * 20);

			if (this.justStartedFiring)
			{
				this.firing = true;
				this.justStartedFiring = false;
				SoundManager.instance.PlaySound("gatling_gun_start", 0.25f, 128);
			}

			// Spin-up gate. For example, with maxRotationSpeed 720 the gun fires only once the
			// speed is at least 719. A lerp factor of deltaTime*20 at 60 fps removes two thirds of
			// the gap each frame, so this takes about 17 frames.
			if (Mathf.Abs(this.rotateObject.RotationSpeed) < (Mathf.Abs(this.maxRotationSpeed) - 1.0f))
			{
				return false;
			}

			if (this.fireBackgroundSoundSource == null)
			{
				// The looping run sound is created once and replayed later, because the release
				// and overheat paths stop it without discarding it.
				this.fireBackgroundSoundSource = SoundManager.instance.PlayLoopedSound("gatling_gun_run", 0.5f, 128);
			}
			else if (!this.fireBackgroundSoundSource.isPlaying)
			{
				this.fireBackgroundSoundSource.Play();
			}

			// Heat is added before the cap check, so the shot that reaches maxOverheat is not
			// fired, and the gun enters recovery.
			this.overheatingLevel += this.heating;
			
			if (this.overheatingLevel >= this.maxOverheat)
			{
				this.overheated = true;
				this.overheatingLevel = this.maxOverheat;
				this.cartridgeEmission.enabled = false;

				return false;
			}

			this.firing = true;
			bool soundType = false;

			Ray ray;
			// The ray follows the rifle mesh's forward direction with random spread. The resulting
			// ray also sets the visual bullet's direction below.
			currentAimProperties = PhysicsHelpers.FindRandomAimTarget(this.weaponSpread, rifleMeshObject.transform.forward, out ray);
			DestroyHitMarkers(this.bulletTransformArray);

			if (!currentAimProperties.ObjectHit)
			{
				Debug.Log("SniperRifle: Unable to find impact-point when firing rifle");
			}
			else
			{
				// One marker per hit point, parented to the hit object so the marker moves with
				// it.
				foreach (PhysicsHelpers.AimHitProperties aimHitProperties in currentAimProperties.AimHitPointList)
				{
					GameObject bulletEnd = new GameObject();
					bulletEnd.name = "BulletTrajectoryHit";
					bulletEnd.transform.position = aimHitProperties.AimPoint;
					bulletEnd.transform.parent = aimHitProperties.AimObject.transform;
					this.bulletTransformArray.Add(bulletEnd.transform);
				}
			}

			AudioSource sound = SoundManager.instance.PlaySound("player_assault", 0.5f, this.transform.position, 100.0f, 128);

			if (sound != null)
			{
				sound.reverbZoneMix = 0.0f;
				// Random.Range over integers excludes its upper bound, so the priority ranges from
				// 40 to 59.
				sound.priority = 50 + Random.Range(-10, 10);
				sound.GetComponent<KillMe>().LifeTime = 0.5f;
			}

			BodyPart bodyPart = null;

			if (currentAimProperties.ObjectHit)
			{
				// Scans the hit list from last to first, so the body part found is the last one
				// along the list.
				for (int aimHitPointIter = (currentAimProperties.AimHitPointList.Count - 1); aimHitPointIter >= 0; --aimHitPointIter)
				{
					bodyPart = currentAimProperties.AimHitPointList[aimHitPointIter].AimObject.GetComponent<BodyPart>();

					if (bodyPart != null)
					{
						soundType = true;
						break;
					}
				}
			}

			// Turns off the HUD slot at index currentClipSize - 1.
			SniperHud.SetBulletState(this.currentClipSize - 1, SniperHud.BulletState.BULLET_DISABLED);

			this.StartRecoil = true;

			// Count bullets
			SniperGamePlayer.ShotsFired++;

			// The reload state acts as the fire interval. Update skips trigger handling until
			// ReloadTime has passed.
			if (this.currentClipSize > 0)
			{
				this.currentReloadTimeLeft = this.RifleProperties.General.ReloadTime;
				this.rifleState = RifleState.RIFLESTATE_RELOAD;
			}
		   
			if (soundType)
			{
				Soldier2Controller soldierController = bodyPart.SoldierController;

				if(soldierController != null)
				{
					float maxHealthLeftAt = soldierController.CalculateHealthReduction(bodyPart.BodyPartType, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor));		
					float currentHealth = (soldierController.HealthComponent.Health - maxHealthLeftAt);

					if (currentHealth <= 0.0f)
					{
						if (GameHelpers.EnemiesInScene == 1)
						{
						}
					}
				}

				SniperSoldierController sniperController = bodyPart.SniperController;

				if (sniperController != null)
				{
					float maxHealthLeftAt = sniperController.CalculateHealthReduction(bodyPart.BodyPartType, (this.rifleProperties.General.HitDamage * this.DamageBoostFactor));
					float currentHealth = (sniperController.HealthComponent.Health - maxHealthLeftAt);

					if (currentHealth <= 0.0f)
					{
						if (GameHelpers.EnemiesInScene == 1)
						{
						}
					}
				}
			}

			// If the pool yields no object, the shot still counts, but no visual bullet is
			// launched.
			GameObject bulletInstance = this.bulletPool.GetPooledObj();
			SniperRifleBullet sniperRifleBullet = null;

			if (bulletInstance != null)
			{
				sniperRifleBullet = bulletInstance.GetComponent<SniperRifleBullet>();
				sniperRifleBullet.Init(this.bulletPool);
				sniperRifleBullet.BulletStartPosition = Camera.main.transform.position;
				sniperRifleBullet.BulletStartForward = ray.direction;
			}

			this.cartridgeEmission.enabled = true;

			GameObject muzzleFlashInstance = this.muzzleFlashPool.GetPooledObj();

			if (muzzleFlashInstance != null)
			{
				muzzleFlashInstance.transform.position = this.muzzleFlashAnchor.transform.position;
				muzzleFlashInstance.transform.rotation = rifleMeshObject.transform.rotation;
				muzzleFlashInstance.transform.parent = this.muzzleFlashAnchor.transform;
				muzzleFlashInstance.transform.localScale = Vector3.one;
				// The muzzle flash is given the pool it came from.
				muzzleFlashInstance.GetComponent<DestroyParticleScript>().particlePool = this.muzzleFlashPool;
			}

			if (sniperRifleBullet != null)
			{
				// Reset runs after Init and after the start position and direction are set, so it
				// sees the values for this shot.
				sniperRifleBullet.Reset();
			}

			return false;
		}
	}
}
