/*
 * Flies a physics drone along a waypoint graph to a secret object, lowers onto it, parents the
 * secret to its body and carries it back to a drop-off waypoint, where the secret is destroyed and
 * its holder deactivated. Update runs one handler per SecretDroneState each frame. RealEnable sets
 * the CREATED state, whose handler resolves the secret and drop-off waypoints. Move steers with
 * Rigidbody forces and yaw, and during PATROL it also sets the position along a line with a height
 * curve. Damage to zero starts an exploding spin that ends in death on collision or once myTimer
 * reaches ten seconds.
 */
namespace tactical.objects.vehicles.drone
{
	using System;

	using UnityEngine;

	using tactical.gamemode;
	using tactical.gamemode.sniper;
	using tactical.misc;
	using tactical.objects.secrets;
	using tactical.sound;


	public class SecretDroneController : InteractiveObject
	{
		[SerializeField]
		float	forceStrength	= 1.0f;

		[SerializeField]
		float	accelerationPerSec	= 0.1f;

		[SerializeField]
		float	turningSpeed	= 2.0f;

		[SerializeField]
		float	timeTakenToPickUp	= 3.0f;

		[SerializeField]
		float	slowDownTimer	= 0.33f;

		[SerializeField]
		float	idleTimer		= 0.5f;

		[SerializeField]
		DroneWaypointController waypointController;

		[SerializeField]
		AnimationCurve flightYCurve;

		/// <summary>
		/// Set in UpdateCreatedState to the drop-off waypoint position and the secret waypoint
		/// position.
		/// </summary>
		private Vector3	firstPatrolPosition 	= new Vector3( 0.0f, 0.0f, 0.0f );
		private Vector3	secondPatrolPosition	= new Vector3( 0.0f, 0.0f, 0.0f );

		private Vector3 myFinalFirstPatrolPosition 	= new Vector3( 0.0f, 0.0f, 0.0f );
		private Vector3 myFinalSecondPatrolPosition	= new Vector3( 0.0f, 0.0f, 0.0f );

		/// <summary>
		/// Defaults to STATE_CREATED, the first enum member, so Update runs the created handler
		/// until some handler switches state.
		/// </summary>
		private SecretDroneState	myCurrentState;

		private DroneWaypoint myCurrentWaypoint;
		private DroneWaypoint mySecretsWaypoint;

		/// <summary>
		/// Chosen in UpdateCreatedState. The patrol and pick-up handlers compare against its
		/// position to detect the return leg.
		/// </summary>
		public DroneWaypoint myDropOffWaypoint;

		private Transform dropOffTrans;

		
		/// <summary>
		/// The next waypoint position that Move steers at, as opposed to the secret waypoint
		/// (myCurrentEndDestination) and the graph goal (myFinalDestination) passed to
		/// GetClosestWaypointExceptMe.
		/// </summary>
		private Vector3 myCurrentDestination 		= new Vector3( 0.0f, 0.0f, 0.0f );
		private Vector3	myCurrentEndDestination 	= new Vector3( 0.0f, 0.0f, 0.0f );
		private Vector3 myFinalDestination 			= new Vector3( 0.0f, 0.0f, 0.0f );
		
		/// <summary>
		/// The current target speed. Accelerate raises it toward forceStrength, and Decelerate
		/// lowers it.
		/// </summary>
		private float	myCurrentStrength;
		/// <summary>
		/// Shared by the at-waypoint wait and the exploding countdown, and not reset when the state
		/// changes.
		/// </summary>
		private float	myTimer;
		private float	myPickupTimer;
		private float	myMoveToDropOffTimer;


		private bool	silent;

		private bool	spawned;

		VehicleHealth	vHealth;
		private Rigidbody	myBody;
		private Transform droneBody;

		Vector3	lastFramesDirection = new Vector3( 0.0f, 0.0f, 0.0f );

		private bool	isExploding;
		
