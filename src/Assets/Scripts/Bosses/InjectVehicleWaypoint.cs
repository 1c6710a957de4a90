/*
 * Makes this object's Vehicle start at a given waypoint index, only when active is set and a
 * Vehicle exists.
 */
using UnityEngine;
using tactical.objects.vehicles;

public class InjectVehicleWaypoint : MonoBehaviour {
	public int startAtWaypoint;
	public bool active;
	Vehicle vehicle = new Vehicle();

	void Start () {
		if(gameObject.GetComponent<Vehicle>() && active)
		{
			vehicle = gameObject.GetComponent<Vehicle>();
			vehicle.currentWaypointIndex = startAtWaypoint;
		}
	}
}
