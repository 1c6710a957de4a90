/*
 * Abstract base for player rifles. It holds the serialized rifle description, mesh and effect
 * references, and clip, aim and scope state. It declares empty virtual hooks for each rifle state,
 * HUD refresh, aiming, hit handling and firing for subclasses to override. Only StartAim, which
 * sets a flag, and DestroyHitMarkers do anything here. Public properties expose the protected
 * state to other components.
 */
using UnityEngine;
using tactical.gamemode.sniper;
using tactical.gamemode;
using tactical.sound;
using UnityStandardAssets.CrossPlatformInput;
using tactical.characters.sniper;
using tactical.misc;
using tactical.objects;
using tactical.characters.soldier2;
using tactical.characters;

namespace tactical.objects.weapons
{
    public abstract class Rifle : MonoBehaviour
    {
        /// <summary>
        /// Each state from NORMAL to CLIP_CHANGE has a matching Update virtual below. The explicit
        /// values keep the numbering fixed.
        /// </summary>
        public enum RifleState
        {
            RIFLESTATE_NONE = 0,
            RIFLESTATE_NORMAL = 1,
            RIFLESTATE_TO_SCOPE = 2,
            RIFLESTATE_FADE_OUT_RIFLE = 3,
            RIFLESTATE_FADE_IN_SCOPE = 4,
            RIFLESTATE_IN_SCOPE = 5,
            RIFLESTATE_FADE_OUT_SCOPE = 6,
            RIFLESTATE_FADE_IN_RIFLE = 7,
            RIFLESTATE_FROM_SCOPE = 8,
            RIFLESTATE_RELOAD = 9,
            RIFLESTATE_CLIP_CHANGE = 10
        }

        /// <summary>
        /// Stored through the movementType property; nothing in this class reads it.
        /// </summary>
        public enum CameraMovementType
        {
            SMOOTH = 0,
            DIRECT = 1,
            HITMAN = 2
        }

        public enum RifleType
        {
            RIFLE_SNIPER = 0,
            RIFLE_ASSAULT = 1
        }

        [SerializeField]
        protected RifleParts.RifleDesc rifleProperties;
        [SerializeField]
        protected float transitionFadeInTime = 0.01f;
        [SerializeField]
        protected float transitionFadeOutTime = 0.1f;
        /// <summary>
        /// Backs IsSniperRifle and IsAssaultRifle. It stays RIFLE_SNIPER, the zero value, until a
        /// subclass assigns it.
        /// </summary>
        protected RifleType rifleType;
        protected RifleState rifleState;
        /// <summary>
        /// Kept alongside rifleState for subclasses to compare against; nothing in this class
        /// writes it.
        /// </summary>
        protected RifleState previousRifleState;
        [HideInInspector]
        public bool autoFire;
        [SerializeField]
        protected GameObject rifleMeshObject;
        [SerializeField]
        protected GameObject scopeMeshObject;
        [SerializeField]
        protected GameObject muzzleFlash;
        [SerializeField]
        protected string soundFx;
        [SerializeField]
        protected GameObject cartridgeEffect;
        /// <summary>
        /// Starts at one clip with a clip size of zero until a subclass fills them.
        /// </summary>
        protected int currentClipCount = 1;
        protected int currentClipSize = 0;
        protected float currentReloadTimeLeft;
        protected bool playedReloadSound = false;
        protected float currentClipChangeTimeLeft;
        protected bool changeClip = false;
        protected bool isChanging = false;
        protected PhysicsHelpers.AimProperties currentAimProperties;
        /// <summary>
        /// Set by StartAim. Here it is only a request flag; acting on it and clearing it are left
        /// to subclasses.
        /// </summary>
        protected bool enterAimState = false;
        protected bool exitAimState = false;
        protected bool inScope = false;
        protected bool isMovingScope = false;
        /// <summary>
        /// Private, so subclasses reach it only through CanEnterScope. It starts true.
        /// </summary>
        private bool canEnterScope = true;
        protected AudioSource targetingCivilianSound;
        protected Animator weaponAnimator;
        protected Animator scopeAnimator;
        protected MusicController music;
        protected bool playedChangeClipSound = false;
        /// <summary>
        /// Counter for subclasses; nothing in this class reads or resets it.
        /// </summary>
        protected int numTimesTriedToShootWithEmptyClip = 0;
        protected FollowTarget followTarget;
        protected GameObjectPool pressedTargetPool;
        /// <summary>
        /// Starts at 1 and is only read and written here through DamageBoostFactor.
        /// </summary>
        private float damageBoostFactor = 1f;
        public bool hasBailedOut = false;

        public RifleParts.RifleDesc RifleProperties
        {
            get { return rifleProperties; }
        }

