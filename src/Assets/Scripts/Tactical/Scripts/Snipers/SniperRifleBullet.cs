/*
 * Moves a fired bullet each frame and applies hits along its path. It follows the waypoints given
 * by SetTrajectory or flies straight along its forward vector at the active rifle's velocity.
 * After each step it raycasts over the distance just covered, sorts the hits by distance from the
 * step's start, and passes each accepted hit to the active rifle's HandleHitDamage. The bullet
 * goes back to its pool, or is destroyed, when its hit count runs out, it hits a bullet blocker,
 * it passes the last waypoint or it travels beyond MaxTravelDistance. Reset prepares a pooled
 * bullet for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using tactical.gamemode;
using tactical.misc;
using tactical.gamemode.sniper;
using tactical.characters;

namespace tactical.objects.weapons
{
	// This script attaches to the bullet to give it directions for flying and collision check
	public class SniperRifleBullet : MonoBehaviour
	{
        /// <summary>
        /// World-space waypoints; null means straight flight.
        /// </summary>
        private List<Vector3> trajectoryTransformArray;
		private int currentTransformIndex;
        /// <summary>
        /// Characters this bullet has already hit, kept across frames, so several body-part
        /// colliders of one character count as a single hit.
        /// </summary>
        private List<InteractiveObject> hitBlockedObjectsList;
        [SerializeField]
        private bool dbgRenderTrajectory;
        /// <summary>
        /// Hits left before the bullet is spent; a maximum above 1 lets it pass through several
        /// targets.
        /// </summary>
        private int currentHitCountLeft;
        public float MaxTravelDistance = 1000.0f;

        float bulletVelocity;

		public Vector3 BulletStartPosition {
			get;
			set;
		}

        public Vector3 BulletStartForward
        {
            get;
            set;
        }

        /// <summary>
        /// Start runs once per instance, so a pooled bullet keeps the velocity read on its first
        /// activation and relies on Reset for later shots.
        /// </summary>
        void Start()
        {
            Reset();
            hitBlockedObjectsList = new System.Collections.Generic.List<InteractiveObject>();
            currentHitCountLeft = ActiveSniperRifle.GetMaxBulletHitCount();
            bulletVelocity = ActiveSniperRifle.Instance.RifleProperties.General.Velocity;
        }

        /// <summary>
        /// BulletStartPosition and BulletStartForward must be set before calling; the list null
        /// check is needed because Start calls Reset before it creates the list.
        /// </summary>
        public void Reset()
		{
			currentTransformIndex = 0;
			transform.position = BulletStartPosition;
            transform.forward = BulletStartForward;
            if (hitBlockedObjectsList != null)
                hitBlockedObjectsList.Clear();
            currentHitCountLeft = ActiveSniperRifle.GetMaxBulletHitCount();
        }
		
        // Pass in the bullet pool so that it can be released back to the pool
		public void Init(GameObjectPool bulletPool)
		{
			// When Init is never called myPool stays null, and the bullet destroys itself instead
			// of returning to a pool.
			myPool = bulletPool;
		}

        /// <summary>
        /// Needs at least two points. The list is stored by reference, so moving the last point
        /// also changes the caller's list: points (0,0,0) and (0,0,1) make the end (0,0,10000).
        /// </summary>
        public void SetTrajectory(List<Vector3> transforms)
        {
            trajectoryTransformArray = transforms;
            // Extend the last transform further away to simulate out of gun sight bullet
            Vector3 extend_dir = transforms[transforms.Count - 1] - transforms[transforms.Count - 2];
            transforms[transforms.Count - 1] = transforms[transforms.Count - 2] + extend_dir * 10000.0f;
           
        }

		private void DrawTrajectory()
		{
            Debug.DrawLine(BulletStartPosition, trajectoryTransformArray[0], Color.red);
            for (int i = 1; i < trajectoryTransformArray.Count; i++)
            {
                Debug.DrawLine(trajectoryTransformArray[i - 1], trajectoryTransformArray[i], Color.red);
            }
		}
		
		void Update()
		{

            if(dbgRenderTrajectory)
                DrawTrajectory();

            //-------- Actual movement --------------
            Vector3 positionBeforeTranslation = transform.position;

            bool endReached = false;
			if(trajectoryTransformArray != null)
			{
				// When this frame's step would reach or pass the waypoint, the bullet stops 0.05
				// short and advances the index after the hit check: at 75 units/s and dt 0.02 the
				// step is 1.5, so a waypoint 1.2 away gives a move of 1.15.
				Vector3 targetVector = trajectoryTransformArray[currentTransformIndex] - transform.position;
				float distToMove = targetVector.magnitude;
                float thisDiff = bulletVelocity * Time.deltaTime;

				if(thisDiff >= distToMove)
				{
                    thisDiff = distToMove - 0.05f; // prevent ray missing the target
					endReached = true;
				}

				targetVector.Normalize();
                transform.position += targetVector * thisDiff;
                transform.forward = targetVector;
			}
			else
			{
				// Straight flight when no trajectory has been set.
				transform.position += transform.forward * bulletVelocity * Time.deltaTime;
			}

			//------------ raycast and see if it hit anything -------
			Vector3 positionAfterTranslation = transform.position;
			Vector3 direction = positionAfterTranslation - positionBeforeTranslation;
			float distance = direction.magnitude;
			direction.Normalize();
			
			Ray ray = new Ray(positionBeforeTranslation,direction);
			// The ray starts 0.05 behind the step's start and runs 0.05 past its end, so
			// consecutive frames overlap and hits at the edges are not missed.
			ray.origin = ray.origin - ray.direction*0.05f; // prevent ray missing the target
			distance += 0.1f;// make the bullet hit better even with high speed
			RaycastHit[] allHits = Physics.RaycastAll(ray,distance,(int)GameHelpers.BulletCollisionLayerMask);
            //Sort by closest point to sniper
            List<RaycastHit> allHitsList = new System.Collections.Generic.List<RaycastHit>();
            foreach(RaycastHit hitEntry in allHits) {
                allHitsList.Add(hitEntry);
            }
            // RaycastAll returns hits in no set order; nearer hits are handled first so that a
            // blocker or the last hit stops the bullet at the right collider.
            allHitsList.Sort((A,B)=> { return (A.point-positionBeforeTranslation).sqrMagnitude.CompareTo((B.point-positionBeforeTranslation).sqrMagnitude); } );

			PhysicsHelpers.AimHitProperties aimHitProperties = new PhysicsHelpers.AimHitProperties();
			
			// Put hit data in aimHitProperties struct
            foreach (RaycastHit hit in allHitsList)
			{
                //----- bullet blocking code
                BulletBlocker bB = hit.collider.gameObject.GetComponentInParent<BulletBlocker>();
                // A BulletBlocker on the collider or any parent skips the body-part checks, and
                // the bullet is released after that hit is applied.
                if (bB == null)
                {
                    //----- damage code
                    BodyPart hitPart = hit.collider.gameObject.GetComponent<BodyPart>();
                    // A body part of a living civilian, sniper or soldier counts once per
                    // character, and a body part with no living owner is skipped; colliders
                    // without a BodyPart always count.
                    if(hitPart) //check if gameobject contains body part scp
                    {
                        if(hitPart.CivilianController && hitPart.CivilianController.IsAlive)
                        {
                            bool cont = hitBlockedObjectsList.Contains(hitPart.CivilianController);
                            if(cont)
                            { continue; }
                            hitBlockedObjectsList.Add(hitPart.CivilianController);
                        }
                        else if (hitPart.SniperController && hitPart.SniperController.IsAlive)
                        {
                            bool cont = hitBlockedObjectsList.Contains(hitPart.SniperController);
                            if (cont)
                            { continue; }
                            hitBlockedObjectsList.Add(hitPart.SniperController);
                        }
                        else if (hitPart.SoldierController && hitPart.SoldierController.IsAlive)
                        {
                            bool cont = hitBlockedObjectsList.Contains(hitPart.SoldierController);
                            if (cont)
                            { continue; } //if same character, continue loop, not go further.
                            hitBlockedObjectsList.Add(hitPart.SoldierController);
                        }
                        else { continue;}
                    }
                }

                // AimRay uses the bullet's forward vector, which on a trajectory was set to this
                // frame's segment direction.
                aimHitProperties.AimObject = hit.collider.gameObject;
				aimHitProperties.AimNormal = hit.normal;
				aimHitProperties.AimPoint = hit.point;
				aimHitProperties.AimRay.origin = positionBeforeTranslation;
				aimHitProperties.AimRay.direction = transform.forward;



                ActiveSniperRifle.Instance.HandleHitDamage (aimHitProperties);

                // Each accepted hit costs one; at zero, or on a blocker, the bullet is released
                // and the remaining hits this frame are ignored.
                currentHitCountLeft--;
                if (currentHitCountLeft <= 0 || bB != null)
                {
                    if (myPool)
                        myPool.ReturnPooledObj(gameObject);
                    else
                        Destroy(gameObject);
                    break;
                }
			}

			
			//-------------- update end reached to next target --------------
			if(endReached)
			{
				// Moving past the last waypoint releases the bullet.
				currentTransformIndex ++;
				if(currentTransformIndex >= trajectoryTransformArray.Count)
				{
					if(myPool)
						myPool.ReturnPooledObj(gameObject);
					else
						Destroy (gameObject);
				}
			}

            // Distance based destroy
            Vector3 bulletTravel = (transform.position - BulletStartPosition);
            // Measured in a straight line from BulletStartPosition, not along the path.
            float dist = bulletTravel.magnitude;
            if ( dist >= MaxTravelDistance )
            {

                if(myPool)
                    myPool.ReturnPooledObj(gameObject);
                else
					Destroy(gameObject);
            }
        }
		
		GameObjectPool myPool;
    }
}
