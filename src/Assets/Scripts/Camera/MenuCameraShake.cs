/*
 * Shakes the current menu's transform along three animation curves for a set time with a strength
 * that decays over the shake. A single instance, set in Start, backs the static StartShake call
 * and the MaxShakeDistance getter. StartShake saves the menu's rest position and scales time and
 * strength by the amount given. Update samples the curves, fades the offset, and puts the menu
 * back at rest when time runs out. A test trigger in the inspector starts a shake scaled by
 * distance.
 */
using tactical.menu;
using UnityEngine;

/*
1 set up empty for camera to follow
2 set up this script
3 set these values on it
4 set ui script to start the shake
*/
namespace tactical.camera
{
	/// <summary>
	/// Added to the camera to allow a shake to emulate changing of camera
	/// </summary>
	public class MenuCameraShake : MonoBehaviour
	{
		/// <summary>
		/// The curves are sampled only over 0..1, because animation time wraps every second.
		/// </summary>
		[SerializeField]
		private AnimationCurve screenShakeX;

		[SerializeField]
		private AnimationCurve screenShakeY;

		[SerializeField]
		private AnimationCurve screenShakeZ;

		[SerializeField]
		private float maxShakeTime = 3.0f;

		[SerializeField]
		private float maxShakeFactor = 1.0f;

		[SerializeField]
		private float maxShakeDistance = 50.0f;

		/// <summary>
		/// Duration and strength of the running shake: the serialized maxima times the amount
		/// passed to StartShake.
		/// </summary>
		private float currentMaxShakeTime = 3.0f;
		private float currentMaxShakeFactor = 1.0f;

		private float currentShakeTime;
		private float currentAnimationTime;

		private bool isActive;
		
		private Menu activeMenu;
		
		/// <summary>
		/// Rest position of the shaken menu, kept in local space when it has a parent and in world
		/// space otherwise.
		/// </summary>
		private Vector3 menuLocalPosition;
		private Vector3 menuWorldPosition;
		
		private MenuManager menuManager;

		[SerializeField]
		private float testShakeDistance;

		[SerializeField]
		private float testShakeAmount = 1.0f;

		[SerializeField]
		private bool testShake;

		/// <summary>
		/// Set in Start; the static members depend on Start having run.
		/// </summary>
		private static MenuCameraShake instance = null;

		public static float MaxShakeDistance {
			get { return instance.maxShakeDistance; }
		}

		private void Start()
		{
			instance = this;

			menuManager = GameObject.FindObjectOfType<MenuManager>();
			activeMenu = menuManager.CurrentMenu;
			
			menuLocalPosition = Vector3.zero;
			menuWorldPosition = Vector3.zero;
			
			currentMaxShakeTime = maxShakeTime;
			currentMaxShakeFactor = maxShakeFactor;

			currentAnimationTime = 0.0f;
			currentShakeTime = 0.0f;

			isActive = false;
		}

		public static void StartShake( float shakeAmount ) {
			Menu newMenu = instance.menuManager.CurrentMenu;
			if ( newMenu == null ) {
				return;
			}
			
			// A running shake is replaced only when the new one lasts longer than what is left.
			// Example: maxShakeTime 3 with 1 s gone leaves 2 s, so an amount of 0.5 (1.5 s) is
			// ignored and 1.0 (3 s) replaces it.
			if ( instance.isActive ) {
				float currentTimeLeft = instance.currentMaxShakeTime - instance.currentShakeTime;
				float newTimeLeft = instance.maxShakeTime * shakeAmount;
				if ( newTimeLeft > currentTimeLeft ) {
					if ( instance.activeMenu.transform.parent != null ) {
						// Puts the old menu back at rest before a new rest position is recorded.
						instance.activeMenu.transform.localPosition = instance.menuLocalPosition;
					}
					else {
						instance.activeMenu.transform.position = instance.menuWorldPosition;
					}
				}
				else {
					return;
				}
			}
			
			instance.activeMenu = newMenu;
			instance.currentMaxShakeTime = instance.maxShakeTime * shakeAmount;
			instance.currentMaxShakeFactor = instance.maxShakeFactor * shakeAmount;

			instance.currentShakeTime = 0.0f;
			instance.currentAnimationTime = 0.0f;

			if ( instance.activeMenu.transform.parent != null ) {
				instance.menuLocalPosition = instance.activeMenu.transform.localPosition;
			}
			else {
				instance.menuWorldPosition = instance.activeMenu.transform.position;
			}

			instance.isActive = true;
		}
		
		private void Update()
		{
			if ( testShake ) {
				testShake = false;

				if ( testShakeDistance > maxShakeDistance ) {
					return;
				}

				// Linear falloff with distance: 25 out of a maximum of 50 gives 0.5 times
				// testShakeAmount.
				float factor = 1.0f - Mathf.Abs( testShakeDistance ) / MaxShakeDistance;
				StartShake( testShakeAmount * factor );
			}
			if (isActive)
			{
				currentShakeTime += Time.deltaTime;
				currentAnimationTime += Time.deltaTime;

				// When time runs out, the menu goes back exactly to its saved position, so no
				// offset is left over.
				if ( currentShakeTime >= currentMaxShakeTime ) {
					if ( activeMenu.transform.parent != null ) {
						activeMenu.transform.localPosition = menuLocalPosition;
					}
					else {
						activeMenu.transform.position = menuWorldPosition;
					}
					isActive = false;
					return;
				}

				if (currentAnimationTime >= 1)
				{
					// Subtracting 1 instead of resetting to 0 keeps the leftover time, so the
					// curves loop smoothly.
					currentAnimationTime--;
				}
				
				Vector3 shakeForce = Vector3.zero;
				
				shakeForce.x = screenShakeX.Evaluate(currentAnimationTime);
				shakeForce.y = screenShakeY.Evaluate(currentAnimationTime);
				shakeForce.z = screenShakeZ.Evaluate(currentAnimationTime);
				
				// Linear decay: at 1.5 s into a 3 s shake the offset is half size, and it reaches
				// zero at the end.
				float mu = 1.0f - (currentShakeTime / currentMaxShakeTime);
				shakeForce *= mu * currentMaxShakeFactor;

				if ( activeMenu.transform.parent != null ) {
					activeMenu.transform.localPosition = menuLocalPosition + shakeForce;
				}
				else {
					activeMenu.transform.position = menuWorldPosition + shakeForce;
				}
			}
		}
		
		private void OnDrawGizmosSelected() {
			if ( !activeMenu ) {
				return;
			}
			
			Gizmos.color = new Color( 0.0f, 0.0f, 1.0f, 0.25f );
			// Shows the reach of the test shake's distance scaling around the menu.
			Gizmos.DrawSphere( activeMenu.transform.position, maxShakeDistance );
		}
	}
}