		private float	currentHealth;
		/// <summary>
		/// Zeroed while parked at a waypoint. SecretHoverEffect draws it as a gizmo.
		/// </summary>
		[NonSerialized]
		public Vector3	currentHeadingPos;

		[NonSerialized]
		public float pitchAngle;
		[NonSerialized]
		public float rollAngle;

		[NonSerialized]
		public GameObject secretToPickUp;

		[NonSerialized]
		public float distanceToTarget = float.MaxValue;

		private Animator myAnimator;

		private Vector3	startSecretPos 	= new Vector3( 0.0f, 0.0f, 0.0f );
		private Vector3	startDronePos	= new Vector3( 0.0f, 0.0f, 0.0f );
		
		private float distanceTravelled;
		private float currentSlowDownTimer;
		private float currentIdleTimer;
		
		/// <summary>
		/// These define the straight patrol line that Move follows. TurnBack rebases them.
		/// </summary>
		private Vector3 initialPosition = Vector3.zero;
		private Vector3 positionLastFrame = Vector3.zero;
		private Vector3 vectorToSecret = Vector3.zero;
		private Vector3 movementSinceLastFrame = Vector3.zero;
		private Vector3 startVelocity = Vector3.zero;

		private Transform oldParent;
		/// <summary>
		/// Stays -1 until UpdateCreatedState finds a HiddenIdentifier above the secret.
		/// SecretHelper.TurnOffDrone receives it.
		/// </summary>
		private Int16 currentPickupID = -1;
		
		private void Awake()
		{
			// Only friendly drones get tech bonuses. forceStrength 1.0 with a modifier of 0.25
			// becomes 1.25.
			if( GetComponent<TeamIdentifier>().TeamId == TeamIdentifier.Team.TEAM_FRIENDLY )
			{
				forceStrength += forceStrength * TechModifiers.droneSpeed[GamePlayerStats.TechDroneSpeedLevel];

				vHealth = GetComponent<VehicleHealth>();

				if( vHealth && GamePlayerStats.TechDroneExplodeOnDeath )
				{
					vHealth.radiusToDamageOnDeath = 8.0f;
					vHealth.ExplosiveDamageToDealOnDeath = float.MaxValue;
				}
			}
		}
		
		/// <summary>
		/// UpdateCreatedState fetches the same components again each time the drone is re-enabled.
		/// </summary>
		private void Start()
		{
			myBody 			= GetComponent<Rigidbody>();
			vHealth 		= GetComponent<VehicleHealth>();
			currentHealth	 = vHealth.health;
			droneBody		= GameHelpers.FindChildRecursive( this.gameObject, "DroneBody" ).transform;
			myAnimator		= GetComponentInChildren<Animator>();
		}

		private void OnCollisionEnter( Collision col )
		{
			// isExploding is set only by TakeDamage, so collisions matter only after the drone's
			// health is depleted.
			if( isExploding == true )
			{
				RealDisable( false );
				vHealth.TakeDamage( float.MaxValue );
			}
		}
		
		/// <summary>
		/// Setting STATE_CREATED makes the next Update re-resolve the waypoints. A silent drone is
		/// never registered as a target. A null deliverTrans makes the drop-off the waypoint
		/// nearest the drone's start.
		/// </summary>
		public void RealEnable( bool isSilent, Transform deliverTrans )
		{
			this.silent = isSilent;

			currentPickupID = -1;

			if( isSilent == false )
			{
				GameHelpers.SetTargetActive( this );
			}
			 
			IsAlive = true;

			dropOffTrans = deliverTrans;
			
			myCurrentState = SecretDroneState.STATE_CREATED;
		}
		
		public void RealDisable( bool isSilent )
		{
			if( isSilent == false )
			{
				GameHelpers.SetTargetDeactive( this );
			}
			
			IsAlive = false;
		}
		
