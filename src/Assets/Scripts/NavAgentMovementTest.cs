/*
 * Drives a character along a looping list of waypoints, with a NavMeshAgent planning the path and
 * the Animator moving the body. Each Update aims the look target at the nearest other instance of
 * this component, advances the waypoint when the character is within one unit of it, and sends a
 * new destination to the agent when the move target has shifted. It then turns the agent's
 * velocity into Animator Vertical/Horizontal parameters and rotates the character. Start turns off
 * the agent's own position and rotation updates, so OnAnimatorMove moves the body through the
 * Rigidbody, and the agent is synced back through nextPosition at the end of each Update.
 */
using UnityEngine;
using UnityEngine.AI;

namespace tactical.characters
{
	public class NavAgentMovementTest : MonoBehaviour
	{
		#region Configuration

		/// <summary>
		/// MOVEMENT_1 and MOVEMENT_2 face the direction of travel, MOVEMENT_3 faces lookAtTransform
		/// and also feeds sideways motion to the Animator, and MOVEMENT_2 additionally drives the
		/// aim angle parameters.
		/// </summary>
		[SerializeField]
		private MovementType movementType;

		/// <summary>
		/// Scales the blend values sent to the Animator, not a speed in units per second.
		/// </summary>
		[SerializeField]
		private float moveSpeed = 1.0f;

		/// <summary>
		/// Multiplied by Time.deltaTime as a LerpAngle factor: at 5 and 60 fps each frame closes
		/// about 8% of the remaining yaw difference.
		/// </summary>
		[SerializeField]
		private float rotateSpeed = 5.0f;

		[SerializeField]
		private Transform moveToTransform;

		/// <summary>
		/// Its position is overwritten each Update with the nearest other soldier's position, when
		/// one exists.
		/// </summary>
		[SerializeField]
		private Transform lookAtTransform;

		/// <summary>
		/// Start resets this to 0 whatever the inspector says, and Update wraps it back to 0 after
		/// the last entry.
		/// </summary>
		[SerializeField]
		private int nextWaypoint;

		/// <summary>
		/// Start and Update index this array without a length check, so it needs at least one
		/// entry.
		/// </summary>
		[SerializeField]
		private Transform[] waypointArray;

		#endregion Configuration

		#region States

		private float forwardAmount;

		private float sidewaysAmount;

		/// <summary>
		/// Holds the agent's world velocity; UpdateMovement overwrites it in place with a local,
		/// ground-projected version.
		/// </summary>
		private Vector3 preferredMovementVector;

		/// <summary>
		/// Never changes here, so the projection only removes the local y component.
		/// </summary>
		private Vector3 groundNormal = Vector3.up;

		private bool destinationReached = false;

		#endregion States

		#region Cached component references

		private Animator animatorComponent;

		private Rigidbody rigidBodyComponent;

		private NavMeshAgent navMeshAgent;

		#endregion Cached component references

		#region MonoBehaviour messages

		/// <summary>
		/// Needs an Animator, a Rigidbody and a NavMeshAgent on this object, plus an assigned
		/// moveToTransform and waypoints.
		/// </summary>
		private void Start()
		{
			animatorComponent = GetComponent<Animator>();
			rigidBodyComponent = GetComponent<Rigidbody>();
			navMeshAgent = GetComponent<NavMeshAgent>();

			animatorComponent.applyRootMotion = false;
			// The agent only supplies velocity; the transform is moved by the animation path
			// instead, so the agent must not also move or turn it.
			navMeshAgent.updateRotation = false;
			navMeshAgent.updatePosition = false;

			nextWaypoint = 0;
			moveToTransform.position = waypointArray[nextWaypoint].position;
		}

