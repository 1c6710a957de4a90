/*
 * Collects the scene's soldiers and the player's squad at start, picks an enemy target under the
 * mouse, and provides a point-in-rectangle test on the XZ plane. Start fills one list with every
 * Soldier2Controller and an array with the controller found under each configured friendly object.
 * SelectTarget raycasts from the main camera through the mouse position up to 1000 units. It keeps
 * the last live enemy soldier found within 1 unit of the hit point in targetSoldier.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityStandardAssets.CrossPlatformInput;
using tactical.characters.soldier2;
using tactical.misc;

namespace tactical.gamemode
{
    public class TacticalGameMode : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] friendlySoldiers;
        private Soldier2Controller[] playerSoldiers;
        private int currentSoldierIndex;
        private List<Soldier2Controller> soldiers;
        /// <summary>
        /// Last enemy chosen by SelectTarget; it stays set when a later raycast finds no enemy.
        /// </summary>
        private Soldier2Controller targetSoldier;
        /// <summary>
        /// World point last hit by SelectTarget's raycast.
        /// </summary>
        private Vector3 targetPosition;
        
        private void Start()
        {
            soldiers = new List<Soldier2Controller>();
            Soldier2Controller[] soldiersContainer = FindObjectsOfType<Soldier2Controller>();
            for( int i = 0; i < soldiersContainer.Length; ++i )
            {
                soldiers.Add( soldiersContainer[i] );
            }

            playerSoldiers = new Soldier2Controller[friendlySoldiers.Length];
            for( int i = 0; i < playerSoldiers.Length; ++i )
            {
                playerSoldiers[i] = friendlySoldiers[i].GetComponentInChildren<Soldier2Controller>();
            }
            // Starts at the squad size, one past the last valid index.
            currentSoldierIndex = playerSoldiers.Length;
        }

        private Vector3 SelectTarget()
        {
            Transform cameraTransform = Camera.main.transform;
            Vector3 cameraForward = Vector3.zero;

            Ray ray = Camera.main.ScreenPointToRay( CrossPlatformInputManager.mousePosition );

            RaycastHit hitInfo;

            if( Physics.Raycast( ray, out hitInfo, 1000.0f ) )
            {
                targetPosition = hitInfo.point;
                // Only colliders on layer 9 within a 1-unit radius are checked; the bit shift
                // builds that layer mask.
                Collider[] overlapCheckColliders = Physics.OverlapSphere( targetPosition, 1.0f, ( 1 << 9 ) );
                for( int i = 0; i < overlapCheckColliders.Length; ++i )
                {
                    // The team is read from the collider's parent, while the controller must be on
                    // the collider's own object. When several colliders match, the last one in the
                    // overlap array wins.
                    TeamIdentifier teamIdentifier = overlapCheckColliders[i].gameObject.transform.parent.gameObject.GetComponent<TeamIdentifier>();
                    if( teamIdentifier != null && teamIdentifier.IsEnemy && overlapCheckColliders[i].gameObject.transform.GetComponent<Soldier2Controller>() != null &&  overlapCheckColliders[i].gameObject.transform.GetComponent<Soldier2Controller>().HealthComponent.IsAlive )
                    {
                        targetSoldier = overlapCheckColliders[i].gameObject.GetComponent<Soldier2Controller>();
                    }
                }
            }
            return cameraForward;
        }

        // The rectangle is formed like this:
        // box = 4 corners of a rectangle on the XZ plane (y is ignored)
        // (box[0].x,0,box[0].z) ---------------(box[1].x,0,box[1].z)
        //  ---                                       ---
        //   ---                                       ---
        //    ---                                       ---
        //     ---                                       ---  <-- distance1 -->
        //      (box[3].x,0,box[3].z) ---------------(box[2].x,0,box[2].z)
        //                              ^
        //                              --- distance0 ---
        public static bool OrientedRectangleContains( Vector3[] box, Vector3 point )
        {
            // edge vectors starting at box[0]
            Vector2 distance0 = new Vector2( box[1].x - box[0].x, box[1].z - box[0].z );
            // Only box[0], box[1] and box[3] are read, and the test assumes the two edges meeting
            // at box[0] are perpendicular.
            Vector2 distance1 = new Vector2( box[3].x - box[0].x, box[3].z - box[0].z );
            // distances squared
            float dist1_2 = ( distance0.x * distance0.x ) + ( distance0.y * distance0.y );
            float dist2_2 = ( distance1.x * distance1.x ) + ( distance1.y * distance1.y );
            // point to test:
            float x = point.x, y = point.z;
            // vector from box[0] to the point
            Vector2 dist_0 = new Vector2( x - box[0].x, y - box[0].z );
            // project the point onto both edges (dot products);
            // the point is inside when both lie between 0 and the squared edge length
            float do_proj_x = dist_0[0] * distance0[0] + dist_0[1] * distance0[1];
            float do_proj_z = dist_0[0] * distance1[0] + dist_0[1] * distance1[1];
            // check the conditions:
            if( 0 <= do_proj_x && do_proj_x <= dist1_2 )
            {
                // Bounds are inclusive, so points on an edge count as inside. Example: corners
                // (0,0), (4,0), (4,2), (0,2) in XZ. Edge 0 is (4,0) with squared length 16 and
                // edge 1 is (0,2) with squared length 4. Point (1,1) projects to 4 and 2, so it is
                // inside, while point (5,1) projects to 20 > 16 and is outside.
                if( 0 <= do_proj_z && do_proj_z <= dist2_2 )
                {
                    // Draws a 10-unit vertical line at each point found inside, visible in the
                    // editor's Scene view.
                    Debug.DrawLine( point, point + Vector3.up * 10 );
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
