/*
 * Raycast helpers for aiming and for throw velocities. The parameterless FindAimTarget casts from
 * the main camera through the bullet layers and sorts hits nearest first. It skips dead or
 * repeated characters and stops at a BulletBlocker or when the active rifle's hit budget runs out,
 * reusing one shared AimProperties. The other aim overloads build a fresh AimProperties, may
 * jitter the ray, and stop at the first collider not tagged BulletPassable. Every overload clears
 * and refills the same static sortedHitList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using tactical.characters;
using tactical.gamemode.sniper;
using System;


namespace tactical.misc
{
	public class PhysicsHelpers
	{
		/// <summary>
		/// Tag checked by every aim overload except the parameterless one: a tagged collider is
		/// recorded, but the ray continues past it.
		/// </summary>
		public static string BulletPassableString = "BulletPassable";


		/// <summary>
		/// One recorded ray hit. AimDistance is measured from the ray origin, and
		/// IsBulletCameraTarget is only set by the parameterless FindAimTarget, for a living
		/// character seen for the first time.
		/// </summary>
		public struct AimHitProperties
		{
			public GameObject	AimObject;
			public Vector3		AimPoint;
			public Vector3		AimNormal;
			public float		AimDistance;
			public Ray			AimRay;
			public bool			IsBulletCameraTarget;
		}

		/// <summary>
		/// Result of an aim trace, with hits ordered nearest first. NumberOfCharactersHit counts
		/// distinct living snipers and soldiers but not civilians, and only the parameterless
		/// FindAimTarget sets it and CharacterIndex.
		/// </summary>
		public struct AimProperties
		{
			public Ray				AimRay;
			public List<AimHitProperties>	AimHitPointList;
			public int				CharacterIndex;
			public bool				BlockerFound;
			public int				NumberOfCharactersHit;

			/// <summary>
			/// Needs AimHitPointList to be non-null, so a default-constructed struct throws here.
			/// CharacterIndex is left alone because FindAimTarget sets it itself.
			/// </summary>
			public void Reset ()
			{	
				AimRay.direction = Vector3.forward;
				AimRay.origin = Vector3.zero;
				AimHitPointList.Clear ();
				BlockerFound = false;
				NumberOfCharactersHit = 0;
			}

			/// <summary>
			/// Returns the last body-part hit, as long as no non-body hit comes before it; any body
			/// part after a non-body hit resets the result to -1. Examples: [body, body] gives 1,
			/// [body, wall] gives 0, [wall, body] gives -1, and an empty list gives -1.
			/// </summary>
			public int GetBulletCameraTargetIndex ()
			{
				int bulletCameraIndex = -1;
				bool foundCharacter = false;

				if (!ObjectHit) {
					return -1;
				}

				for (int hitIndex = 0; hitIndex < AimHitPointList.Count; ++hitIndex) {
					AimHitProperties hit = AimHitPointList [hitIndex];
					tactical.characters.BodyPart body = hit.AimObject.GetComponent <tactical.characters.BodyPart> ();
			
					if (body != null) {
						if (foundCharacter) {
							bulletCameraIndex = -1;
						}
						else {						
							bulletCameraIndex = hitIndex;
						}
					}
					else {
						foundCharacter = true;
					}
				}

				return bulletCameraIndex;
			}

			/// <summary>
			/// Returns the nearest hit whose object has a BodyPart, falling back to the nearest hit
			/// of any kind; an empty list throws.
			/// </summary>
			public AimHitProperties GetClosestCharacter ()
			{
				for (int hitIndex = 0; hitIndex < AimHitPointList.Count; ++hitIndex) {
					AimHitProperties hitProperty = AimHitPointList [hitIndex];
					BodyPart bodyPart = hitProperty.AimObject.GetComponent <BodyPart> ();

					if (bodyPart) {
						return hitProperty;
					}
				}

				return AimHitPointList [0];
			}

			/// <summary>
			/// Same fallback as GetClosestCharacter, but scans from the far end, so it returns the
			/// farthest body-part hit.
			/// </summary>
			public AimHitProperties GetLastCharacter ()
			{
				for (int hitIndex = AimHitPointList.Count-1; hitIndex >= 0; --hitIndex) {
					AimHitProperties hitProperty = AimHitPointList [hitIndex];
					BodyPart bodyPart = hitProperty.AimObject.GetComponent <BodyPart> ();

					if (bodyPart) {
						return hitProperty;
					}
				}

				return AimHitPointList [0];
			}

			public bool ObjectHit
			{
				get {
					return AimHitPointList.Count > 0;
				}
			}

			/// <summary>
			/// This is the last recorded hit, which is the stopping collider only when BlockerFound
			/// is true; check ObjectHit first, since an empty list throws.
			/// </summary>
			public AimHitProperties BlockingHitProperties
			{
				get
				{
					return AimHitPointList [AimHitPointList.Count-1];
				}
			}
		}

		/// <summary>
		/// Shared buffers that avoid per-call allocation. staticAimProperties and
		/// staticHitPassableObjectsList are used only by the parameterless FindAimTarget.
		/// </summary>
		static List<RaycastHit>	sortedHitList = new List<RaycastHit> ();
		static AimProperties	staticAimProperties = new AimProperties ();
		static Ray 				staticRay = new Ray ();
		static ArrayList		staticHitPassableObjectsList = new ArrayList ();


		/// <summary>
		/// Gives the shared struct its list once, so that Reset can Clear it instead of allocating.
		/// </summary>
		static PhysicsHelpers ()
		{
			staticAimProperties.AimHitPointList = new List<AimHitProperties> ();
		}

		#region Throw Calculations

		/// <summary>
		/// Returns an initial velocity that reaches destinationPosition after throwTime seconds
		/// under the magnitude of Physics.gravity, which is assumed to act along -Y. Example: from
		/// (0,0,0) to (10,0,0) with t=2 and g=9.81 gives horizontal 10/2=5 and vertical
		/// 0/2+0.5*9.81*2=9.81, so the result is (5, 9.81, 0). A throwTime of zero divides by zero.
		/// </summary>
		public static Vector3 CalculateThrowForce (Vector3 startPosition, Vector3 destinationPosition, float throwTime)
		{
			Vector3	toTarget = destinationPosition - startPosition;
			Vector3	toTargetXZ = toTarget;
			toTargetXZ.y = 0;

			float	toTargetY = toTarget.y;
			float	toTargetMagnitudeXZ = toTargetXZ.magnitude;
			float	time = throwTime;
			
			// So we need a time (both for xz and y).
			// And we have the measured distances
			
			// Init equations
			// Vy0*t = Yend - Ystart - 0.5*g*t^2
			// Vx0*t = Xend - Xstart
			
			// Sub for equations
			// Vy0 = Yend - Ystart - 0.5*g*t^2 / t
			// Vx0 = Xend - Xstart / t
			
			// Solve Vx0
			float	speedVerticalXZ = toTargetMagnitudeXZ / time;
			
			// Solve Vy0
			float	speedVertical = (toTargetY / time) + (0.5f * Physics.gravity.magnitude  *  time);
			
			// set velocity to speedHorizontalFlattened direction
			Vector3	throwDirection = toTargetXZ.normalized;
			// toTargetXZ has y=0, so the normalized direction is horizontal and y can be
			// overwritten with the vertical speed; a target straight above or below gives a zero
			// horizontal part.
			throwDirection *= speedVerticalXZ;
			throwDirection.y = speedVertical;

			return throwDirection;
		}
		
		#endregion


		#region Aim Functions
		
		public static AimProperties FindAimTarget ()
		{
			// Clears the list that the previously returned result also references.
			staticAimProperties.Reset ();
			
			Transform cameraTransform = Camera.main.transform;
			
			staticRay.origin = cameraTransform.position;
			staticRay.direction = cameraTransform.forward;
			
			staticAimProperties.AimRay = staticRay;
			
			// RaycastAll returns hits in no particular order, hence the sort below.
			RaycastHit[] hits = Physics.RaycastAll (staticRay, 10000.0f, GameHelpers.BulletCollisionLayerMask);
			sortedHitList.Clear ();

			// Collect all objects we hit
			for (int hitIndex = 0; hitIndex < hits.Length; hitIndex++) {
				RaycastHit cRayCastHit = hits [hitIndex];
				sortedHitList.Add (cRayCastHit);
			}

			// sort list
			sortedHitList.Sort (delegate (RaycastHit A, RaycastHit B) {
				// Compares squared distances: the order is the same as with real distances,
				// without a square root.
				return (A.point - staticRay.origin).sqrMagnitude.CompareTo ((B.point - staticRay.origin).sqrMagnitude);
			});

			// only trace for as long as we can go through
			int	maxBulletHitCount = tactical.objects.weapons.ActiveSniperRifle.GetMaxBulletHitCount ();

			// Lets the duplicate check below count each character controller only once per call.
			staticHitPassableObjectsList.Clear ();
			staticAimProperties.CharacterIndex = 0;

			for (int hitIndex = 0; hitIndex < sortedHitList.Count; hitIndex++) {
				RaycastHit hit = sortedHitList[hitIndex];

				// Check to see if we have hit a character.
				bool foundCharacter = false;
				// The blocker may sit on the collider or on any ancestor, while the BodyPart
				// lookup below only checks the collider's own object.
				BulletBlocker	bulletBlocker = hit.collider.gameObject.GetComponentInParent <BulletBlocker> ();

				// Did we hit a bullet blocker?
				if (bulletBlocker == null) {
					BodyPart bodyPart = hit.collider.gameObject.GetComponent <BodyPart> ();

					// Did we hit a body part?
					if (bodyPart != null) {
						if (foundCharacter == false) {
							foundCharacter = true;
						}

						// Civilians are tested before snipers and soldiers and are not counted in
						// NumberOfCharactersHit. A second collider of a controller already seen is
						// skipped entirely: it is not recorded and uses none of the hit budget.
						if (bodyPart.CivilianController != null && bodyPart.CivilianController.IsAlive == true) {
							// Did we hit the same civilian twice?
							if (staticHitPassableObjectsList.Contains (bodyPart.CivilianController)) {
								continue;
							}
					
							staticHitPassableObjectsList.Add (bodyPart.CivilianController);
						}
						else if (bodyPart.SniperController != null && bodyPart.SniperController.IsAlive == true) {
							// Did we hit the same sniper character twice?
							if (staticHitPassableObjectsList.Contains (bodyPart.SniperController)) {
								continue;
							}

							++staticAimProperties.NumberOfCharactersHit;
							staticHitPassableObjectsList.Add (bodyPart.SniperController);
						}
						else if (bodyPart.SoldierController != null && bodyPart.SoldierController.IsAlive == true) {
							// Did we hit the same soldier character twice?
							if (staticHitPassableObjectsList.Contains (bodyPart.SoldierController)) {
								continue;
							}

							++staticAimProperties.NumberOfCharactersHit;
							staticHitPassableObjectsList.Add (bodyPart.SoldierController);
						}
						else {
							// A body part whose controller is missing or dead is skipped without
							// being recorded or using up the budget.
							foundCharacter = false;
							continue;
						}
					}
				}

				AimHitProperties hitProperties;
				hitProperties.AimObject = hit.collider.gameObject;
				hitProperties.AimPoint = hit.point;
				hitProperties.AimNormal = hit.normal;
				hitProperties.AimRay = staticRay;
				hitProperties.AimDistance = Vector3.Distance (staticRay.origin, hit.point);
				hitProperties.IsBulletCameraTarget = foundCharacter;

				staticAimProperties.AimHitPointList.Add (hitProperties);

				// Make sure the character index is within the added character.
				if (foundCharacter) {
					// Ends at the last character recorded; it stays 0 if none is found.
					staticAimProperties.CharacterIndex = staticAimProperties.AimHitPointList.Count-1;
				}

				// Each recorded hit uses one unit of the budget, characters and walls alike. With
				// a budget of 2, [civilian, wall] stops after the wall.
				--maxBulletHitCount;

				// Checked before the budget, so a blocker ends the trace even with budget left.
				// BlockerFound also becomes true when the budget runs out on an ordinary hit.
				if (bulletBlocker != null) {
					staticAimProperties.BlockerFound = true;

					break;
				}
				if (maxBulletHitCount <= 0) {
					staticAimProperties.BlockerFound = true;

					break;
				}
			}

			// The returned copy shares AimHitPointList with the static struct, so the next call
			// clears the caller's hit list too; copy the hits before calling again.
			return staticAimProperties;
		}
		
		
		/// <summary>
		/// Jitters the ray with Random.Range(int,int), whose upper bound is exclusive: yaw is a
		/// whole number of degrees in -5..4 about world Y, and pitch is a whole number in -10..9
		/// about startTransform.right. All layers are hit-tested.
		/// </summary>
		public static AimProperties FindAimTarget (Transform startTransform, List<Collider> ignoredColliders)
		{
			AimProperties	targetProperties = new AimProperties ();
			targetProperties.AimHitPointList = new List<AimHitProperties> ();
			Ray				ray = new Ray ();
			Quaternion		quaternionYaw = Quaternion.Euler (0.0f, (float)UnityEngine.Random.Range (-5, 5), 0.0f);
			Quaternion		quaternionPitch = Quaternion.AngleAxis (UnityEngine.Random.Range (-10, 10), startTransform.right);
			
			ray.origin = startTransform.position;
			ray.direction = quaternionYaw * quaternionPitch * startTransform.forward;
			
			targetProperties.AimRay = ray;
			RaycastHit[] hits = Physics.RaycastAll (ray, 10000.0f);
			
			sortedHitList.Clear ();
			foreach (RaycastHit hit in hits) {
				sortedHitList.Add (hit);
			}
			
			sortedHitList.Sort (delegate (RaycastHit A, RaycastHit B) {
				return (A.point - ray.origin).sqrMagnitude.CompareTo ((B.point - ray.origin).sqrMagnitude);
			});
			
			bool foundHit = false;
			
			foreach (RaycastHit hit in sortedHitList) {
				bool ignoreHit = false;

				// Compares colliders by reference; with no break, the loop still scans the rest of
				// the list after a match, which gives the same result.
				for (int c = 0; c < ignoredColliders.Count; ++c) {
					if (hit.collider == ignoredColliders [c]) {
						ignoreHit = true;
					}
				}
				
				if (ignoreHit) {
					continue;
				}

				AimHitProperties hitProperties = new AimHitProperties ();
				hitProperties.AimObject = hit.collider.gameObject;
				hitProperties.AimPoint = hit.point;
				hitProperties.AimNormal = hit.normal;
				hitProperties.AimRay = ray;
				hitProperties.AimDistance = Vector3.Distance (ray.origin, hit.point);
				
				targetProperties.AimHitPointList.Add (hitProperties);
				
				// Passable hits before the stopping collider stay in the list, so the last entry
				// is the blocker whenever BlockerFound is true.
				if (!hit.collider.CompareTag (BulletPassableString)) {
					foundHit = true;
					targetProperties.BlockerFound = true;
					
					break;
				}
			}
			
			if (foundHit == false) {
				targetProperties.BlockerFound = false;
			}
			
			return targetProperties;
		}


		/// <summary>
		/// Same trace as the overload above, but on the given ray unchanged, with no jitter.
		/// </summary>
		public static AimProperties FindAimTarget (Ray ray, List<Collider> ignoredColliders)
		{
			AimProperties	targetProperties = new AimProperties ();
			targetProperties.AimHitPointList = new List<AimHitProperties> ();

			targetProperties.AimRay = ray;
			RaycastHit[] hits = Physics.RaycastAll (ray, 10000.0f);
			
			sortedHitList.Clear ();
			foreach (RaycastHit hit in hits) {
				sortedHitList.Add (hit);
			}
			
			sortedHitList.Sort (delegate (RaycastHit A, RaycastHit B) {
				return (A.point - ray.origin).sqrMagnitude.CompareTo ((B.point - ray.origin).sqrMagnitude);
			});
			
			bool foundHit = false;
			
			foreach (RaycastHit hit in sortedHitList) {
				bool ignoreHit = false;
				
				for (int c = 0; c < ignoredColliders.Count; ++c) {
					if (hit.collider == ignoredColliders [c]) {
						ignoreHit = true;
					}
				}
				
				if (ignoreHit) {
					continue;
				}
				
				AimHitProperties hitProperties = new AimHitProperties ();
				hitProperties.AimObject = hit.collider.gameObject;
				hitProperties.AimPoint = hit.point;
				hitProperties.AimNormal = hit.normal;
				hitProperties.AimRay = ray;
				hitProperties.AimDistance = Vector3.Distance (ray.origin, hit.point);
				
				targetProperties.AimHitPointList.Add (hitProperties);
				
				if (!hit.collider.CompareTag (BulletPassableString)) {
					foundHit = true;
					targetProperties.BlockerFound = true;
					
					break;
				}
			}
			
			if (foundHit == false) {
				targetProperties.BlockerFound = false;
			}
			
			return targetProperties;
		}
		
		
		/// <summary>
		/// Spread is in degrees and uses Random.Range(float,float), so both ends are possible. The
		/// jittered ray is returned through the out parameter, and no colliders are ignored.
		/// Sorting by camera position matches the ray origin.
		/// </summary>
		public static AimProperties FindRandomAimTarget (float spread, out Ray ray)
		{
			AimProperties	targetProperties = new AimProperties ();
			targetProperties.AimHitPointList = new List<AimHitProperties> (32);
			Transform		cameraTransform = Camera.main.transform;
			Quaternion		quaternionYaw = Quaternion.Euler (0.0f, UnityEngine.Random.Range (-spread, spread), 0.0f);
			Quaternion		quaternionPitch = Quaternion.AngleAxis (UnityEngine.Random.Range (-spread, spread), cameraTransform.right);
			
			ray = new Ray ();
			ray.origin = cameraTransform.position;
			ray.direction = quaternionYaw * quaternionPitch * cameraTransform.forward;
			
			targetProperties.AimRay = ray;
			RaycastHit[] hits = Physics.RaycastAll (ray, 10000.0f);
			
			sortedHitList.Clear ();
			foreach (RaycastHit hit in hits) {
				sortedHitList.Add (hit);
			}
			
			sortedHitList.Sort (delegate (RaycastHit A, RaycastHit B) {
				return (A.point - cameraTransform.position).sqrMagnitude.CompareTo ((B.point - cameraTransform.position).sqrMagnitude);
			});
			
			bool foundHit = false;
			
			foreach (RaycastHit hit in sortedHitList) {
				AimHitProperties	hitProperties = new AimHitProperties ();
				hitProperties.AimObject = hit.collider.gameObject;
				hitProperties.AimPoint = hit.point;
				hitProperties.AimNormal = hit.normal;
				hitProperties.AimRay = ray;
				hitProperties.AimDistance = Vector3.Distance (ray.origin, hit.point);
				
				targetProperties.AimHitPointList.Add (hitProperties);
				
				if (!hit.collider.CompareTag (BulletPassableString)) {
					foundHit = true;
					targetProperties.BlockerFound = true;
					
					break;
				}
			}
			
			if (foundHit == false) {
				targetProperties.BlockerFound = false;
			}
			
			return targetProperties;
		}


		/// <summary>
		/// Jitters the given direction rather than the camera's forward, but the ray still starts
		/// at the camera and pitches about the camera's right axis.
		/// </summary>
		public static AimProperties FindRandomAimTarget (float spread, Vector3 direction, out Ray ray)
		{
			AimProperties targetProperties = new AimProperties ();
			targetProperties.AimHitPointList = new List<AimHitProperties> (32);

			Transform cameraTransform = Camera.main.transform;	
			Quaternion quaternionYaw = Quaternion.Euler (0.0f, UnityEngine.Random.Range (-spread, spread), 0.0f);
			Quaternion quaternionPitch = Quaternion.AngleAxis (UnityEngine.Random.Range (-spread, spread), cameraTransform.right);

			ray = new Ray ();
			ray.origin = cameraTransform.position;
			ray.direction = quaternionYaw * quaternionPitch * direction;
			
			targetProperties.AimRay = ray;
			RaycastHit[] hits = Physics.RaycastAll (ray, 10000.0f);

			sortedHitList.Clear ();
			foreach (RaycastHit hit in hits) {
				sortedHitList.Add (hit);
			}

			sortedHitList.Sort (delegate (RaycastHit A, RaycastHit B) {
				return (A.point - cameraTransform.position).sqrMagnitude.CompareTo ((B.point - cameraTransform.position).sqrMagnitude);
			});

			bool foundHit = false;
			
			foreach (RaycastHit hit in sortedHitList) {
				AimHitProperties hitProperties = new AimHitProperties ();
				hitProperties.AimObject = hit.collider.gameObject;
				hitProperties.AimPoint = hit.point;
				hitProperties.AimNormal = hit.normal;
				hitProperties.AimRay = ray;
				hitProperties.AimDistance = Vector3.Distance (ray.origin, hit.point);
				
				targetProperties.AimHitPointList.Add (hitProperties);
				
				if (!hit.collider.CompareTag (BulletPassableString)) {
					foundHit = true;
					targetProperties.BlockerFound = true;
					
					break;
				}
			}
			
			if (foundHit == false) {
				targetProperties.BlockerFound = false;
			}
			
			return targetProperties;
		}
		
		#endregion
	}
}
