/*
 * Drives a drone's turret: a per-frame state machine that picks a target, turns toward it and
 * fires in timed bursts, either at an InteractiveObject or, when IsAttackingPlayer is set, at the
 * sniper player. Update dispatches on myCurrentState: the create state runs once to cache the team
 * and DroneController2 parent, build a two-object projectile pool and attach the muzzle flash,
 * then search, attack and idle states cycle. myShootTimer is shared between attack and idle,
 * serving alternately as the length of a burst and of the pause before the next one. A static
 * counter shared by all instances caps how many fire sounds play at once.
 */
using UnityEngine;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.sound;
using System.Collections;
using System.Collections.Generic;
using tactical.objects.weapons;

namespace tactical
{
	namespace objects
    {
        namespace vehicles
        {
            namespace drone
            {

                public class DroneWeapon : MonoBehaviour
                {
					/// <summary>
					/// Health removed per hit, applied directly to the target or to
					/// SniperGameMode.PlayerHealth rather than by the projectile.
					/// </summary>
					[SerializeField] float damage = 1.0f;
					[SerializeField] float range = 20.0f;
					/// <summary>
					/// Only returned by GetDistanceToTarget; nothing in this class reads it.
					/// </summary>
					[SerializeField] float distanceToTarget = 20.0f;
					/// <summary>
					/// Bounds for Random.Range when a new burst or pause length is drawn into
					/// myShootTimer.
					/// </summary>
					[SerializeField] float minShootBurst = 0.1f;
					[SerializeField] float maxShootBurst = 1.0f;
					/// <summary>
					/// Multiplied by Time.deltaTime as the Lerp fraction, so a larger value turns
					/// the gun faster; at 1.0 and 60 fps each frame closes about 1/60 of the
					/// remaining angle.
					/// </summary>
					[SerializeField] float rotationSpeed = 1.0f;
					/// <summary>
					/// Chance per shot that damage lands: a roll in [0,1] is compared with &lt;=,
					/// so 1.0 always hits and 0.3 hits about 30% of the time.
					/// </summary>
					[Range(0.01f, 1.0f), SerializeField] float accuracy = 1.0f;
					
					[SerializeField]
					GameObject muzzleFlashEffect;

					[SerializeField]
					List<InteractiveObject> forcedTargets = new List<InteractiveObject>();
					
					InteractiveObject target;
					/// <summary>
					/// Latches a single Fire or FireAtPlayer call per burst; cleared when the burst
					/// ends.
					/// </summary>
					bool myIsShooting = false;
                    ParticleSystem muzzleFlashEmitter;


					public float Range { get { return range; } }
					public InteractiveObject Target { get { return target; } }
					
					
					enum DroneWeaponState
					{
						STATE_NONE,
						STATE_CREATE,
						STATE_FIND_NEW_TARGET,
						STATE_IDLE,
						STATE_ATTACK
					}
					
					DroneWeaponState myCurrentState = DroneWeaponState.STATE_CREATE;
					
					DroneController2 myParent;
				 
					float myShootTimer = 0.0f;
					float myCurrentShootTimer = 0.0f;
					

                    TeamIdentifier myTeam;

					[SerializeField]
					AudioClip fireSoundFile;
					/// <summary>
					/// Static, so it counts fire sounds held across every DroneWeapon; new sounds
					/// start only while it is below 4.
					/// </summary>
					static int numFireSounds = 0;
					AudioSource shootAudioSource;
					/// <summary>
					/// True only when this instance took a slot in numFireSounds and must give it
					/// back.
					/// </summary>
					bool myHoldsFireSound = false;

					private bool isAttackingPlayer = false;

					public bool IsAttackingPlayer {
						get { return isAttackingPlayer;}
						set {isAttackingPlayer = value;}
					}
                    
					public bool HasTarget { get { return target != null; } }

					GameObjectPool projectilePool;


