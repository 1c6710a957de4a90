/*
 * Forwards damage taken by this child collider to the DroneController2 component on its parent,
 * which Start looks up.
 */
using UnityEngine;

namespace tactical.objects.vehicles.drone
{
    public class DroneCollisionHelper : DroneWeakspot {

	// Use this for initialization
	void Start () {
            myParent = transform.parent.GetComponent<DroneController2>();
	}
    
	public override void TakeDamage(float damage, Vector3 damageSource = default(Vector3))
	{
            myParent.TakeDamage(damage, damageSource);
	}
    }
}
