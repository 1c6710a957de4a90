using UnityEngine;

public class Waypoint : MonoBehaviour
{
    /// <summary>
    /// Settings holder with no behaviour of its own. The field comments give the units.
    /// </summary>
    public float stopHereTime;
    public float maxVelocity = 10f;        // The maximum speed the car can reach in km/h.
    public float maxTorque = 200f;         // The maximum torque the motor can apply to wheels.
    public float turnSpeed = 15f;          // A speed liniarly responsible for the wheel angle. The higher the speed, the more agile the turn.
    public float brakeSpeed = 1f;          // The ratio of velocity reduction.
}
