using System.Collections.Generic;
using UnityEngine;

public class Floater : MonoBehaviour
{
    public float floatSpeed = 2.0f;
    public float turnSpeed = 0.24f;
    public float switchDistance = 1f;
    public List<GameObject> waypoints = new List<GameObject>();

    void Update()
    {
        // With no waypoints the object destroys itself. Destroy takes effect after this frame.
        if (waypoints.Count == 0)
        {
            //We don't want to do anything if we haven't supplied any waypoints
            Destroy(gameObject);
        }
        else if (Vector3.Distance(transform.position, waypoints[0].transform.position) < switchDistance)
        {
            //Once we get close enough to a point, remove it and go on to the next one
            waypoints.RemoveAt(0);
        }

        // Checked again because the removal above may have emptied the list.
        if (waypoints.Count > 0)
        {
            //Use Quaternion.Slerp for smooth movement around object, and have our go object move forward
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(waypoints[0].transform.position - transform.position), turnSpeed * Time.deltaTime);
            transform.position += transform.forward * floatSpeed * Time.deltaTime;
        }
    }
}
