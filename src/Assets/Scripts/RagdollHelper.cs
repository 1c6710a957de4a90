/*
 * Swaps a live animated character for a separate ragdoll object and pushes the ragdoll's
 * rigidbodies to act out a hit. Parts are paired by name: lookups search the ragdoll hierarchy for
 * a child named like a character transform or collider, so both hierarchies must share bone names.
 * The hit methods first choose which ragdoll rigidbodies the impact reaches, then deactivate the
 * character, activate the ragdoll, carry over velocity and add velocity changes. EnableRagdollMode
 * copies the pose across before swapping, and DisableRagdollMode copies the ragdoll pose back and
 * swaps again. A static counter shared by all instances cycles the vehicle hit variations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using tactical.misc;
using tactical.objects.weapons;
using tactical.characters.soldier2;
using tactical.characters.sniper;

namespace tactical.characters
{
	public class RagdollHelper : MonoBehaviour 
	{
		#region Child classes

		public enum ModelType
		{
			MODEL_NOT_SET,
			MODEL_GENSWAT,
			MODEL_SCIFI
		}

		#endregion Child classes

		#region Configuration

		[SerializeField]
		private GameObject ragdollObject;

		/// <summary>
		/// Fraction of the controller's SimulatedVelocity added to every ragdoll body in the
		/// soldier and sniper hits; 1 keeps the full running speed.
		/// </summary>
		[SerializeField]
		private float keepVelocityFactor = 1.0f;

		/// <summary>
		/// Chooses the hard-coded bone-name redirects ApplySniperHitEffect uses for neck or spine
		/// colliders without a Rigidbody.
		/// </summary>
		[SerializeField]
		private ModelType modelType;

		/// <summary>
		/// When ticked at runtime, the next Update enables ragdoll mode once and clears the flag.
		/// </summary>
		[SerializeField]
		private bool activateRagdoll;

		/// <summary>
		/// Static, so variations rotate across all characters: the first vehicle hit uses 0, the
		/// next 1, then 2, then 0 again.
		/// </summary>
		private static int numVehicleHitEffects = 3;
		static private int currentVehicleHitEffect = 0;
		
		#endregion Configuration

		#region Cached component references

		private Transform ragdollTransform;

		/// <summary>
		/// Gathered once in Awake and includes this object's own transform; children added later
		/// are not synchronised.
		/// </summary>
		private Transform[] childTransformArray;

		/// <summary>
		/// Bone references on the ragdoll object used to aim velocity changes at specific parts.
		/// </summary>
		private CharacterBoneInfo boneInfo;

		#endregion Cached component references

		#region MonoBehaviour messages

		/// <summary>
		/// ragdollObject must be assigned before this runs.
		/// </summary>
		private void Awake()
		{
			childTransformArray = transform.GetComponentsInChildren<Transform>();
			ragdollTransform = ragdollObject.transform;
			boneInfo = ragdollObject.GetComponent<CharacterBoneInfo>();
		}

		private void Update()
		{
			// The object check keeps the toggle inert while ragdollObject is unassigned or
			// destroyed.
			if(activateRagdoll && ragdollObject)
			{
				EnableRagdollMode(true);
				activateRagdoll = false;
			}
		}
			
		#endregion MonoBehaviour messages

		#region Private methods

		/// <summary>
		/// Copies each character transform's world pose onto the same-named ragdoll part and zeroes
		/// its velocity, so the ragdoll starts from the current animation pose without stored
		/// motion.
		/// </summary>
		private void SynchronizeRagdollObjects()
		{
			foreach(Transform currTransform in childTransformArray)
			{
				Transform ragdollBodyPart = SceneHelpers.FindChildRecursive(ragdollObject, currTransform.name);
				if(ragdollBodyPart != null)
				{
					ragdollBodyPart.gameObject.transform.position = currTransform.position;
					ragdollBodyPart.gameObject.transform.rotation = currTransform.rotation;

					Rigidbody rigidBodyComponent = ragdollBodyPart.GetComponent<Rigidbody>();
					if(rigidBodyComponent)
					{
						rigidBodyComponent.velocity = Vector3.zero;
						rigidBodyComponent.Sleep();
					}
				}
			}
		}

		/// <summary>
		/// Logs each collider with its key in ascending key order; expects float keys and Collider
		/// values as the hit methods build them.
		/// </summary>
		private void PrintSortedList(System.Collections.SortedList l)
		{
			System.Collections.IList keys = l.GetKeyList();
			for(int i = 0; i < keys.Count; i++)
			{
				float key = (float) keys[i];
				Collider c = (Collider) l[key];

				Debug.Log("Name: "  + c.name + ", Val: " + key);
			}
		}

		#endregion Private methods

		#region Public methods

        /// <param name="impactVelocityVector">Impact velocity vector</param>
        public void ApplyVehicleHitEffect(Vector3 impactVelocityVector)
        {
			// Fixed at 1, so the multipliers below are the effective scales of
			// impactVelocityVector.
			float impactVelocity = 1.0f;

			gameObject.SetActive(false);
			ragdollObject.SetActive(true);

			// Every ragdoll body starts at half the character's Rigidbody velocity, replacing its
			// previous value; with no character Rigidbody they keep their own.
			Rigidbody characterRigidbody = GetComponent<Rigidbody>();
			if(characterRigidbody != null)
			{
				Rigidbody[] ragdollRigidbodies = ragdollObject.GetComponentsInChildren<Rigidbody>();
				for(int i = 0; i < ragdollRigidbodies.Length; i++)
				{
					Vector3 velocity = characterRigidbody.velocity * 0.5f;
					ragdollRigidbodies[i].velocity = velocity;
				}
			}

			Rigidbody rigidBodyComponent = null;
			if(currentVehicleHitEffect == 0)
			{
				// Variation 0: the upper body is thrown along the impact at x8 with a random 0–2
				// upward kick, while the head is pushed the opposite way at x3.
				Debug.Log("Vehicle hit effect 0");

				GameObject upperBody = boneInfo.UpperBody.gameObject;
				rigidBodyComponent = upperBody.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += impactVelocityVector * 8.0f * impactVelocity;
				rigidBodyComponent.velocity += Vector3.up * Random.Range(0.0f, 2.0f);
				GameObject head = boneInfo.Head.gameObject;
				rigidBodyComponent = head.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity -= impactVelocityVector * 3.0f * impactVelocity;	
			}
			else if(currentVehicleHitEffect == 1)
			{
				// Variation 1: hips x2 plus a random lift, torso x6, both lower legs pushed down
				// at 10 units/s, both lower arms x1.
				Debug.Log("Vehicle hit effect 1");

				GameObject lowerBody = boneInfo.LowerBody.gameObject;
				rigidBodyComponent = lowerBody.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += impactVelocityVector * 2.0f * impactVelocity;
				rigidBodyComponent.velocity += Vector3.up * Random.Range(0.0f, 2.0f);

				GameObject upperBody = boneInfo.UpperBody.gameObject;
				rigidBodyComponent = upperBody.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += impactVelocityVector * 6.0f * impactVelocity;

				GameObject lowerLegL = boneInfo.LowerLegL.gameObject;
				rigidBodyComponent = lowerLegL.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += Vector3.down * 10.0f;

				GameObject lowerLegR = boneInfo.LowerLegR.gameObject;
				rigidBodyComponent = lowerLegR.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += Vector3.down * 10.0f;		

				GameObject lowerArmL = boneInfo.LowerArmL.gameObject;
				rigidBodyComponent = lowerArmL.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += impactVelocityVector * 1.0f;	

				GameObject lowerArmR = boneInfo.LowerArmR.gameObject;
				rigidBodyComponent = lowerArmR.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += impactVelocityVector * 1.0f;	
			}
			else
			{
				// Any other counter value: hips and torso x4 each, head pushed sideways (impact
				// turned 90° about y) x2, lower legs pushed in opposite directions x2.
				Debug.Log("Vehicle hit effect 2");

				GameObject lowerBody = boneInfo.LowerBody.gameObject;
				rigidBodyComponent = lowerBody.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += impactVelocityVector * 4.0f * impactVelocity;
				rigidBodyComponent.velocity += Vector3.up * Random.Range(0.0f, 2.0f);

				GameObject upperBody = boneInfo.UpperBody.gameObject;
				rigidBodyComponent = upperBody.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += impactVelocityVector * 4.0f * impactVelocity;

				GameObject head = boneInfo.Head.gameObject;
				rigidBodyComponent = head.GetComponent<Rigidbody>();
				Vector3 headImpactVelocity = Quaternion.Euler(0.0f, 90.0f, 0.0f) * impactVelocityVector;
				rigidBodyComponent.velocity += headImpactVelocity * 2.0f;
				
				GameObject lowerLegL = boneInfo.LowerLegL.gameObject;
				rigidBodyComponent = lowerLegL.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += -impactVelocityVector * 2.0f;

				GameObject lowerLegR = boneInfo.LowerLegR.gameObject;
				rigidBodyComponent = lowerLegR.GetComponent<Rigidbody>();
				rigidBodyComponent.velocity += impactVelocityVector * 2.0f;		
			}

			currentVehicleHitEffect += 1;
			if(currentVehicleHitEffect >= numVehicleHitEffects)
			{
				currentVehicleHitEffect = 0;
			}
        }

		/// <param name="trajectoryRay">Ray containing information about the trajectory</param>
		public void ApplySoldierHitEffect(Ray trajectoryRay)
		{
			// Ray keeps its direction normalised, so the origin moves back exactly one unit,
			// letting a ray that starts at or inside a body part still hit it.
			trajectoryRay.origin -= trajectoryRay.direction;

			List<Rigidbody> rigidBodyList = new List<Rigidbody>();

			// Check for colliders where the bullet would pass over to collect affected rigidbodies
			Collider[] characterColliders = gameObject.transform.GetComponentsInChildren<Collider>();
			RaycastHit hit;
			foreach(Collider currCollider in characterColliders)
			{
				// Each collider is tested separately, so every part along the bullet line is
				// collected, not only the first.
				if(currCollider.Raycast(trajectoryRay, out hit, float.MaxValue))
				{
					// Needs a ragdoll child with the same name as the collider's GameObject.
					Transform currRagdollBodypart = SceneHelpers.FindChildRecursive(ragdollObject, currCollider.name);
					if(currRagdollBodypart != null)
					{	
						Debug.Log("Hit " + currCollider.name);

						// First, check if current ragdoll bodypart contains a rigidbody
						if(currRagdollBodypart.GetComponent<Rigidbody>() != null)
						{
							rigidBodyList.Add(currRagdollBodypart.GetComponent<Rigidbody>());
						}
						else
						{
							// Otherwise, we look for the bodypart link component and add the route target
							RagdollBodyPartLink bodypartLink = currRagdollBodypart.GetComponent<RagdollBodyPartLink>();
							// A part without its own Rigidbody must carry a RagdollBodyPartLink
							// whose RouteTarget has one.
							rigidBodyList.Add(bodypartLink.RouteTarget.GetComponent<Rigidbody>());
						}
					}
				}
			}

			// When there's no obvious target, we iterate all colliders to find the closest target
			if(rigidBodyList.Count == 0)
			{
				// Keys are distances from the shifted origin to each collider's bounds near the
				// point one unit along the ray; SortedList keeps them ascending.
				System.Collections.SortedList colliderDistanceSortedList = new System.Collections.SortedList();
				foreach(Collider currCollider in characterColliders)
				{
					Vector3 closestPoint = currCollider.ClosestPointOnBounds(trajectoryRay.origin + trajectoryRay.direction);
					float distance = Vector3.Distance(trajectoryRay.origin, closestPoint);
					// SortedList rejects duplicate keys, so of two colliders at identical distance
					// only the first seen is kept.
					if(!colliderDistanceSortedList.Contains(distance))
					{
						colliderDistanceSortedList.Add(distance, currCollider);
					}
				}

				// Takes the nearest collider whose same-named ragdoll part has a Rigidbody and
				// stops; if none qualifies, the list stays empty.
				foreach(Collider currCollider in colliderDistanceSortedList.Values)
				{	
					Transform currRagdollBodypart = SceneHelpers.FindChildRecursive(ragdollObject, currCollider.name);
					if(currRagdollBodypart != null)
					{	
						Rigidbody currRigidbody = currRagdollBodypart.GetComponent<Rigidbody>();
						if(currRigidbody != null)
						{
							Debug.Log("Fallback to: " + currRigidbody.name);
							rigidBodyList.Add(currRigidbody);
							break;
						}
					}
				}
			}

			// The swap comes after the raycasts because those needed the character's colliders.
			gameObject.SetActive(false);
			ragdollObject.SetActive(true);

			// Needs a SoldierBaseController here; its SimulatedVelocity is added to every ragdoll
			// body so the body keeps the soldier's motion.
			SoldierBaseController soldierController = GetComponent<SoldierBaseController>();

			Rigidbody[] ragdollRigidbodies = ragdollObject.GetComponentsInChildren<Rigidbody>();
			for(int i = 0; i < ragdollRigidbodies.Length; i++)
			{
				Vector3 velocity = soldierController.SimulatedVelocity * keepVelocityFactor;
				ragdollRigidbodies[i].velocity += velocity;
			}

			// When using an assault rifle, the hit velocity is quite low => use a higher value instead
			float bulletHitVelocity = 25.0f;
			if(ActiveSniperRifle.Instance != null && ActiveSniperRifle.Instance.IsAssaultRifle)
			{
				bulletHitVelocity = 75.0f;
			}
			// The bullet speed is shared evenly among hit parts: two parts hit at 25 get 12.5 each
			// along the ray.
			float inverseRigidbodyCount = 1.0f / rigidBodyList.Count;

			bool headshot = false;
			foreach(Rigidbody currRigidbody in rigidBodyList)
			{
				Debug.Log("Hit bodypart: " + currRigidbody.name);
				// Any hit rigidbody on the head bone counts as a headshot.
				if(currRigidbody.transform == boneInfo.Head)
				{
					headshot = true;
				}

				Vector3 bulletVelocity = trajectoryRay.direction * bulletHitVelocity * inverseRigidbodyCount;
				currRigidbody.velocity += bulletVelocity;
			}

			// Add additional up direction force to uppper body
			Transform upperArm = boneInfo.UpperBody;
			// Skipped when no upper body is set; the random upward speed is 1–5, or 15–25 with an
			// assault rifle.
			if(upperArm != null)
			{
				Rigidbody upperArmRigidbody = upperArm.gameObject.GetComponent<Rigidbody>();
				float bulletUpwardsForce = Random.Range(1.0f, 5.0f);
				if(ActiveSniperRifle.Instance != null && ActiveSniperRifle.Instance.IsAssaultRifle)
				{
					bulletUpwardsForce = Random.Range(15.0f, 25.0f);
				}
				upperArmRigidbody.velocity += Vector3.up * bulletUpwardsForce;
			}

			// Apply an upwards force to the legs when a headshot occurs
			if(headshot == true)
			{
				GameObject lowerLegL = boneInfo.LowerLegL.gameObject;
				lowerLegL.GetComponent<Rigidbody>().velocity += Vector3.up * 4.5f;

				GameObject lowerLegR = boneInfo.LowerLegR.gameObject;
				lowerLegR.GetComponent<Rigidbody>().velocity += Vector3.up * 4.5f;
			}
		}
		
		/// <summary>
		/// Same flow as ApplySoldierHitEffect, but reads velocity from SniperSoldierController,
		/// uses a flat bullet speed of 10 without the upward or headshot extras, and redirects
		/// rigidbody-less parts by bone name per modelType rather than through RagdollBodyPartLink.
		/// </summary>
		public void ApplySniperHitEffect(Ray trajectoryRay)
		{
			trajectoryRay.origin -= trajectoryRay.direction;

			List<Rigidbody> rigidBodyList = new List<Rigidbody>();

			// Check for colliders where the bullet would pass over to collect affected rigidbodies
			Collider[] characterColliders = gameObject.transform.GetComponentsInChildren<Collider>();
			RaycastHit hit;
			foreach(Collider currCollider in characterColliders)
			{
				if(currCollider.Raycast(trajectoryRay, out hit, float.MaxValue))
				{
					Transform currRagdollBodypart = SceneHelpers.FindChildRecursive(ragdollObject, currCollider.name);
					if(currRagdollBodypart != null)
					{	
						// First, check if current ragdoll bodypart contains a rigidbody
						if(currRagdollBodypart.GetComponent<Rigidbody>())
						{
							rigidBodyList.Add(currRagdollBodypart.GetComponent<Rigidbody>());
						}
						else if(modelType == ModelType.MODEL_GENSWAT)
						{
							// There might be a collider assigned to the neck/spine so we try to assign the rigidbodies from head/hips instead
							if(currRagdollBodypart.name == "genSWAT_Neck")
							{
								// GENSWAT neck hits go to the head rigidbody and spine hits to the
								// hips; other rigidbody-less parts add nothing.
								rigidBodyList.Add(SceneHelpers.FindChildRecursive(ragdollObject, "genSWAT_Head").GetComponent<Rigidbody>());
							}
							else if(currRagdollBodypart.name == "genSWAT_Spine")
							{
								rigidBodyList.Add(SceneHelpers.FindChildRecursive(ragdollObject, "genSWAT_Hips").GetComponent<Rigidbody>());
							}
						}
						else if(modelType == ModelType.MODEL_SCIFI)
						{
							// For the SCIFI model only the neck is redirected, to the head.
							if(currRagdollBodypart.name == "Bip01_Neck1")
							{
								rigidBodyList.Add(SceneHelpers.FindChildRecursive(ragdollObject, "Bip01_Head1").GetComponent<Rigidbody>());
							}
						}
					}
				}
			}

			// When there's no obvious target, we iterate all colliders to find the closest target
			if(rigidBodyList.Count == 0)
			{
				System.Collections.SortedList colliderDistanceSortedList = new System.Collections.SortedList();
				foreach(Collider currCollider in characterColliders)
				{
					Vector3 closestPoint = currCollider.ClosestPointOnBounds(trajectoryRay.origin + trajectoryRay.direction);
					float distance = Vector3.Distance(trajectoryRay.origin, closestPoint);
					if(!colliderDistanceSortedList.Contains(distance))
					{
						colliderDistanceSortedList.Add(distance, currCollider);
					}
				}

				foreach(Collider currCollider in colliderDistanceSortedList.Values)
				{	
					Transform currRagdollBodypart = SceneHelpers.FindChildRecursive(ragdollObject, currCollider.name);
					if(currRagdollBodypart != null)
					{	
						Rigidbody currRigidbody = currRagdollBodypart.GetComponent<Rigidbody>();
						if(currRigidbody != null)
						{
							Debug.Log("Fallback to: " + currRigidbody.name);
							rigidBodyList.Add(currRigidbody);
							break;
						}
					}
				}
			}

			gameObject.SetActive(false);
			ragdollObject.SetActive(true);

			SniperSoldierController soldierController = GetComponent<SniperSoldierController>();

			Rigidbody[] ragdollRigidbodies = ragdollObject.GetComponentsInChildren<Rigidbody>();
			for(int i = 0; i < ragdollRigidbodies.Length; i++)
			{
				Vector3 velocity = soldierController.SimulatedVelocity * keepVelocityFactor;
				ragdollRigidbodies[i].velocity += velocity;
			}

			float bulletHitVelocity = 10.0f;
			// Shared evenly as in the soldier version: three parts hit get 10/3 ≈ 3.33 each.
			float inverseRigidbodyCount = 1.0f / rigidBodyList.Count;
			foreach(Rigidbody currRigidbody in rigidBodyList)
			{
				Vector3 bulletVelocity = trajectoryRay.direction * bulletHitVelocity * inverseRigidbodyCount;
				currRigidbody.velocity += bulletVelocity;
			}
		}

		/// <param name="switchObjects">Switch from the character object to the ragdoll object</param>
		public void EnableRagdollMode(bool switchObjects)
		{
			// The pose is copied first, so with switchObjects false the ragdoll is posed while the
			// character stays active.
			SynchronizeRagdollObjects();

			if(switchObjects)
			{
				gameObject.SetActive(false);
				ragdollObject.SetActive(true);
			}

			// For a proning soldier of either controller type, every ragdoll rigidbody, inactive
			// ones included, gets a RigidbodyGravityOverride; each call adds another.
			Soldier2Controller soldierController = GetComponent<Soldier2Controller>();
			if(soldierController != null)
			{
				if(soldierController.IsProning == true)
				{
					Rigidbody[] ragdollRigidbodies = ragdollObject.GetComponentsInChildren<Rigidbody>(true);
					for(int i = 0; i < ragdollRigidbodies.Length; i++)
					{
						ragdollRigidbodies[i].gameObject.AddComponent<RigidbodyGravityOverride>();
					}
				}
			}

			SniperSoldierController sniperSoldierController = GetComponent<SniperSoldierController>();
			if(sniperSoldierController != null)
			{
				if(sniperSoldierController.IsProning == true)
				{
					Rigidbody[] ragdollRigidbodies = ragdollObject.GetComponentsInChildren<Rigidbody>(true);
					for(int i = 0; i < ragdollRigidbodies.Length; i++)
					{
						ragdollRigidbodies[i].gameObject.AddComponent<RigidbodyGravityOverride>();
					}
				}
			}
		}

		/// <summary>
		/// Each character transform takes the pose of its same-named ragdoll part, so the character
		/// reappears where the ragdoll lies before the objects swap back.
		/// </summary>
		public void DisableRagdollMode()
		{
			// Gathered fresh here instead of reusing the array cached in Awake.
			Transform[] allTransforms = transform.GetComponentsInChildren<Transform>();
			foreach(Transform currTransform in allTransforms)
			{
				Transform ragdollBodyPart = SceneHelpers.FindChildRecursive(ragdollObject, currTransform.name);
				if(ragdollBodyPart != null)
				{
					currTransform.position = ragdollBodyPart.gameObject.transform.position;
					currTransform.rotation = ragdollBodyPart.gameObject.transform.rotation;
				}
			}

			gameObject.SetActive(true);
			ragdollObject.SetActive(false);
		}

		#endregion Public methods
	}
}