		/// <summary>
		/// Only the first call teleports to the spawn. Later calls fly from the current position to
		/// idlePos and switch to idle within 0.5 units.
		/// </summary>
		public void GoAndWaitAtSpawn( Transform spawn, Vector3 idlePos )
		{
			if( spawned == false )
			{
				this.transform.position = spawn.position;
				this.transform.rotation = spawn.rotation;

				spawned = true;
			}
			
			myCurrentWaypoint = spawn.GetComponent<DroneWaypoint>();

			myCurrentDestination 	= idlePos;

			SwitchState( SecretDroneState.STATE_MOVE_TO_SPAWN );
		}


		private void OnDisable()
		{
			// Deregisters only when the health is depleted, reusing the silent flag stored by
			// RealEnable.
			if( vHealth.health <= 0.0f )
			{
				RealDisable( silent );
			}
		}

		private void Update()
		{	
			// The height is dropped so that patrol progress counts only ground distance, which
			// matches the flattened line length in Move.
			movementSinceLastFrame = myBody.position - positionLastFrame;
			movementSinceLastFrame.y = 0.0f;
			
			positionLastFrame = myBody.position;
			
			
			// While the secret is parented to the drone, the goal stays pinned to the drop-off
			// every frame.
			if( secretToPickUp != null && secretToPickUp.transform.parent == transform )
			{
				myFinalDestination = myDropOffWaypoint.transform.position;
			}
			
			switch( myCurrentState )
			{
				case SecretDroneState.STATE_CREATED :
				{
					UpdateCreatedState();
				}
				break;

				case SecretDroneState.STATE_MOVE_TO_SPAWN :
				{
					UpdateMoveToSpawnState();
				}
				break;
				
				case SecretDroneState.STATE_IDLE_AT_SPAWN :
				{
					UpdateIdleAtSpawnState();
				}
				break;
				
				case SecretDroneState.STATE_AT_WAYPOINT :
				{
					UpdateAtWaypointState();
				}
				break;

				case SecretDroneState.STATE_PATROL :
				{
					UpdatePatrolState();
				}
				break;

				case SecretDroneState.STATE_SLOW_DOWN_TO_PICK_UP :
				{
					UpdateSlowDownState();
				}
				break;

				case SecretDroneState.STATE_IDLE_ABOVE_PICK_UP :
				{
					UpdateAbovePickUpState();
				}
				break;

				case SecretDroneState.STATE_MOVE_TO_PICK_UP :
				{
					UpdateMoveToPickupState();
				}
				break;

				case SecretDroneState.STATE_PICK_UP :
				{
					UpdatePickUpState();
				}
				break;

				case SecretDroneState.STATE_EXPLODING:
				{
					UpdateExplodingState();
				}
				break;
			}
		}
		
