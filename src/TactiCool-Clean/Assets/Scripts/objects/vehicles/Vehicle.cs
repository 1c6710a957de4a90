using UnityEngine;
using System;
using System.Collections.Generic;
using tactical.characters.payload;
using tactical.misc;
namespace tactical.objects.vehicles
{
	/// <summary>
	/// Drives along the waypoint list using wheel colliders. It brakes while waiting at a waypoint,
	/// while another vehicle is ahead, when stop is set, or once the path has run out.
	/// </summary>
	public class Vehicle : InteractiveObject 
	{
		public List<AxleInfo> axelInfos;
		int layermask;
		float speed;
		float MINspeed;
		float brakeVelocity;

		public GameObject body;

		[SerializeField]
		GameObject[] waypoints; // Array of waypoints

		[SerializeField]
		bool loopWaypoints; // Should the vehicle loop back and start from the first waypoint when all the waypoints have been reached?

		[SerializeField]
		VehicleHealth[] killTheseToDestroyVehicle; // All these entities need to die to destroy this vehicle

		[SerializeField]
		VehicleHealth[] killOneToStopVehicle; // If one of these die, then this vehicle will stop

		[SerializeField]
		Material evilMaterial; // When evil friendlies changed team, we also change the color

		[SerializeField]
		Material evilWheelMaterial;

		[SerializeField]
		Material gunshipMaterial;

		[SerializeField]
		GameObject[] notPartOfFriendlies;

		Waypoint currentWaypoint = null; // Waypoint the vehicle is currently moving towards
		public int currentWaypointIndex = 0; // We use this integer to know how many waypoints we have read, so we can access the next waypoint

		[SerializeField]
		float minDistToWaypoint = 2f; // The distance between the transform and the waypoint where we decides if we have reached the waypoint

		float currentLerpTime = 0.0f;

		float acceleration = 1f; // How fast will the vehicle speed up
		public float maxVelocity = 10f; // Max velocity we want to reach
		public float maxTorque = 200f; 
		public float brake = 1f;
		public float turning = 15;

		[SerializeField]
		float closestDistanceToVehcileAllowed = 5f;

		bool vehicleAhead = false;
		float stopTimer = 0f; // Timer which counts down from the waypoint's stop time when a vehicle has reached the waypoint

		public bool stop { get; set; } // Should the vehicle stop?

		VehicleHealth healthComponent;
		public VehicleHealth HealthComponent { get { return healthComponent; } }

		TeamIdentifier teamIdComponent;
		public TeamIdentifier TeamIdComponent { get { return teamIdComponent; } }

		Rigidbody rbody;

		Vector3 centerOfMass;

		/// <summary>
		/// These are cached in Awake rather than Start, so other components can read
		/// HealthComponent and TeamIdComponent during their own Start.
		/// </summary>
		void Awake ()
		{
			healthComponent = GetComponent<VehicleHealth>();
			teamIdComponent = transform.GetComponent<TeamIdentifier>();
		}
			
		// Use this for initialization
		void Start () 
		{
			rbody = GetComponent<Rigidbody>();
			audioSource = GetComponent<AudioSource>();

			if (waypoints != null && waypoints.Length > 0)
			{
				currentWaypoint = waypoints[currentWaypointIndex].GetComponent<Waypoint>();
			}

			stop = false;

			// The mask holds only the "Vehicles" layer, so VehicleAhead's sphere cast ignores all
			// other geometry.
			layermask = 1 << LayerMask.NameToLayer("Vehicles");

			// A TeamIdentifier must be on this object; without one this line throws.
			if( teamIdComponent.TeamId == tactical.misc.TeamIdentifier.Team.TEAM_ENEMY )
			{
				MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
				if( tactical.scene.SceneCommon.Instance.CurrentSceneType != tactical.scene.SceneCommon.SceneType.SCENE_GUNSHIP )
				{
					if( evilMaterial )
					{
						for( int i = 0; i < mrs.Length; i++ )
						{
							if (mrs[i].gameObject.layer != LayerMask.NameToLayer ("Weakspot")) { // OBS Don't change the weakspot material.
								mrs[i].material = evilMaterial;
							}
						}
					}
					if (wheels != null && evilWheelMaterial != null) {
						wheels.material = evilWheelMaterial;
					}
				}
				else
				{
					if( gunshipMaterial )
					{
						for( int i = 0; i < mrs.Length; i++ )
						{
							mrs[i].material = gunshipMaterial;
						}
					}
				}
			}
			else if( notPartOfFriendlies != null )
			{
				for( int i = 0; i < notPartOfFriendlies.Length; i++ )
				{
					notPartOfFriendlies[i].SetActive( false );
				}
			}

			centerOfMass = rbody.centerOfMass;
		}

