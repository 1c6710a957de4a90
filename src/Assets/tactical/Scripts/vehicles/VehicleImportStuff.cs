/*
 * Serializable settings for one axle: left and right wheel colliders plus motor, steering and
 * brakingOnly flags.
 */
using UnityEngine;
/// <summary>
/// Helper class
/// </summary>
namespace tactical.objects.vehicles {

    [System.Serializable]
    public class AxleInfo {
        public WheelCollider leftWheel;
        public WheelCollider rightWheel;
        public bool motor;
        public bool steering;
        public bool brakingOnly;
    }
}
