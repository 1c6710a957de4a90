/*
 * Runs a sniper rifle as a per-frame state machine. Update reads keyboard and mouse input,
 * refreshes the aim trace, syncs the HUD fire button with the ammo count and then calls the
 * handler for the current rifleState. Raising the scope moves NORMAL → TO_SCOPE → FADE_OUT_RIFLE →
 * FADE_IN_SCOPE → IN_SCOPE, and lowering it moves FADE_OUT_SCOPE → FADE_IN_RIFLE → FROM_SCOPE →
 * NORMAL; shots detour through RELOAD and clip swaps through CLIP_CHANGE. Input and the public
 * methods StartAim, StopAim and ChangeClip only set the enterAimState, exitAimState and changeClip
 * flags, and the state handlers consume those flags on later frames. Fire traces the aim and
 * spends a round, then either asks for the bullet camera or launches a pooled bullet;
 * HandleHitDamage applies the damage, sounds and impact effects for one hit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using tactical.utility;
using tactical.misc;
using tactical.characters;
using tactical.characters.soldier2;
using tactical.characters.sniper;
using tactical.characters.civilian;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.scene;
using tactical.sound;
using tactical.hud;
using tactical.hud.sniper;
using tactical.camera;
using tactical.softboost;
using tactical.objects.vehicles;

namespace tactical.objects.weapons
{
	/// <summary>
	/// Sniper rifle controller class.
	/// Shooting can also be triggered externally via ShootRifle().
	/// </summary>
	public class SniperRifle : Rifle
	{
		/// <summary>
		/// Set to true in Awake when the scene contains an EnemyWaveController.
		/// </summary>
		private bool isWaveLevel;

		/// <summary>
		/// Bullet pool created in Activate with a size of 8. Fire takes one bullet from it for
		/// every shot that does not hand off to the bullet camera, and passes the pool to the
		/// bullet's Init.
		/// </summary>
		private GameObjectPool bulletPool;

		private GameObject hitCross;
		/// <summary>
		/// Looked up lazily in HandleHitDamage under the scope's "hitcross" child. HitCross uses it
		/// to trigger the hit marker animation.
		/// </summary>
		private Animator hitCrossAnimator;

		/// <summary>
		/// Found by name in Awake. Its Animator plays the kick-back and reload animations, and its
		/// "hitcross" child supplies the hit marker.
		/// </summary>
		private GameObject scope;

		/// <summary>
		/// Supplies the bullet-camera activation settings that Fire reads, with separate settings
		/// for wave levels and plain sniper levels.
		/// </summary>
		private CameraController cameraController;

		/// <summary>
		/// Marker transforms placed at each hit point of a shot. Fire passes the previous set to
		/// DestroyHitMarkers before it adds the markers for the new shot.
		/// </summary>
		private List<Transform> debugObjectList = new List<Transform>();

		#region Unity
		
		public SniperRifle() : base()
		{
		}


		/// <summary>
		/// Sets up the components and pools that the state machine uses later. Activate, called
		/// from Start, then places the rifle and fills the clip.
		/// </summary>
		void Awake()
		{
			rifleType = RifleType.RIFLE_SNIPER;
			// Without SniperSceneParameters, currentClipCount keeps whatever value the base class
			// gives it.
			if(SniperSceneParameters.Instance)
				currentClipCount = SniperSceneParameters.Instance.InitialClipCount;

			StartBulletCamera = false;
			InBulletCamera = false;

			if (FindObjectOfType<EnemyWaveController> () != null)
				isWaveLevel = true;

			cameraController = FindObjectOfType<CameraController> ();
			weaponAnimator = rifleMeshObject.GetComponent<Animator> ();

			scope = GameObject.Find ("ScopeMesh");
			if (scope)
			{
				scopeAnimator = scope.GetComponent<Animator> ();
			}

			// Init properties for tap target positions
			followTarget = GetComponent<FollowTarget>();
			// An existing FollowTarget is reused; a new one is added only when none is present.
			if (!followTarget)
			{
				followTarget = gameObject.AddComponent<FollowTarget>();
			}
			followTarget.isHitmanTarget = true;
			followTarget.timeForFollowing = 0.5f;
			// Clears any stale targets, so the rifle turns only after a tap places a target
			// through SpawnTargetAndRotateTowardsIt.
			followTarget.GetTargets().Clear();

			pressedTargetPool = gameObject.AddComponent<GameObjectPool>();
			// The template object is created in the scene and handed to the pool with a size of 5.
			// Its KillMe LifeTime of 1 second limits how long each tap marker is meant to last.
			GameObject target = new GameObject("PressedTarget");
			KillMe killMe = target.AddComponent<KillMe>();
			killMe.LifeTime = 1.0f;
			
			pressedTargetPool.Init(target, 5);
		}

		// Use this for initialization
		void Start ()
		{
			// Places the rifle at the main camera's pose and resets the clip, the HUD and the
			// state before the first Update.
			Activate(false);

			music = FindObjectOfType<MusicController>();

			hasBailedOut = false;
		}

		/// <summary>
		/// Copies the main camera's pose onto the rifle, then writes it back to the camera. Setting
		/// forward rebuilds the camera rotation from the forward vector with world up, so any roll
		/// the camera had is dropped.
		/// </summary>
		protected override void Activate(bool translate)
		{
			// set starting position and rotation based on main 3rd person camera to obtain
			// the correct game start position and rotation
			transform.position = Camera.main.transform.position;
			transform.rotation = Camera.main.transform.rotation;
			
			// set main camera to starting position and rotation
			Camera.main.transform.position = transform.position;
			Camera.main.transform.forward = transform.forward;
			
			currentClipSize = RifleProperties.General.ClipSize;
			// HideAllBullets clears every icon. UpdateHUD(true) then re-enables icons 0 to
			// ClipSize-1, because the state is set to NORMAL first and the timed CLIP_CHANGE
			// branch is skipped.
			SniperHud.HideAllBullets();
			
			currentClipChangeTimeLeft = RifleProperties.General.ClipChangeTime;
			
			rifleState = RifleState.RIFLESTATE_NORMAL;
			UpdateHUD(true);

			bulletPool = gameObject.AddComponent<GameObjectPool>();
			// One bullet prefab is loaded from Resources and instantiated to serve as the pool
			// template, and the pool holds 8 bullets.
			bulletPool.Init((GameObject)Instantiate(Resources.Load("SniperRifleBullet")), 8);
		}

		/// <summary>
		/// Only the Windows editor and the Windows player count as desktop. On other platforms the
		/// mouse-button aim and fire code in the state handlers does nothing.
		/// </summary>
		private static bool IsDesktopPlatform()
		{
			return Application.platform == RuntimePlatform.WindowsEditor ||
			       Application.platform == RuntimePlatform.WindowsPlayer;
		}

		/// <summary>
		/// Handles a pending clip change and aim requests while the rifle is lowered. With
		/// UnlimitedClipCount the count is raised and never lowered, so the count &gt; 0 check
		/// passes for any non-negative count. With a limited supply and no clips left, changeClip
		/// stays set and the check repeats every frame.
		/// </summary>
		protected override void UpdateNormalState()
		{
			if (changeClip)
			{
				if (SniperSceneParameters.Instance.UnlimitedClipCount)
					currentClipCount++;

				if (currentClipCount > 0)
				{
					if (!SniperSceneParameters.Instance.UnlimitedClipCount)
						currentClipCount--;

					currentClipChangeTimeLeft = RifleProperties.General.ClipChangeTime;
					enterAimState = false;
					// Setting previousRifleState to NONE tells UpdateClipChangeState to return to
					// NORMAL instead of IN_SCOPE when the clip change finishes.
					previousRifleState = RifleState.RIFLESTATE_NONE;
					rifleState = RifleState.RIFLESTATE_CLIP_CHANGE;
				}
			}

			// right mouse button raises the scope on desktop
			if (Input.GetMouseButtonDown(1))
			{
				if (IsDesktopPlatform())
					enterAimState = true;
			}

			if (CanEnterScope)
			{
				// EnterAimState only acts when enterAimState has been set by the right mouse
				// button or by StartAim.
				EnterAimState();
			}
		}

		/// <summary>
		/// Waits until the AimUp clip on animator layer 0 has played through at least once
		/// (normalizedTime of 1 or more). It then clears WeaponUp and moves to the fade that swaps
		/// the rifle mesh for the scope overlay.
		/// </summary>
		protected override void UpdateToScopeState()
		{
			Animator animator = rifleMeshObject.GetComponent<Animator>();
			bool isAimingUp = animator.GetCurrentAnimatorStateInfo(0).IsName("AimUp");
			float normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			bool animationFinished = normalizedTime >= 1.0f;
			if (isAimingUp && animationFinished)
			{
				animator.SetBool("WeaponUp", false);
				previousRifleState = rifleState;
				rifleState = RifleState.RIFLESTATE_FADE_OUT_RIFLE;
			}
		}

		/// <summary>
		/// Lasts one frame. It hides the rifle mesh, shows the scope overlay, switches the HUD to
		/// scope mode and starts the screen fade before moving to FADE_IN_SCOPE.
		/// </summary>
		protected override void UpdateFadeOutRifle()
		{
			rifleMeshObject.SetActive(false);
			scopeMeshObject.SetActive(true);
			if (scopeMeshObject)
			{
				RectTransform scopeRect = (RectTransform)scopeMeshObject.transform;
				// Zeroing both offsets makes the scope rect exactly cover its anchors.
				scopeRect.offsetMin = new Vector2(0.0f, 0.0f);
				scopeRect.offsetMax = new Vector2(0.0f, 0.0f);
			}

			SniperHud.SetHudState(SniperHud.SniperHudState.SNIPERHUD_SCOPE);
			FullscreenFader.FadeOut(transitionFadeOutTime);
			previousRifleState = rifleState;
			rifleState = RifleState.RIFLESTATE_FADE_IN_SCOPE;
		}

		/// <summary>
		/// Lasts one frame. The field of view is 60 divided by MinZoom; MinZoom 4 gives 15 degrees,
		/// and Update then computes ZoomFactor as 60 / 15 = 4.
		/// </summary>
		protected override void UpdateFadeInScope()
		{
			previousRifleState = rifleState;
			rifleState = RifleState.RIFLESTATE_IN_SCOPE;
			Camera.main.fieldOfView = 60.0f / RifleProperties.General.MinZoom;
		}

		/// <summary>
		/// Handles firing, scope exit and clip requests while looking through the scope. After a
		/// shot that leaves rounds in the clip, Fire switches to RELOAD, so a held trigger under
		/// autoFire does not fire again until the reload finishes. An empty clip keeps the state
		/// IN_SCOPE and routes presses to the empty-clip branch.
		/// </summary>
		protected override void UpdateInScopeState()
		{
			StartRecoil = false;

			if (IsDesktopPlatform())
			{
				bool fireInput = Input.GetKeyDown(KeyCode.Mouse0);
				if (autoFire)
					fireInput = Input.GetKey(KeyCode.Mouse0);

				// Clicks that land on a UI element are ignored, so HUD buttons do not also fire
				// the rifle.
				if (fireInput && !EventSystem.current.IsPointerOverGameObject())
				{
					// An active air strike takes the click in place of a rifle shot and spends no
					// ammo.
					if (AirStrikeBoost.Instance.IsActive)
					{
						AirStrikeBoost.Instance.Fire();
					}
					else if (currentClipSize > 0)
					{
						if (WolfPackBoost.Instance.IsActive)
							WolfPackBoost.Instance.ShootIfAble();

						SniperHud.Instance.ActivateFireButton();
						// Fire returns true only when it chose the bullet camera for a killing
						// shot. In that case no bullet was spawned, and the flag lets the bullet
						// camera take over.
						bool startBulletCamera = Fire();
						if (startBulletCamera)
						{
							StartBulletCamera = true;
						}
					}
					else
					{
						SoundManager.instance.PlaySound("player_rifle_shooting_w_empty_clip", 1.0f, 128);
						// The counter grows with each dry pull. IndicateEmptyClip receives it, and
						// UpdateClipChangeState resets it to 0.
						numTimesTriedToShootWithEmptyClip++;
						SniperHud.IndicateEmptyClip(numTimesTriedToShootWithEmptyClip);
						SniperHud.Instance.DeactivateFireButton();
					}
				}
			}

			// right mouse button lowers the scope on desktop
			if (Input.GetMouseButtonDown(1))
			{
				if (IsDesktopPlatform())
					exitAimState = true;
			}

			// An active pan to a target cancels any exit request from this frame, so the scope
			// cannot be lowered mid-pan.
			if (PanToTargetHelper.Instance.GetIsActive())
				exitAimState = false;

			// Called every frame. It only acts when exitAimState is set.
			ExitAimState();

			// The clip is not swapped while scoped. The rifle is lowered first, and because
			// changeClip stays set, UpdateNormalState starts the clip change once NORMAL is
			// reached. UpdateFadeOutScope overwrites the NONE written here.
			if (changeClip)
			{
				if (SniperSceneParameters.Instance.UnlimitedClipCount)
					currentClipCount++;

				if (currentClipCount > 0)
				{
					currentClipChangeTimeLeft = RifleProperties.General.ClipChangeTime;
					enterAimState = false;
					SniperGamePlayer.Reloads++;
					previousRifleState = RifleState.RIFLESTATE_NONE;
					rifleState = RifleState.RIFLESTATE_FADE_OUT_SCOPE;
				}
			}
		}

		/// <summary>
		/// Lasts one frame. It restores the rifle mesh and the normal HUD, resets the field of view
		/// to 60 (ZoomFactor 1) and restarts the AimDown animation from its beginning.
		/// </summary>
		protected override void UpdateFadeOutScope()
		{
			scopeMeshObject.SetActive(false);
			rifleMeshObject.SetActive(true);
			enterAimState = false;

			SniperHud.SetHudState(SniperHud.SniperHudState.SNIPERHUD_NORMAL);
			FullscreenFader.FadeOut(transitionFadeOutTime);
			Camera.main.fieldOfView = 60.0f;

			Animator animator = rifleMeshObject.GetComponent<Animator>();
			animator.Play("AimDown");
			animator.SetBool("WeaponUp", false);
			animator.SetBool("WeaponDown", true);

			SoundManager.instance.PlaySound("player_lowers_rifle", 0.5f, 128);
			previousRifleState = rifleState;
			rifleState = RifleState.RIFLESTATE_FADE_IN_RIFLE;
		}

		/// <summary>
		/// A one-frame pass-through that leaves the fade running while FROM_SCOPE waits for the
		/// animation.
		/// </summary>
		protected override void UpdateFadeInRifle()
		{
			previousRifleState = rifleState;
			rifleState = RifleState.RIFLESTATE_FROM_SCOPE;
		}

		/// <summary>
		/// Mirrors UpdateToScopeState: it waits for AimDown to finish, then sets Idle. Update's
		/// R-key reload check needs Idle to be true in NORMAL. Leaving the scope also ends an
		/// active air strike.
		/// </summary>
		protected override void UpdateFromScopeState()
		{
			Animator animator = rifleMeshObject.GetComponent<Animator>();
			bool isAimingDown = animator.GetCurrentAnimatorStateInfo(0).IsName("AimDown");
			bool animationFinished = animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
			if (isAimingDown && animationFinished)
			{
				animator.SetBool("WeaponDown", false);
				animator.SetBool("Idle", true);
				previousRifleState = rifleState;
				rifleState = RifleState.RIFLESTATE_NORMAL;

				if (AirStrikeBoost.Instance.IsActive)
					AirStrikeBoost.Instance.Deactivate();
			}
		}

		/// <summary>
		/// Cycles the bolt between shots; Fire enters this state after any shot that leaves rounds
		/// in the clip. The timer uses unscaled time normally and scaled time during the bullet
		/// camera, so cycling slows along with the slowed game time.
		/// </summary>
		protected override void UpdateReloadState()
		{
			if (currentClipSize != RifleProperties.General.ClipSize)
			{
				StartRecoil = false;

				if (!InBulletCamera)
					currentReloadTimeLeft -= Time.unscaledDeltaTime;
				else
					currentReloadTimeLeft -= Time.deltaTime;

				if (!playedReloadSound)
				{
					// The reload sound plays once, when half the time is left; with a ReloadTime
					// of 1.0 it plays at 0.5 seconds or less.
					if (currentReloadTimeLeft <= RifleProperties.General.ReloadTime * 0.5f)
					{
						SoundManager.instance.PlaySound("sniper_rifle_reload", 1.0f, 128);
						playedReloadSound = true;
						if (scopeAnimator)
						{
							scopeAnimator.Play("Base Layer.ScopeAimingReload", -1, 0.0f);
						}
					}
				}

				if (currentReloadTimeLeft <= 0.0f)
				{
					previousRifleState = rifleState;
					rifleState = RifleState.RIFLESTATE_IN_SCOPE;
					playedReloadSound = false;
					SoundManager.instance.PlaySound("casing", 0.5f, 128);
				}
			}
			else
			{
				// A full clip has nothing to cycle, so the rifle returns to the scope at once.
				rifleState = RifleState.RIFLESTATE_IN_SCOPE;
			}
		}

		/// <summary>
		/// Runs the timed clip swap. On the first frame changeClip is still set, so the reload
		/// animation starts, the indicator appears and the flag is cleared. After that the timer
		/// counts down with scaled time while the slider and the sound follow it.
		/// </summary>
		protected override void UpdateClipChangeState()
		{
			StartRecoil = false;
			inScope = false;
			// Resetting the dry-fire counter makes the empty-clip indication start over after the
			// swap.
			numTimesTriedToShootWithEmptyClip = 0;

			if (changeClip)
			{
				SniperHud.Instance.reloadIndicatorObject.SetActive(true);
				weaponAnimator.SetBool("ReloadUp", false);
				weaponAnimator.SetBool("ReloadDown", true);
				weaponAnimator.SetBool("Idle", false);
				weaponAnimator.SetBool("WeaponUp", false);
				weaponAnimator.SetBool("WeaponDown", false);
				changeClip = false;
			}

			if (!playedChangeClipSound && currentClipChangeTimeLeft < 0.25f)
			{
				playedChangeClipSound = true;
				SoundManager.instance.PlaySound("player_rifle_tier_four_changing_mag", 1.0f, 128);
			}

			// The slider shows elapsed progress measured before this frame's decrement. With a
			// ClipChangeTime of 2.0 and 0.5 seconds left, it shows 0.75.
			SniperHud.Instance.reloadSlider.value = 1.0f - currentClipChangeTimeLeft / RifleProperties.General.ClipChangeTime;
			currentClipChangeTimeLeft -= Time.deltaTime;

			if (currentClipChangeTimeLeft <= 0.0f)
			{
				weaponAnimator.SetBool("ReloadUp", true);
				weaponAnimator.SetBool("ReloadDown", false);
				weaponAnimator.SetBool("Idle", false);
				weaponAnimator.SetBool("WeaponUp", false);
				weaponAnimator.SetBool("WeaponDown", false);
				isChanging = false;
				playedChangeClipSound = false;

				// Both calls run while the state is still CLIP_CHANGE, so each takes the timed
				// branch of UpdateHUD and ignores its argument. At this point the elapsed time is
				// at least ClipChangeTime.
				UpdateHUD(false);
				SniperHud.Instance.reloadIndicatorObject.SetActive(false);
				currentClipSize = RifleProperties.General.ClipSize;
				UpdateHUD(true);

				// A previousRifleState of NONE, set when the change started from NORMAL, returns
				// the rifle to NORMAL; any other value returns it to IN_SCOPE.
				if (previousRifleState == RifleState.RIFLESTATE_NONE)
					rifleState = RifleState.RIFLESTATE_NORMAL;
				else
					rifleState = RifleState.RIFLESTATE_IN_SCOPE;

				previousRifleState = rifleState;
			}
		}

		/// <summary>
		/// Only ever enables bullet icons; Fire disables them one at a time. During a clip change
		/// the icons fill over time: a ClipChangeTime of 2.0 and a ClipSize of 5 give 0.4 seconds
		/// per bullet, so 1.0 second elapsed enables indices 0 and 1. In other states it enables
		/// indices 0 to currentClipSize-1 only when enableAllInClip is true.
		/// </summary>
		protected override void UpdateHUD(bool enableAllInClip)
		{
			if (rifleState == RifleState.RIFLESTATE_CLIP_CHANGE)
			{
				float timePerBullet = RifleProperties.General.ClipChangeTime / RifleProperties.General.ClipSize;
				float elapsedTime = RifleProperties.General.ClipChangeTime - currentClipChangeTimeLeft;
				int bulletsLoaded = (int)(elapsedTime / timePerBullet);
				for (int i = 0; i < bulletsLoaded; i++)
				{
					SniperHud.SetBulletState(i, SniperHud.BulletState.BULLET_ENABLED);
				}
			}
			else if (enableAllInClip)
			{
				for (int i = 0; i < currentClipSize; i++)
				{
					SniperHud.SetBulletState(i, SniperHud.BulletState.BULLET_ENABLED);
				}
			}
		}

		/// <summary>
		/// An aim request made during a clip change or after bailing out is dropped, not deferred.
		/// Otherwise the rifle-raise animation starts and the state moves to TO_SCOPE.
		/// </summary>
		private void EnterAimState()
		{
			if (rifleState == RifleState.RIFLESTATE_CLIP_CHANGE || hasBailedOut)
				enterAimState = false;

			if (enterAimState)
			{
				SoundManager.instance.PlaySound("player_raises_rifle_to_look_through_scope", 0.5f, 128);
				enterAimState = false;
				inScope = true;
				weaponAnimator.SetBool("Idle", false);
				weaponAnimator.SetBool("WeaponUp", true);
				weaponAnimator.SetBool("WeaponDown", false);
				previousRifleState = rifleState;
				rifleState = RifleState.RIFLESTATE_TO_SCOPE;
			}
		}

		/// <summary>
		/// Stops a held breath, starts the fade-in and begins lowering the scope. After bailing
		/// out, the flag stays set and nothing happens.
		/// </summary>
		private void ExitAimState()
		{
			if (exitAimState && !hasBailedOut)
			{
				exitAimState = false;
				inScope = false;

				if (GameHelpers.IsHoldingBreath)
					GameHelpers.StopHoldBreath(false);

				FullscreenFader.FadeIn(transitionFadeInTime);
				previousRifleState = rifleState;
				rifleState = RifleState.RIFLESTATE_FADE_OUT_SCOPE;
			}
		}

		protected override void CheckAimImpact()
		{
			// Refreshes currentAimProperties from the current view. Update calls this every frame
			// unless the bullet camera is running.
			currentAimProperties = PhysicsHelpers.FindAimTarget();
		}

		// Update is called once per frame
		private void Update ()
		{
			// Holding R requests a clip change either in NORMAL with the Idle animator flag set,
			// or in IN_SCOPE. Because && binds tighter than ||, the Idle check applies only to
			// NORMAL. Unlike ChangeClip, this path does not check whether the clip is full.
			// Because it uses GetKey, the request is repeated while the key is held.
			if(Input.GetKey(KeyCode.R))
			{
				// you can only reload if the rifle is fully visible and you are not at a particle pan
				if(rifleState == RifleState.RIFLESTATE_NORMAL && weaponAnimator.GetBool("Idle") || 
				   rifleState == RifleState.RIFLESTATE_IN_SCOPE)
				{
					if(!PanToTargetHelper.Instance.GetIsActive())
					{
						changeClip = true;
						isChanging = true;

						if(GameHelpers.IsHoldingBreath)
							GameHelpers.StopHoldBreath(false);
					}
				}
			}

			// Converts the field of view to a zoom factor: 60 degrees gives 1, and 15 degrees
			// gives 4.
			ZoomFactor = 60.0f / Camera.main.fieldOfView;

			// The aim trace is skipped while the bullet camera runs. Each dodger under the
			// crosshair that is not busy attacking another target gets hover time from the rifle's
			// position.
			if (!InBulletCamera)
			{
				CheckAimImpact();
				for (int i=0; i<currentAimProperties.AimHitPointList.Count; i++)
				{
					InteractiveObject interactiveObject = currentAimProperties.AimHitPointList[i].AimObject.GetComponent<InteractiveObject>();
					if (interactiveObject != null && interactiveObject.ObjectType == InteractiveObject.InteractiveObjectType.DODGER)
					{
						tactical.characters.dodger.DodgerController dodger = (tactical.characters.dodger.DodgerController) interactiveObject;
						if (!dodger.IsAttackingAnotherTarget())
						{
							dodger.UpdateHoveringTime(this.transform.position);
						}
					}
				}

				UpdateAimPoint();
			}

			// Syncs the fire button with the ammo left in the current clip every frame, which
			// overrides the button calls made by the state handlers.
			if (currentClipSize <= 0)
			{
				SniperHud.Instance.DeactivateFireButton();
			}
			else
			{
				SniperHud.Instance.ActivateFireButton();
			}
			
			// Runs the handler for the current state. States without a case here do nothing this
			// frame.
			switch (rifleState)
			{
				case RifleState.RIFLESTATE_NORMAL:
				{
					UpdateNormalState();
					break;
				}
					
				case RifleState.RIFLESTATE_TO_SCOPE:
				{
					UpdateToScopeState();
					break;
				}
					
				case RifleState.RIFLESTATE_FADE_OUT_RIFLE:
				{
					UpdateFadeOutRifle();
					break;
				}
					
				case RifleState.RIFLESTATE_FADE_IN_SCOPE:
				{
					UpdateFadeInScope();
					break;
				}

				case RifleState.RIFLESTATE_IN_SCOPE:
				{
					UpdateInScopeState();
					break;
				}
					
				case RifleState.RIFLESTATE_FADE_OUT_SCOPE:
				{
					UpdateFadeOutScope();
					break;
				}
					
				case RifleState.RIFLESTATE_FADE_IN_RIFLE:
				{
					UpdateFadeInRifle();
					break;
				}

				case RifleState.RIFLESTATE_FROM_SCOPE:
				{
					UpdateFromScopeState();
					break;
				}
					
				case RifleState.RIFLESTATE_RELOAD:
				{
					UpdateReloadState();
					break;
				}
					
				case RifleState.RIFLESTATE_CLIP_CHANGE:
				{
					UpdateClipChangeState();
					break;
				}
			}
		}

		/// <summary>
		/// Resolves one hit by checking components on the hit object in order: BodyPart; otherwise
		/// InteractiveObject; otherwise shield and power bag. It then checks VehicleHealth (only
		/// when checkDestructable is false), InvestigateObject and an alien ragdoll parent, and
		/// finally shows an impact effect and alerts enemies. PlaySound starts true, and every
		/// recognised hit clears it so the dirt sound is skipped. particleType starts as dirt.
		/// </summary>
		public override void HandleHitDamage(PhysicsHelpers.AimHitProperties hitProperties)
		{
			bool hitcharacter = false;
			bool PlaySound = true;
			bool checkDestructable = false;
			float volume = 1.0f;
			ParticleType particleType = ParticleType.DIRT_IMPACT_SNIPER;

			// The hit-cross lookup is retried on every hit until an animator is found.
			if(!hitCrossAnimator)
			{
				GameObject hitCrossObject = GameHelpers.FindChildRecursive(scope, "hitcross");
				if(hitCrossObject != null)
				{
					hitCrossAnimator = hitCrossObject.GetComponent<Animator>();
				}
			}

			// find out what we hit
			BodyPart bodyPart = hitProperties.AimObject.GetComponent<BodyPart>();
			// A body part hit records achievements, plays a head or body sound and passes the
			// damage to whichever controller the part references. The damage is HitDamage ×
			// DamageBoostFactor, so a HitDamage of 50 with a boost of 1.5 deals 75.
			if (bodyPart != null)
			{
				if(bodyPart.BodyPartType == BodyPart.BodyPartId.BODYPART_LOWER_ARM ||
				   bodyPart.BodyPartType == BodyPart.BodyPartId.BODYPART_UPPER_ARM)
				{
					AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.ArmShots);
				}
				else if(bodyPart.BodyPartType == BodyPart.BodyPartId.BODYPART_LOWER_LEG ||
				        bodyPart.BodyPartType == BodyPart.BodyPartId.BODYPART_UPPER_LEG)
				{
					AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.LegShots);
				}

				if (bodyPart.BodyPartType == BodyPart.BodyPartId.BODYPART_HEAD)
				{
					AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.HeadShoot);
					DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.HeadshotEnemys);
					SoundManager.instance.PlaySound("player_bullet_impact_on_head_in_helmet", volume, hitProperties.AimPoint, 200.0f, 128);
				}
				else
				{
					SoundManager.instance.PlaySound("player_bullet_impact_on_body_in_uniform", volume, hitProperties.AimPoint, 200.0f, 128);
				}

				Soldier2Controller soldier = bodyPart.SoldierController;
				if (soldier != null)
				{
					soldier.IsHitBy(null, hitProperties.AimRay, RifleProperties.General.HitDamage * DamageBoostFactor, bodyPart.BodyPartType);
				}

				SniperSoldierController sniper = bodyPart.SniperController;
				if(sniper != null)
				{
					sniper.IsHitBy(null, hitProperties.AimRay, RifleProperties.General.HitDamage * DamageBoostFactor, bodyPart.BodyPartType);
				}
				
				CivilianController civilian = bodyPart.CivilianController;
				// A civilian takes damage and reacts as a ragdoll only when the body part has a
				// collider script.
				if (civilian != null)
				{
					MLSpace.BodyColliderScript colliderScript = bodyPart.BodyColliderScript;
					if (colliderScript != null)
					{
						civilian.IsHitBy(null, hitProperties.AimRay, this.transform.position, RifleProperties.General.HitDamage * DamageBoostFactor);
						civilian.HandleReactionToRagdoll(colliderScript, hitProperties.AimRay.direction, false);
					}
				}

				particleType = ParticleType.BLOOD;

				HitCross();

				PlaySound = false;
				hitcharacter = true;
			}
			else
			{
				// did we hit an interactive object?
				InteractiveObject interactiveObject = hitProperties.AimObject.transform.GetComponent<InteractiveObject>();
				if (interactiveObject != null)
				{
					// checkDestructable set to true blocks the vehicle-damage branch further down.
					// TRUCK, TANK, JEEP and GENERIC objects reset it to false, so a VehicleHealth
					// on the same object still takes damage.
					checkDestructable = true;
                    
					if (interactiveObject.ObjectType == InteractiveObject.InteractiveObjectType.TRUCK ||
					    interactiveObject.ObjectType == InteractiveObject.InteractiveObjectType.TANK ||
					    interactiveObject.ObjectType == InteractiveObject.InteractiveObjectType.JEEP)
					{
						checkDestructable = false;
					}
					else if(interactiveObject.ObjectType == InteractiveObject.InteractiveObjectType.DODGER)
					{
						interactiveObject.IsHitBy(null, hitProperties.AimRay, transform.position, RifleProperties.General.HitDamage * DamageBoostFactor);
						interactiveObject.IsShotAt(null, transform.position);
						
						PlaySound = false;
						// Setting hitcharacter for dodgers and heavies stops the impact particle
						// from being parented to the object further down.
						hitcharacter = true;
					}
					else if(interactiveObject.ObjectType == InteractiveObject.InteractiveObjectType.HEAVY)
					{
						interactiveObject.IsHitBy(null, hitProperties.AimRay, transform.position, RifleProperties.General.HitDamage * DamageBoostFactor);
						interactiveObject.IsShotAt(null, transform.position);
						
						PlaySound = false;
						hitcharacter = true;
					}
					else if(interactiveObject.ObjectType == InteractiveObject.InteractiveObjectType.HELICOPTER)
					{
						interactiveObject.TakeDamage(RifleProperties.General.HitDamage * DamageBoostFactor, Vector3.zero);
						interactiveObject.IsShotAt(null, transform.position);
						
						particleType = ParticleType.METAL_IMPACT_SNIPER;
						SoundManager.instance.PlaySound("player_bullet_impact_on_metall_object", volume,
						                                hitProperties.AimPoint, 200.0f, 128);
						
						PlaySound = false;
					}
					else if(interactiveObject.IsDrone)
					{
						interactiveObject.TakeDamage(RifleProperties.General.HitDamage * DamageBoostFactor, Vector3.zero);
						interactiveObject.IsShotAt(null, transform.position);
						
						particleType = ParticleType.METAL_IMPACT_SNIPER;
						SoundManager.instance.PlaySound("player_bullet_impact_on_metall_object", volume,
						                                hitProperties.AimPoint, 200.0f, 128);
						
						PlaySound = false;
					}
					else if(interactiveObject.ObjectType == InteractiveObject.InteractiveObjectType.GENERIC)
					{
						checkDestructable = false;
					}

					HitCross();
				}
				else
				{
					ShieldComponent shield = hitProperties.AimObject.transform.GetComponent<ShieldComponent>();
					if(shield != null)
					{
						shield.HandleDamage(null, RifleProperties.General.HitDamage * DamageBoostFactor);
						HitCross();
					}

					PowerBag powerbag = hitProperties.AimObject.transform.GetComponent<PowerBag>();
					if(powerbag != null)
					{
						powerbag.TakeDamage(null, RifleProperties.General.HitDamage * DamageBoostFactor);
						HitCross();
					}
				}
			}

			// aimed at vehicle?
			VehicleHealth vehicleHealth = hitProperties.AimObject.GetComponent<VehicleHealth>();
			Vehicle vehicle = null;
			// This branch also runs for body parts and for objects with none of the components
			// above, so any VehicleHealth there is damaged too. The damage is base × boost + base
			// × tech bonus; with a base of 50, a boost of 1 and a tech bonus of 0.2, that is 60.
			// Vehicles immortal to the sniper rifle take 0 but still show the metal effects.
			if (false == checkDestructable)
			{
				if (vehicleHealth != null)
				{
					float damage = (RifleProperties.General.HitDamage * DamageBoostFactor) + (RifleProperties.General.HitDamage * TechModifiers.vehicleDamageIncrease[GamePlayerStats.TechHardTargetDamageBoost]);
					if (vehicleHealth.ImmortalToSniperRifle == true)
						damage = 0;

					vehicleHealth.TakeDamage(damage, Vector3.zero);

					particleType = ParticleType.METAL_IMPACT_SNIPER;
					SoundManager.instance.PlaySound("player_bullet_impact_on_metall_object", volume, hitProperties.AimPoint, 200.0f, 128);

					vehicle = hitProperties.AimObject.GetComponent<Vehicle>();

					HitCross();

					PlaySound = false;
				}
			}

			// An investigatable object takes the same base damage and shows a metal impact,
			// regardless of which branch handled the hit above.
			InvestigateObject investigatableObject = hitProperties.AimObject.GetComponent<InvestigateObject>();
			if (investigatableObject != null)
			{
				investigatableObject.IsHitBy(null, hitProperties.AimRay, RifleProperties.General.HitDamage * DamageBoostFactor);

				particleType = ParticleType.METAL_IMPACT_SNIPER;
				SoundManager.instance.PlaySound("player_bullet_impact_on_metal", volume, hitProperties.AimPoint, 200.0f, 128);
				HitCross();
				PlaySound = false;
			}

			GameObject alienGameObject = null;
			// The assignment inside the condition stores the ragdoll parent for the parenting
			// check below, and UnityEngine.Object converts to bool for the test. Hits on an alien
			// ragdoll show blood and skip the dirt sound.
			if(alienGameObject = GameHelpers.FindParentRecursive(hitProperties.AimObject, "AlienSoldierRagdoll"))
			{
				particleType = ParticleType.BLOOD;
				PlaySound = false;
			}

			// A SurfaceImpactEffect on the hit object replaces the pooled particle with a freshly
			// instantiated effect. A zero-length hit normal falls back to the reversed ray
			// direction.
			SurfaceImpactEffect surfaceEffect = hitProperties.AimObject.GetComponent<SurfaceImpactEffect>();
			if(surfaceEffect)
			{
				GameObject effect = (GameObject)GameObject.Instantiate(surfaceEffect.surfaceImpactEffect);
				effect.transform.position = hitProperties.AimPoint;
				Vector3 normal = hitProperties.AimNormal;
				if(normal.sqrMagnitude == 0.0f)
					normal = -hitProperties.AimRay.direction;
				effect.transform.rotation = Quaternion.LookRotation(normal);
			}
			else
			{
				// show impact particle
				GameObject ps = CommonParticlePool.GetPooledEffect(particleType);
				// Returning here when the pool has no effect also skips the dirt sound and the
				// enemy alert further down.
				if (ps == null) {
					return;
				}
				ps.transform.position = hitProperties.AimPoint;
				Vector3 normal = hitProperties.AimNormal;
				if(normal.sqrMagnitude == 0.0f)
					normal = -hitProperties.AimRay.direction;

				// Only non-character hits parent the particle to the object, so it moves with the
				// object, and face it along the normal. Character hits leave the particle at the
				// hit point with its pooled rotation.
				if (hitcharacter == false && alienGameObject == null)
				{
					ps.transform.parent = hitProperties.AimObject.gameObject.transform;
					ps.transform.rotation = Quaternion.LookRotation(normal);
				}
			}

			// The dirt sound plays only when no earlier branch claimed the hit.
			if (PlaySound == true && hitProperties.AimObject != null)
			{
				SoundManager.instance.PlaySound("player_bullet_impact_on_dirt", volume, hitProperties.AimPoint, 300.0f, 128);
			}

			// Alert Npcs if we like it or not
			GameHelpers.AlertTargetsInRangeBlocked(null, hitProperties.AimPoint, 
			                            hitProperties.AimNormal, InteractiveObject.InformObjectsOnFiredAtRange, TeamIdentifier.Team.TEAM_ENEMY);
		}

		/// <summary>
		/// Does nothing until HandleHitDamage has found the hit-cross animator.
		/// </summary>
		public void HitCross()
		{
			if(hitCrossAnimator)
			{
				hitCrossAnimator.SetTrigger("hit");
			}
		}

		/// <summary>
		/// The external fire path. Unlike the desktop path in UpdateInScopeState, it checks no
		/// rifle state, ignores the air strike and wolf pack boosts and leaves the fire button
		/// alone. Fire still applies its own pan and bail-out checks.
		/// </summary>
		public override void ShootRifle()
		{
			Debug.Log("ShootRifle");

			// you can only shoot if you have ammo left in your current clip and you are not currently shooting
			if(currentClipSize > 0)
			{
				bool startBulletCamera = Fire();
				if(startBulletCamera)
				{
					StartBulletCamera = true;
				}
			}
			else
			{
				SoundManager.instance.PlaySound("player_rifle_shooting_w_empty_clip", 1.0f, 128);
				numTimesTriedToShootWithEmptyClip++;
				SniperHud.IndicateEmptyClip(numTimesTriedToShootWithEmptyClip);
			}
		}

		public override void SpawnTargetAndRotateTowardsIt(Vector3 touchPos)
		{
			// Casts a ray from the touched screen point with an empty ignore list.
			PhysicsHelpers.AimProperties aimProperties = PhysicsHelpers.FindAimTarget(Camera.main.ScreenPointToRay(touchPos), new List<Collider>());

			// only show target if we have a valid sniper position
			if(!aimProperties.BlockerFound)
				return;

			// disable old targets
			followTarget.GetTargets().Clear();
			
			// place target into scene
			GameObject go = pressedTargetPool.GetPooledObj();
			// The pooled marker is placed at the blocking hit point and handed to FollowTarget.
			// Awake set FollowTarget's follow time to 0.5 seconds and the marker's KillMe lifetime
			// to 1 second.
			go.transform.position = aimProperties.BlockingHitProperties.AimPoint;
			followTarget.AddTarget(go.transform);
			followTarget.WakeUp();
		}

		public override void StartAim()
		{
			// Only sets the flag. UpdateNormalState acts on it on the next frame in which
			// CanEnterScope holds.
			enterAimState = true;
		}

		public override void StopAim()
		{
			// Only sets the flag. ExitAimState acts on it during IN_SCOPE, unless a pan to a
			// target is active.
			exitAimState = true;
		}

		/// <summary>
		/// Unlike the R key in Update, this path rejects a full clip but checks neither the Idle
		/// animator flag nor an active pan, and it does not set isChanging.
		/// </summary>
		public override void ChangeClip()
		{
			// you can only reload if the rifle is fully visible and you are not at a particle pan
			if(rifleState == RifleState.RIFLESTATE_IN_SCOPE || 
			   rifleState == RifleState.RIFLESTATE_NORMAL)
			{
				// check if clip is already full
				if(currentClipSize != RifleProperties.General.ClipSize)
				{
					changeClip = true;

					if(GameHelpers.IsHoldingBreath)
						GameHelpers.StopHoldBreath(false);
				}
			}
		}

		#endregion

		/// <summary>
		/// Decides whether a killing shot uses the bullet camera. With ACTIVATE_RANDOM and a
		/// percent of 0.3, a uniform draw of 0.3 or less, which happens about 30% of the time,
		/// activates it. A percent of 1 or more always activates it. Types not listed here give
		/// false.
		/// </summary>
		bool ShouldActivateBulletCamera( CameraController.BulletCameraActivationType type, float activationPercent,
		                                bool isLastEnemy )
		{
			bool activateBulletCam = false;
			switch (type)
			{
				case CameraController.BulletCameraActivationType.ACTIVATE_ALWAYS:
				{
					activateBulletCam = true;
					break;
				}
				case CameraController.BulletCameraActivationType.ACTIVATE_NEVER:
				{
					activateBulletCam = false;
					break;
				}
				case CameraController.BulletCameraActivationType.ACTIVATE_ON_LAST_ENEMY:
				{
					activateBulletCam = isLastEnemy;
					break;
				}
				case CameraController.BulletCameraActivationType.ACTIVATE_RANDOM:
				{
					activateBulletCam = (UnityEngine.Random.Range(0.0f,1.0f) <= activationPercent);
					break;
				}
			}
			return activateBulletCam;
		}

		/// <summary>
		/// Fires one round. A busy pan helper that should not shoot, or a bailed-out player,
		/// returns false before any ammo is spent. Otherwise the shot is traced fresh, the
		/// kick-back plays, markers and sound are produced and a round is taken from the clip. If
		/// the shot will kill an enemy soldier or sniper and the bullet camera is chosen, it
		/// returns true before recoil and bullet spawn. Otherwise it launches a pooled bullet and
		/// returns false, so false alone does not tell the caller whether a shot happened.
		/// </summary>
		protected override bool Fire()
		{

			if ((!PanToTargetHelper.Instance.CheckIfFree()) && (!PanToTargetHelper.Instance.ShouldShoot()))
				return false;


			if (PanToTargetHelper.Instance.GetIsActive())
				PanToTargetHelper.Instance.SetIsActive(false);

			if (hasBailedOut)
				return false;

			// A fresh trace is taken because Update skips its own trace while the bullet camera
			// runs.
			currentAimProperties = PhysicsHelpers.FindAimTarget();

			bool hitKillzone = false;

			if(scopeAnimator)
			{
				scopeAnimator.Play("Base Layer.ScopeKickBack", -1, 0.0f);
			}

			// fill debug object list
			DestroyHitMarkers(debugObjectList);
			if (currentAimProperties.ObjectHit == false)
			{
				Debug.Log("SniperRifle: Unable to find impact-point when firing rifle");
			}
			else
			{

				foreach (PhysicsHelpers.AimHitProperties hitProps in currentAimProperties.AimHitPointList)
				{
					GameObject gameObject = new GameObject();
					gameObject.name = "BulletTrajectoryHit";
					gameObject.transform.position = hitProps.AimPoint;
					gameObject.transform.parent = hitProps.AimObject.transform;
						
					debugObjectList.Add(gameObject.transform);
				}
			}

			// play soundeffect
			SoundManager.instance.PlaySound(soundFx, 1.0f, 128);
			
			BodyPart bodyPart = null;
			// A negative index means no bullet-camera target, which rules out the bullet camera
			// for this shot.
			int bulletCameraTargetIndex = currentAimProperties.GetBulletCameraTargetIndex();
			bool hasTarget = (bulletCameraTargetIndex >= 0);

			if( currentAimProperties.ObjectHit )
			{
				// Walks the hit list backwards, so the last entry with a BodyPart is used.
				// ShotsHit rises once per shot, however many body parts were hit.
				for (int i=currentAimProperties.AimHitPointList.Count-1; i>=0; i--)
				{
					bodyPart = currentAimProperties.AimHitPointList[i].AimObject.GetComponent<BodyPart>();
					if (bodyPart != null)
					{
						SniperGamePlayer.ShotsHit++;
						hitKillzone = true;
						break;
					}
				}
			}

			// update hud clip visuals
			SniperHud.SetBulletState(currentClipSize-1, SniperHud.BulletState.BULLET_DISABLED);
			
			// decrease remaining bullet count for current clip
			currentClipSize--;
			SniperGamePlayer.ShotsFired++;

			// With 5 rounds before the shot, icon 4 was disabled and 4 remain, so the rifle cycles
			// through RELOAD. Firing the last round leaves currentClipSize at 0 and the state
			// unchanged.
			if(currentClipSize > 0)
			{
				// start clip change delay timer
				currentReloadTimeLeft = RifleProperties.General.ReloadTime;
				rifleState = RifleState.RIFLESTATE_RELOAD;
			}
			
			if (hitKillzone)
			{
				Soldier2Controller soldier = bodyPart.SoldierController;
				if (soldier != null && soldier.TeamIdComponent.IsEnemy &&
				    hasTarget)
				{
					float hitDamage = soldier.CalculateHealthReduction(bodyPart.BodyPartType, RifleProperties.General.HitDamage * DamageBoostFactor);
					// Predicts the kill before any damage is applied. With 60 health and a
					// reduction of 75, healthDiff is -15, so the shot counts as lethal. The shot
					// counts as the last enemy when the enemies left are no more than the
					// characters the shot passes through: 2 left and 2 hit qualifies.
					float healthDiff = soldier.HealthComponent.Health - hitDamage;
					// dead or about to die? 
					if (healthDiff <= 0)
					{
						bool isLastEnemy = (GameHelpers.EnemiesInScene <= CurrentAimProperties.NumberOfCharactersHit);
						CameraController.BulletCameraActivationType activation;
						float activationPercent;
						if(GameHelpers.IsWaveLevel)
						{
							activation = cameraController.BulletCameraActivationWave.bulletCameraActivationType;
							activationPercent = cameraController.BulletCameraActivationWave.bulletCameraActivationPercent;
						} else {
							activation = cameraController.BulletCameraActivationSniper.bulletCameraActivationType;
							activationPercent = cameraController.BulletCameraActivationSniper.bulletCameraActivationPercent;
						}

						if (ShouldActivateBulletCamera(activation, activationPercent, isLastEnemy))
						{
							return true;
						}
					}
				}

				// The sniper branch repeats the soldier check. It is reached when the soldier
				// branch did not return.
				SniperSoldierController sniper = bodyPart.SniperController;
				if (sniper != null && sniper.TeamIdComponent.IsEnemy &&
				    hasTarget)
				{
					float hitDamage = sniper.CalculateHealthReduction(bodyPart.BodyPartType, RifleProperties.General.HitDamage * DamageBoostFactor);
					float healthDiff = sniper.HealthComponent.Health - hitDamage;
					// dead or about to die? 
					if (healthDiff <= 0)
					{
						bool isLastEnemy = (GameHelpers.EnemiesInScene <= CurrentAimProperties.NumberOfCharactersHit);
						
						CameraController.BulletCameraActivationType activation;
						float activationPercent;
						if(GameHelpers.IsWaveLevel)
						{
							activation = cameraController.BulletCameraActivationWave.bulletCameraActivationType;
							activationPercent = cameraController.BulletCameraActivationWave.bulletCameraActivationPercent;
						} else {
							activation = cameraController.BulletCameraActivationSniper.bulletCameraActivationType;
							activationPercent = cameraController.BulletCameraActivationSniper.bulletCameraActivationPercent;
						}
						
						if (ShouldActivateBulletCamera(activation, activationPercent, isLastEnemy))
						{
							return true;
						}
					}
				}
			}
			
			// Only shots that did not switch to the bullet camera get recoil and a visible bullet.
			StartRecoil = true;
			
			GameObject newBullet = bulletPool.GetPooledObj();
			SniperRifleBullet sniperRifleBullet = newBullet.GetComponent<SniperRifleBullet>();
			sniperRifleBullet.Init(bulletPool);
			sniperRifleBullet.BulletStartPosition = Camera.main.transform.position;
			sniperRifleBullet.BulletStartForward = Camera.main.transform.forward;
			// The spawn offset is applied along the camera's own axes: an offset of (0.1, -0.2, 1)
			// starts the bullet 0.1 right, 0.2 down and 1 forward of the camera.
			Vector3 bulletOffsetFromCenter = SniperSceneParameters.Instance.BulletSpawnCameraOffset;
			Vector3 newPos = sniperRifleBullet.BulletStartPosition;
			newPos += (Camera.main.transform.up * bulletOffsetFromCenter.y);
			newPos += (Camera.main.transform.right * bulletOffsetFromCenter.x);
			newPos += (Camera.main.transform.forward * bulletOffsetFromCenter.z);
			sniperRifleBullet.BulletStartPosition = newPos;
			
			List<Vector3> listPositions = new List<Vector3>();
			// Builds the bullet's path. With no hits it gets two points 250 and 500 units ahead.
			// With one hit it gets the hit point plus a point 100 units beyond it. With more hits
			// it gets every hit point in list order.
			if (currentAimProperties.AimHitPointList.Count == 0)
			{
				Vector3 p = Camera.main.transform.position;
				p += Camera.main.transform.forward*250f;
				listPositions.Add(p);
				p = Camera.main.transform.position;
				p += Camera.main.transform.forward*500f;
				listPositions.Add(p);
			}
			else if (currentAimProperties.AimHitPointList.Count == 1)
			{
				listPositions.Add(currentAimProperties.AimHitPointList[0].AimPoint);
				listPositions.Add(currentAimProperties.AimHitPointList[0].AimPoint+Camera.main.transform.forward*100f);
			}
			else
			{
				for (int i = 0; i < currentAimProperties.AimHitPointList.Count; i++)
				{
					listPositions.Add(currentAimProperties.AimHitPointList[i].AimPoint);
				}
			}
			sniperRifleBullet.SetTrajectory(listPositions);
			sniperRifleBullet.Reset();

			return false;
		}

		/// <summary>
		/// Swaps the scope overlay and rifle mesh directly, without touching rifleState, the fade,
		/// the HUD or the field of view.
		/// </summary>
		public override void ToggleWeaponScopeView(bool showScope)
		{
			if (showScope)
			{
				scopeMeshObject.SetActive(true);
				rifleMeshObject.SetActive(false);
			}
			else
			{
				scopeMeshObject.SetActive(false);
				rifleMeshObject.SetActive(true);
			}
		}
	}
}