                    void Update()
					{
						switch( myCurrentState )
						{
							
							case DroneWeaponState.STATE_CREATE:
								UpdateCreateState();
							break;
							
							case DroneWeaponState.STATE_FIND_NEW_TARGET:
								UpdateFindNewTargetState();
							break;
							
							case DroneWeaponState.STATE_IDLE:
								UpdateIdleState();
							break;
							
							case DroneWeaponState.STATE_ATTACK:
								UpdateAttackState();
							break;
						}
					}
					
					void UpdateCreateState()
					{
                        // These lookups run before the reparenting below, while the original
                        // hierarchy is still in place.
                        myTeam = GetComponentInParent<TeamIdentifier>();
                        myParent = GetComponentInParent< DroneController2 >();
                        projectilePool = gameObject.AddComponent<GameObjectPool>();
                        // The pool holds two projectiles, which are visual only; hits are decided
                        // by the accuracy roll in Fire.
                        projectilePool.Init( (GameObject)Resources.Load( "Objects/Weapons/EnemyProjectile" ), 2 );
                        // Moves this gun under the first child of its current parent, so later
                        // Lerps toward transform.parent.rotation follow that child.
                        transform.parent = transform.parent.GetChild(0);

						myCurrentState = DroneWeaponState.STATE_FIND_NEW_TARGET;

						if (muzzleFlashEffect != null)
						{
							// Replaces the prefab reference with the spawned instance, so the
							// field holds the live flash from here on.
							muzzleFlashEffect = (GameObject)Instantiate(muzzleFlashEffect, new Vector3(0,0,0),  Quaternion.identity);
							
							//Making the muzzle flash a child of the gun
							GameObject muzzleFlashPoint = GameHelpers.FindChildRecursive(gameObject, "Muzzle");
							if (muzzleFlashPoint != null)
							{
								muzzleFlashEffect.transform.parent = muzzleFlashPoint.transform;
								muzzleFlashEffect.transform.localPosition = new Vector3(0, 0, 0);
								muzzleFlashEmitter = muzzleFlashEffect.GetComponent<ParticleSystem>();
								muzzleFlashEmitter.Stop();
							}
						}
					}
					
					void UpdateFindNewTargetState()
					{
						if (muzzleFlashEmitter.isPlaying)
						{
							muzzleFlashEmitter.Stop();
						}
						
						if ( forcedTargets.Count > 0 )
						{
                            // Compares squared distance with range squared to avoid a square root;
                            // range 20 gives a limit of 400.
                            float dt = (forcedTargets[0].transform.position - transform.position).sqrMagnitude;
							// A forced target out of range blocks the normal search, so the gun
							// keeps waiting on it.
							if ( dt < range * range )
							{
								// Gun tilt.
								transform.rotation = Quaternion.Lerp( transform.rotation, transform.parent.rotation, Time.deltaTime * rotationSpeed );

								target = forcedTargets[0];
								forcedTargets.RemoveAt(0);
								myCurrentState = DroneWeaponState.STATE_ATTACK;
							}
						}
						else if(!isAttackingPlayer)
						{
                            transform.rotation = Quaternion.Lerp( transform.rotation, transform.parent.rotation, Time.deltaTime * rotationSpeed );

							ArrayList targets = new ArrayList();
                            // Fills targets with objects of the other team within range; the first
                            // entry becomes the target.
                            GameHelpers.FindTargetsInRange(transform.position, range, myTeam.OtherTeamId, targets);

							if (targets.Count > 0)
							{
								target = targets[0] as InteractiveObject;
								
								myCurrentState = DroneWeaponState.STATE_ATTACK;
							}
							else
							{
								target = null;
							}
						}
						else
						{
							// Attacking the player needs no search, so the gun levels out and goes
							// straight to attack.
							transform.rotation = Quaternion.Lerp( transform.rotation, transform.parent.rotation, Time.deltaTime * rotationSpeed );
							
							myCurrentState = DroneWeaponState.STATE_ATTACK;
						
						}
					}
					
