/*
 * Links a gunner to the TankTurret in its parents by registering itself, so each shot calls
 * FiringGun. FiringGun raises the Gunner_Shoot animator flag, and LateUpdate clears it again in
 * the same frame. In the sniper game mode, outside minigun levels, the gunner's health is set from
 * the level's enemy health. When that health reaches zero, the gunner plays a random death blend
 * once and hides its objective object.
 */
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.misc;
using UnityEngine;

namespace tactical.objects.vehicles {
    /// <summary>
    /// Represents a gun inside a vehicle. 
    /// </summary>
    public class TurretGunnerController : AttackableObject {

        [SerializeField]
        private GameObject objectiveObject = null;

        VehicleHealth vHealth;
        TankTurret tankTurret;
        Animator animator;
        public TurretGunnerController() {
        }
        void Start() {
            vHealth = GetComponent<VehicleHealth>();
            tankTurret = GetComponentInParent<TankTurret>();
            animator = GetComponentInParent<Animator>();
            tankTurret.AssignGunner(this);
            GameHelpers.SetTargetActive(this);
            if(GameHelpers.IsMinigunLevel == false && SniperGameMode.Instance != null) {
                // scale the gunner's health to this level's enemy health
                vHealth.health = GamePlayerStats.EnemyHealthThisLevel;
                // A level enemy health of zero falls back to 2.
                if(vHealth.health == 0) {
                    vHealth.health = 2f;
                }

                // AttackableObject
                Health = vHealth.health;
            }
        }

        /// <summary>
        /// -1 marks that no death has played yet; any value from 0 upward stops the death block
        /// from running again.
        /// </summary>
        float deathAnim = -1f;
        void Update() {
            if(vHealth.health <= 0 && deathAnim < 0) {
                deathAnim = Random.Range(0f, 3f);
                animator.SetFloat("Death", deathAnim);
                objectiveObject.SetActive(false);
                
            }
        }

        void LateUpdate() {
            animator.SetBool("Gunner_Shoot", false);
        }
        public void FiringGun() {
            animator.SetBool("Gunner_Shoot", true);
        }

        public override void TakeDamage(float damage, Vector3 damageSource = default(Vector3)) {
            vHealth.TakeDamage(damage, damageSource);
            // Each hit lowers both the VehicleHealth and the base-class health.
            base.TakeDamage(damage, damageSource);
        }
    }
}
