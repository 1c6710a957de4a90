/*
 * An enemy AI component runs a per-frame state machine. It patrols waypoints with a NavMeshAgent,
 * picks the nearest visible opposing target, and shoots at that target or at the sniper player.
 * After being aimed at long enough, it dashes sideways while its body is hidden behind flash
 * effects. Update calls the method for the current state, then checks in order whether to dodge,
 * whether to enter attack, and whether it has died. The agent only plans paths: updatePosition is
 * false, so DodgerMovementController does the moving from desiredVelocity, and the agent is
 * re-synced to the transform each frame. Two repeating invokes refresh the destination and scan
 * for targets, while IsHitBy, TakeDamage and IsShotAt set the target and attack flags that Update
 * reads.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.characters;
using tactical.camera;
using tactical.misc;
using tactical.objects;
using tactical.objects.weapons;
using tactical.sound;
using tactical.characters.civilian;
using tactical.gamemode.sniper;

namespace tactical.characters.dodger
{
    /// <summary>
    /// The agent is fetched with GetComponentInChildren and the character with
    /// GetComponent&lt;DodgerMovementController&gt;, so both must be found in the create state
    /// before any other state runs.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.AI.NavMeshAgent))]
    [RequireComponent(typeof(MovementController))]
    public class DodgerController : InteractiveObject
    {
        /// <summary>
        /// One patrol stop. On arrival the idle wait is Random.Range(MinIdleTime, MaxIdleTime);
        /// with both left at -1 the wait is -1, so the idle state moves on during its first frame.
        /// </summary>
        [System.Serializable]
        public class WaypointInfo
        {
            public Transform WaypointTransform;
            public float MinIdleTime = -1;
            public float MaxIdleTime = -1;
        }

        /// <summary>
        /// Stays null until the first Update runs the create state, so nothing that touches agent
        /// may run before then.
        /// </summary>
        public UnityEngine.AI.NavMeshAgent agent { get; private set; }
        public DodgerMovementController character { get; private set; }
        
        [SerializeField]
        private bool showDebugStuff = false;
        
        /// <summary>
        /// An empty array makes the patrol and idle states stand still and never advance an index.
        /// </summary>
        [SerializeField]
    	private WaypointInfo[] patrolPositions = null;
    	/// <summary>
    	/// A dodge target is only snapped to the NavMesh when the sampled point lies inside these
    	/// oriented bounds.
    	/// </summary>
    	[SerializeField]
    	private BoxCollider DodgeBox = null;

    	/// <summary>
    	/// Used both as the length of the sideways offset and as the search radius for
    	/// NavMesh.SamplePosition.
    	/// </summary>
    	[SerializeField]
    	private float MaxDodgeDistance = 5;
    	[SerializeField]
    	private GameObject dodgeFlashEffect = null;
    	[SerializeField]
    	private GameObject muzzleFlashEffect = null;
    	[SerializeField]
        private Transform[] particlePositions = null;
    	/// <summary>
    	/// Seconds the hover timer must reach before UpdateHoveringTime sets dodgeNow.
    	/// </summary>
    	[SerializeField]
    	private float playerHoverTimeTaken = 2;
    
    	[Range(0, 10)]
    	[SerializeField]
    	private float patrolSpeed = 0.5f;
    	[Range(0, 10)]
    	[SerializeField]
    	private float dodgeSpeed = 4;
    	/// <summary>
    	/// Upper limit in seconds on one dodge; the dodge can also end earlier by reaching its
    	/// point.
    	/// </summary>
    	[SerializeField]
    	private float timeToDodge = 1;
    	[SerializeField]
    	private float timeBetweenShots = 2f;
    	/// <summary>
    	/// Chance of a hit: a shot lands when Random.Range(0, 1) is at or below this value, so 0.75
    	/// hits about three shots in four.
    	/// </summary>
    	[Range(0, 1)]
    	[SerializeField]
    	private float accuracy = 0.75f;
    	[SerializeField]
    	private float damage = 5;
    
    	[SerializeField]
    	private float visionDistans = 50;
    	/// <summary>
    	/// Largest angle in degrees between forward and a candidate's direction, so the full cone
    	/// is twice this wide.
    	/// </summary>
    	[SerializeField]
    	private float visionConeAngle = 45;
    
    	private enum eDodgerState
    	{
    		CREATE_STATE,
    		IDLE_STATE,
    		PATROL_STATE,
    		DODGE_STATE,
    		ATTACK_STATE,
    		DEAD_STATE
    	}
    
    	/// <summary>
    	/// CREATE_STATE only lasts until the first Update, which switches to patrol.
    	/// </summary>
    	private eDodgerState myCurrentState = eDodgerState.CREATE_STATE;
    	private CivilianHelper civilianHelper;
    	private SkinnedMeshRenderer[] myRenderers;
    	private MeshRenderer myWeaponRenderer;
    	private Rigidbody myRigidbody;
    
    	private Vector3 myPlayerPosition = new Vector3();
    	private Vector3 myTargetDodgePosition = new Vector3();
    	/// <summary>
    	/// Grows per call while the player is the target, or is set to 100 for another target;
    	/// Update reads it to start a dodge.
    	/// </summary>
    	private float myIsHoveredTimer = 0.0f;
    
    	private float currentWaitTime = 0.0f;
    	private float shootTime = 0.0f;
    	/// <summary>
    	/// Seconds since the last shot started; after more than one second the shot animation
    	/// counts as finished.
    	/// </summary>
    	private float playingShootAnim = 0;
    	private float dodgeTimer;
    	private int currentWaypointIndex = 0;
    	/// <summary>
    	/// Flipped after each dodge, so consecutive dodges alternate between the two sides.
    	/// </summary>
    	private bool dodgeRight = false;
    	/// <summary>
    	/// Set only when the dodger is hit or shot at with a null attacker on the enemy team; it
    	/// decides whether losing a target turns the dodger onto the player.
    	/// </summary>
    	private bool hasNoticedPlayer = false;
    	private bool isAttackingPlayer = false;
    	private bool shootingPlayer = false;
    	/// <summary>
    	/// Set when a target is chosen or the dodger is shot at; Update uses it to force the attack
    	/// state and the dodge state uses it to decide where to return.
    	/// </summary>
    	private bool isInAttackState = false;
    	/// <summary>
    	/// Raised by UpdateHoveringTime and cleared once Update starts a dodge.
    	/// </summary>
    	private bool dodgeNow = false;
    	private bool isPlayingShootAnim = false;
    	/// <summary>
    	/// Set when a dodge ends and cleared when the next one starts; UpdateAttackState reads it
    	/// to hold fire while moving back.
    	/// </summary>
    	private bool doneDodging = false;
        
        private InteractiveObject target = null;
        
        /// <summary>
        /// Once true, Update returns at once, so the dead state and every other state stop running.
        /// </summary>
        private bool hasDieded = false;
        
        private ParticleSystem[] dodgeFlashEmitters;
    	private ParticleSystem muzzleFlashEmitter;
    
    	private void Start()
    	{
    
    	}
    
    	private void OnEnable()
    	{
    	}
    
    	private void OnDisable()
    	{
    	}
    
    	/// <summary>
    	/// The state method runs first, so transitions that happen inside it are still overridden
    	/// by the dodge and attack checks below in the same frame.
    	/// </summary>
    	private void Update()
    	{
    		if(hasDieded)
    			return;
    			
    		switch (myCurrentState)
    		{
    			case eDodgerState.CREATE_STATE:
    			{
    				UpdateCreateState();
    				break;
    			}
    			case eDodgerState.IDLE_STATE:
    			{
    				UpdateIdleState();
    				break;
    			}
    			case eDodgerState.PATROL_STATE:
    			{
    				UpdatePatrolState();
    				break;
    			}
    			case eDodgerState.DODGE_STATE:
    			{
    				UpdateDodgeState();
    				break;
    			}
    			case eDodgerState.ATTACK_STATE:
    			{
    				UpdateAttackState();
    				break;
    			}
    			case eDodgerState.DEAD_STATE:
    			{
    				UpdateDeadState();
    				break;
    			}
    		}
    
    		// A dodge needs the hover timer at 2 or more, dodgeNow set, and neither shot flag
    		// active, so it waits until the current shot has finished.
    		if (myIsHoveredTimer >= 2 && !shootingPlayer && dodgeNow && !isPlayingShootAnim)
    		{
    			// The dodge target is computed before SwitchState, because entering DODGE_STATE
    			// hides the renderers and starts the flash emitters.
    			CalculateDodgeMovement();
    
    			character.StopAttacking();
    			character.StopAiming();
    			SwitchState(eDodgerState.DODGE_STATE);
                UpdateMaxMovementSpeed(dodgeSpeed);
    			dodgeNow = false;
    			myIsHoveredTimer = 0;
    			// Returning skips the attack check and the death check for this frame.
    			return;
    		}
    		else if (target != null || isAttackingPlayer)
    		{
    			// Any engaged dodger that is not mid-dodge is pulled back into the attack state
    			// every frame.
    			if(IsAlive && isInAttackState && myCurrentState != eDodgerState.DODGE_STATE)
    			{
    				SwitchState(eDodgerState.ATTACK_STATE);
    				return;
    			}
    		}
    
    		// If the object dies
    		if (!IsAlive)
    		{
    			// The repeating calls are cancelled so they stop setting destinations on a dead
    			// agent.
    			CancelInvoke("UpdateDestination");
    			CancelInvoke("TryingToFindATarget");
    
    			hasDieded = true;
    			agent.Stop();
    			civilianHelper.activateRagdoll = true;
    			GameHelpers.SetTargetDeactive(this);
    			
                SwitchState(eDodgerState.DEAD_STATE);
    		}
    		else
    		{
    			// Because updatePosition is false, the agent's simulated position is moved to the
    			// transform each frame so its paths start from where the character really is.
    			agent.nextPosition = transform.position;
    		}
    	}
    
    	/// <summary>
    	/// Runs once on the first Update: it caches components, configures the agent, registers the
    	/// dodger as an active target, spawns the effects and starts the repeating invokes.
    	/// </summary>
    	private void UpdateCreateState()
    	{
    		agent = GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
    		character = GetComponent<DodgerMovementController>();
    		civilianHelper = GetComponent<CivilianHelper>();
    		myRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
    		myWeaponRenderer = GetComponentInChildren<MeshRenderer>();
    		myRigidbody = GetComponent<Rigidbody>();
    
    		agent.updateRotation = true;
    		// The agent steers but does not move the transform, and the character is driven from
    		// desiredVelocity instead.
    		agent.updatePosition = false;
            UpdateMaxMovementSpeed(patrolSpeed);
    		IsAlive = true;
    
            GameHelpers.SetTargetActive(this);
            
    		SwitchState(eDodgerState.PATROL_STATE);
    
    		if(DodgeBox == null)
    		{
    			Debug.Log("You forgot the DodgeBox in: " + gameObject.name);
    		}
    
    		// One slot per configured position; a slot stays null when its position transform is
    		// null.
    		dodgeFlashEmitters = new ParticleSystem[particlePositions.Length];
    		if(dodgeFlashEffect != null)
    		{
    			for (int i = 0; i < particlePositions.Length; i++)
    			{
    				// Each slot gets its own instance, parented to its position transform at zero
    				// local offset and stopped until a dodge plays it.
    				dodgeFlashEffect = Instantiate(dodgeFlashEffect, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
    				Transform leftAnkle = particlePositions[i];
    				if(leftAnkle != null)
    				{
    					dodgeFlashEffect.transform.parent = leftAnkle.transform;
    					dodgeFlashEffect.transform.localPosition = new Vector3(0, 0, 0);
    					dodgeFlashEmitters[i] = dodgeFlashEffect.GetComponent<ParticleSystem>();
    					dodgeFlashEmitters[i].Stop();
    				}
    			}
    		}
    
    		if(muzzleFlashEffect != null)
    		{
    			muzzleFlashEffect = Instantiate(muzzleFlashEffect, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
    			// The muzzle flash attaches to a child named "Muzzle" found by a recursive search;
    			// if none is found, muzzleFlashEmitter stays null and every call that uses it is
    			// skipped.
    			GameObject muzzle = GameHelpers.FindChildRecursive(transform.gameObject, "Muzzle", false);
    			if(muzzle != null)
    			{
    				muzzleFlashEffect.transform.parent = muzzle.transform;
    				muzzleFlashEffect.transform.localPosition = new Vector3(0, 0, 0);
    				muzzleFlashEmitter = muzzleFlashEffect.GetComponent<ParticleSystem>();
    				muzzleFlashEmitter.Stop();
    			}
    		}
    
    		// Update only twice a second
    		InvokeRepeating("UpdateDestination", 0.1f, 0.5f);
    		// A target scan runs roughly three times a second, starting 0.1 seconds after the
    		// create state.
    		InvokeRepeating("TryingToFindATarget", 0.1f, 0.33f);
    	}
    
    	/// <summary>
    	/// Counts the wait down, then advances to the next waypoint with wrap-around; for example,
    	/// with 3 waypoints index 2 becomes 3 and then resets to 0.
    	/// </summary>
    	private void UpdateIdleState()
    	{
    		if (patrolPositions.Length > 0)
    		{
    			currentWaitTime -= Time.deltaTime;
    			if (currentWaitTime <= 0)
    			{
    				currentWaypointIndex++;
    				if (currentWaypointIndex >= patrolPositions.Length)
    				{
    					currentWaypointIndex = 0;
    				}
                    
    				SwitchState(eDodgerState.PATROL_STATE);
    				UpdateMaxMovementSpeed(patrolSpeed);
    			}
    
    			// Holds the character still while waiting.
    			character.Move(Vector3.zero, false, false);
    		}
    	}
    
    	private void UpdatePatrolState()
    	{
    		// if the Dodger has waypoints then patrol
    		if (patrolPositions.Length > 0)
    		{
    			// Feeds the path velocity to the character, which performs the actual movement.
    			character.Move(agent.desiredVelocity, false, false);
    
    			// Arrival is measured in the XZ plane only, so a height difference between the
    			// waypoint and the character cannot keep it from arriving.
    			Vector2 currentPosition = new Vector2(transform.position.x, transform.position.z);
    			Vector2 destinationPosition = new Vector2(patrolPositions[currentWaypointIndex].WaypointTransform.transform.position.x, patrolPositions[currentWaypointIndex].WaypointTransform.transform.position.z);
    			if (Vector2.Distance(currentPosition, destinationPosition) < 0.75f)
    			{
    				// The wait for the stop just reached is drawn here; the index only advances
    				// when the idle state finishes.
    				currentWaitTime = Random.Range(patrolPositions[currentWaypointIndex].MinIdleTime, patrolPositions[currentWaypointIndex].MaxIdleTime);
    				SwitchState(eDodgerState.IDLE_STATE);
    			}
    		}
    		else
    		{
    			character.Move(Vector3.zero, false, false);
    		}
    	}
    
    	/// <summary>
    	/// Each frame it pushes the rigidbody with force 500 toward the dodge point in the XZ
    	/// plane, ending after timeToDodge seconds or within 0.5 units of the point.
    	/// </summary>
    	private void UpdateDodgeState()
    	{
    		dodgeTimer += Time.deltaTime;
    
    		Vector2 currentPosition = new Vector2(transform.transform.position.x, transform.transform.position.z);
    		Vector2 destinationPosition = new Vector2(myTargetDodgePosition.x, myTargetDodgePosition.z);
    		Vector2 dir = (destinationPosition - currentPosition);
    		Vector3 rigidDir = new Vector3(dir.x, 0, dir.y);
    		rigidDir.Normalize();
    		myRigidbody.AddForce(rigidDir * 500);
    
    		if (dodgeTimer >= timeToDodge || Vector2.Distance(currentPosition, destinationPosition) < 0.5f)
    		{
    			// The agent was stopped in CalculateDodgeMovement; resuming it with the current
    			// position as destination keeps it from walking on to the old dodge point.
    			agent.Resume();
    
    			myTargetDodgePosition = transform.position;
    			agent.SetDestination(myTargetDodgePosition);
    
    			dodgeTimer = 0;
    			doneDodging = true;
    			if (!isInAttackState)
    			{
    				SwitchState(eDodgerState.PATROL_STATE);
                    UpdateMaxMovementSpeed(patrolSpeed);
    			}
    			else
    			{
    				// The dodger re-aims at the player or at a living target; if neither applies,
    				// it returns to patrol even though it entered attack first.
    				SwitchState(eDodgerState.ATTACK_STATE);
    				if (isAttackingPlayer)
    				{
    					character.SetAttackTarget(ActiveSniperRifle.Instance.transform);
    				}
    				else if (target != null && target.IsAlive)
    				{
    					character.SetAttackTarget(target.transform);
    				}
    				else
    				{
    					SwitchState(eDodgerState.PATROL_STATE);
    					UpdateMaxMovementSpeed(patrolSpeed);
    				}
    			}
    		}
    	}
    
    	/// <summary>
    	/// Aims, stands still and fires every timeBetweenShots seconds, either at the player
    	/// through a health roll or at a target through a raycast and a hit roll.
    	/// </summary>
    	private void UpdateAttackState()
    	{
    		bool hasTarget = true;
    		bool isBlocked = false;
    		// Aim writes whether a target is seen and whether the aim is blocked into these two
    		// locals.
    		character.Aim(ref hasTarget, ref isBlocked);
    		character.Move(Vector3.zero, false, false);
    
    		// If the enemy is walking back from the dodge then dont shoot
    		// The float that the enemy moves is still fast
    		if (!isBlocked && doneDodging)
    		{
                // After a dodge, no shot is fired while the aim is not blocked, and the faster
                // dodge speed is kept.
                UpdateMaxMovementSpeed(dodgeSpeed);
    			return;
    		}
    		else if (doneDodging)
    		{
    			// SwitchState does not touch the renderers for ATTACK_STATE, so the body hidden
    			// during the dodge is shown again here.
    			ToggleRenderers(true);
    			ToggleDodgeEmitters(false);
    			UpdateMaxMovementSpeed(patrolSpeed);
    		}
    
    		// The shot timer keeps counting during the shot animation, so the interval runs from
    		// the start of one shot to the start of the next.
    		shootTime += Time.deltaTime;
    
    		if (isPlayingShootAnim)
    		{
    			if (muzzleFlashEmitter != null) muzzleFlashEmitter.Stop();
    			playingShootAnim += Time.deltaTime;
    		}
    
    		// When the one-second shot window ends, a dead target is dropped; the dodger then
    		// turns on the player if the player has been noticed, otherwise it patrols.
    		if (playingShootAnim > 1.0f)
    		{
    			if (muzzleFlashEmitter != null) muzzleFlashEmitter.Stop();
    			isPlayingShootAnim = false;
    			playingShootAnim = 0.0f;
    
    			if (target != null && !target.IsAlive)
    			{
    				character.StopAttacking();
    				character.StopAiming();
    				target = null;
    
    				if (hasNoticedPlayer)
    				{
    					character.SetAttackTarget(ActiveSniperRifle.Instance.transform);
    					isAttackingPlayer = true;
    					return;
    				}
    				else
    				{
    					SwitchState(eDodgerState.PATROL_STATE);
                        UpdateMaxMovementSpeed(patrolSpeed);
    					return;
    				}
    			}
    		}
    
    		if (isAttackingPlayer)
    		{
    			// Shots at the player never raycast: on a successful roll the damage comes
    			// straight off SniperGameMode.PlayerHealth with a 0.25 camera shake, and on a miss
    			// only a sound plays.
    			if (shootTime >= timeBetweenShots)
    			{
    				// This is the actual shoot position for the player
    				if (muzzleFlashEmitter != null) muzzleFlashEmitter.Play();
    				shootingPlayer = true;
    				isPlayingShootAnim = true;
    				shootTime = 0;
    
    				character.StartAttacking();
    
    				if (Random.Range(0.0f, 1.0f) <= accuracy)
    				{
    					SniperGameMode.PlayerHealth -= damage;
    
    					// Do Camera Shake on player
    					CameraShake.StartShake(0.25f);
    				}
    				else
    				{
    					// The integer overload excludes its upper bound, so rand is 0, 1 or 2 and
    					// each value picks one of the three miss sounds.
    					int rand = Random.Range(0, 3);
    					Vector3 playerPos = Camera.main.transform.position;
    					playerPos += new Vector3(Random.Range(-5.0f, 5.0f), Random.Range(-5.0f, 5.0f), Random.Range(-5.0f, 5.0f));
    					if (rand == 0)
    					{
    						SoundManager.instance.PlaySound("bullet_impact_close_to_player", 1.0f, Camera.main.transform.position, 10);
    					}
    					else if (rand == 1)
    					{
    						SoundManager.instance.PlaySound("bullets_flying_past", 1.0f, Camera.main.transform.position, 10);
    					}
    					else if (rand == 2)
    					{
    						SoundManager.instance.PlaySound("bullets_flying_past_multiple", 1.0f, Camera.main.transform.position, 10);
    					}
    				}
    			}
    			else
    			{
    				// Resetting this will make the enemy start to shoot as soon as it see the player again
    				if (!hasTarget)
    				{
    					// Clearing this between shots once the player is out of sight lets the
    					// dodge check in Update run again.
    					shootingPlayer = false;
    				}
    			}
    		}
    		else
    		{
    			if (target != null)
    			{
    				if (shootTime >= timeBetweenShots)
    				{
    					// This is the actual shoot position
    					if (muzzleFlashEmitter != null) muzzleFlashEmitter.Play();
    
    					// The value stays at the origin unless the line-of-sight check fills it
    					// with the point of a blocking hit.
    					Vector3 hitPosition = new Vector3(0, 0, 0);
    					shootTime = 0;
    					shootingPlayer = true;
    					isPlayingShootAnim = true;
    
    					character.StartAttacking();
                		
                		// The roll only happens with a clear line; a clear line with a failed roll
                		// still flashes and animates but deals no damage.
                		if(HasStillLineOfSightToObject(target.gameObject, target.AttackTransform.position, ref hitPosition))
                		{
    	    					if (Random.Range(0.0f, 1.0f) <= accuracy)
                			{
                				// Characters and civilians receive a ray from this dodger to the
                				// target, while drones and vehicles take damage directly; on a hit
                				// the target is then told it was shot at.
                				if (target.IsCharacter)
                				{
                					Ray newRay = new Ray(transform.position, target.transform.position - transform.position);
    	        					target.IsHitBy(this, newRay, transform.position, damage);
                				}
        						else if (target.IsDrone || target.IsVehicle)
        						{
        							target.TakeDamage(damage, transform.position);
        						}
                				else if (target.IsCivilian)
                				{
                					Ray newRay = new Ray(transform.position, target.transform.position - transform.position);
    	        					target.IsHitBy(this, newRay, transform.position, damage);
                				}
                				
                				target.IsShotAt(this, transform.position);
    	    				}
    	    				}
    	    				else
    	    				{
    	    					// Play effect that is hitting the ground
    							string path = "Effects/Impacts/DirtImpact";
    							// With the line blocked, a dirt impact prefab is loaded from
    							// Resources and placed at the blocking point, facing up.
    							GameObject go = (GameObject)Instantiate(Resources.Load(path));
    							go.transform.position = hitPosition;
    							go.transform.rotation = Quaternion.LookRotation(Vector3.up);
    	    				}
    
    					// For a non-player target this sets the hover timer to 100, so dodgeNow is
    					// raised after every shot.
    					UpdateHoveringTime(target.AttackTransform.position);
    				}
    				else
    				{
    					if (!hasTarget)
    					{
    						shootingPlayer = false;
    					}
    				}
    			}
    		}
    	}
    
    	/// <summary>
    	/// The character keeps receiving zero movement so it stays in place after death.
    	/// </summary>
    	private void UpdateDeadState()
    	{
    		character.Move(Vector3.zero, false, false);
    	}
    
    	/// <summary>
    	/// Runs every 0.5 seconds: patrol heads to the current waypoint, dodge to the dodge point,
    	/// idle and attack hold their position, and create and dead leave the agent unchanged.
    	/// </summary>
    	private void UpdateDestination()
    	{
    		switch (myCurrentState)
    		{
    			case eDodgerState.CREATE_STATE:
    			{
    				break;
    			}
    			case eDodgerState.IDLE_STATE:
    			{
    				agent.SetDestination(transform.position);
    				break;
    			}
    			case eDodgerState.PATROL_STATE:
    			{
    				if (patrolPositions.Length > 0) agent.SetDestination(patrolPositions[currentWaypointIndex].WaypointTransform.position);
    				break;
    			}
    			case eDodgerState.DODGE_STATE:
    			{
    				agent.SetDestination(myTargetDodgePosition);
    				break;
    			}
    			case eDodgerState.ATTACK_STATE:
    			{
    				agent.SetDestination(transform.position);
    				break;
    			}
    			case eDodgerState.DEAD_STATE:
    			{
    				break;
    			}
    		}
    	}
    
    	/// <summary>
    	/// Takes the direction from the last threat position to the dodger and turns it 90 degrees
    	/// about Y. For example, dodger at (0,0,0) and threat at (0,0,-10) gives away (0,0,1),
    	/// turned +90 to (1,0,0), so the target is (5,0,0) with MaxDodgeDistance 5; the next call
    	/// turns -90 and gives (-5,0,0).
    	/// </summary>
    	private void CalculateDodgeMovement()
    	{
    		Vector3 newDodgePosition = (transform.position - myPlayerPosition).normalized;
    
    		if (dodgeRight)
    		{
    			newDodgePosition = Quaternion.Euler(0, 90, 0) * newDodgePosition;
    		}
    		else
    		{
    			newDodgePosition = Quaternion.Euler(0, -90, 0) * newDodgePosition;
    		}
    
    		newDodgePosition.Normalize();
    
    		dodgeRight = !dodgeRight;
    
    		myTargetDodgePosition = (transform.position + newDodgePosition * MaxDodgeDistance);
    		UnityEngine.AI.NavMeshHit navMeshHit;
    		// The agent is stopped and the target snapped to the NavMesh point only when a point
    		// is found within MaxDodgeDistance and it lies inside DodgeBox; otherwise the raw
    		// offset point is kept.
    		if (UnityEngine.AI.NavMesh.SamplePosition(myTargetDodgePosition, out navMeshHit, MaxDodgeDistance, agent.areaMask))
    		{
    			// Check if our point in the navmesh is inside the collider, therefore our enemy is allowed to monve forward
    			if (tactical.misc.MathHelpers.PointInOrientedBounds(navMeshHit.position, DodgeBox))
    			{
    				agent.Stop();
    				myTargetDodgePosition = navMeshHit.position;
    			}
    		}
    		else
    		{
    			// With no NavMesh point on the first side, the mirrored side is tried; if that
    			// also fails, the agent is told to hold its current position.
    			myTargetDodgePosition = (transform.position + -newDodgePosition * MaxDodgeDistance);
    			if (UnityEngine.AI.NavMesh.SamplePosition(myTargetDodgePosition, out navMeshHit, MaxDodgeDistance, agent.areaMask))
    			{
    				// Check if our point in the navmesh is inside the collider, therefore our enemy is allowed to monve forward
    				if (tactical.misc.MathHelpers.PointInOrientedBounds(navMeshHit.position, DodgeBox))
    				{
    					agent.Stop();
    					myTargetDodgePosition = navMeshHit.position;
    				}
    			}
    			else
    			{
    				agent.SetDestination(transform.position);
    			}
    		}
    	}
    
    	/// <summary>
    	/// Hides or shows every skinned mesh plus the weapon mesh; it expects the weapon
    	/// MeshRenderer found in the create state to exist.
    	/// </summary>
    	private void ToggleRenderers(bool start)
    	{
    		for(int i = 0; i < myRenderers.Length; i++)
    		{
    			myRenderers[i].enabled = start;
    		}
    		myWeaponRenderer.enabled = start;
    	}

        /// <summary>
        /// Plays or stops each dodge flash emitter, skipping empty slots.
        /// </summary>
        private void ToggleDodgeEmitters(bool start)
        {
            if(start)
            {
            	if(dodgeFlashEmitters != null)
            	{
            		for (int i = 0; i < dodgeFlashEmitters.Length; i++)
    	    		{
    	    			if (dodgeFlashEmitters[i] != null) dodgeFlashEmitters[i].Play();
    	    		}
            	}
    		}
    		else
    		{
    			if(dodgeFlashEmitters != null)
    			{
    				for (int i = 0; i < dodgeFlashEmitters.Length; i++)
    				{
    					if (dodgeFlashEmitters[i] != null) dodgeFlashEmitters[i].Stop();
    				}
    			}
    		}
    	}
    	
    	private void UpdateMaxMovementSpeed(float aSpeedInUnits)
        {
            // Since the agent does not move the transform, this speed limits the desiredVelocity
            // handed to the character.
            agent.speed = aSpeedInUnits;
        }
    
    	/// <summary>
    	/// Only idle or patrolling dodgers without a target scan. The nearest candidate inside
    	/// visionDistans and the cone with a clear line of sight becomes the target.
    	/// </summary>
    	private void TryingToFindATarget()
    	{
    		if (target != null || isAttackingPlayer)
    		{
    			return;
    		}
    
    		if (myCurrentState != eDodgerState.IDLE_STATE && myCurrentState != eDodgerState.PATROL_STATE)
    		{
    			return;
    		}
    
    		List<InteractiveObject> possibleTargets = null;
    		// A dodger on the enemy team looks through the friendly list, and any other dodger
    		// looks through the enemy list.
    		if (GetComponent<TeamIdentifier>().IsEnemy)
    		{
    			possibleTargets = GameHelpers.AllFriendlyTargetsList;
    		}
    		else
    		{
    			possibleTargets = GameHelpers.AllEnemyTargetsList;
    		}
    
    		InteractiveObject possibleTarget = null;
    		// Starting at MaxValue lets the first candidate that qualifies win, and the
    		// line-of-sight raycast only runs for candidates closer than the current best.
    		float possibleDistance = float.MaxValue;
    		for (int i = 0; i < possibleTargets.Count; i++)
    		{
    			InteractiveObject checkTarget = possibleTargets[i];
    			Vector3 normalizedVector = (checkTarget.transform.position - transform.position).normalized;
    			float forwardResult = Vector3.Angle(normalizedVector, transform.forward);
    			float distResult = Vector3.Distance(checkTarget.transform.position, transform.position);
    
    			if (distResult > visionDistans)
    			{
    				continue;
    			}
    
    			if (forwardResult < visionConeAngle && distResult < possibleDistance)
    			{
    				if (!HasLineOfSightToObject(checkTarget.gameObject, checkTarget.AttackTransform.position))
    				{
    					continue;
    				}
    
    				possibleTarget = possibleTargets[i];
    				possibleDistance = distResult;
    			}
    		}
    
    		// When no candidate qualifies, target is set to null.
    		target = possibleTarget;
    		if (target != null)
    		{
    			character.SetAttackTarget(target.AttackTransform);
    			isInAttackState = true;
                // A target switches the dodger into attack handling and slows the agent to speed
                // 1.
                UpdateMaxMovementSpeed(1);
    		}
    	}
    
    	/// <summary>
    	/// When engaging the player, each call adds one frame's deltaTime, so at 60 fps and a
    	/// threshold of 2 about 120 calls are needed; for another target the timer jumps to 100 at
    	/// once. The position passed in becomes the point the next dodge moves away from.
    	/// </summary>
    	public void UpdateHoveringTime(Vector3 targetPosition)
    	{
    		if ((hasNoticedPlayer && isAttackingPlayer) || (!isAttackingPlayer && target != null))
    		{
    			if (isAttackingPlayer)
    			{
    				myIsHoveredTimer += Time.deltaTime;
    			}
    			else
    			{
    				myIsHoveredTimer = 100;
    			}
    
    			myPlayerPosition = targetPosition;
    
    			if (myIsHoveredTimer >= playerHoverTimeTaken)
    			{
    				dodgeNow = true;
    			}
    		}
    	}
    
    
    	// Returns if the object has line of sight to the other gameobject
    	public bool HasLineOfSightToObject(GameObject destinationObject, Vector3 targetPosition)
    	{
    		// The ray runs from this object's AttackTransform and stops 0.05 short of the target
    		// point; layers 2 and 13 are removed from the mask.
    		Vector3 start = AttackTransform.position;
    		Vector3 end = targetPosition;
    		Vector3 rayDir = end - start;
    
    		RaycastHit[] allHits;
    		int layerMask = ~((1 << 2) | (1 << 13));
    		allHits = Physics.RaycastAll(start, rayDir.normalized, rayDir.magnitude - 0.05f, layerMask);
    
    		bool hasLineOfSight = true;
    		for (int i = 0; i < allHits.Length; i++)
    		{
    			if (allHits[i].collider == null)
    			{
    				continue;
    			}
    
    			if (allHits[i].collider.gameObject == gameObject)
    			{
    				continue;
    			}
    
    			// Hits that GameHelpers.ObjectIsParent relates to the destination, and the
    			// dodger's own collider, do not block the line.
    			if (GameHelpers.ObjectIsParent(destinationObject, allHits[i].collider.gameObject))
    			{
    				continue;
    			}
                
    			// A body part collider is ignored when its soldier controller, or its sniper
    			// controller when there is no soldier, belongs to the destination.
    			BodyPart bodyPart = allHits[i].collider.GetComponent<BodyPart>();
    			if (bodyPart != null)
    			{
    				if (bodyPart.SoldierController != null)
    				{
    					if (bodyPart.SoldierController.gameObject == destinationObject)
    					{
    						continue;
    					}
    				}
    				else
    				{
    					if (bodyPart.SniperController.gameObject == destinationObject)
    					{
    						continue;
    					}
    				}
    			}
    			// Any other hit makes the line blocked, and the loop still visits the rest.
    			hasLineOfSight = false;
    		}
    
    		return hasLineOfSight;
    	}
    
    
    	// Returns if the object HAS STILL the line of sight to the other gameobject
    	// This function will disregard the destination gameobject in the raycast
    	// necessary for when some object are expected to have the target in the raycast
    	// This will return false if it has a debris or something between
    	public bool HasStillLineOfSightToObject(GameObject destinationObject, Vector3 targetPosition, ref Vector3 hitPosition)
    	{
    		// Works like HasLineOfSightToObject but also reports a blocking point; RaycastAll
    		// returns hits in no set order, so the point kept is the last blocking hit in the
    		// array.
    		Vector3 start = AttackTransform.position;
    		Vector3 end = targetPosition;
    		Vector3 rayDir = end - start;
    
    		RaycastHit[] allHits;
    		int layerMask = ~((1 << 2) | (1 << 13));
    		allHits = Physics.RaycastAll(start, rayDir.normalized, rayDir.magnitude - 0.05f, layerMask);
    
    		bool hasLineOfSight = true;
    		for (int i = 0; i < allHits.Length; i++)
    		{
    			if (allHits[i].collider == null)
    			{
    				continue;
    			}
    
    			if (allHits[i].collider.gameObject == gameObject)
    			{
    				continue;
    			}
    
    			if (GameHelpers.ObjectIsParent(destinationObject, allHits[i].collider.gameObject))
    			{
    				continue;
    			}
    
    			BodyPart bodyPart = allHits[i].collider.GetComponent<BodyPart>();
    			if (bodyPart != null)
    			{
    				if (bodyPart.SoldierController != null)
    				{
    					if (bodyPart.SoldierController.gameObject == destinationObject)
    					{
    						continue;
    					}
    				}
    				else
    				{
    					if (bodyPart.SniperController.gameObject == destinationObject)
    					{
    						continue;
    					}
    				}
    			}
    			hasLineOfSight = false;
    			hitPosition = allHits[i].point;
    		}
    
    		return hasLineOfSight;
    	}
    
    	/// <summary>
    	/// A null attacker is handled as the player: an enemy-team dodger notes the player and, if
    	/// it has no target, attacks the player; otherwise the attacker becomes the target if none
    	/// is set.
    	/// </summary>
    	public override void IsHitBy(InteractiveObject interactiveObject, Ray trajectoryRay, Vector3 targetPos, float hitDamage)
    	{
    		if (interactiveObject == null)
    		{
    			if (GetComponent<TeamIdentifier>().IsEnemy)
    			{
    				hasNoticedPlayer = true;
    
    				if (target == null)
    				{
    					isAttackingPlayer = true;
    				}
    			}
    		}
    		else
    		{
    			if (target == null)
    			{
    				target = interactiveObject;
    				character.SetAttackTarget(target.AttackTransform);
                    UpdateMaxMovementSpeed(1);
    			}
    		}
    		// Health is reduced after the target choice; when CharacterHealth reports death,
    		// IsAlive is cleared and Update runs the death handling on its next frame.
    		GetComponent<CharacterHealth>().ReduceHealth(hitDamage);
    		if (!GetComponent<CharacterHealth>().IsAlive)
    		{
    			IsAlive = false;
    		}
    		// The hit direction is stored on the helper for use with the ragdoll that is activated
    		// on death.
    		civilianHelper.trajectory = trajectoryRay.direction;
    	}
    
    
    	/// <summary>
    	/// Only reduces health and marks death; the damage source does not change targets or flags.
    	/// </summary>
    	public override void TakeDamage(float damage, Vector3 damageSource = new Vector3())
    	{
    		GetComponent<CharacterHealth>().ReduceHealth(damage);
    		if (!GetComponent<CharacterHealth>().IsAlive)
    		{
    			IsAlive = false;
    		}
    	}	
    
    	// When a NPC code detect a dangerPosition near it, this function is called
    	public override void IsShotAt(InteractiveObject interactiveObject, Vector3 dangerPosition)
    	{
    		// A null attacker means the player: an enemy-team dodger notes the player and, if not
    		// already in the attack state, aims at the sniper rifle and enters attack handling.
    		if (interactiveObject == null)
    		{
    			if (GetComponent<TeamIdentifier>().IsEnemy)
    			{
    				hasNoticedPlayer = true;
    
    				// Attack the player
    				if (target == null)
    				{
    					isAttackingPlayer = true;
    				}
    
    				// Checking if already attack the player
    				if (myCurrentState != eDodgerState.ATTACK_STATE)
    				{
    					character.SetAttackTarget(ActiveSniperRifle.Instance.transform);
    					isInAttackState = true;
    					UpdateMaxMovementSpeed(1);
    				}
    			}
    		}
    		else
    		{
    			TeamIdentifier teamIdentifier = interactiveObject.GetComponent<TeamIdentifier>();
    			if (teamIdentifier != null)
    			{
    				// Shots from the dodger's own team are ignored unless it is already in the
    				// attack state.
    				if (teamIdentifier.TeamId == GetComponent<TeamIdentifier>().TeamId)
    				{
    					if (myCurrentState != eDodgerState.ATTACK_STATE)
    					{
    						return;
    					}
    				}
    			}
    
    			if (target == null)
    			{
    				// An attacker without a TeamIdentifier never becomes the target.
    				if (teamIdentifier == null)
    				{
    					return;
    				}
    
    				target = interactiveObject;
    				character.SetAttackTarget(target.AttackTransform);
    				isInAttackState = true;
    				UpdateMaxMovementSpeed(1);
    			}
    		}
    	}

        /// <summary>
        /// Only DODGE, PATROL and IDLE change visuals: a dodge hides the body and plays the
        /// flashes, while patrol and idle restore both; ATTACK and DEAD leave the visuals as they
        /// are.
        /// </summary>
        private void SwitchState(eDodgerState newState)
        {
            myCurrentState = newState;

            if (myCurrentState == eDodgerState.DODGE_STATE)
            {
            	ToggleRenderers(false);
            	ToggleDodgeEmitters(true);
            	doneDodging = false;
            }
            else if(myCurrentState == eDodgerState.PATROL_STATE || myCurrentState == eDodgerState.IDLE_STATE)
            {
            	ToggleRenderers(true);
            	ToggleDodgeEmitters(false);
            }
        }

    	/// <summary>
    	/// True while a non-player target is held.
    	/// </summary>
    	public bool IsAttackingAnotherTarget()
    	{
    		if (target != null)
    		{
    			return true;
    		}
    		return false;
    	}

        /// <summary>
        /// Draws the dodge target in blue and the line to the current target in cyan, but only when
        /// showDebugStuff is set.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!showDebugStuff)
                return;

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, myTargetDodgePosition);
            Gizmos.DrawSphere(myTargetDodgePosition, 1);

            Gizmos.color = Color.cyan;
            if (target != null)
            {
                Gizmos.DrawLine(AttackTransform.position, target.AttackTransform.position);
            }
        }
	}
}