		/// <summary>
		/// Eases yaw toward the agent's velocity or the look target, keeping pitch and roll at
		/// zero.
		/// </summary>
		private void UpdateRotation()
		{
			float currentRotation = transform.rotation.eulerAngles.y;
			float destinationRotation = 0.0f;

			if(movementType == MovementType.MOVEMENT_1 || movementType == MovementType.MOVEMENT_2)
			{
				destinationRotation = Quaternion.LookRotation(navMeshAgent.velocity).eulerAngles.y;
			}
			else
			{
				destinationRotation = Quaternion.LookRotation((lookAtTransform.position - transform.position).normalized).eulerAngles.y;
			}
			
			// LerpAngle takes the shorter way round, so going from 350 to 10 degrees passes
			// through 0, not 180.
			float newRotation = Mathf.LerpAngle(currentRotation, destinationRotation, Time.deltaTime * rotateSpeed);
			transform.eulerAngles = new Vector3(0.0f, newRotation, 0.0f);

			if(movementType == MovementType.MOVEMENT_2)
			{
				float horizontalRotation = 0.0f;
				float verticalRotation = 0.0f;

				CalculateAimRotations(out horizontalRotation, out verticalRotation);

				// The extra arguments damp the parameter over 0.1 s instead of setting it
				// outright.
				animatorComponent.SetFloat("HorizontalAimAngle", horizontalRotation, 0.1f, Time.deltaTime);
				animatorComponent.SetFloat("VerticalAimAngle", verticalRotation, 0.1f, Time.deltaTime);
			}
		}

		/// <summary>
		/// Returns the look target's yaw and pitch relative to the character as signed degrees, or
		/// both 0 when either falls outside ±90.
		/// </summary>
		private void CalculateAimRotations(out float horizontalRotation, out float verticalRotation)
		{
			horizontalRotation = 0.0f;
			verticalRotation = 0.0f;

			Vector3 targetDirection = (lookAtTransform.position - transform.position).normalized;

			// Rotating by the inverse rotation expresses the direction in the character's frame,
			// so yaw 0 means straight ahead.
			Vector3 localDir = Quaternion.Inverse(transform.rotation) * targetDirection;
			Quaternion lookRotation = Quaternion.LookRotation (localDir);

			horizontalRotation = lookRotation.eulerAngles.y;
			// Euler x grows when looking down, so 360 - x makes up positive: 10° up gives x = 350
			// and 10; 10° down gives x = 10 and 350, wrapped below to -10; level gives 360,
			// wrapped to 0.
			verticalRotation = (360.0f - lookRotation.eulerAngles.x);

			bool invalidRotation = false;

			// Yaw 300 becomes -60; values from 90 to 270 stay unchanged and fail the ±90 check as
			// lying behind.
			if(horizontalRotation >= 270.0f)
			{
				horizontalRotation = horizontalRotation - 360.0f;
			}

			if(Mathf.Abs(horizontalRotation * 1.0f) > 90.0f)
			{
				invalidRotation = true;
			}
				
			if(verticalRotation > 270.0f)
			{
				verticalRotation = verticalRotation - 360.0f;
			}
			if(Mathf.Abs(verticalRotation * 1.0f) > 90.0f)
			{
				invalidRotation = true;
			}

			// A target behind, or steeply above or below, sends the aim pose back to neutral.
			if(invalidRotation == true) 
			{
				horizontalRotation = 0.0f;
				verticalRotation = 0.0f;
			}
		}

		public void OnAnimatorMove()
		{
			// Root displacement per frame becomes a velocity, e.g. 0.05 units over 0.02 s gives
			// 2.5 units/s; the Rigidbody keeps its own vertical speed so gravity still acts.
			Vector3 velocity = animatorComponent.deltaPosition / Time.deltaTime;
			velocity.y = rigidBodyComponent.velocity.y;
			rigidBodyComponent.velocity = velocity;
		}

