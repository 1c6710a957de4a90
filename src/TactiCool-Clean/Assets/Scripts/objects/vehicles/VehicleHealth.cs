/*
 * Tracks an object's health and, once it falls to zero or below, runs a death sequence every
 * frame: optional curve-driven slow motion, delayed activation of listed objects, a single delayed
 * area-damage burst, and delayed release of debris that Start creates in advance. Start must run
 * before death, because it builds the per-entry flag arrays and hidden debris copies that Update
 * indexes by position. TakeDamage lowers health and records where the killing hit came from, which
 * later aims gib force. When every object and debris entry has fired and destroyOnDeath is set, it
 * raises achievement and daily-mission counters for the kind of object and deactivates the
 * GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.misc;
using tactical.effects;
using tactical.characters;
using tactical.characters.soldier2;
using tactical.objects.weapons;

namespace tactical.objects.vehicles
{
	public class VehicleHealth : MonoBehaviour 
	{
		/// <summary>
		/// The death sequence in Update starts as soon as this is at or below 0, whether TakeDamage
		/// lowered it or another script set it directly.
		/// </summary>
		public float health = 1f;
		[SerializeField]
		bool destroyOnDeath = true;
		
		[SerializeField]
		GameObject[] debrisToSpawnOnDeath;
		
		/// <summary>
		/// Indexed in step with debrisToSpawnOnDeath, as is debrisActivated below.
		/// </summary>
		GameObject[] instantiatedDebris;
		bool[] debrisActivated;
		/// <summary>
		/// Needs an entry for each debris prefab, because Update reads it by the same index with no
		/// fallback.
		/// </summary>
		[SerializeField]
		float[] debrisTimeDelay;
		
		[SerializeField]
		GameObject[] objectsToActivateOnDeath;
		/// <summary>
		/// Unlike the debris delays, an empty delay array is filled with zeros in Start, so objects
		/// without delays appear on the first dead frame.
		/// </summary>
		bool[] objectsActivated;
		[SerializeField]
		float[] objectsToActivateOnDeathTimeDelay;
		
		[SerializeField]
		bool stopRenderingOnDeath = false;

        public float radiusToDamageOnDeath;
		[SerializeField]
		float explosiveDamageToDealOnDeath = 0f;
		public float ExplosiveDamageToDealOnDeath { get { return explosiveDamageToDealOnDeath; } set { explosiveDamageToDealOnDeath = value; } }
		[SerializeField]
		float timeUntilDamageIsDealt;
		
		[SerializeField]
		bool enableSlowMotion = false;
		/// <summary>
		/// Unscaled seconds since death, used as the input to timeScaleCurve.
		/// </summary>
		float slowMotionTimer = 0f;
		[SerializeField]
		AnimationCurve timeScaleCurve = null;
		
		bool activatedObjects = false;
		/// <summary>
		/// Keeps the area damage to one burst even though the death block runs every frame.
		/// </summary>
		bool dealtDamage = false;
		Vector3	killedByPosition;
		
		ShakeObject shakeObject;
		Renderer myRenderer;
		Rigidbody myRigidbody;

		[SerializeField]
		bool immortalToSniperRifle;
		public bool ImmortalToSniperRifle { get { return immortalToSniperRifle; } set { immortalToSniperRifle = value; } }
		
		void Start()
		{
			debrisActivated = new bool[debrisToSpawnOnDeath.Length];
			for (int i = 0; i < debrisActivated.Length; i++)
			{
				debrisActivated[i] = false;
			}

			instantiatedDebris = new GameObject[debrisToSpawnOnDeath.Length];
			for (int i = 0; i < debrisToSpawnOnDeath.Length; i++)
			{
				// Debris is created inactive and hidden from the hierarchy up front, so death only
				// has to move and enable it.
				instantiatedDebris[i] = GameObject.Instantiate(debrisToSpawnOnDeath[i], Camera.main.transform.position * 200.0f, transform.rotation) as GameObject;
				instantiatedDebris[i].hideFlags = HideFlags.HideInHierarchy;
				instantiatedDebris[i].SetActive(false);
			}
			
			objectsActivated = new bool[objectsToActivateOnDeath.Length];
			for (int i = 0; i < objectsActivated.Length; i++)
			{
				objectsActivated[i] = false;
			}
			
			if (objectsToActivateOnDeath.Length > 0)
			{
				if (objectsToActivateOnDeathTimeDelay == null || objectsToActivateOnDeathTimeDelay.Length == 0)
				{
					objectsToActivateOnDeathTimeDelay = new float[objectsToActivateOnDeath.Length];
					
					for (int i = 0; i < objectsToActivateOnDeathTimeDelay.Length; i++)
					{
						objectsToActivateOnDeathTimeDelay[i] = 0f;
					}
				}
			}
			
			shakeObject = gameObject.GetComponentInChildren<ShakeObject>();
			
			myRenderer = GetComponent<Renderer>();
			myRigidbody = GetComponent<Rigidbody>();
		}
			
		void Update () 
		{
			if (health <= 0f)
			{
				if (enableSlowMotion)
				{
					// fixedDeltaTime is scaled along with timeScale from a 0.02 base, so physics
					// steps keep pace with the slowed game; a curve value of 0.25 gives 0.005.
					Time.timeScale = timeScaleCurve.Evaluate(slowMotionTimer);
					Time.fixedDeltaTime = timeScaleCurve.Evaluate(slowMotionTimer) * 0.02f;
					// The timer advances with unscaled time, so slow motion doesn't stretch its
					// own curve.
					slowMotionTimer += tactical.gamemode.sniper.GameHelpers.TimeScaleIndependentDeltaTime;
				}
				
				// Activates all objects
				int objectsRemaining = 0;
				// An entry that fires this frame is counted and then subtracted, so
				// objectsRemaining reaches 0 only when every entry has fired.
				for (int i = 0; i < objectsActivated.Length; i++)
				{
					if (!objectsActivated[i])
					{
						objectsRemaining++;
						
						// Delays count down with scaled Time.deltaTime, so slow motion lengthens
						// them: 0.5 s at timeScale 0.5 takes one real second.
						objectsToActivateOnDeathTimeDelay[i] -= Time.deltaTime;
						if (objectsToActivateOnDeathTimeDelay[i] <= 0f)
						{
							if( objectsToActivateOnDeath[i] != null )
							{
								objectsToActivateOnDeath[i].SetActive(true);
							}
							objectsActivated[i] = true;
							objectsRemaining--;
						}
					}
				}
				
				// Apply damage around
				if (!dealtDamage)
				{
					// With no explosive damage set, the burst never happens and dealtDamage stays
					// false without blocking anything else.
					if (explosiveDamageToDealOnDeath > 0f)
					{
						timeUntilDamageIsDealt -= Time.deltaTime;
						if (timeUntilDamageIsDealt <= 0f)
						{
							dealtDamage = true;
							DealAreaDamage();
						}
					}
				}
				
				// Spawns all debris
				int debrisRemaining = 0;
				for (int i = 0; i < debrisActivated.Length; i++)
				{
					if (!debrisActivated[i])
					{
						debrisRemaining++;
						
						debrisTimeDelay[i] -= Time.deltaTime;
						if (debrisTimeDelay[i] <= 0f)
						{
							GameObject debris = instantiatedDebris[i];
							debris.hideFlags = HideFlags.None;
							debris.transform.position = transform.position;
							debris.transform.rotation = transform.rotation;
							debris.SetActive(true);
							
							Rigidbody rigidbody = debris.GetComponent<Rigidbody>();
							if (rigidbody != null && myRigidbody != null)
							{
								rigidbody.velocity = myRigidbody.velocity;
								// The explosion force is the square of the death damage, so 10
								// damage pushes with force 100 over radiusToDamageOnDeath.
								rigidbody.AddExplosionForce (explosiveDamageToDealOnDeath*explosiveDamageToDealOnDeath,  transform.position, radiusToDamageOnDeath);
							}

							DynamicLightmapUser lightmapUserC = debris.GetComponent<DynamicLightmapUser>();
							if (lightmapUserC != null)
							{
								// Copies this renderer's baked lighting so the debris is lit like
								// the object it replaces.
								lightmapUserC.lightMapIndex = myRenderer.lightmapIndex;
								lightmapUserC.lightmapScaleOffset = myRenderer.lightmapScaleOffset;
							}
							
							GibScriptForceDirection gibScriptFD = debris.GetComponent<GibScriptForceDirection>();
							if (gibScriptFD != null)
							{
								// Points from this object toward the killing hit. If health
								// dropped without TakeDamage, killedByPosition keeps its default
								// zero vector.
								gibScriptFD.forceDirection = (killedByPosition - transform.position).normalized;
							}

							TeamIdentifier TeamIdComponent = GetComponent<TeamIdentifier>();
							// Enemy-team objects, or objects tagged "Enemy", switch their debris
							// materials.
							if( ( TeamIdComponent != null && TeamIdComponent.TeamId == TeamIdentifier.Team.TEAM_ENEMY ) || gameObject.CompareTag("Enemy") )
							{
							    MaterialChanger[] matChangers = debris.GetComponentsInChildren<MaterialChanger>();
							    for (int j = 0; j < matChangers.Length; j++)
							    {
								    matChangers[j].ChangeMaterial();
							    }
							}
							
							debrisActivated[i] = true;
							debrisRemaining--;
                        }
                    }
                }

				// For a turret gunner, the capsule collider is turned off only after every debris
				// piece has spawned.
				if (debrisRemaining == 0 && this.GetComponent<TurretGunnerController>() )
				{
					this.GetComponent<CapsuleCollider>().enabled = false;
				}
				
				// Repeats every dead frame, hiding this renderer and all child renderers and
				// freezing physics while the delays run out.
				if (stopRenderingOnDeath)
				{
					myRenderer.enabled = false;
					Renderer[] renderers = GetComponentsInChildren<Renderer>();
					for (int i = 0; i < renderers.Length; i++)
					{
						renderers[i].enabled = false;
					}
					if( GetComponent<Collider>() )
					{
						GetComponent<Collider>().enabled = false;
					}
					if (myRigidbody != null)
					{
						myRigidbody.isKinematic = true;
					}
				}
				
				// If destroyOnDeath is false, the object stays active and this block keeps running
				// each frame with nothing left to fire.
				if (objectsRemaining == 0 && debrisRemaining == 0 && destroyOnDeath)
				{
                    // Only the first matching component type is counted, and a vehicle on the
                    // friendly team counts nothing.
                    if (gameObject.GetComponent<Vehicle>() != null )
                    {
                        if( gameObject.GetComponent<Vehicle>().TeamIdComponent.TeamId != tactical.misc.TeamIdentifier.Team.TEAM_FRIENDLY )
                        {
                            if( gameObject.GetComponent<Vehicle>().ObjectType == InteractiveObject.InteractiveObjectType.JEEP )
                            {
                                AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.JeepsDestryed);
                                DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.TakeOutJeep);
                            }
                            else if( gameObject.GetComponent<Vehicle>().ObjectType == InteractiveObject.InteractiveObjectType.TANK )
                            {
                                AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.TanksDestryed);
                                DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.TakeOutTank);
                            }
                            else if (gameObject.GetComponent<Vehicle>().ObjectType == InteractiveObject.InteractiveObjectType.TRUCK)
                            {
                                AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.TruksDestryed);
                                DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.TakeOutTruck);
                            }
                        }
                    }
                    else if( gameObject.GetComponent<SupplyDropSelfDestruct>() != null )
                    {
                        AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.SupplyDrops);
                        DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.SupplyDrops);
						tactical.gamemode.GamePlayerStats.WaveSupplyDrop++;
                    }
                    else if( gameObject.GetComponent<tactical.objects.vehicles.drone.DroneController2>() != null )
                    {
                        AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.DroneKills);
                        DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.TakeOutDrone);
                    }
                    else if (gameObject.GetComponent<IsFuelTank>() != null)
                    {
                        AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.FueltanksDestroyed);
                        DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.DestroyExposives);
                    }
                    else if( explosiveDamageToDealOnDeath == 100f )
                    {
                        AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.BarrelsDestroyed);
                        DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.DestroyExposives);
                    }
					
					// The normal time scale is restored before deactivation, because a disabled
					// object no longer runs Update to do it.
					if (enableSlowMotion)
					{
						Time.timeScale = 1f;
						Time.fixedDeltaTime = 0.02f;
					}
					
					gameObject.SetActive(false);
                }
            }
		}
		
		public void TakeDamage(float damage, Vector3 damageSource = new Vector3())
		{
			// Health is not clamped, and every hit after death overwrites killedByPosition and
			// shakes the object again.
			health -= damage;

			if (health <= 0f)
			{
				killedByPosition = damageSource;
			}
			if (shakeObject != null)
			{
				shakeObject.Shake();
			}
		}
		
		/// <summary>
		/// Deals the death explosion to everything within radiusToDamageOnDeath. Hitting another
		/// VehicleHealth here can start that object's own death sequence, so explosions can chain.
		/// </summary>
		void DealAreaDamage()
		{
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, radiusToDamageOnDeath);
			// A character can have several body-part colliders in the sphere, and these sets make
			// sure each character is hit only once.
			HashSet<Soldier2Controller> soldierControllers = new HashSet<Soldier2Controller>();
			HashSet<tactical.characters.sniper.SniperSoldierController> sniperControllers = new HashSet<tactical.characters.sniper.SniperSoldierController>();
			HashSet<tactical.characters.civilian.CivilianController> civilianControllers = new HashSet<tactical.characters.civilian.CivilianController>();
			
			// The player rifle is checked by distance rather than by collider, and it loses the
			// full explosive damage from the player's health.
			if( ActiveSniperRifle.Instance != null && Vector3.Distance( ActiveSniperRifle.Instance.transform.position, transform.position ) <= radiusToDamageOnDeath )
			{
				tactical.gamemode.sniper.SniperGameMode.PlayerHealth -= explosiveDamageToDealOnDeath;
				tactical.camera.CameraShake.StartShake( 0.25f );
				GameObject.Instantiate( Resources.Load("Effects/PlayerHitEffect"), transform.position + Vector3.up, Quaternion.identity );
			}
			for (int i = 0; i < hitColliders.Length; i++)
			{
				InteractiveObject io = hitColliders[i].GetComponent<InteractiveObject>();
				SoldierBaseController soldierController = hitColliders[i].GetComponent<SoldierBaseController>() ;
				BodyPart bodyPartComponent = hitColliders[i].GetComponent<BodyPart>();
				
				if (bodyPartComponent != null)
				{
					if (!soldierControllers.Contains(bodyPartComponent.SoldierController) && !sniperControllers.Contains(bodyPartComponent.SniperController) && !civilianControllers.Contains(bodyPartComponent.CivilianController))
					{
						if (bodyPartComponent.SoldierController != null)
						{
							// Soldiers and snipers are hit with their whole current health, so one
							// hit kills them, unlike the other targets, which take
							// explosiveDamageToDealOnDeath.
							bodyPartComponent.SoldierController.IsHitBy(null, new Ray(transform.position, bodyPartComponent.transform.position - transform.position), bodyPartComponent.SoldierController.HealthComponent.Health, BodyPart.BodyPartId.BODYPART_NOT_SET);
							soldierControllers.Add (bodyPartComponent.SoldierController );
						}
						else if (bodyPartComponent.SniperController != null)
						{
							bodyPartComponent.SniperController.IsHitBy(null, new Ray(transform.position, bodyPartComponent.transform.position - transform.position), bodyPartComponent.SniperController.HealthComponent.Health, BodyPart.BodyPartId.BODYPART_NOT_SET);
							sniperControllers.Add (bodyPartComponent.SniperController);
						}
						else if (bodyPartComponent.CivilianController != null)
						{
							MLSpace.BodyColliderScript bodyColScript = bodyPartComponent.BodyColliderScript;
							
							if (bodyColScript != null)
							{
								bodyPartComponent.CivilianController.IsHitBy(null, new Ray(transform.position, bodyPartComponent.transform.position - transform.position), transform.position, explosiveDamageToDealOnDeath);
								civilianControllers.Add(bodyPartComponent.CivilianController);
								
								// Civilians are handled only when their body part has a collider
								// script, and they are also pushed into a ragdoll away from the
								// blast.
								bodyPartComponent.CivilianController.HandleReactionToRagdoll(bodyColScript, (bodyPartComponent.transform.position - transform.position).normalized, true );
							}
						}
					}
				}
				else if (soldierController != null)
				{
					soldierController.IsHitBy(null, new Ray(transform.position, soldierController.transform.position - transform.position), explosiveDamageToDealOnDeath, BodyPart.BodyPartId.BODYPART_NOT_SET);
				}
				else if (io != null)
				{
					if (io.IsCharacter)
					{
						Ray dirR = new Ray(transform.position, io.transform.position - transform.position );
						io.IsHitBy(null, dirR, dirR.direction, explosiveDamageToDealOnDeath);
					}
					else if (io.IsVehicle)
					{
						io.TakeDamage( explosiveDamageToDealOnDeath );
					}
				}
				else
				{
					VehicleHealth vehicleHealth = hitColliders[i].GetComponent<VehicleHealth>(); 
					if (vehicleHealth != null)
					{
						vehicleHealth.TakeDamage( explosiveDamageToDealOnDeath );
					}
				}
			}
		}
		
		void OnDrawGizmosSelected()
		{
			// Draws the damage radius as a translucent red sphere in the editor.
			Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.25f);
			Gizmos.DrawSphere(transform.position, radiusToDamageOnDeath);
		}
	}
}
