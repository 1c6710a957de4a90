/*
 * Drives one AI soldier: each frame it ticks hit reactions, aim-layer blending, timed perception
 * and target choice, reload and a three-state rifle fire loop, then hands control to the active
 * behaviour object. Start builds a lookup of behaviour components indexed by behaviour type, sets
 * up health, damage, muzzle flash and a projectile pool, then starts the configured behaviour;
 * StartBehaviour later swaps behaviours by stopping the old one before starting the new one. Shots
 * are resolved at once by a raycast, while the pooled projectile is only a moving visual. A static
 * counter shared by every soldier caps how many rifle sounds play at once.
 */
using System;
using UnityEngine;
using tactical.characters.soldier2;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.objects.weapons;
using tactical.characters.soldier2.actions;
using tactical.scene;
using tactical.gamemode;

namespace tactical.characters.soldier2
{
	/// <summary>
	/// Receives routed physics triggers through PhysicsEventReceiver and builds on the perception,
	/// targeting and component references of SoldierBaseController.
	/// </summary>
	public class Soldier2Controller : SoldierBaseController, PhysicsEventReceiver
	{
		/// <summary>
		/// Target poses for the four aim-offset animator layers; BLEND_DONE means no blend is
		/// running.
		/// </summary>
		public enum AnimLayerBlendState
		{
			BLEND_DONE,
			BLEND_TO_STANDING,
			BLEND_TO_CROUCHING,
			BLEND_TO_PRONING,
			BLEND_TO_NON_ALERTED
		}

		/// <summary>
		/// Stance picked by GetRandomAttackType; the combat code that consumes it lies outside this
		/// class.
		/// </summary>
		public enum AttackType
		{
			ATTACK_STANDING,
			ATTACK_CROUCHING,
			ATTACK_PRONING
		}

		/// <summary>
		/// States of the rifle loop run by UpdateFireRifle: READY checks whether a burst may start,
		/// FIRE counts the burst down, WAIT holds a pause before returning to READY.
		/// </summary>
		private enum FireState
		{
			FIRESTATE_READY,
			FIRESTATE_FIRE,
			FIRESTATE_WAIT
		}

		/// <summary>
		/// Steps of the hit-reaction animation handshake driven by UpdateHitReaction; IDLE means
		/// none is running.
		/// </summary>
		private enum HitReactionState
		{
			HIT_REACTION_IDLE,
			HIT_REACTION_START_ANIM,
			HIT_REACTION_WAIT_ANIM_START,
			HIT_REACTION_WAIT_ANIM_END
		}
	

		/// <summary>
		/// When false, the soldier only fires if FireOverride is set (see UpdateFireStateReady).
		/// </summary>
		public bool CanAttackEnemy = true;

		public bool CanPerceptEnemies = true;

		[SerializeField]
		private bool printStateInfo;

		[SerializeField]
		private bool printEventHistory;

		[SerializeField]
		private bool canTakeCover = true;

		/// <summary>
		/// Read-only to behaviours through the matching public properties below; values are
		/// probabilities in 0..1.
		/// </summary>
		[SerializeField]
		private float probabilityToChangeCover = 0.5f;

		[SerializeField]
		private float probabilityToCrouchFire = 0.3f;

		[SerializeField]
		private float probabilityToProneFire = 0.3f;

		[SerializeField]
		private float probabilityToSprint = 0.75f;

		/// <summary>
		/// Scales shot spread in FireAtTarget and the chance of hitting the player; 1 means no
		/// spread cone.
		/// </summary>
		[Range(0.01f, 1f)]
		public float FireAccuracy = 1f;

		public float HitDamage = 1f;

		/// <summary>
		/// Position stored by UpdateVelocitySimulation so the next call can derive a velocity from
		/// the movement since then.
		/// </summary>
		private Vector3 positionLastFrame = Vector3.zero;

		[SerializeField]
		private float movingTurnSpeed = 360f;

		[SerializeField]
		private float stationaryTurnSpeed = 180f;

		public bool ImmediateSneakAttack;

		[SerializeField]
		private float moveSpeedMultiplier = 1f;

		[SerializeField]
		private float groundCheckDistance = 0.2f;

		[SerializeField]
		private Soldier2BehaviourType startBehaviour = Soldier2BehaviourType.BEHAVIOUR_COMBAT;

		[SerializeField]
		private string rifleFireSoundFile = string.Empty;

		/// <summary>
		/// Rifle ammo is counted in seconds of firing, not bullets: UpdateFireStateFire subtracts
		/// frame time while a burst runs.
		/// </summary>
		[SerializeField]
		private float rifleAmmoAfterReload = 7f;

		[SerializeField]
		private bool canReload = true;

		/// <summary>
		/// Burst and pause lengths are each drawn uniformly from these min/max pairs on every
		/// burst.
		/// </summary>
		[SerializeField]
		private float minFireBurstTime = 0.5f;

		[SerializeField]
		private float maxFireBurstTime = 1f;

		[SerializeField]
		private float minFireWaitTime = 0.1f;

		[SerializeField]
		private float maxFireWaitTime = 0.5f;

		/// <summary>
		/// Radius passed to GameHelpers.AlertTargetsInRange when this soldier fires in
		/// FireAtTarget.
		/// </summary>
		[SerializeField]
		private float fireAlertRange = 10f;

		private bool isGrounded;

		private float turnAmount;

		private float forwardAmount;

		private Vector3 groundNormal;

		/// <summary>
		/// Rebuilt in Start with seven slots; StartBehaviour indexes it by the integer value of
		/// Soldier2BehaviourType.
		/// </summary>
		[SerializeField]
		private Soldier2BaseBehaviour[] behaviourArray;

		[SerializeField]
		private Soldier2CombatBehaviour combatBehaviour;

		[SerializeField]
		private Soldier2SneakBehaviour sneakBehaviour;

		[SerializeField]
		private Soldier2CombatPlayerBehaviour combatPlayerBehaviour;

		[SerializeField]
		private Soldier2PatrolBehaviour patrolBehaviour;

		[SerializeField]
		private Soldier2ScriptedBehaviour scriptedBehaviour;

		[SerializeField]
		private Soldier2StaticBehaviour staticBehaviour;

		[SerializeField]
		private Soldier2DefendBehaviour defendBehaviour;

		/// <summary>
		/// Behaviour whose UpdateBehaviour runs each frame; set by StartBehaviour and dereferenced
		/// by several properties without a null check.
		/// </summary>
		private Soldier2BaseBehaviour activeBehaviour;

		[SerializeField]
		private GameObject muzzleFlashEffect;

		private ParticleSystem muzzleFlashEmitter;

		private AudioSource rifleFireAudioSource;

		[SerializeField]
		private Transform rifleTransform;

		/// <summary>
		/// Remaining seconds of firing; at or below zero NeedsReload becomes true.
		/// </summary>
		private float RifleAmmo;

		/// <summary>
		/// Counts down from 1.8 seconds while reloading; IsReloading is true while it is above
		/// zero.
		/// </summary>
		private float reloadTimeLeft;

		private bool isFiringRifle;