					void UpdateIdleState()
					{
						if(!isAttackingPlayer)
						{
							// && binds tighter than ||, so this leaves for a new search when there
							// is no target, or when the target is dead and the pause timer has run
							// out.
							if ( target == null || target.IsAlive == false && myShootTimer <= 0.0f )
							{
								myCurrentState = DroneWeaponState.STATE_FIND_NEW_TARGET;
							}
							else
							{
								Vector3 objectToTarget = transform.position - target.transform.position;
								objectToTarget.Normalize();
								// Flipping the vector makes it point from the gun toward the
								// target, as LookRotation needs.
								objectToTarget *= -1.0f;
								
								transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( objectToTarget ), Time.deltaTime * rotationSpeed );

								if (HasTarget && myShootTimer <= 0.0f)
								{
									myCurrentState = DroneWeaponState.STATE_ATTACK;
									// The pause is over, so a new burst length is drawn before
									// attack starts counting it down.
									myShootTimer = Random.Range( minShootBurst, maxShootBurst );
								}
								else
								{
									// Counts down the pause between bursts.
									myShootTimer -= Time.deltaTime;
								}
							}
						}
						else
						{
							// Once the player is dead the gun goes back to searching, where, with
							// isAttackingPlayer still set, it returns to attack.
							if(SniperGameMode.PlayerHealth <= 0)
							{
								myCurrentState = DroneWeaponState.STATE_FIND_NEW_TARGET;
							}
							else
							{
								Vector3 objectToTarget = transform.position - ActiveSniperRifle.Instance.transform.position;
								objectToTarget.Normalize();
								objectToTarget *= -1.0f;
								transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( objectToTarget ), Time.deltaTime * rotationSpeed );

								if (myShootTimer <= 0.0f)
								{
									myCurrentState = DroneWeaponState.STATE_ATTACK;
									myShootTimer = Random.Range( minShootBurst, maxShootBurst );
								}
								else
								{
									myShootTimer -= Time.deltaTime;
								}
							}
						}
					}
					
					void UpdateAttackState()
					{
						if ( target != null )
						{
							Vector3 objectToTarget = transform.position - target.transform.position;
							objectToTarget.Normalize();
							objectToTarget *= -1.0f;
							
							transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( objectToTarget ), Time.deltaTime * rotationSpeed );
						}
						else
						{
							if(isAttackingPlayer)
							{
								Vector3 objectToTarget = transform.position - ActiveSniperRifle.Instance.transform.position;
								objectToTarget.Normalize();
								objectToTarget *= -1.0f;
							
								transform.rotation = Quaternion.Lerp( transform.rotation, Quaternion.LookRotation( objectToTarget ), Time.deltaTime * rotationSpeed );
							}
						}

						// The first time attack is entered myShootTimer is still 0, so it goes to
						// the else branch, draws a timer and moves to idle before any shot.
						if ( myShootTimer > 0.0f )
						{
							// Fires once per burst, and only while the parent controller allows
							// shooting; the timer runs down only after that shot.
							if (!myIsShooting && myParent.CanShoot)
							{
								if(!isAttackingPlayer)
								{
									Fire();
									
								}
								else
								{
									FireAtPlayer();
								
								}
								myIsShooting = true;

								if ( numFireSounds < 4 )
								{
									// The sound is placed at the muzzle flash, and a slot is
									// counted only if SoundManager returned a source.
									shootAudioSource = SoundManager.instance.PlaySound(fireSoundFile, .5f, muzzleFlashEmitter.transform.position, 70f);
									myHoldsFireSound = shootAudioSource != null;
									if ( myHoldsFireSound )
									{
										++numFireSounds;
									}
								}
							}
							
							if (myIsShooting)
							{
								myShootTimer -= Time.deltaTime;
							}
						}
						else
						{
							myIsShooting = false;
							muzzleFlashEmitter.Stop();
							
							// This value is then used by idle as the pause before the next burst.
							myShootTimer = Random.Range( minShootBurst, maxShootBurst );
							
							// With a target or the player still to attack the gun pauses in idle;
							// otherwise it searches again.
							if ( target != null || IsAttackingPlayer)
							{
								myCurrentState = DroneWeaponState.STATE_IDLE;
							}
							else
							{
								myCurrentState = DroneWeaponState.STATE_FIND_NEW_TARGET;
							}

							ReleaseFireSound();
						}
					}

