/*
 * Moves the object along its own forward axis at a ramped speed while it turns toward each
 * Waypoint in the serialized list in turn. On arrival it adopts that waypoint's stop time and
 * speed cap and brakes until the stop timer runs out. After the last waypoint it slows to a halt
 * and keeps its heading.
 */
using UnityEngine;

using tactical.objects.vehicles.drone;


namespace tactical.objects.vehicles
{
	public class FlyingVehicle : MonoBehaviour
	{
		[SerializeField]
		private GameObject[]	waypoints;

		[SerializeField]
		private float	maxVelocity	= 2.0f;

		[SerializeField]
		private float	acceleration	= 2.0f;
		
		private float	speed;
		
		private Waypoint currentWaypoint;
		
		private int	currentWaypointIndex;
		
		private float	currentLerpTime;

		private float	stopTimer;

		private Vector3	currentNormal	= Vector3.up;

		private void Start()
		{
			if( waypoints.Length > 0 )
			{
				currentWaypoint = waypoints[ 0 ].GetComponent<Waypoint>();
			}
			else
			{
				Debug.Log( "No waypoints" );
			}
		}
		
		private void Update()
		{	
			// Speeds up only while a waypoint remains, speed is under the cap and no stop is
			// pending. Otherwise it counts the stop timer down and brakes at 10 units/s², so a
			// speed of 2 reaches zero in 0.2 s.
			if( currentWaypoint && speed < maxVelocity && stopTimer <= 0.0f )
			{
				speed += Time.deltaTime * acceleration;
				
				if( speed > maxVelocity )
				{
					speed = maxVelocity;
				}
			}
			else
			{
				stopTimer -= Time.deltaTime;
				
				speed -= Time.deltaTime * 10.0f;
				if( speed < 0.0f )
				{
					speed = 0.0f;
				}
			}
			
			if( currentWaypoint )
			{
				if( stopTimer <= 0.0f )
				{
					Quaternion	newRotation	= Quaternion.LookRotation( ( currentWaypoint.transform.position - ( this.transform.position ) ).normalized );
				
					this.transform.rotation	= Quaternion.Slerp( this.transform.rotation, newRotation, Time.deltaTime * 2.0f );
				}

				
				// A squared distance under 10 means within about 3.16 units. The new maxVelocity
				// also caps every later leg.
				if( ( currentWaypoint.transform.position - this.transform.position ).sqrMagnitude < 10.0f )
				{
					
					stopTimer = currentWaypoint.stopHereTime;
					maxVelocity = currentWaypoint.maxTorque;
					
					currentWaypointIndex++;
					
					if( currentWaypointIndex < waypoints.Length )
					{
						currentWaypoint = waypoints[ currentWaypointIndex ].GetComponent<Waypoint>();
					}
					else
					{
						currentWaypoint = null;
					}
					
					currentLerpTime = 0.0f;
				}
				
			}
			
			
			// Movement always follows the current facing, so the path curves while the Slerp turns
			// the body.
			this.transform.position += this.transform.forward * speed * Time.deltaTime;
		}
	}
}