		/// <summary>
		/// Expects secretToPickUp to be set whenever the waypoint list is non-empty, because its
		/// position is read there.
		/// </summary>
		private void UpdateCreatedState()
		{
			myBody 			= GetComponent<Rigidbody>();
			
			initialPosition 	= myBody.position;
			positionLastFrame 	= myBody.position;
			
			distanceTravelled 		= 0.0f;
			movementSinceLastFrame 	= Vector3.zero;
			
			vHealth 		= GetComponent<VehicleHealth>();
			currentHealth	 = vHealth.health;
			droneBody		= GameHelpers.FindChildRecursive( this.gameObject, "DroneBody" ).transform;
			
			if( secretToPickUp )
			{
				if( secretToPickUp != null && secretToPickUp.GetComponentInParent<HiddenIdentifier>() )
				{
					currentPickupID = secretToPickUp.GetComponentInParent<HiddenIdentifier>().ID;
				}

				if( secretToPickUp != null )
				{
					// The secret is made kinematic, gravity-free and a trigger so that it can be
					// carried without physics pushing it or the drone.
					secretToPickUp.GetComponentInChildren<Rigidbody>().useGravity = false;
					secretToPickUp.GetComponentInChildren<Rigidbody>().isKinematic = true;
					secretToPickUp.GetComponentInChildren<Collider>().isTrigger = true;
				}
				
			}
			
			if( waypointController.myWaypointList.Count != 0 )
			{
				firstPatrolPosition 		= this.transform.position;
				// The secret waypoint is the one nearest a point 2.5 units above the secret. The
				// drop-off waypoint is the one nearest dropOffTrans, or nearest the drone's start
				// when dropOffTrans is null.
				secondPatrolPosition		= secretToPickUp.transform.position;
				
				secondPatrolPosition.y 		+= 2.5f;

				mySecretsWaypoint = waypointController.FindClosestWaypoint( secondPatrolPosition );

				vectorToSecret = mySecretsWaypoint.transform.position - this.transform.position;

				if( dropOffTrans != null )
				{
					myDropOffWaypoint = waypointController.FindClosestWaypoint( dropOffTrans.position );
				}
				else
				{
					myDropOffWaypoint = waypointController.FindClosestWaypoint( firstPatrolPosition );
				}

				firstPatrolPosition = myDropOffWaypoint.transform.position;
				secondPatrolPosition	= mySecretsWaypoint.transform.position;
				
				
				myCurrentEndDestination = mySecretsWaypoint.transform.position;

				// The state is only read by the next Update, so the assignments after the switch
				// still take effect first.
				SwitchState( SecretDroneState.STATE_PATROL );


				myFinalDestination = myCurrentEndDestination;
				
				myFinalFirstPatrolPosition = myFinalDestination;

				
				myCurrentWaypoint = waypointController.FindClosestWaypoint( mySecretsWaypoint.transform.position );

				// The first leg heads for the waypoint nearest the secret waypoint. TurnBack
				// rebases the patrol line onto it.
				TurnBack( myCurrentWaypoint );

				myCurrentDestination = myCurrentWaypoint.transform.position;
			}
			else if( waypointController.myWaypointList.Count == 0 )
			{
				Debug.Log( "Drone hasnt set waypoints, give it some waypoints" );
			}
		}
		
		/// <summary>
		/// Parks the drone with zero target strength while Move brakes, for the waypoint's
		/// myWaitTimer. It then slows down to pick up at the secret waypoint without cargo,
		/// delivers at the drop-off with cargo, or else steps one hop toward myFinalDestination.
		/// The state is left unchanged after a delivery.
		/// </summary>
		private void UpdateAtWaypointState()
		{
			myTimer += Time.deltaTime;

			myCurrentStrength = 0.0f;

			currentHeadingPos = new Vector3( 0.0f, 0.0f, 0.0f );

			Move();

			// Clears the yaw that Move sets, so the drone does not keep turning while parked.
			myBody.angularVelocity = Vector3.zero;


			if( myCurrentWaypoint && myTimer >= myCurrentWaypoint.myWaitTimer )
			{
				myTimer = 0.0f;

				if( myCurrentWaypoint == mySecretsWaypoint && secretToPickUp.transform.parent != droneBody )
				{
					myAnimator.enabled = true;

					startVelocity = myBody.velocity;
					SwitchState( SecretDroneState.STATE_SLOW_DOWN_TO_PICK_UP );
				}
				else if( myCurrentWaypoint == myDropOffWaypoint && secretToPickUp != null && secretToPickUp.transform.parent == droneBody.transform )
				{
					// Delivery turns the secret off by its pickup ID, plays the sound, counts the
					// achievement, destroys the secret, and deactivates the HiddenIdentifier
					// object that held it. UpdatePickUpState recorded that holder in oldParent.
					SecretHelper.TurnOffDrone( currentPickupID );

					SoundManager.instance.PlaySound( SecretHelper.DeliverSound, 0.5f, 128 );

					AchivementPollingStation.instance.IncreaseAchivemenCounter( eAchivementType.SecretFound );
					
					UnityEngine.Object.Destroy( this.secretToPickUp );
					this.secretToPickUp = null;

					oldParent.GetComponentInParent<HiddenIdentifier>().gameObject.SetActive( false );
					oldParent = null;
				}
				else
				{
					SwitchState( SecretDroneState.STATE_PATROL );

					myCurrentWaypoint = myCurrentWaypoint.GetClosestWaypointExceptMe( myFinalDestination );

					TurnBack( myCurrentWaypoint );

					myCurrentDestination = myCurrentWaypoint.transform.position;
				}
			}
		}
		