					/// <summary>
					/// Stops this instance's fire sound and gives its slot back to the shared
					/// counter; calling it again does nothing because the flag is cleared.
					/// </summary>
					private void ReleaseFireSound()
					{
						if ( myHoldsFireSound )
						{
							if ( shootAudioSource )
							{
								shootAudioSource.Stop();
							}
							shootAudioSource = null;
							myHoldsFireSound = false;
							--numFireSounds;
						}
					}

					/// <summary>
					/// Releases any held slot so a destroyed drone does not keep numFireSounds
					/// raised.
					/// </summary>
					void OnDestroy()
					{
						ReleaseFireSound();
					}

					void Fire()
					{
						muzzleFlashEmitter.Play();

						if (target != null)
						{
							GameObject pooledBullet = projectilePool.GetPooledObj();
                            pooledBullet.transform.position = transform.position;
                            pooledBullet.transform.rotation = Quaternion.identity;
                            // The projectile flies at speed 200 toward a point up to one unit off
                            // the target, so its path is only approximate.
                            pooledBullet.GetComponent<Rigidbody>().velocity = ((target.transform.position + Random.insideUnitSphere) - transform.position).normalized * 200;

							// Damage depends on this roll alone, not on where the projectile
							// lands; every branch below also reports the shot through IsShotAt.
							if (Random.Range(0.0f, 1.0f) <= accuracy)
							{
								if(target.IsCharacter)
								{
									Ray sniperBullet = new Ray(transform.position, (target.transform.position - transform.position));
									target.IsHitBy(myParent, sniperBullet, transform.position, damage);
								}
								else if(target.IsDrone || target.IsVehicle)
								{
									target.TakeDamage(damage, transform.position);
								}
								else if(target.IsCivilian)
								{
									Ray sniperBullet = new Ray(transform.position, (target.transform.position - transform.position));
									target.IsHitBy(myParent, sniperBullet, transform.position, damage);
								}
								target.IsShotAt(myParent, transform.position);
							}

							// Clears a dead target so attack and idle send the gun back to
							// searching.
							if (!target.IsAlive)
							{
								target = null;
							}
						}
					}
					
					void FireAtPlayer()
					{
						muzzleFlashEmitter.Play();
						
						// Any shot, hit or miss, marks the player as detected.
						SniperGameMode.PlayerDetected = true;
					
						if (Random.Range(0.0f, 1.0f) <= accuracy)
						{
							SniperGameMode.PlayerHealth -= damage;
							tactical.camera.CameraShake.StartShake(0.25f);
							Instantiate(Resources.Load("Effects/PlayerHitEffect"), transform.position + Vector3.up * 1.5f, Quaternion.identity);
						}
						else
						{
							int temp = 0;
							// The int Random.Range excludes its upper bound, so temp is 0 to 5;
							// only 0, 1 and 2 play a sound, about half of all misses.
							temp = Random.Range(0, 6);
								
							Vector3 temporaryRandomPositions = UnityEngine.Camera.main.transform.position;
							temporaryRandomPositions = temporaryRandomPositions + new Vector3(Random.Range(-5.0f, 5.0f), Random.Range(-5.0f, 5.0f), Random.Range(-5.0f, 5.0f));
							
							if (temp == 0)
							{
								SoundManager.instance.PlaySound("bullet_impact_close_to_player", 1f, UnityEngine.Camera.main.transform.position);
							}
							else if (temp == 1)
							{
								SoundManager.instance.PlaySound("bullets_flying_past", 1f, UnityEngine.Camera.main.transform.position );
							}
							else if (temp == 2)
							{
								SoundManager.instance.PlaySound("bullets_flying_past_multiple", 1f, UnityEngine.Camera.main.transform.position);
							}
						}
					}

					InteractiveObject SelectTarget()
					{
						return target;
					}

					public InteractiveObject GetTarget()
					{
						return target;
					}

					public void SetTarget(InteractiveObject aTarget)
					{
						target = aTarget;
					}
					
					public float GetDistanceToTarget()
					{
						return distanceToTarget;
					}
				}
			}
        }
	}
}