		/// <summary>
		/// The vehicle counts as a live target only while enabled, so disabling it on death removes
		/// it from targeting.
		/// </summary>
		void OnEnable()
		{
			tactical.gamemode.sniper.GameHelpers.SetTargetActive( this );
			IsAlive = true;
		}
		void OnDisable()
		{
			tactical.gamemode.sniper.GameHelpers.SetTargetDeactive( this );
			IsAlive = false;
		}

		
		void Update () 
		{
			bool vehicleAhead = false;

			if (currentWaypoint != null) {
				vehicleAhead = VehicleAhead ();
			} 

			foreach (AxleInfo axles in axelInfos) // Get each wheel of a car (front wheels, back wheels) and affect these later on in the update
			{
				// Turn the car
				if (axles.steering && currentWaypoint != null && stopTimer <= 0f && !stop && !vehicleAhead)
				{
					// Rotate towards waypoint
					Vector3 localWaypoint = transform.InverseTransformPoint(currentWaypoint.transform.position);

					// Steering scales with the sideways share of the direction to the waypoint.
					// For a local waypoint at (3,0,4) and turning 15: 15 * 3/5 = 9 degrees.
					float angle = turning * (localWaypoint.x / localWaypoint.magnitude); // Steer the wheels of the car to make it turn

					axles.leftWheel.steerAngle = angle;
					axles.rightWheel.steerAngle = angle;
				}

				// Move the car - The wheels have motors that convert electrical energy into kinetic energy or the other way around. Motortorque applies the torque on the wheel collider. 
				if( axles.motor )
				{
					if (currentWaypoint != null && stopTimer <= 0f && !stop && !vehicleAhead)
					{
						// Accelerate				
						axles.leftWheel.motorTorque = speed;
						axles.rightWheel.motorTorque = speed;

						axles.leftWheel.brakeTorque = 0;
						axles.rightWheel.brakeTorque = 0;
					}
					else
					{
						// brake
						axles.leftWheel.motorTorque = 0;
						axles.rightWheel.motorTorque = 0;

						axles.leftWheel.brakeTorque = float.MaxValue;
						axles.rightWheel.brakeTorque = float.MaxValue;

						axles.leftWheel.brakeTorque = float.MaxValue;
						axles.rightWheel.brakeTorque = float.MaxValue;

						axles.leftWheel.steerAngle = 0;
						axles.rightWheel.steerAngle = 0;
					}
				}

				if( axles.brakingOnly )
				{
					// Braking-only axles never get motor torque; they just release their brakes
					// while the vehicle may drive.
					if (currentWaypoint == null || stopTimer > 0f || vehicleAhead || stop) 
					{
						// brake
						axles.leftWheel.motorTorque = 0;
						axles.rightWheel.motorTorque = 0;

						axles.leftWheel.brakeTorque = float.MaxValue;
						axles.rightWheel.brakeTorque = float.MaxValue;
					}
					else
					{
						axles.leftWheel.brakeTorque = 0;
						axles.rightWheel.brakeTorque = 0;
					}
				}
			}

			// Limit the velocity
			float rVel = rbody.velocity.magnitude;
			// The speed cap eases brakeVelocity toward maxVelocity and keeps the direction, so
			// overspeed bleeds off over several frames.
			if (rVel > maxVelocity) {
				brakeVelocity = Mathf.Lerp(brakeVelocity, maxVelocity, brake * Time.deltaTime); // braking vehicle
					rbody.velocity = rbody.velocity.normalized * brakeVelocity; // rigidbody velocity is not allowed to surpass maxVelocity
			}

			// Setting stop only slows the body while a living driver is assigned. The wheels above
			// are braked either way.
			if (vehicleAhead || stopTimer > 0f || (stop == true && driver != null && driver.IsAlive()))
			{
				brakeVelocity = Mathf.Lerp(brakeVelocity, 0f, brake * Time.deltaTime);
				rbody.velocity = rbody.velocity.normalized * brakeVelocity; // if velocity is not zero => apply brake
			}
			else // allow vehicle to go again
			{
				brakeVelocity = Mathf.Lerp(brakeVelocity, maxVelocity, brake * Time.deltaTime);
			}

			// Accelerate
			if (currentWaypoint != null && stopTimer <= 0f && !stop && !vehicleAhead)
			{
				// speed eases toward maxTorque and is used directly as the motor torque.
				speed = Mathf.Lerp(speed, maxTorque, acceleration * Time.fixedDeltaTime);
			} 
			else 
			{
				// The timer runs down whenever the vehicle is not driving, so it can go below
				// zero. Every check uses <= 0.
				stopTimer -= Time.deltaTime;
			}

			// Checks if the vehicle has reached close to a waypoint
			if (currentWaypoint != null && stopTimer <= 0f) 
			{
				// Squared distances avoid a square root: with minDistToWaypoint 2 the test is
				// sqrMagnitude < 4. The distance is measured from body, not from the root
				// transform.
				if((currentWaypoint.transform.position - body.transform.position).sqrMagnitude < minDistToWaypoint * minDistToWaypoint)
				{
					// A reached waypoint's limits take effect for the leg toward the next
					// waypoint.
					stopTimer = currentWaypoint.stopHereTime;
					maxVelocity = currentWaypoint.maxVelocity;
					maxTorque = currentWaypoint.maxTorque;
					turning = currentWaypoint.turnSpeed;
					brake = currentWaypoint.brakeSpeed;
					if(loopWaypoints)
					{
						// Looping wraps the index, so with 3 waypoints index 2 goes to 0. Without
						// looping the index runs past the end, currentWaypoint becomes null and
						// the wheels stay braked.
						currentWaypointIndex = (currentWaypointIndex+1) % waypoints.Length;
					}
					else
					{
						currentWaypointIndex++;
					}
					
					if (currentWaypointIndex < waypoints.Length)
					{
						currentWaypoint = waypoints[currentWaypointIndex].GetComponent<Waypoint>();
					}
					else
					{
						currentWaypoint = null;
					}
				}
            }
            
            // An empty list never destroys the vehicle. Entries are not null-checked, so every
            // slot must be filled.
            bool killVehicle = killTheseToDestroyVehicle.Length > 0;
            for (int i = 0; i < killTheseToDestroyVehicle.Length; i++)
            {
                if (killTheseToDestroyVehicle[i].health > 0f)
                {
                    killVehicle = false;
                    break;
                }
            }
			if( killVehicle )
			{
				// Pushing health below zero makes VehicleHealth start its death sequence on its
				// next Update.
				healthComponent.health = -10f;
                for (int i = 0; i < killTheseToDestroyVehicle.Length; i++)
                {
					killTheseToDestroyVehicle[i].gameObject.SetActive( false );
                }
			}
            
            // Null entries are skipped. Nothing in this method ever sets stop back to false.
            for (int i = 0; i < killOneToStopVehicle.Length; i++)
            {
				if (killOneToStopVehicle[i] != null && killOneToStopVehicle[i].health <= 0f)
                {
					// When nearly stationary (speed below about 0.32), brakeVelocity is zeroed so
					// later easing starts from rest.
					if (rbody.velocity.sqrMagnitude < 0.1f) {
						brakeVelocity = 0f;
					}
                    stop = true;
                    break;
                }
            }

			if (audioSource != null)
			{
				// Engine pitch follows the speed ratio: 5 out of a maxVelocity of 10 gives 0.5.
				audioSource.pitch = rVel / maxVelocity;
			}

			if (driver != null)
			{
				driver.SetVelocity(rbody.velocity.magnitude);
			}

			if (wheels != null )
			{
				ApplyLocalPositionToVisuals();
			}

		}