		public void TurnOffDrone()
		{
			SecretHelper.TurnOffDrone( currentPickupID );
		}
		
		private void UpdateIdleAtSpawnState()
		{
			// A factor of 5×dt keeps about 92% of the velocity per frame at 60 fps (1 − 5/60).
			myBody.velocity 		= Vector3.Lerp( myBody.velocity, Vector3.zero, Time.deltaTime * 5.0f );
			myBody.angularVelocity	= Vector3.Lerp( myBody.angularVelocity, Vector3.zero, Time.deltaTime * 5.0f );

			TiltDroneBody();
		}
		
		private void UpdateMoveToSpawnState()
		{
			Vector3	vectorToTarget = myCurrentDestination - this.transform.position;

			if( vectorToTarget.magnitude <= 0.5f )
			{
				SwitchState( SecretDroneState.STATE_IDLE_AT_SPAWN );
			}
			else
			{
				Move();
			}
		}

		private void UpdatePatrolState()
		{
			Vector3	vectorToTarget = myCurrentDestination - this.transform.position;
			
			distanceToTarget = vectorToTarget.magnitude;
			// Arrival radius is 2.5 units. On the return leg, five seconds of patrol force an
			// at-waypoint stop even when the drone is not yet within that radius.
			// UpdatePickUpState resets the timer.
			if( vectorToTarget.magnitude <= 2.5f )
			{
				SwitchState( SecretDroneState.STATE_AT_WAYPOINT );
			}
			else if( myFinalDestination == myDropOffWaypoint.transform.position )
			{
				myMoveToDropOffTimer += Time.deltaTime;

				if( myMoveToDropOffTimer > 5.0f )
				{
					myMoveToDropOffTimer = 0.0f;

					SwitchState( SecretDroneState.STATE_AT_WAYPOINT );
				}
				else
				{
					Move();
				}
			}
			else
			{
				Move();
			}
		}
		
		/// <summary>
		/// Brakes linearly from the velocity captured at the secret waypoint. With slowDownTimer
		/// 0.33 the velocity is halved after 0.165 s, and Lerp clamps later frames to zero.
		/// </summary>
		private void UpdateSlowDownState()
		{
			currentSlowDownTimer += Time.deltaTime;
			
			myBody.velocity = Vector3.Lerp( startVelocity, Vector3.zero, currentSlowDownTimer / slowDownTimer );

			TiltDroneBody();
			
			if( currentSlowDownTimer >= slowDownTimer )
			{
				myBody.velocity = Vector3.zero;
				currentSlowDownTimer = 0.0f;

				SwitchState( SecretDroneState.STATE_IDLE_ABOVE_PICK_UP );
			}
		}
		
		private void UpdateAbovePickUpState()
		{
			currentIdleTimer += Time.deltaTime;
			
			TiltDroneBody();
			
			if( currentIdleTimer >= idleTimer )
			{
				// The drone aims 2 units above the secret. It records the start point for the
				// pick-up Lerp and disables the animator that was enabled before the slowdown.
				myCurrentDestination = new Vector3( secretToPickUp.transform.position.x, secretToPickUp.transform.position.y + 2.0f, secretToPickUp.transform.position.z );
				startDronePos		= this.transform.position;
				
				myAnimator.enabled = false;

				SwitchState( SecretDroneState.STATE_MOVE_TO_PICK_UP );
			}
		}
		
		private void UpdateMoveToPickupState()
		{
			Vector3	vectorToTarget = new Vector3( secretToPickUp.transform.position.x, secretToPickUp.transform.position.y + 2.0f, secretToPickUp.transform.position.z ) - this.transform.position;

			distanceToTarget = vectorToTarget.magnitude;

			// Hands over to the pick-up once within 3 units of the point above the secret.
			if( vectorToTarget.magnitude <= 3.0f )
			{
				SwitchState( SecretDroneState.STATE_PICK_UP );
			}
			else
			{
				MoveToPickup();
			}
		}
		