		/// <summary>
		/// Defaults to FIRESTATE_READY, so a new soldier may fire as soon as the READY checks pass.
		/// </summary>
		private Soldier2Controller.FireState fireState;

		private float fireBurstTimeLeft;

		private float fireWaitTimeLeft;

		/// <summary>
		/// Both countdowns start at 0 in Start, so the first Update runs the camera line-of-sight
		/// test and perception at once.
		/// </summary>
		private float timeLeftToEvaluateCameraLOS;

		private float timeLeftToPerceptObjects;

		private bool isAlerted;

		private int lowerWeaponAnimLayerIndex;

		[SerializeField]
		private bool startAlerted;

		/// <summary>
		/// Pending blend advanced each frame by UpdateAimLayerBlending.
		/// </summary>
		private Soldier2Controller.AnimLayerBlendState currentAimLayerBlendState;

		/// <summary>
		/// Defaults are replaced in Start by the indices the animator reports for the named layers.
		/// </summary>
		private int standingAimLayerIndex = 0;

		private int crouchingAimLayerIndex = 1;

		private int proningHorizontalAimLayerIndex = 2;

		private int proningVerticalAimLayerIndex = 3;

		/// <summary>
		/// Shared by all soldiers: incremented when a rifle sound starts and decremented only by
		/// the soldier holding that sound; capped at 4 in StartRifleFire.
		/// </summary>
		private static int numFireSounds = 0;

		private int fireCounter;

		private int hitCounter;

		/// <summary>
		/// Pool of 20 projectile visuals created in Start; FireAtTarget and FireAtTargetScripted
		/// take from it.
		/// </summary>
		private GameObjectPool projectilePool;

		private Color randomRolor = Color.yellow;

		/// <summary>
		/// Moves out of IDLE only when Update sees startHitReaction.
		/// </summary>
		private Soldier2Controller.HitReactionState currentHitReactionState;

		public bool CanTakeCover
		{
			get
			{
				return this.canTakeCover;
			}
		}

		public float ProbabilityToChangeCover
		{
			get
			{
				return this.probabilityToChangeCover;
			}
		}

		public float ProbabilityToCrouchFire
		{
			get
			{
				return this.probabilityToCrouchFire;
			}
		}

		public float ProbabilityToProneFire
		{
			get
			{
				return this.probabilityToProneFire;
			}
		}

		public float ProbabilityToSprint
		{
			get
			{
				return this.probabilityToSprint;
			}
		}

		public bool InCover { get; set; }

		public bool ArrivingAtCover { get; set; }

		public Soldier2ScriptedBehaviour ScriptedBehaviour
		{
			get
			{
				return this.scriptedBehaviour;
			}
		}

		public Soldier2BaseBehaviour ActiveBehaviour
		{
			get
			{
				return this.activeBehaviour;
			}
		}

		public bool Reload { get; set; }

		/// <summary>
		/// True while the reload countdown runs; UpdateFireStateReady refuses to start a burst
		/// during it.
		/// </summary>
		public bool IsReloading
		{
			get
			{
				return this.reloadTimeLeft > 0f;
			}
		}

		/// <summary>
		/// Becomes true once firing has drained the seconds of ammo; with Start's random ammo it
		/// can be true from the first frame.
		/// </summary>
		public bool NeedsReload
		{
			get
			{
				return this.RifleAmmo <= 0f;
			}
		}

		public bool CanReload
		{
			get
			{
				return this.canReload;
			}
		}

		public bool IsThrowingGrenade { get; set; }

		public bool IsSprinting { get; set; }

		public bool CanFireRifle { get; set; }

		public bool FireOverride { get; set; }

		/// <summary>
		/// Both properties read activeBehaviour.Type and so require a behaviour to be active.
		/// </summary>
		public bool IsScriptControlled
		{
			get
			{
				return this.activeBehaviour.Type == Soldier2BehaviourType.BEHAVIOUR_SCRIPTED;
			}
		}

		public bool IsAIControlled
		{
			get
			{
				return this.activeBehaviour.Type != Soldier2BehaviourType.BEHAVIOUR_SCRIPTED;
			}
		}

		public bool IsAlerted
		{
			get
			{
				return this.isAlerted;
			}
		}

		public bool SpawnGrenade { get; set; }

		public bool ReleaseGrenade { get; set; }

		public bool IsCrouching { get; set; }

		public bool IsProning { get; set; }

		/// <summary>
		/// Either snaps the four aim layers to the target pose at once, or records the pose so
		/// UpdateAimLayerBlending eases toward it over later frames.
		/// </summary>
		public void ActivateAimLayer(Soldier2Controller.AnimLayerBlendState blendState, bool immediate = false)
		{
			// Passing BLEND_DONE with immediate set matches no branch and only clears any pending
			// blend.
			if (immediate)
			{
				if (blendState == Soldier2Controller.AnimLayerBlendState.BLEND_TO_NON_ALERTED)
				{
					this.LerpAimLayer(this.standingAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.crouchingAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.proningHorizontalAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.proningVerticalAimLayerIndex, 0f, true);
				}
				else if (blendState == Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING)
				{
					this.LerpAimLayer(this.standingAimLayerIndex, 1f, true);
					this.LerpAimLayer(this.crouchingAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.proningHorizontalAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.proningVerticalAimLayerIndex, 0f, true);
				}
				else if (blendState == Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING)
				{
					this.LerpAimLayer(this.standingAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.crouchingAimLayerIndex, 1f, true);
					this.LerpAimLayer(this.proningHorizontalAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.proningVerticalAimLayerIndex, 0f, true);
				}
				else if (blendState == Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING)
				{
					this.LerpAimLayer(this.standingAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.crouchingAimLayerIndex, 0f, true);
					this.LerpAimLayer(this.proningHorizontalAimLayerIndex, 1f, true);
					this.LerpAimLayer(this.proningVerticalAimLayerIndex, 1f, true);
				}
				// The snap is complete, so any earlier pending blend is dropped.
				this.currentAimLayerBlendState = Soldier2Controller.AnimLayerBlendState.BLEND_DONE;
			}
			else
			{
				// A new deferred request replaces any blend still in progress.
				this.currentAimLayerBlendState = blendState;
			}
		}

