/*
 * Spawn point for wave levels; it disables its own updates outside them. Each frame it marks
 * itself free for vehicles when no vehicle health is assigned or that vehicle's health has reached
 * zero, clearing the reference, and busy otherwise.
 */
using System;
using tactical.objects.vehicles;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[Serializable]
public class WavePrefabs
{
    public GameObject gameObject;
    public int pointValue;
}

public class WaveSpawnPoint : MonoBehaviour
{
    public WavePrefabs[] wavePrefabs;
    public GameObject[] vehiclePath;
    public VehicleHealth vehicleHealth;
    public int activeAfterWave;
    public float engagePlayerDistance;
    public bool isWaypointOKForVehicles = true;

    public Color radiusColor = new Color(0.0f, 0.7f, 1.0f, 0.25f);

    // Use this for initialization
    void Start()
    {
        if (tactical.gamemode.sniper.GameHelpers.IsWaveLevel == false)
        {
            this.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The && binds tighter than ||, so this reads as a dead vehicle or no vehicle assigned.
        if (vehicleHealth && vehicleHealth.health <= 0.0f || !vehicleHealth)
        {
            isWaypointOKForVehicles = true;
            vehicleHealth = null;
        }
        else
        {
            isWaypointOKForVehicles = false;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = radiusColor;
        Gizmos.DrawSphere(Camera.main.transform.position, engagePlayerDistance);
    }
}
