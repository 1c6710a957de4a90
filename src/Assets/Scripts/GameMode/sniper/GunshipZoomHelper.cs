/*
 * Turns a two-finger pinch into a zoom amount clamped to 0–1.4 and passes it to the camera's
 * gunship state. Pinching is ignored while GunshipGameMode reports a moving touch or a held fire
 * button.
 */
#define USE_SCREEN_DELTA

using UnityEngine;
using tactical.camera;

namespace tactical.gamemode.gunship
{
	public class GunshipZoomHelper : MonoBehaviour {

		/*****************************************************
		* Private members
		*****************************************************/

		private CameraController cameraController;
		private float zoomSpeed = 1.4f;

		public float zoomAmount;
		private float maxZoomAmount;

		private Camera weaponCam;

		/*****************************************************/
		void Start()
		{
			maxZoomAmount = 1.4f;
			cameraController = FindObjectOfType<CameraController>();
		}


		/*****************************************************/
		// Update is called once per frame
		void Update()
		{
			if (Input.touchCount == 2 && 
				!sniper.GunshipGameMode.TouchIsMoving && 
				!sniper.GunshipGameMode.HoldingFireButtonDown)
			{
				var touch0 = Input.GetTouch(0);
				var touch1 = Input.GetTouch(1);
				
				// Each touch's position on the previous frame, recovered by subtracting its delta.
				var t0000 = touch0.position - touch0.deltaPosition;
				var t1111 = touch1.position - touch1.deltaPosition;
				
				var deltaMagnitudeDiff = (t0000 - t1111).magnitude;
				var mag = (touch0.position - touch1.position).magnitude;

				// Old finger distance minus new, so spreading the fingers gives a negative delta
				// and raises the zoom. For example, going from 200 to 220 px over 0.016 s adds 20
				// × 0.016 × 2.8 ≈ 0.9.
				var delta = deltaMagnitudeDiff - mag;

				// Unscaled time keeps the zoom rate independent of Time.timeScale.
				zoomAmount += -delta * Time.unscaledDeltaTime * (zoomSpeed * 2.0f);

				zoomAmount = Mathf.Clamp(zoomAmount, 0.0f, (float)maxZoomAmount);

				Zoom();
			}
		}

		/*****************************************************/
		public void Zoom()
		{
			// Applied only while the camera controller's active state is a CameraGunShipState.
			if ( cameraController != null && cameraController.ActiveState is CameraGunShipState )
			{
				((CameraGunShipState)cameraController.ActiveState).UpdateZoom(zoomAmount, maxZoomAmount);
			}
		}
	}
}