		/// <summary>
		/// Advances the pending blend by one frame's step on all four layers and marks it done only
		/// when every layer has reached its target.
		/// </summary>
		private void UpdateAimLayerBlending()
		{
			if (this.currentAimLayerBlendState == Soldier2Controller.AnimLayerBlendState.BLEND_DONE)
			{
				return;
			}
			// Starts true and is ANDed with each layer's result, so a single layer still moving
			// keeps the blend running.
			bool flag = true;
			if (this.currentAimLayerBlendState == Soldier2Controller.AnimLayerBlendState.BLEND_TO_NON_ALERTED)
			{
				flag &= this.LerpAimLayer(this.standingAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.crouchingAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.proningHorizontalAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.proningVerticalAimLayerIndex, 0f, false);
			}
			if (this.currentAimLayerBlendState == Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING)
			{
				flag &= this.LerpAimLayer(this.standingAimLayerIndex, 1f, false);
				flag &= this.LerpAimLayer(this.crouchingAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.proningHorizontalAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.proningVerticalAimLayerIndex, 0f, false);
			}
			else if (this.currentAimLayerBlendState == Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING)
			{
				flag &= this.LerpAimLayer(this.standingAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.crouchingAimLayerIndex, 1f, false);
				flag &= this.LerpAimLayer(this.proningHorizontalAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.proningVerticalAimLayerIndex, 0f, false);
			}
			else if (this.currentAimLayerBlendState == Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING)
			{
				flag &= this.LerpAimLayer(this.standingAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.crouchingAimLayerIndex, 0f, false);
				flag &= this.LerpAimLayer(this.proningHorizontalAimLayerIndex, 1f, false);
				flag &= this.LerpAimLayer(this.proningVerticalAimLayerIndex, 1f, false);
			}
			// Example: going from standing to crouching at 2.5 weight per second takes about 0.4 s
			// before every layer is within 0.01 and the state returns to BLEND_DONE.
			if (flag)
			{
				this.currentAimLayerBlendState = Soldier2Controller.AnimLayerBlendState.BLEND_DONE;
			}
		}

		/// <summary>
		/// Moves one animator layer weight toward targetWeight, or sets it outright when immediate,
		/// and reports whether it is now within 0.01 of the target.
		/// </summary>
		private bool LerpAimLayer(int layerIndex, float targetWeight, bool immediate = false)
		{
			float num = this.AnimatorComponent.GetLayerWeight(layerIndex);
			if (immediate)
			{
				num = targetWeight;
			}
			else if (num < targetWeight)
			{
				// Step of 2.5 per second, clamped so the weight never overshoots; at 60 fps each
				// frame moves about 0.042.
				num = Mathf.Min(num + Time.deltaTime * 2.5f, targetWeight);
			}
			else
			{
				num = Mathf.Max(num - Time.deltaTime * 2.5f, targetWeight);
			}
			this.AnimatorComponent.SetLayerWeight(layerIndex, num);
			return Mathf.Abs(num - targetWeight) < 0.01f;
		}