		/// <summary>
		/// Moves the transform in a straight Lerp from startDronePos to the secret itself. With
		/// timeTakenToPickUp 3 it is halfway after 1.5 s. At the end the secret is parented to
		/// droneBody at local zero, its old holder is moved far away, and the route is aimed one
		/// hop toward the drop-off.
		/// </summary>
		private void UpdatePickUpState()
		{
			myBody.velocity = Vector3.zero;
			myCurrentStrength = 0.0f;
			
			myPickupTimer += Time.deltaTime;
			this.transform.position = Vector3.Lerp( startDronePos, secretToPickUp.transform.position, myPickupTimer / timeTakenToPickUp );
			
			if( myPickupTimer >= timeTakenToPickUp )
			{
				myPickupTimer = 0.0f;

				oldParent = secretToPickUp.transform.parent;
				
				secretToPickUp.transform.parent = droneBody;
				secretToPickUp.transform.localPosition = Vector3.zero;

				oldParent.position = new Vector3( 1000.0f, -1000.0f, 1000.0f );
				
				myFinalDestination = myDropOffWaypoint.transform.position;
				myMoveToDropOffTimer = 0.0f;

				if( myCurrentWaypoint )
				{
					myCurrentWaypoint = myCurrentWaypoint.GetClosestWaypointExceptMe( myFinalDestination );
				}

				if( myCurrentWaypoint )
				{
					myCurrentDestination = myCurrentWaypoint.transform.position;
				}
				
				TurnBack( myDropOffWaypoint );
				
				SwitchState( SecretDroneState.STATE_PATROL );
			}
		}

		/// <summary>
		/// Keeps gaining strength along the last steering direction and spins with a torque of 50×
		/// strength. Gravity was enabled by TakeDamage.
		/// </summary>
		private void UpdateExplodingState()
		{
			Accelerate();
			
			myBody.AddForce( lastFramesDirection * myCurrentStrength * Time.deltaTime );
			myBody.AddTorque( Vector3.up * ( myCurrentStrength * 50.0f ) * Time.deltaTime );
			
			myTimer += Time.deltaTime;

			if( myTimer >= 10.0f )
			{
				vHealth.TakeDamage( float.MaxValue, Vector3.zero );
				RealDisable( false );
			}
		}

		/// <summary>
		/// Only assigns the state. Each handler or TurnBack resets its own timers.
		/// </summary>
		private void SwitchState( SecretDroneState newState )
		{
			myCurrentState = newState;
		}