		private void UpdateMovement()
		{
			// A squared length under 0.1, i.e. a speed below about 0.32, counts as standing still.
			if (preferredMovementVector.sqrMagnitude < 0.1f) {
				forwardAmount = 0;
				sidewaysAmount = 0;
				animatorComponent.SetFloat("Vertical", forwardAmount, 0.1f, Time.deltaTime);
				animatorComponent.SetFloat("Horizontal", sidewaysAmount, 0.1f, Time.deltaTime);
			} else {
				// Clamps to unit length, so an agent moving at 3.5 maps to a full 1 before
				// moveSpeed scaling.
				if(preferredMovementVector.magnitude > 1.0f)
				{
					preferredMovementVector.Normalize();
				}

				// In local space z is forward and x sideways relative to the character's facing.
				preferredMovementVector = transform.InverseTransformDirection(preferredMovementVector);
				preferredMovementVector = Vector3.ProjectOnPlane(preferredMovementVector, groundNormal); 

				float turnAmount = Mathf.Atan2(preferredMovementVector.x, preferredMovementVector.z);
				forwardAmount = preferredMovementVector.z;

				// Other types leave sidewaysAmount at its last value, which the standing branch
				// resets to zero.
				if(movementType == MovementType.MOVEMENT_3)
				{
					sidewaysAmount = preferredMovementVector.x;
				}

				animatorComponent.SetFloat("Vertical", forwardAmount * moveSpeed, 0.1f, Time.deltaTime);
				animatorComponent.SetFloat("Horizontal", sidewaysAmount * moveSpeed, 0.1f, Time.deltaTime);
			}
		}

		private void Update()
		{
			// Look at closest enemy
			NavAgentMovementTest[] soldierArray = (NavAgentMovementTest[])GameObject.FindObjectsOfType(typeof(NavAgentMovementTest));
			// Only soldiers within 10000 units qualify; with none, the look target keeps its
			// previous position.
			float closestDistance = 10000.0f;
			NavAgentMovementTest closestSoldier = null;
			foreach (NavAgentMovementTest currSoldier in soldierArray)
			{
				// Skips itself; because of <=, ties go to the later soldier in the array.
				if(currSoldier != this)
				{
					float soldierDistance = (currSoldier.transform.position - transform.position).magnitude;
					if(soldierDistance <= closestDistance)
					{
						closestDistance = soldierDistance;
						closestSoldier = currSoldier;
					}
				}
			}	
			if(closestSoldier != null)
			{
				lookAtTransform.position = closestSoldier.transform.position;
			}

			// Manage waypoints
			if(Vector3.Distance(transform.position, waypointArray[nextWaypoint].position) < 1.0f)
			{
				// Within one unit of the current waypoint, advance and wrap: with three waypoints
				// the index runs 0, 1, 2, 0.
				nextWaypoint++;
				if(nextWaypoint >= waypointArray.Length)
				{
					nextWaypoint = 0;
				}
				moveToTransform.position = waypointArray[nextWaypoint].position;
			}

			// Only sends a destination that differs by more than 0.1 units, since each assignment
			// starts a new path search.
			if(Vector3.Distance (navMeshAgent.destination, moveToTransform.position) > 0.1f)
			{
				Debug.Log("Search path");
				navMeshAgent.destination = moveToTransform.position;
				destinationReached = false;
			}	
			// Tested after the reset above, so arriving in the same frame that a new destination
			// is set still counts as reached.
			if(Vector3.Distance (transform.position, moveToTransform.position) < 1.0f)
			{
				destinationReached = true;
			}

			if(destinationReached == true)
			{
				preferredMovementVector = Vector3.zero;
			}
			else
			{
				preferredMovementVector = navMeshAgent.velocity;
			}

			UpdateMovement();
			UpdateRotation();
					
			// With updatePosition off, the agent's simulated position is set to where the Animator
			// put the character, or it would drift away.
			navMeshAgent.nextPosition = transform.position;
		}

		private void OnDrawGizmos()
        {	
			if (navMeshAgent != null)
			{
	            Gizmos.color = Color.blue;
	            // Blue shows the agent's heading and red the character's facing, 2 units long and
	            // a quarter unit above the pivot; nothing is drawn before Start caches the agent.
	            Gizmos.DrawRay(transform.position + Vector3.up * 0.25f, navMeshAgent.velocity.normalized * 2.0f);
				Gizmos.color = Color.red;
	            Gizmos.DrawRay(transform.position + Vector3.up * 0.25f, transform.forward * 2.0f);
			}
        }

		#endregion MonoBehaviour messages

		#region Helper classes

		private enum MovementType
		{
			MOVEMENT_1,
			MOVEMENT_2,
			MOVEMENT_3
		}

		#endregion Helper classes
	}
}
