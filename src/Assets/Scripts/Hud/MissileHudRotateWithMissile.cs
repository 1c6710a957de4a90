using UnityEngine;
using tactical.objects.vehicles.missile;

namespace tactical.hud.missile
{
	//--------------------------------------------------------------------------------
	// Class : MissileHudRotateWithMissile
	// Attach a game object and add a missile variable then the game object will rotate
	//	with the roll of the missile around the Z axis, scaled by rollScale.
	//--------------------------------------------------------------------------------
	public class MissileHudRotateWithMissile : MonoBehaviour {
		
        //--------------------------------------------------------------------------------
        // Exposed Attributes
        //--------------------------------------------------------------------------------

        [SerializeField]
        private Missile missile;

		[SerializeField]
		private float rollScale = 1.0f;

        //--------------------------------------------------------------------------------
        // MonoBehaviour Methods
        //--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		// Called on a valid frame before the first frame update
		//--------------------------------------------------------------------------------
		void Start () {
		}

		//--------------------------------------------------------------------------------
		// Called once per frame
		//--------------------------------------------------------------------------------
		void Update () {
			// rollScale multiplies the raw eulerAngles.z, which is in the range 0 to 360. With
			// rollScale 0.5, a roll of 20 gives 10, but a roll of -20 arrives as 340 and gives
			// 170.
			if (missile != null) {
				// angle in the z-axis 
				Quaternion newMissileRotation = Quaternion.AngleAxis(
                    missile.transform.rotation.eulerAngles.z * rollScale,
                    Vector3.forward);
				// This sets a world rotation every frame and zeroes X and Y, overriding any parent
				// rotation.
				transform.rotation = newMissileRotation;
			}
		}
	};


}