		private void Move()
		{
			Vector3	vectorToTarget = myCurrentDestination - this.transform.position;
			
			// Braking starts within the stopping distance v²/(2a). Strength 1 with
			// accelerationPerSec 0.1 gives 5 units, and Decelerate then brakes six times faster.
			if( vectorToTarget.magnitude <= ( ( myCurrentStrength * myCurrentStrength ) / ( 2.0f * accelerationPerSec ) ) )
			{
				Decelerate();	
			}
			else
			{
				Accelerate();	
			}

			Vector3 normalizedVector = vectorToTarget.normalized;

			lastFramesDirection = normalizedVector;

			Vector3 desiredVelocityVector = normalizedVector * myCurrentStrength;
			
			Vector3 neededForceVector = desiredVelocityVector - myBody.velocity;
			
			if( myBody.useGravity )
			{
				neededForceVector.y = 0.0f;
			}

			// The force is proportional to the gap between the desired and the actual velocity.
			// When gravity is on, vertical correction is dropped.
			Vector3 appliedForceVector = neededForceVector * accelerationPerSec;
			
			Vector3 torque = Vector3.zero;
			if( normalizedVector != Vector3.zero )
			{
				// AngleAroundAxis returns degrees, which are scaled straight into yaw angular
				// velocity. A target 90° to the right with turningSpeed 2 at 60 fps gives 3 around
				// up.
				torque = Vector3.up * AngleAroundAxis( base.transform.forward, normalizedVector, Vector3.up ) * ( Time.deltaTime * turningSpeed );
			}
			
			if( appliedForceVector != Vector3.zero )
			{
				myBody.AddForce( appliedForceVector );
			}
			if( torque != Vector3.zero )
			{
				myBody.angularVelocity = torque;
			}

			//
			// Determine Front pitch for visual appearance
			//
			float direction = 0.0f;

			float vel = myBody.velocity.magnitude;

			if( vel < -0.1f )
			{
				direction = -1.0f;
			}
			else if( vel > 0.1f )
			{
				direction = 1.0f;
			}

			// Pitch eases toward half the speed and is clamped to ±15° when it is applied.
			pitchAngle = Mathf.Lerp( pitchAngle, direction * vel / 2.0f, Time.deltaTime );

			if( droneBody )
			{
				//
				// Determine roll for visual appearance
				//
				float dot = Vector3.Dot( normalizedVector, this.transform.right );

				// A destination directly to the right gives a dot of 1 and a roll target of −35°.
				rollAngle = Mathf.Lerp( rollAngle, dot * -35.0f, Time.deltaTime );

				if( Mathf.Abs( vel ) > 0.1f )
				{
					droneBody.eulerAngles = new Vector3( Mathf.Clamp( pitchAngle, -15.0f, 15.0f ), droneBody.eulerAngles.y, rollAngle );
				}
			}

			if( secretToPickUp != null && secretToPickUp.transform.parent == this.transform )
			{
				secretToPickUp.transform.eulerAngles = this.droneBody.eulerAngles;
			}
			
			// Progress is the horizontal distance travelled divided by the horizontal line length.
			// Travelling 5 of 20 gives 0.25, so MovePosition puts the body a quarter of the way
			// along vectorToSecret plus flightYCurve(0.25) in height, overriding the force motion.
			// Progress above 1 extrapolates past the target.
			if( myCurrentState == SecretDroneState.STATE_PATROL )
			{
				distanceTravelled += movementSinceLastFrame.magnitude;
				
				Vector3 normalizedHeightVector = vectorToSecret;
				normalizedHeightVector.y = 0.0f;
				
				float progress = distanceTravelled / normalizedHeightVector.magnitude;
				
				Vector3 posToSet = initialPosition + vectorToSecret * progress;
				
				float yIncrement = flightYCurve.Evaluate( progress );
				
				posToSet.y += yIncrement;
				
				myBody.MovePosition( posToSet );
			}
		}
		
		/// <summary>
		/// Zeroes velocity and the slow-down and idle timers, then restarts the patrol line from
		/// the current body position toward target.
		/// </summary>
		private void TurnBack( DroneWaypoint target )
		{	
			initialPosition 	= Vector3.zero;
			positionLastFrame 	= Vector3.zero;
			vectorToSecret		= Vector3.zero;
			
			distanceTravelled 		= 0.0f;
			movementSinceLastFrame 	= Vector3.zero;

			startVelocity			= Vector3.zero;
			currentSlowDownTimer 	= 0.0f;
			currentIdleTimer 		= 0.0f;

			distanceToTarget		= 0.0f;

			myBody.velocity = Vector3.zero;

			vectorToSecret = target.transform.position - this.transform.position;
			
			initialPosition 	= myBody.position;
			positionLastFrame 	= myBody.position;
			
			distanceTravelled 		= 0.0f;
			movementSinceLastFrame 	= Vector3.zero;
		}
		
