/*
 * Builds the drone navigation graph at start-up and answers position queries against it. Start
 * gathers the DroneWaypoint children and adds a waypoint above each hidden secret object found in
 * the scene. When autoConnect is on, it then links every ordered pair of waypoints whose straight
 * line is not blocked. FindClosestWaypoint and FindPositionBetweenTwoWaypoints are geometric
 * helpers over that list, and OnDrawGizmos draws the resulting edges.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tactical.objects.vehicles.drone
{
    public class DroneWaypointController : MonoBehaviour
    {
        public List<DroneWaypoint> myWaypointList;
        [SerializeField]
        private bool autoConnect = true;
        public bool debugInfo;
        /// <summary>
        /// The constructor only guarantees a non-null list; Start clears and refills it, so
        /// serialized contents do not carry into play.
        /// </summary>
        public DroneWaypointController()
        {
            if (myWaypointList == null)
            {
                myWaypointList = new List<DroneWaypoint>();
            }
        }

        private void Start()
        {
            if (myWaypointList == null)
            {
                myWaypointList = new List<DroneWaypoint>();
            }
            myWaypointList.Clear();
            DroneWaypoint[] tempListOfWaypoint = GetComponentsInChildren<DroneWaypoint>();
            foreach (var item in tempListOfWaypoint)
            {
                myWaypointList.Add(item);
            }


            AddSecretsWayPoints();


            if (autoConnect)
            {
                // Each ordered pair is cast separately, so connecting n waypoints costs n*(n-1)
                // raycasts, and A to B and B to A become two separate edges.
                for (int i = 0; i < myWaypointList.Count; i++)
                {
                    for (int j = 0; j < myWaypointList.Count; j++)
                    {
                        if (i == j)
                        {
                            continue;
                        }
                        else if (RaycastToTarget(myWaypointList[i].transform.position, myWaypointList[j].transform.position))
                        {
                            myWaypointList[i].AddNeighbor(myWaypointList[j]);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Linear scan that keeps the first waypoint at the smallest distance; it logs and returns
        /// null when the list is empty.
        /// </summary>
        public DroneWaypoint FindClosestWaypoint(Vector3 aPos)
        {
            DroneWaypoint targetWaypoint = null;
            float minimumDistance = Mathf.Infinity;
            float distance = 0;

            for (int i = 0; i < myWaypointList.Count; i++)
            {
                distance = Vector3.Distance(aPos, myWaypointList[i].transform.position);
                if (distance < minimumDistance)
                {
                    minimumDistance = distance;
                    targetWaypoint = myWaypointList[i];
                }
            }
            if (targetWaypoint == null)
            {
                Debug.Log("Couldnt find a waypoint, add some waypoints!");
            }

            return targetWaypoint;
        }

        /// <summary>
        /// Projects position onto the segment from startPos to endPos and clamps the result to the
        /// ends. With start (0,0,0), end (10,0,0) and position (4,3,0), the projected distance is 4
        /// and the result is (4,0,0); a position at x = -2 returns start and one at x = 12 returns
        /// end. When start equals end, the direction normalizes to zero, the distance is 0, and
        /// start is returned.
        /// </summary>
        public Vector3 FindPositionBetweenTwoWaypoints(Vector3 startPos, Vector3 endPos, Vector3 position)
        {
            Vector3 startToPosition = position - startPos;

            Vector3 startToEnd = (endPos - startPos).normalized;

            float totalDistance = Vector3.Distance(startPos, endPos);

            float currentDistance = Vector3.Dot(startToEnd, startToPosition);

            if (currentDistance <= 0f)
            {
                return startPos;
            }

            if (currentDistance >= totalDistance)
            {
                return endPos;
            }


            Vector3 vectorToAdd = startToEnd * currentDistance;
            Vector3 currentPosition = startPos + vectorToAdd;

            return currentPosition;
        }
        private void Update()
        {

        }

        /// <summary>
        /// Reports a clear line when a ray from startPos toward the target, limited to their
        /// distance, hits nothing outside the Drone and DroneWeakspot layers; a single hit counts
        /// as blocked.
        /// </summary>
        private bool RaycastToTarget(Vector3 startPos, Vector3 aTargetPos)
        {
            Vector3 originPos = startPos;
            var halfExtents = new Vector3(3.2f, 1f, 3.2f);
            Vector3 dir = aTargetPos - startPos;
            float dist = Vector3.Distance(aTargetPos, startPos);
            int layerMash = ~LayerMask.GetMask("Drone", "DroneWeakspot");

            var hit = Physics.RaycastAll(originPos, dir.normalized, dist, layerMash);

            if (hit.Length > 0)
            {
                return false;

            }

            return true;
        }

        /// <summary>
        /// Clones the first child, which must carry a DroneWaypoint, two units above each
        /// HiddenIdentifier. The clone is parented here, named after the identifier's ID and
        /// appended to the list, so it takes part in auto-connection.
        /// </summary>
        private void AddSecretsWayPoints()
        {
            var dronePatrolPoints = FindObjectsOfType<tactical.objects.secrets.HiddenIdentifier>();
            foreach (var item in dronePatrolPoints)
            {
                Vector3 pos = new Vector3(item.transform.position.x, item.transform.position.y + 2, item.transform.position.z);
                GameObject tempWaypoint = Instantiate(transform.GetChild(0).gameObject, pos, Quaternion.identity, this.transform);
                tempWaypoint.name = "SecretWaypoint "+item.ID;
                myWaypointList.Add(tempWaypoint.GetComponent<DroneWaypoint>());
            }
        }

        /// <summary>
        /// Draws each directed edge as a green line when debugInfo is set; edges in both directions
        /// overlap as a single line.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!debugInfo)
            {
                return;
            }

            Gizmos.color = Color.green;
            for (int i = 0; i < myWaypointList.Count; i++)
            {
                for (int j = 0; j < myWaypointList[i].Neighbors.Count; j++)
                {
                    Gizmos.DrawLine(myWaypointList[i].transform.position, myWaypointList[i].Neighbors[j].transform.position);
                }
            }

        }

    }
}
