using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.characters {
    /// <summary>
    /// Registers with GameHelpers while enabled and counts occupants against numCoverSpots.
    /// </summary>
    public class CoverObject : MonoBehaviour {
        public enum TypeOfCover {
            COVER_UNKNOWN,
            COVER_FROM_PLAYER,
            COVER_FROM_FRIENDLY,
            COVER_FROM_ENEMY
        };

        [SerializeField]
        //determines if and how an AI might treat it
        private TypeOfCover coverType;

        //Set of transforms for attack reference
        [SerializeField]
        private Transform[] attackTransformList;

        //Does the AI crouch in this cover
        [SerializeField]
        private bool crouchInCover = false;

        //Does AI go prone in this cover
        [SerializeField]
        private bool proneInCover = false;

        //How many spots are currently occupied
        private int coverSpotsOccupied = 0;

        //The collider representing the bounds of this cover
        private BoxCollider boundsCollider;

        //The number of cover spots at this cover
        [SerializeField]
        private int numCoverSpots = 1;

        public bool CrouchInCover {
            get {
                return crouchInCover;
            }
        }
        public bool ProneInCover {
            get {
                return proneInCover;
            }
        }

        public bool IsFull {
            get {
                // With the default of one spot, a single successful EnterCover makes the cover
                // full.
                return coverSpotsOccupied >= numCoverSpots;
            }
        }
        public TypeOfCover CoverType {
            get {
                return coverType;
            }
        }
        public bool IsCoverFromPlayer {
            get {
                return coverType == TypeOfCover.COVER_FROM_PLAYER;
            }
        }
        public bool IsCoverFromFriendly {
            get {
                return coverType == TypeOfCover.COVER_FROM_FRIENDLY;
            }
        }
        public bool IsCoverFromEnemy {
            get {
                return coverType == TypeOfCover.COVER_FROM_ENEMY;
            }
        }

        private void Awake() {
            //Make sure there are no coverspots filled yet
            coverSpotsOccupied = 0;

            //Grab the bounds colliders
            boundsCollider = GetComponent<BoxCollider>();

            // GetRandomAttackPosition needs at least one attack transform.
            if (attackTransformList == null || attackTransformList.Length == 0) { //No list has been found what to do!?
                Debug.LogWarning("No attack-transforms found for cover: " + name);
                return;
            }

            //Make sure attackTransform is on the ground!
            RaycastHit hitInfo;
            Transform attackTransform = null;
            for (int i = 0; i < attackTransformList.Length; i++) {
                attackTransform = attackTransformList[i];
                // Drops each transform onto the first surface within 10 units below it. A
                // transform with nothing in that range keeps its position.
                if (Physics.Raycast(attackTransform.position, Vector3.down, out hitInfo, 10.0f)) {
                    attackTransform.position = hitInfo.point;
                }
            }
        }

        void OnEnable() {
            GameHelpers.AddCoverObject(this);
        }

        void OnDisable() {
            GameHelpers.RemoveCoverObject(this);
        }

        public bool EnterCover() {
            // When full, the count is left unchanged and false is returned. Each true result
            // should be matched by exactly one LeaveCover.
            if (coverSpotsOccupied < numCoverSpots) {
                coverSpotsOccupied++;
                return true;
            }
            return false;
        }

        public void LeaveCover() {
            // There is no lower bound here, so call this only after a successful EnterCover.
            coverSpotsOccupied--;
        }

        public bool ContainsPoint(Vector3 point) {
            //Normalize the point to the local bounds
            Vector3 local = boundsCollider.transform.InverseTransformPoint(point) - boundsCollider.center;

            //Obtain the bounds in local space
            float halfBoundsX = boundsCollider.size.x * 0.5f;
            float halfBoundsY = boundsCollider.size.y * 0.5f;
            float halfBoundsZ = boundsCollider.size.z * 0.5f;

            // Comparisons are strict, so a point lying exactly on a face counts as outside.
            if (local.x < halfBoundsX && local.x > -halfBoundsX &&
                local.y < halfBoundsY && local.y > -halfBoundsY &&
                local.z < halfBoundsZ && local.z > -halfBoundsZ
                ) {
                return true;
            } else {
                return false;
            }
        }

        public Vector3 GetRandomAttackPosition() {
            // The int overload excludes the upper bound, so every index from 0 to Length - 1 can
            // be picked.
            return attackTransformList[Random.Range(0, attackTransformList.Length)].position;
        }

        public bool IsOfType(TypeOfCover type) {
            return type == coverType;
        }

    }
}
