/*
 * Reads the ID from the nearest parent HiddenIdentifier on start and hands it to
 * SecretHelper.StartDrone.
 */
using tactical.objects.vehicles;
using UnityEngine;

namespace tactical.objects.secrets
{
    public class ActivateDronePickup : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            short ID = GetComponentInParent<HiddenIdentifier>().ID;
            SecretHelper.StartDrone(ID);
        }
    }
}