		/// <summary>
		/// Uses the same stopping-distance rule as Move, but moves the transform directly by Slerp
		/// toward the point above the secret, at a rate of dt times strength.
		/// </summary>
		private void MoveToPickup()
		{
			Vector3	vectorToTarget = myCurrentDestination - this.transform.position;
			
			if( vectorToTarget.magnitude <= ( ( myCurrentStrength * myCurrentStrength ) / ( 2.0f * accelerationPerSec ) ) )
			{
				Decelerate();	
			}
			else
			{
				Accelerate();	
			}

			Vector3 desiredPos = new Vector3( secretToPickUp.transform.position.x, secretToPickUp.transform.position.y + 2.0f, secretToPickUp.transform.position.z );

			this.transform.position = Vector3.Slerp( this.transform.position, desiredPos, Time.deltaTime * myCurrentStrength );
		}

		private void Accelerate()
		{
			// Strength rises by accelerationPerSec per second, so 0.1/s takes 10 s to reach 1.0.
			// The last step can pass the cap slightly.
			if( myCurrentStrength < forceStrength )
			{
				myCurrentStrength += accelerationPerSec * Time.deltaTime;
			}
		}
		
		private void Decelerate()
		{
			if( myCurrentStrength > 0.0f )
			{
				myCurrentStrength -= ( accelerationPerSec * 6.0f ) * Time.deltaTime;
			}
		}

		void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawLine( this.transform.position, myCurrentDestination );
		}

		/// <summary>
		/// Projects both directions onto the plane perpendicular to axis and takes the unsigned
		/// angle. The cross product supplies the sign: forward (0,0,1) to right (1,0,0) around up
		/// gives +90.
		/// </summary>
		public static float AngleAroundAxis( Vector3 dirA, Vector3 dirB, Vector3 axis )
		{
			dirA = dirA - Vector3.Project( dirA, axis );
			dirB = dirB - Vector3.Project( dirB, axis );

			float angle = Vector3.Angle( dirA, dirB );
			return angle * ( Vector3.Dot( axis, Vector3.Cross( dirA, dirB ) ) < 0 ? -1 : 1 );
		}
		
		/// <summary>
		/// Counts down its own copy of the health, taken from VehicleHealth at Start and at
		/// creation. At zero the drone moves to the Default layer, gains gravity and starts
		/// exploding.
		/// </summary>
		public override void TakeDamage( float damage, Vector3 damageSource = new Vector3() )
		{
			currentHealth -= damage;
			
			if( currentHealth <= 0.0f )
			{
				this.gameObject.layer = LayerMask.NameToLayer( "Default" );

				isExploding = true;
				myBody.useGravity = true;
				SwitchState( SecretDroneState.STATE_EXPLODING );
			}
		}

		/// <summary>
		/// Same pitch logic as Move, but the roll target comes from the drone's own axes instead of
		/// a destination. Used in the states that do not call Move.
		/// </summary>
		private void TiltDroneBody()
		{
			float direction = 0.0f;

			float vel = myBody.velocity.magnitude;
			
			if( vel < -0.1f )
			{
				direction = -1.0f;
			}
			else if( vel > 0.1f )
			{
				direction = 1.0f;
			}
			
			pitchAngle = Mathf.Lerp( pitchAngle, direction * vel / 2.0f, Time.deltaTime );

			
			if( droneBody )
			{
				float dot = Vector3.Dot( this.transform.forward, this.transform.right );
				
				rollAngle = Mathf.Lerp( rollAngle, dot * -35.0f, Time.deltaTime );
				
				if( Mathf.Abs( vel ) > 0.1f )
				{
					droneBody.eulerAngles = new Vector3( Mathf.Clamp( pitchAngle, -15.0f, 15.0f ), droneBody.eulerAngles.y, rollAngle );
				}
			}
		}
		
		/// <summary>
		/// Update has a case for every member.
		/// </summary>
		private enum SecretDroneState
		{
			STATE_CREATED,
			STATE_IDLE_AT_SPAWN,
			STATE_MOVE_TO_SPAWN,
			STATE_AT_WAYPOINT,
			STATE_PATROL,
			STATE_SLOW_DOWN_TO_PICK_UP,
			STATE_IDLE_ABOVE_PICK_UP,
			STATE_MOVE_TO_PICK_UP,
			STATE_PICK_UP,
			
			STATE_EXPLODING,
		}
	}
}