		/// <summary>
		/// Order matters: layer indices and behaviours are set up before StartBehaviour runs at the
		/// end, because the behaviour and UpdateAimLayerBlending rely on them.
		/// </summary>
		private void Start()
		{
			base.Start();
			this.randomRolor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));
			this.timeLeftToEvaluateCameraLOS = 0f;
			this.timeLeftToPerceptObjects = 0f;
			// GetLayerIndex returns -1 for a layer name the animator does not have.
			this.lowerWeaponAnimLayerIndex = this.AnimatorComponent.GetLayerIndex("LowerWeapon");
			this.standingAimLayerIndex = this.AnimatorComponent.GetLayerIndex("AimOffset");
			this.crouchingAimLayerIndex = this.AnimatorComponent.GetLayerIndex("CrouchAimOffset");
			this.proningHorizontalAimLayerIndex = this.AnimatorComponent.GetLayerIndex("ProneAimOffsetHorizontal");
			this.proningVerticalAimLayerIndex = this.AnimatorComponent.GetLayerIndex("ProneAimOffsetVertical");
			// Slot order must match the numeric values of Soldier2BehaviourType, since
			// StartBehaviour indexes by (int)type; the loop below dereferences every slot, so all
			// seven serialized behaviours must be assigned.
			this.behaviourArray = new Soldier2BaseBehaviour[7];
			this.behaviourArray[1] = this.combatBehaviour;
			this.behaviourArray[2] = this.sneakBehaviour;
			this.behaviourArray[3] = this.combatPlayerBehaviour;
			this.behaviourArray[0] = this.patrolBehaviour;
			this.behaviourArray[4] = this.scriptedBehaviour;
			this.behaviourArray[5] = this.staticBehaviour;
			this.behaviourArray[6] = this.defendBehaviour;
			Soldier2BaseBehaviour[] array = this.behaviourArray;
			for (int i = 0; i < array.Length; i++)
			{
				Soldier2BaseBehaviour soldier2BaseBehaviour = array[i];
				soldier2BaseBehaviour.SoldierController = this;
				soldier2BaseBehaviour.InitializeBehaviour();
			}
			// Rigidbody rotation is frozen on all axes so physics cannot tip the soldier; turning
			// is left to code.
			this.RigidbodyComponent.constraints = (RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ);
			// Random starting ammo in [0, rifleAmmoAfterReload), so soldiers fall out of step on
			// their first reload.
			this.RifleAmmo = UnityEngine.Random.Range(0f, this.rifleAmmoAfterReload);
			this.CanFireRifle = false;
			this.InCover = false;
			this.ArrivingAtCover = false;
			this.IsThrowingGrenade = false;
			this.SpawnGrenade = false;
			this.ReleaseGrenade = false;
			this.IsCrouching = false;
			this.IsProning = false;
			this.IsSprinting = false;
			// Friendly damage in the sniper scene scales with the level's enemy health: for
			// example, enemy health 10 gives 10 / 5 = 2, and a tech increase of 0.25 raises it to
			// 2.5.
			if (this.TeamIdComponent.TeamId == TeamIdentifier.Team.TEAM_FRIENDLY && SceneCommon.Instance && SceneCommon.Instance.CurrentSceneType == SceneCommon.SceneType.SCENE_SNIPER)
			{
				this.HitDamage = GamePlayerStats.EnemyHealthThisLevel / 5f;
				this.HitDamage += this.HitDamage * TechModifiers.friendlyDamageIncrease[GamePlayerStats.TechFriendliesDmgLevel];
			}
			// The prefab reference is replaced by a live instance; if no child named "Muzzle"
			// exists, the emitter stays null and StartRifleFire and StopRifleFire skip the flash.
			if (this.muzzleFlashEffect != null)
			{
				this.muzzleFlashEffect = UnityEngine.Object.Instantiate<GameObject>(this.muzzleFlashEffect, new Vector3(0f, 0f, 0f), Quaternion.identity);
				GameObject gameObject = tactical.gamemode.sniper.GameHelpers.FindChildRecursive(base.gameObject, "Muzzle", false);
				if (gameObject != null)
				{
					this.muzzleFlashEffect.transform.parent = gameObject.transform;
					this.muzzleFlashEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
					this.muzzleFlashEmitter = this.muzzleFlashEffect.GetComponent<ParticleSystem>();
					this.muzzleFlashEmitter.Stop();
				}
			}
			// Each soldier's Start resets the shared sound counter to zero.
			Soldier2Controller.numFireSounds = 0;
			if (this.startAlerted)
			{
				this.SetAlertState(true);
			}
			// Enemy health comes from the level; a level value of 0, or any wave level, forces it
			// to 2.
			if (this.HealthComponent && this.TeamIdComponent.IsEnemy && SceneCommon.Instance && SceneCommon.Instance.CurrentSceneType == SceneCommon.SceneType.SCENE_SNIPER)
			{
				this.HealthComponent.Health = GamePlayerStats.EnemyHealthThisLevel;
				if (this.HealthComponent.Health == 0f || GameHelpers.IsWaveLevel)
				{
					this.HealthComponent.Health = 2f;
				}
			}
			// Friendlies always get 5 health, whatever the scene.
			if (this.HealthComponent && this.TeamIdComponent.IsFriendly)
			{
				this.HealthComponent.Health = 5f;
			}
			this.projectilePool = base.gameObject.AddComponent<GameObjectPool>();
			this.projectilePool.Init((GameObject)UnityEngine.Resources.Load("Objects/Weapons/EnemyProjectile"), 20);
			// Runs last, after the pool and health are ready, since the starting behaviour may act
			// on them.
			this.StartBehaviour(this.startBehaviour);
		}

		/// <summary>
		/// Keeps the isAlerted field and the animator's "IsAlerted" parameter in step.
		/// </summary>
		public void SetAlertState(bool alert)
		{
			if (alert)
			{
				this.isAlerted = true;
				this.AnimatorComponent.SetBool("IsAlerted", true);
			}
			else
			{
				this.isAlerted = false;
				this.AnimatorComponent.SetBool("IsAlerted", false);
			}
		}

		/// <summary>
		/// Only "Spawn" and "Release" set their flags; any other string is ignored, and the flags
		/// stay set until other code clears them.
		/// </summary>
		private void ThrowGrenade(string state)
		{
			if (state.Equals("Spawn"))
			{
				this.SpawnGrenade = true;
			}
			else if (state.Equals("Release"))
			{
				this.ReleaseGrenade = true;
			}
		}

		public void StartAction(tactical.characters.soldier2.actions.ActionType newActionType)
		{
			this.activeBehaviour.StartAction(newActionType);
		}

		/// <summary>
		/// Stops the active behaviour and, when a different behaviour was active, stops the
		/// scripted one too, so neither keeps running on a dead soldier.
		/// </summary>
		protected override void OnCharacterDied(Ray trajectoryRay)
		{
			base.OnCharacterDied(trajectoryRay);
			this.activeBehaviour.StopBehaviour();
			if (this.activeBehaviour != this.scriptedBehaviour)
			{
				this.scriptedBehaviour.StopBehaviour();
			}
			// Only enemy deaths count toward the achievement and daily-mission kill counters.
			if (this.TeamIdComponent.IsEnemy)
			{
				AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.EnemyKilled);
				DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.EnemyKilled);
			}
		}

		/// <summary>
		/// Reacts only to colliders on the danger-object layer while this object is active,
		/// switching the ragdoll helper over and pushing it with the danger object's impact
		/// velocity.
		/// </summary>
		public void OnRoutedTriggerEnter(Collider col)
		{
			if ((col.gameObject.layer == GameHelpers.DangerObjectPhysicsLayer) && this.gameObject.activeSelf)
			{
				DangerObject component = col.gameObject.GetComponent<DangerObject>();
				this.GetComponent<RagdollHelper>().EnableRagdollMode(false);
				this.GetComponent<RagdollHelper>().ApplyVehicleHitEffect(component.GetImpactVelocity());
			}
		}

		/// <summary>
		/// Finishes a running reload when its countdown ends, then starts a new one if the Reload
		/// flag was raised.
		/// </summary>
		private void UpdateReload()
		{
			// Ammo is refilled only when the countdown crosses zero, not when the reload starts.
			if (this.reloadTimeLeft > 0f)
			{
				this.reloadTimeLeft -= Time.deltaTime;
				if (this.reloadTimeLeft <= 0f)
				{
					this.RifleAmmo = this.rifleAmmoAfterReload;
					this.AnimatorComponent.SetBool("IsReload", false);
				}
			}
			// The flag is consumed at once, so each request starts one 1.8 s reload; the fire
			// state machine gets one extra tick here first.
			if (this.Reload)
			{
				this.UpdateFireRifle();
				this.AnimatorComponent.SetBool("IsReload", true);
				this.reloadTimeLeft = 1.8f;
				this.Reload = false;
			}
		}

		/// <summary>
		/// Fires the first shot of a burst, starts the flash, animation and capped sound, and
		/// switches to FIRESTATE_FIRE for a random burst length.
		/// </summary>
		private void StartRifleFire()
		{
			// Scripted soldiers shoot at their look-at point, combat-player soldiers shoot at the
			// player (null target), and every other behaviour shoots at the current target object.
			if (this.ActiveBehaviour.Type == Soldier2BehaviourType.BEHAVIOUR_SCRIPTED)
			{
				this.FireAtTargetScripted(this.MovementControllerComponent.LookAtPosition);
			}
			else if (this.ActiveBehaviour.Type != Soldier2BehaviourType.BEHAVIOUR_COMBAT_PLAYER)
			{
				this.FireAtTarget(this.targetObject);
			}
			else
			{
				this.FireAtTarget(null);
			}
			this.AnimatorComponent.SetBool("IsShoot", true);
			if (this.muzzleFlashEmitter)
			{
				this.muzzleFlashEmitter.Play();
			}
			// At most 4 rifle sounds across all soldiers; the counter rises only if the sound
			// manager actually returned a source.
			if (Soldier2Controller.numFireSounds < 4)
			{
				this.rifleFireAudioSource = tactical.sound.SoundManager.instance.PlaySound("assault_rifle", 0.5f, this.AimTransform.position, 70f, 128);
				if (this.rifleFireAudioSource)
				{
					Soldier2Controller.numFireSounds++;
				}
			}
			// Each burst gets a fresh random length in [minFireBurstTime, maxFireBurstTime].
			this.fireBurstTimeLeft = UnityEngine.Random.Range(this.minFireBurstTime, this.maxFireBurstTime);
			this.isFiringRifle = true;
			this.fireState = Soldier2Controller.FireState.FIRESTATE_FIRE;
		}

		/// <summary>
		/// Ends a burst and schedules the pause before the next one; it is reached from every exit
		/// of the FIRE state.
		/// </summary>
		private void StopRifleFire()
		{
			this.AnimatorComponent.SetBool("IsShoot", false);
			if (this.muzzleFlashEmitter)
			{
				this.muzzleFlashEmitter.Stop();
			}
			// Only the soldier holding a sound source lowers the shared counter, so the count
			// matches the sounds still playing.
			if (this.rifleFireAudioSource)
			{
				this.rifleFireAudioSource.Stop();
				this.rifleFireAudioSource = null;
				Soldier2Controller.numFireSounds--;
			}
			this.fireBurstTimeLeft = 0f;
			this.isFiringRifle = false;
			// Random pause in [minFireWaitTime, maxFireWaitTime] before READY is checked again.
			this.fireWaitTimeLeft = UnityEngine.Random.Range(this.minFireWaitTime, this.maxFireWaitTime);
			this.fireState = Soldier2Controller.FireState.FIRESTATE_WAIT;
		}

		/// <summary>
		/// Starts a burst only after all of these checks pass; any failing check returns and
		/// retries next frame.
		/// </summary>
		private void UpdateFireStateReady()
		{
			// A soldier that perceives the player but has no target object holds fire while the
			// player is beyond PlayerTargetRange.
			if (this.PerceptedPlayer && this.targetObject == null && Vector3.Distance(base.transform.position, this.DangerPosition) > this.PlayerTargetRange)
			{
				return;
			}
			if (!this.CanAttackEnemy && !this.FireOverride)
			{
				return;
			}
			// AI soldiers need either a target object or a perceived player before firing.
			if (this.targetObject == null && !this.PerceptedPlayer && this.IsAIControlled)
			{
				return;
			}
			if (this.IsReloading || this.IsSprinting)
			{
				return;
			}
			if (!this.activeBehaviour.CanFireRifle())
			{
				return;
			}
			if (this.MovementControllerComponent.FireRestrictedByMovement())
			{
				return;
			}
			// Script-controlled soldiers fire only while FireOverride is set.
			if (!this.FireOverride && !this.IsAIControlled)
			{
				return;
			}
			if (this.InCover || this.ArrivingAtCover)
			{
				return;
			}
			// AI soldiers need both line of sight and an aim within 25 degrees, as computed in
			// Update.
			if (this.IsAIControlled && (!this.hasLineOfSightToTarget || !this.isAimingAtTarget))
			{
				return;
			}
			if (this.PerceptedPlayer && !this.HasTarget && Vector3.Distance(base.transform.position, this.DangerPosition) > this.PlayerTargetRange)
			{
				return;
			}
			this.StartRifleFire();
		}

		/// <summary>
		/// Drains ammo by frame time while a burst runs, and ends the burst when AI aim or sight is
		/// lost, the burst time runs out, or the soldier sprints.
		/// </summary>
		private void UpdateFireStateFire()
		{
			this.fireBurstTimeLeft = Mathf.Max(-1f, this.fireBurstTimeLeft - Time.deltaTime);
			// Ammo may go below zero here; NeedsReload treats any value at or below zero alike.
			this.RifleAmmo -= Time.deltaTime;
			if (this.IsAIControlled && (!this.hasLineOfSightToTarget || !this.isAimingAtTarget))
			{
				this.StopRifleFire();
			}
			else if (this.fireBurstTimeLeft <= 0f)
			{
				this.StopRifleFire();
			}
			else if (this.IsSprinting)
			{
				this.StopRifleFire();
			}
		}

		/// <summary>
		/// Counts the pause down; the -1 floor keeps the timer bounded while the state waits.
		/// </summary>
		private void UpdateFireStateWait()
		{
			this.fireWaitTimeLeft = Mathf.Max(-1f, this.fireWaitTimeLeft - Time.deltaTime);
			if (this.fireWaitTimeLeft <= 0f)
			{
				this.fireState = Soldier2Controller.FireState.FIRESTATE_READY;
			}
		}

		/// <summary>
		/// One tick of the READY → FIRE → WAIT → READY loop, called from Update each frame.
		/// </summary>
		private void UpdateFireRifle()
		{
			switch (this.fireState)
			{
			case Soldier2Controller.FireState.FIRESTATE_READY:
				this.UpdateFireStateReady();
				break;
			case Soldier2Controller.FireState.FIRESTATE_FIRE:
				this.UpdateFireStateFire();
				break;
			case Soldier2Controller.FireState.FIRESTATE_WAIT:
				this.UpdateFireStateWait();
				break;
			}
		}

		/// <summary>
		/// Keeps a rolling average of recent movement speed in simulatedVelocity, using a ring
		/// buffer of samples.
		/// </summary>
		private void UpdateVelocitySimulation()
		{
			Vector3 a = base.transform.position - this.positionLastFrame;
			this.positionLastFrame = base.transform.position;
			// Example: moving 0.1 units in a 0.02 s fixed step gives a speed of 5; speeds at or
			// below 0.001 add no sample.
			Vector3 vector = a / Time.fixedDeltaTime;
			float magnitude = vector.magnitude;
			if (magnitude <= 0.001f)
			{
				return;
			}
			// Speeds above 8 are clamped to 8 while the direction is kept.
			magnitude = Mathf.Clamp(magnitude, 0.0001f, 8f);
			vector = vector.normalized * magnitude;
			// The write index wraps to 0 at simulatedVelocityPoolSize, so the oldest sample is
			// overwritten.
			this.simulatedVelocityPool[this.currentSimulatedVelocityPoolIndex++] = vector;
			if (this.currentSimulatedVelocityPoolIndex >= this.simulatedVelocityPoolSize)
			{
				this.currentSimulatedVelocityPoolIndex = 0;
			}
			// The average covers every slot, including ones not yet written, so it rises gradually
			// after spawning.
			this.simulatedVelocity = Vector3.zero;
			for (int i = 0; i < this.simulatedVelocityPoolSize; i++)
			{
				this.simulatedVelocity += this.simulatedVelocityPool[i];
			}
			this.simulatedVelocity /= (float)this.simulatedVelocityPoolSize;
		}

		/// <summary>
		/// The second call sees no movement since the first and returns before adding a sample.
		/// </summary>
		private void FixedUpdate()
		{
			this.UpdateVelocitySimulation();
			this.UpdateVelocitySimulation();
		}

		/// <summary>
		/// Clears the request flag so one hit starts one reaction; the animation itself begins on
		/// the next UpdateHitReaction.
		/// </summary>
		private void StartHitReaction()
		{
			this.currentHitReactionState = Soldier2Controller.HitReactionState.HIT_REACTION_START_ANIM;
			this.startHitReaction = false;
		}

		/// <summary>
		/// Raises the animator flag, waits until the HitReaction layer enters TakeDamage and drops
		/// the flag so the animation does not restart, then waits for that state to end before
		/// clearing isTakingDamage.
		/// </summary>
		private void UpdateHitReaction()
		{
			if (this.currentHitReactionState == Soldier2Controller.HitReactionState.HIT_REACTION_START_ANIM)
			{
				this.AnimatorComponent.SetBool("StartHitReaction", true);
				this.isTakingDamage = true;
				this.currentHitReactionState = Soldier2Controller.HitReactionState.HIT_REACTION_WAIT_ANIM_START;
			}
			else if (this.currentHitReactionState == Soldier2Controller.HitReactionState.HIT_REACTION_WAIT_ANIM_START)
			{
				int layerIndex = this.AnimatorComponent.GetLayerIndex("HitReaction");
				if (this.AnimatorComponent.GetCurrentAnimatorStateInfo(layerIndex).IsName("HitReaction.TakeDamage"))
				{
					this.AnimatorComponent.SetBool("StartHitReaction", false);
					this.currentHitReactionState = Soldier2Controller.HitReactionState.HIT_REACTION_WAIT_ANIM_END;
				}
			}
			else if (this.currentHitReactionState == Soldier2Controller.HitReactionState.HIT_REACTION_WAIT_ANIM_END)
			{
				int layerIndex2 = this.AnimatorComponent.GetLayerIndex("HitReaction");
				if (!this.AnimatorComponent.GetCurrentAnimatorStateInfo(layerIndex2).IsName("HitReaction.TakeDamage"))
				{
					this.isTakingDamage = false;
					this.currentHitReactionState = Soldier2Controller.HitReactionState.HIT_REACTION_IDLE;
				}
			}
		}

		/// <summary>
		/// Per-frame order matters: targeting and aim checks run before UpdateFireRifle, which
		/// reads hasLineOfSightToTarget and isAimingAtTarget, and the behaviour updates last.
		/// </summary>
		private void Update()
		{
			// In the sniper scene, the soldier is frozen while the game is in any state other than
			// normal play.
			if (tactical.scene.SceneCommon.Instance.CurrentSceneType == tactical.scene.SceneCommon.SceneType.SCENE_SNIPER)
			{
				if (tactical.gamemode.sniper.SniperGameMode.GameState != tactical.gamemode.sniper.SniperGameMode.SniperGameState.SNIPERGAME_NORMAL)
				{
					return;
				}
			}
			if (this.startHitReaction)
			{
				this.StartHitReaction();
			}
			if (this.currentHitReactionState != Soldier2Controller.HitReactionState.HIT_REACTION_IDLE)
			{
				this.UpdateHitReaction();
			}
			this.UpdateAimLayerBlending();
			if (this.printStateInfo)
			{
				this.printStateInfo = false;
				this.activeBehaviour.PrintStateInfo();
			}
			if (this.printEventHistory)
			{
				this.printEventHistory = false;
				this.EventHistoryQueue.PrintEventQueue();
			}
			// Dead targets are dropped at once rather than waiting for the next perception pass.
			if (this.targetObject != null && !this.targetObject.IsAlive)
			{
				this.targetObject = null;
			}
			// When the auto-detect countdown expires, the soldier is marked as about to perceive
			// the player.
			if (this.autoDetectPlayerTime > 0f)
			{
				this.autoDetectPlayerTime -= Time.deltaTime;
				if (this.autoDetectPlayerTime <= 0f)
				{
					this.AboutToPerceptPlayer = true;
				}
			}
			// Camera line of sight is rechecked every 0.5 s rather than every frame.
			this.timeLeftToEvaluateCameraLOS -= Time.deltaTime;
			if (this.timeLeftToEvaluateCameraLOS <= 0f)
			{
				this.timeLeftToEvaluateCameraLOS = 0.5f;
				this.hasLineOfSightToCamera = GameHelpers.HasCameraLineOfSight(this.AttackTransform.position, base.gameObject);
			}
			// Perception and target choice also run every 0.5 s.
			this.timeLeftToPerceptObjects -= Time.deltaTime;
			if (this.timeLeftToPerceptObjects <= 0f)
			{
				this.timeLeftToPerceptObjects = 0.5f;
				this.UpdatePerception();
				// A soldier set to always keep the player as target drops any object target,
				// leaving the player branch below in charge.
				if (this.alwaysKeepPlayerTarget)
				{
					this.targetObject = null;
				}
				else
				{
					// SelectTarget(false) is tried first and SelectTarget(true) only when it finds
					// nothing.
					tactical.misc.InteractiveObject interactiveObject = this.SelectTarget(false);
					if (interactiveObject == null)
					{
						interactiveObject = this.SelectTarget(true);
					}
					// With perception off, the new pick is discarded but any existing target is
					// kept, since targetObject is only replaced by a non-null pick.
					if (!this.CanPerceptEnemies)
					{
						interactiveObject = null;
					}
					if (interactiveObject != null)
					{
						this.targetObject = interactiveObject;
					}
					if (this.targetObject != null)
					{
						this.DangerPosition = this.targetObject.AttackTransform.position;
						this.hasLineOfSightToTarget = this.HasLineOfSightToObject(this.targetObject.gameObject, this.targetObject.AttackTransform.position);
					}
				}
				// With no target but awareness of the player, the sniper rifle's position becomes
				// the danger point, except in the gunship scene or when no rifle exists.
				if (!this.HasTarget && (this.AboutToPerceptPlayer || this.PerceptedPlayer) && (SceneCommon.Instance.CurrentSceneType != SceneCommon.SceneType.SCENE_GUNSHIP && ActiveSniperRifle.Instance != null))
				{
					this.DangerPosition = ActiveSniperRifle.Instance.transform.position;
					this.hasLineOfSightToTarget = this.HasLineOfSightToObject(ActiveSniperRifle.Instance.gameObject, ActiveSniperRifle.Instance.transform.position);
				}
			}
			// Every frame, the look-at point follows the target's attack transform, or else the
			// danger point while the player is perceived.
			if (this.targetObject != null && this.targetObject.AttackTransform != null)
			{
				this.DangerPosition = this.targetObject.AttackTransform.position;
				this.MovementControllerComponent.SetLookAtPosition(this.DangerPosition);
			}
			else if (this.AboutToPerceptPlayer || this.PerceptedPlayer)
			{
				if (SceneCommon.Instance.CurrentSceneType != SceneCommon.SceneType.SCENE_SNIPER)
				{
				}
				else
				{
					this.DangerPosition = ActiveSniperRifle.Instance.transform.position;
				}
				this.MovementControllerComponent.SetLookAtPosition(this.DangerPosition);
			}
			// Reset every frame and set again only for a target object or for the combat-player
			// and static behaviours, so other cases count as not aiming.
			this.isAimingAtTarget = false;
			if (this.targetObject != null)
			{
				// Aiming counts when the rifle's forward direction is within 25 degrees of the
				// direction to the target.
				Vector3 lhs = (this.targetObject.transform.position - this.AimFromTransform.position).normalized;
				float num = Vector3.Angle(lhs, this.rifleTransform.forward);
				this.isAimingAtTarget = (num < 25f);
			}
			else if (this.ActiveBehaviour.Type == Soldier2BehaviourType.BEHAVIOUR_COMBAT_PLAYER)
			{
				this.isAimingAtTarget = this.IsAimingAtPosition(ActiveSniperRifle.Instance.transform.position, 25f);
			}
			else if (this.ActiveBehaviour.Type == Soldier2BehaviourType.BEHAVIOUR_STATIC)
			{
				this.isAimingAtTarget = this.IsAimingAtPosition(ActiveSniperRifle.Instance.transform.position, 25f);
			}
			// Reload runs before the fire loop, so a reload started this frame blocks a new burst
			// in the same frame.
			this.UpdateReload();
			this.UpdateFireRifle();
			if (this.activeBehaviour != null)
			{
				this.activeBehaviour.UpdateBehaviour();
			}
		}

		/// <summary>
		/// Releases any owned cover, stops the current behaviour, then starts the new one with the
		/// old type (BEHAVIOUR_NONE on the first call).
		/// </summary>
		public void StartBehaviour(Soldier2BehaviourType type)
		{
			if (this.OwnedCover != null)
			{
				this.OwnedCover.LeaveCover();
				this.OwnedCover = null;
			}
			Soldier2BehaviourType oldType = Soldier2BehaviourType.BEHAVIOUR_NONE;
			if (this.activeBehaviour != null)
			{
				oldType = this.activeBehaviour.Type;
			}
			if (this.activeBehaviour != null)
			{
				if (this.OutputDebugInformation)
				{
					Debug.Log("Stop behaviour: " + this.activeBehaviour.Type);
				}
				this.activeBehaviour.StopBehaviour();
			}
			// Uses the enum value as an array index, which relies on the slot order set in Start.
			this.activeBehaviour = this.behaviourArray[(int)type];
			if (this.OutputDebugInformation)
			{
				Debug.Log("Start behaviour: " + type);
			}
			this.activeBehaviour.StartBehaviour(oldType);
		}

		/// <summary>
		/// Rolls once in [0, 1]: a roll up to crouchProbability gives crouching, up to crouch +
		/// prone gives proning, and anything above gives standing. Example: 0.3 and 0.3 with a roll
		/// of 0.5 gives proning; with a roll of 0.8 it gives standing.
		/// </summary>
		public Soldier2Controller.AttackType GetRandomAttackType(float crouchProbability, float proneProbability)
		{
			float num = crouchProbability;
			float num2 = num + proneProbability;
			float num3 = UnityEngine.Random.Range(0f, 1f);
			if (num3 <= num)
			{
				return Soldier2Controller.AttackType.ATTACK_CROUCHING;
			}
			if (num3 <= num2)
			{
				return Soldier2Controller.AttackType.ATTACK_PRONING;
			}
			return Soldier2Controller.AttackType.ATTACK_STANDING;
		}

		/// <summary>
		/// Compares the rifle's forward direction with the direction from AimFromTransform to the
		/// point; maxAngle is in degrees.
		/// </summary>
		public bool IsAimingAtPosition(Vector3 targetPosition, float maxAngle)
		{
			Vector3 forward = this.rifleTransform.forward;
			Vector3 normalized = (targetPosition - this.AimFromTransform.position).normalized;
			float num = Vector3.Angle(forward, normalized);
			return num <= maxAngle;
		}

		/// <summary>
		/// Shoots along the rifle's forward direction with no spread, stretched to the distance of
		/// the given point, and applies damage to the nearest valid hit.
		/// </summary>
		public void FireAtTargetScripted(Vector3 targetPosition)
		{
			this.fireCounter++;
			// The shot vector's length equals the distance to targetPosition, so the projectile
			// speed below scales with range.
			Vector3 a = this.rifleTransform.forward * Vector3.Magnitude(targetPosition - this.AimTransform.position);
			GameObject pooledObj = this.projectilePool.GetPooledObj();
			pooledObj.transform.position = this.AimTransform.position;
			pooledObj.transform.rotation = Quaternion.identity;
			// The pooled projectile is only a visual; damage comes from the raycast below.
			pooledObj.GetComponent<Rigidbody>().velocity = a * 20f;
			RaycastHit[] array = Physics.RaycastAll(new Ray(this.AimTransform.position, a));
			RaycastHit raycastHit = default(RaycastHit);
			float num = 1000f;
			GameObject gameObject = null;
			// Keeps the nearest hit whose object lies more than 2 units from the muzzle and is not
			// on this soldier's team; the distance uses the object's transform position, not the
			// hit point, and anything 1000 or more away is ignored.
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].collider.gameObject != base.gameObject)
				{
					float num2 = Vector3.Distance(array[i].collider.gameObject.transform.position, this.AimTransform.position);
					if (num2 < num && num2 > 2f)
					{
						GameObject gameObject2 = array[i].collider.gameObject;
						TeamIdentifier teamIdentifier = gameObject2.GetComponent<TeamIdentifier>();
						if (teamIdentifier == null)
						{
							teamIdentifier = gameObject2.GetComponentInParent<TeamIdentifier>();
						}
						// Objects with no TeamIdentifier on themselves or a parent count as valid
						// hits.
						if (!(teamIdentifier != null) || this.TeamIdComponent.TeamId != teamIdentifier.TeamId)
						{
							num = num2;
							gameObject = array[i].collider.gameObject;
							raycastHit = array[i];
						}
					}
				}
			}
			// Characters, civilians and generic objects take the hit with its ray and point; any
			// other interactive object takes plain damage; objects with no InteractiveObject only
			// get an impact effect.
			if (gameObject)
			{
                InteractiveObject component = gameObject.GetComponent<InteractiveObject>();
                if (component != null)
				{
					if (component.IsCharacter)
					{
						this.hitCounter++;
						component.IsHitBy(this, new Ray(this.AimTransform.position, a), raycastHit.point, this.HitDamage);
					}
					else if (component.IsCivilian)
					{
						this.hitCounter++;
						component.IsHitBy(this, new Ray(this.AimTransform.position, a), raycastHit.point, this.HitDamage);
					}
					else if (component.IsGeneric)
					{
						this.hitCounter++;
						component.IsHitBy(this, new Ray(this.AimTransform.position, a), raycastHit.point, this.HitDamage);
					}
					else
					{
						this.hitCounter++;
						component.TakeDamage(this.HitDamage, default(Vector3));
					}
				}
				else
				{
					// Objects named "Terrain" get a dirt effect facing back along the shot; others
					// get a metal effect aligned to the surface normal and parented to the hit
					// object so it moves with it.
					GameObject gameObject3 = null;
					if (raycastHit.collider.gameObject.name == "Terrain")
					{
						gameObject3 = CommonParticlePool.GetPooledEffect(ParticleType.DIRT_IMPACT_MINIGUN);
						gameObject3.transform.position = raycastHit.point;
						gameObject3.transform.rotation = Quaternion.FromToRotation(Vector3.up, -a);
					}
					else
					{
						gameObject3 = CommonParticlePool.GetPooledEffect(ParticleType.METAL_IMPACT_MINIGUN);
						gameObject3.transform.position = raycastHit.point;
						gameObject3.transform.rotation = Quaternion.FromToRotation(Vector3.up, raycastHit.normal);
						gameObject3.transform.parent = raycastHit.transform;
					}
				}
				if (gameObject != null)
				{
					// Alerts around the impact point, passing the other team's id.
					GameHelpers.AlertTargetsInRange(this, raycastHit.point, InteractiveObject.InformObjectsOnFiredAtRange, this.TeamIdComponent.OtherTeamId);
				}
			}
		}

        /// <summary>
        /// Fires one shot at a target object, or at the player when targetObject is null, and
        /// resolves the hit immediately.
        /// </summary>
        public void FireAtTarget(InteractiveObject targetObject)
		{
			this.fireCounter++;
			// Aims along the rifle's forward direction scaled to the distance of DangerPosition; a
			// spread is then applied depending on the target type.
			Vector3 vector = this.rifleTransform.forward * Vector3.Magnitude(this.DangerPosition - this.AimTransform.position);
			if (targetObject != null && !targetObject.IsDrone)
			{
				// Spread grows as accuracy falls: 10 - 10 × FireAccuracy, so 1 gives 0 and 0.5
				// gives 5.
				vector = this.GetRandomInsideCone(10f - 10f * this.FireAccuracy) * vector;
			}
			else if (targetObject != null)
			{
				// Against drones the tech level reduces effective accuracy: with accuracy 1 and a
				// decrease of 0.2 the value is 10 - 10 × 0.8 = 2.
				vector = this.GetRandomInsideCone(10f - 10f * (this.FireAccuracy - this.FireAccuracy * TechModifiers.droneAccuracyDecrease[GamePlayerStats.TechDroneAccuracyLevel])) * vector;
			}
			else if (this.TeamIdComponent.TeamId == TeamIdentifier.Team.TEAM_ENEMY)
			{
				// An enemy shooting at the player uses a narrower scale of 2 - 2 × FireAccuracy; a
				// non-enemy with no target gets no spread.
				vector = this.GetRandomInsideCone(2f - 2f * this.FireAccuracy) * vector;
			}
			GameObject pooledObj = this.projectilePool.GetPooledObj();
			pooledObj.transform.position = this.AimTransform.position;
			pooledObj.transform.rotation = Quaternion.identity;
			// Projectile speed is 20 times the shot vector, whose length is the distance to the
			// danger point.
			pooledObj.GetComponent<Rigidbody>().velocity = vector * 20f;
			if (targetObject != null)
			{
				targetObject.IsShotAt(this, base.transform.position);
			}
			// Alerts around the shooter with its own team id, for an object target or for a
			// perceived player.
			if (targetObject != null)
			{
				GameHelpers.AlertTargetsInRange(targetObject, base.transform.position, this.fireAlertRange, this.TeamIdComponent.TeamId);
			}
			else if (this.PerceptedPlayer)
			{
				GameHelpers.AlertTargetsInRange(null, base.transform.position, this.fireAlertRange, this.TeamIdComponent.TeamId);
			}
			RaycastHit[] array = Physics.RaycastAll(new Ray(this.AimTransform.position, vector));
			RaycastHit raycastHit = default(RaycastHit);
			float num = 1000f;
			GameObject gameObject = null;
			// Same nearest-valid-hit search as in FireAtTargetScripted: more than 2 units away,
			// under 1000, and not on the shooter's team.
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].collider.gameObject != base.gameObject)
				{
					float num2 = Vector3.Distance(array[i].collider.gameObject.transform.position, this.AimTransform.position);
					if (num2 < num && num2 > 2f)
					{
						GameObject gameObject2 = array[i].collider.gameObject;
						TeamIdentifier teamIdentifier = gameObject2.GetComponent<TeamIdentifier>();
						if (teamIdentifier == null)
						{
							teamIdentifier = gameObject2.GetComponentInParent<TeamIdentifier>();
						}
						if (!(teamIdentifier != null) || this.TeamIdComponent.TeamId != teamIdentifier.TeamId)
						{
							num = num2;
							gameObject = array[i].collider.gameObject;
							raycastHit = array[i];
						}
					}
				}
			}
			// With an object target, the raycast result alone decides the hit; with no target the
			// player is hit by a random roll instead.
			if (targetObject != null)
			{
				if (gameObject)
				{
					InteractiveObject component = gameObject.GetComponent<InteractiveObject>();
					if (component != null)
					{
						if (component.IsCharacter)
						{
							this.hitCounter++;
							component.IsHitBy(this, new Ray(this.AimTransform.position, vector), raycastHit.point, this.HitDamage);
						}
						else if (component.IsCivilian)
						{
							this.hitCounter++;
							component.IsHitBy(this, new Ray(this.AimTransform.position, vector), raycastHit.point, this.HitDamage);
						}
						else if (component.IsGeneric)
						{
							this.hitCounter++;
							component.IsHitBy(this, new Ray(this.AimTransform.position, vector), raycastHit.point, this.HitDamage);
						}
						else
						{
							this.hitCounter++;
							component.TakeDamage(this.HitDamage, default(Vector3));
						}
					}
					else
					{
						GameObject gameObject3 = null;
						if (raycastHit.collider.gameObject.name == "Terrain")
						{
							gameObject3 = CommonParticlePool.GetPooledEffect(ParticleType.DIRT_IMPACT_MINIGUN);
							gameObject3.transform.position = raycastHit.point;
							gameObject3.transform.rotation = Quaternion.FromToRotation(Vector3.up, -vector);
						}
						else
						{
							gameObject3 = CommonParticlePool.GetPooledEffect(ParticleType.METAL_IMPACT_MINIGUN);
							gameObject3.transform.position = raycastHit.point;
							gameObject3.transform.rotation = Quaternion.FromToRotation(Vector3.up, raycastHit.normal);
							gameObject3.transform.parent = raycastHit.transform;
						}
					}
					// Alerts around the shooter with the other team's id after any hit.
					GameHelpers.AlertTargetsInRange(this, base.transform.position, InteractiveObject.InformObjectsOnFiredAtRange, this.TeamIdComponent.OtherTeamId);
				}
			}
			else
			{
				// Chance of hitting the player is FireAccuracy × (1 - camouflage decrease): for
				// example 0.5 × (1 - 0.2) = 0.4; a hit lowers player health by HitDamage and
				// shakes the camera.
				if (UnityEngine.Random.Range(0f, 1f) <= this.FireAccuracy - this.FireAccuracy * TechModifiers.enemyAccuracyDecrease[GamePlayerStats.TechPlayerCammoLevel])
				{
					this.hitCounter++;
					SniperGameMode.PlayerHealth -= this.HitDamage;
                    tactical.camera.CameraShake.StartShake(0.25f);
					UnityEngine.Object.Instantiate((GameObject)Resources.Load("Effects/PlayerHitEffect"), base.transform.position + Vector3.up * 1.5f, Quaternion.identity);
				}
				else
				{
					// On a miss the integer roll is 0..5, and only 0, 1 and 2 play a near-miss
					// sound at the camera, so half of misses are silent.
					int num3 = UnityEngine.Random.Range(0, 6);
					Vector3 position = Camera.main.transform.position;
					position += new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f));
					if (num3 == 0)
					{
						tactical.sound.SoundManager.instance.PlaySound("bullet_impact_close_to_player", 1f, Camera.main.transform.position, 10f, 128);
					}
					else if (num3 == 1)
					{
						tactical.sound.SoundManager.instance.PlaySound("bullets_flying_past", 1f, Camera.main.transform.position, 10f, 128);
					}
					else if (num3 == 2)
					{
						tactical.sound.SoundManager.instance.PlaySound("bullets_flying_past_multiple", 1f, Camera.main.transform.position, 10f, 128);
					}
				}
				// Whatever the roll, an impact effect appears where the ray struck, if it struck
				// anything.
				if (raycastHit.collider != null)
				{
					GameObject gameObject4 = null;
					if (raycastHit.collider.gameObject.name == "Terrain")
					{
						gameObject4 = CommonParticlePool.GetPooledEffect(ParticleType.DIRT_IMPACT_MINIGUN);
						gameObject4.transform.position = raycastHit.point;
						gameObject4.transform.rotation = Quaternion.FromToRotation(Vector3.up, -vector);
					}
					else
					{
						gameObject4 = CommonParticlePool.GetPooledEffect(ParticleType.METAL_IMPACT_MINIGUN);
						gameObject4.transform.position = raycastHit.point;
						gameObject4.transform.rotation = Quaternion.FromToRotation(Vector3.up, raycastHit.normal);
						gameObject4.transform.parent = raycastHit.transform;
					}
				}
			}
		}
	}
}
