/*
 * Node in a drone navigation graph. Each waypoint keeps a serialized list of neighbouring
 * waypoints, which DroneWaypointController fills at start-up, and answers nearest-node queries
 * against that list. Both lookups scan linearly with a strict comparison, so on equal distances
 * the earlier neighbour wins.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tactical.objects.vehicles.drone
{
    public class DroneWaypoint : MonoBehaviour
    {
        [SerializeField]
        private List<DroneWaypoint> myConnectedWaypoints = new List<DroneWaypoint>();

        public float myWaitTimer;

        public List<DroneWaypoint> Neighbors
        {
            get
            {
                return myConnectedWaypoints;
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        /// <summary>
        /// Appends without checking for duplicates or for this waypoint itself, so repeated calls
        /// create repeated edges.
        /// </summary>
        public void AddNeighbor(DroneWaypoint aWP)
        {
            myConnectedWaypoints.Add(aWP);
        }

        /// <summary>
        /// Returns the nearest neighbour to aPosition, never this waypoint itself; it logs and
        /// returns null when there are no neighbours.
        /// </summary>
        public DroneWaypoint GetClosestWaypointExceptMe(Vector3 aPosition)
        {
            DroneWaypoint targetWaypoint = null;
            float minimumDistance = Mathf.Infinity;
            float distance = 0;

            for (int i = 0; i < myConnectedWaypoints.Count; i++)
            {
                distance = Vector3.Distance(aPosition, myConnectedWaypoints[i].transform.position);
                if (distance < minimumDistance)
                {
                    minimumDistance = distance;
                    targetWaypoint = myConnectedWaypoints[i];
                }
            }
            if (targetWaypoint == null)
            {
                Debug.Log("Couldnt find a waypoint");
            }

            return targetWaypoint;
        }

        /// <summary>
        /// Also considers this waypoint, which wins only when it is strictly closer than every
        /// neighbour; with no neighbours it always returns this.
        /// </summary>
        public DroneWaypoint GetClosestWaypoint(Vector3 aPosition)
        {
            DroneWaypoint targetWaypoint = null;
            float minimumDistance = Mathf.Infinity;
            float distance = 0;

            for (int i = 0; i < myConnectedWaypoints.Count; i++)
            {
                distance = Vector3.Distance(aPosition, myConnectedWaypoints[i].transform.position);
                if (distance < minimumDistance)
                {
                    minimumDistance = distance;
                    targetWaypoint = myConnectedWaypoints[i];
                }
            }

            distance = Vector3.Distance(aPosition, transform.position);
            if (distance < minimumDistance)
            {
                return this;
            }
            else
            {
                return targetWaypoint;
            }


        }


    }
}