		/// <summary>
		/// Casts a 1.5 radius sphere forward from body, raised by the root's up, over
		/// closestDistanceToVehcileAllowed on the vehicle layer. Only a collider on this root
		/// object itself is ignored.
		/// </summary>
		bool VehicleAhead()
		{
			RaycastHit[] hits;


			Vector3 fwd = body.transform.TransformDirection (Vector3.forward);
			hits = Physics.SphereCastAll (body.transform.position + transform.up, 1.5f, fwd, closestDistanceToVehcileAllowed, layermask);

			if (hits.Length > 0)
			{
				for (int i = 0; i < hits.Length; i++)
				{
					if (hits [i].collider.transform != transform) 
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// newWaypoints must hold at least one entry. The path restarts at index 0, and any running
		/// stopTimer is left as it is.
		/// </summary>
		public void SetNewPath(GameObject[] newWaypoints)
		{
            waypoints = newWaypoints;
            currentWaypoint = waypoints[0].GetComponent<Waypoint>();
            currentWaypointIndex = 0;
        }
        
        public GameObject[] Waypoints
        {
			get { return waypoints; }
			set { waypoints = value; }
        }

		[SerializeField]
		Renderer wheels;
		float wheelAngle;
		public void ApplyLocalPositionToVisuals()
		{
			// Accumulates the travel amount the wheel shader reads through _WheelSpeed. Reading
			// .material gives this renderer its own material instance.
			wheelAngle += rbody.velocity.magnitude * Time.deltaTime % 360f;
			wheels.material.SetFloat ("_WheelSpeed", wheelAngle);
		}


		public override void TakeDamage( float damage, Vector3 damageSource = new Vector3() )
		{
			healthComponent.TakeDamage( damage, damageSource );
		}

		/// <summary>
		/// index must lie within the current waypoints array.
		/// </summary>
		public void SetNewWaypoint(int index)
		{
			currentWaypointIndex = index;
			currentWaypoint = waypoints[currentWaypointIndex].GetComponent<Waypoint>();
		}

		AudioSource audioSource;
		JeepDriverController driver;

		/// <summary>
		/// The driver receives the speed every frame, and its being alive is what lets stop slow
		/// the body.
		/// </summary>
		public void AssignDriver(JeepDriverController jeepDriver )
		{
			driver = jeepDriver;
		}
		
	}
}