        public bool IsSniperRifle
        {
            get { return rifleType == RifleType.RIFLE_SNIPER; }
        }

        public bool IsAssaultRifle
        {
            get { return rifleType == RifleType.RIFLE_ASSAULT; }
        }

        public RifleState CurrentRifleState
        {
            get { return rifleState; }
            set { rifleState = value; }
        }

        public CameraMovementType movementType { get; set; }

        public bool IsInScope
        {
            get { return inScope; }
        }

        public bool IsMovingScope
        {
            get { return isMovingScope; }
            set { isMovingScope = value; }
        }

        public bool StartRecoil { get; set; }

        public bool StartBulletCamera { get; set; }

        public bool InBulletCamera { get; set; }

        public float ZoomFactor { get; set; }

        public GameObject RifleMeshObject
        {
            get { return rifleMeshObject; }
            set { rifleMeshObject = value; }
        }

        public GameObject ScopeMeshObject
        {
            get { return scopeMeshObject; }
            set { scopeMeshObject = value; }
        }

        public GameObject MuzzleFlash
        {
            get { return muzzleFlash; }
            set { muzzleFlash = value; }
        }

        public string SoundFx
        {
            get { return soundFx; }
            set { soundFx = value; }
        }

        public GameObject CartridgeEffect
        {
            get { return cartridgeEffect; }
            set { cartridgeEffect = value; }
        }

        public bool IsChangingClip
        {
            get { return isChanging; }
        }

        public int CurrentClipSize
        {
            get { return this.currentClipSize; }
        }
        public PhysicsHelpers.AimProperties CurrentAimProperties
        {
            get { return currentAimProperties; }
        }

        public bool CanEnterScope
        {
            get { return canEnterScope; }
            set { canEnterScope = value; }
        }

        public float DamageBoostFactor
        {
            get { return damageBoostFactor; }
            set { damageBoostFactor = value; }
        }

        public bool PenetratingBulletsActive { get; set; }

        /// <summary>
        /// Default does nothing; subclasses decide what the translate flag changes.
        /// </summary>
        protected virtual void Activate(bool translate)
        {

        }

        /// <summary>
        /// This and the following Update hooks are empty, so a subclass that does not override one
        /// does nothing in that state.
        /// </summary>
        protected virtual void UpdateNormalState()
        {
        }

        protected virtual void UpdateToScopeState()
        {
        }

        protected virtual void UpdateFadeOutRifle()
        {
        }

        protected virtual void UpdateFadeInScope()
        {
        }

        protected virtual void UpdateInScopeState()
        {
        }

        protected virtual void UpdateFadeOutScope()
        {
        }

        protected virtual void UpdateFadeInRifle()
        {
        }

        protected virtual void UpdateFromScopeState()
        {
        }

        protected virtual void UpdateReloadState()
        {
        }

        protected virtual void UpdateClipChangeState()
        {
        }

        protected virtual void UpdateHUD(bool enableAllInClip)
        {
        }

        protected virtual void CheckAimImpact()
        { 
        }

        protected virtual void UpdateAimPoint()
        { 
        }

        /// <summary>
        /// Default ignores the hit, so subclasses must override it for hits to have any effect.
        /// </summary>
        public virtual void HandleHitDamage(PhysicsHelpers.AimHitProperties hitProperties)
        {
        }

        public virtual void ShootRifle()
        {
        }

        public virtual void StopShooting()
        {
        }

        public virtual void SpawnTargetAndRotateTowardsIt(Vector3 touchPos = default(Vector3))
        { 
        }

        /// <summary>
        /// Only raises enterAimState. StopAim does not clear it here.
        /// </summary>
        public virtual void StartAim()
        {
            enterAimState = true;
        }

        public virtual void StopAim()
        {
        }

        public virtual void ChangeClip()
        {
        }

        /// <summary>
        /// Default reports that no shot was fired.
        /// </summary>
        protected virtual bool Fire()
        {
            return false;
        }

        // the markers a shot left at its hit points go when the next shot is fired
        protected static void DestroyHitMarkers(System.Collections.Generic.List<Transform> hitMarkers)
        {
            foreach (Transform hitMarker in hitMarkers)
            {
                // Markers already destroyed elsewhere compare equal to null under Unity's object
                // rules and are skipped.
                if (hitMarker != null)
                {
                    Destroy(hitMarker.gameObject);
                }
            }
            // Clearing lets the same list be reused for the next shot without holding references
            // to destroyed markers.
            hitMarkers.Clear();
        }

        /// <summary>
        /// Empty by default; subclasses decide how the scope view is shown or hidden.
        /// </summary>
        public virtual void ToggleWeaponScopeView(bool showScope)
        { 
        }
    }
}
