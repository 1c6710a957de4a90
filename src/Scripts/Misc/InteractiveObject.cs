using UnityEngine;
using UnityEngine.Assertions;

namespace tactical.misc
{
	// InteractiveObject may be a bit misleading. 
	// A better name may be ThreatObject.
	// InteractiveObject can be any object in the game that can interact with other objects,
	// either by hurting or informing them of the presence of a player or a threat
	public abstract class InteractiveObject : MonoBehaviour
	{
		// Objects that are fired at within informObjectsOnFiredAtRange range will be warned
        private static float informObjectsOnFiredAtRange = 15.0f;

       	/// <summary>
       	/// A distance in world units.
       	/// </summary>
       	public static float InformObjectsOnFiredAtRange { get { return informObjectsOnFiredAtRange; } } 

		// An enum to determine what kind of interactive object this is
		public enum InteractiveObjectType
		{
			/// <summary>
			/// Unity stores enum fields as their integer value. Inserting or reordering members
			/// changes what existing scenes and prefabs refer to.
			/// </summary>
			UNKNOWN = 0,
			PLAYER,
			TRUCK,
            GUNSHIP,
            TANK,
            SOLDIER,
            SNIPER,
            BODYPART,
			JEEP,
            DRONE,
            DRONEWEAKSPOT,
			SECRETDRONE,
			CIVILIAN,
			DODGER,
			HEAVY,
			HEAVYSHIELD,
			HELICOPTER,
			GENERIC
		}

		// What kind of interactive object this is
		[SerializeField]
		InteractiveObjectType objectType;
		// Where this object may be attacked
        [SerializeField]
        private Transform attackTransform;
		// Where will other objects may look at when looking towards this
        [SerializeField]
        private Transform headTransform;

		public InteractiveObjectType ObjectType {get {return objectType;}}
		public Transform AttackTransform {get {return attackTransform;}}
		public Transform HeadTransform {get {return headTransform;}}
		/// <summary>
		/// Defaults to false until something sets it.
		/// </summary>
		public bool IsAlive {get; set;}
		public bool IsVehicle {get { return (objectType == InteractiveObjectType.GUNSHIP || 
												objectType == InteractiveObjectType.TANK || 
												objectType == InteractiveObjectType.TRUCK || 
												objectType == InteractiveObjectType.JEEP ||
												objectType == InteractiveObjectType.HELICOPTER); } }
		/// <summary>
		/// HEAVYSHIELD is not counted as a character, vehicle or drone.
		/// </summary>
		public bool IsCharacter {get { return (objectType == InteractiveObjectType.SNIPER 			|| 
												objectType == InteractiveObjectType.SOLDIER 		||
												objectType == InteractiveObjectType.DODGER 			||
												objectType == InteractiveObjectType.HEAVY 			||
												objectType == InteractiveObjectType.BODYPART); } }
		public bool IsDrone {get { return (objectType == InteractiveObjectType.DRONE 				||
												objectType == InteractiveObjectType.DRONEWEAKSPOT 	||
												objectType == InteractiveObjectType.SECRETDRONE); } }
		public bool IsGeneric {get { return (objectType == InteractiveObjectType.GENERIC); } }
		// Is dangerous to be around
		public bool IsDangerous {get { return !(objectType ==  InteractiveObjectType.CIVILIAN ||
												objectType == InteractiveObjectType.TRUCK ||
												objectType == InteractiveObjectType.SECRETDRONE); } }
		// Is civilian
		public bool IsCivilian {get { return objectType == InteractiveObjectType.CIVILIAN; }}
		
		/// <summary>
		/// Empty defaults, so subclasses override only the reactions they need.
		/// </summary>
		public virtual void IsHitBy(InteractiveObject interactiveObject, Ray trajectoryRay, Vector3 targetPos, float hitDamage)
		{
		}

		public virtual void TakeDamage(float damage, Vector3 damageSource = default(Vector3))
		{
		}

		public virtual void IsShotAt(InteractiveObject interactiveObject, Vector3 dangerPosition)
		{
		}
	}
}
