/*
 * When a collider on the Vehicles layer enters its trigger, it deals its own VehicleHealth damage
 * equal to that component's current health.
 */
using tactical.objects.vehicles;
using UnityEngine;

public class MineTrigger : MonoBehaviour
{
    int vehicleLayer;
    VehicleHealth vHealth;
    public AudioClip clip;

    // Use this for initialization
    void Start()
    {
        vehicleLayer = LayerMask.NameToLayer("Vehicles");
        vHealth = GetComponent<VehicleHealth>();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == vehicleLayer)
        {
            vHealth.TakeDamage(vHealth.health, transform.position);
        }
    }
}
