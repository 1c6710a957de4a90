/*
 * Passes a zoom amount to the camera's sniper-rifle state. Start finds the CameraController and
 * the Camera on FPSWeaponCamera. Each Zoom call forwards zoomAmount, a maximum and that camera to
 * CameraSniperRifleState.UpdateZoom, but only while that state is active.
 */
using UnityEngine;
using tactical.camera;

namespace tactical.gamemode.sniper {
    public class MinigunZoomHelper : MonoBehaviour
    {
        private CameraController cameraController;

        public float zoomAmount = 0f;

        private float maxZoomAmount = 0f;

        private float zoomSpeed = 1.4f;

        private Camera weaponCam;

        void Start() {
            maxZoomAmount = zoomSpeed;
            cameraController = FindObjectOfType(typeof(CameraController)) as CameraController;

            GameObject fpsWeaponCameraObj = GameObject.Find("FPSWeaponCamera");
            // If no FPSWeaponCamera exists, weaponCam stays null and is passed on as null.
            if (fpsWeaponCameraObj) weaponCam = fpsWeaponCameraObj.GetComponent<Camera>();
        }

        private void Update()
        {
        }

        public void Zoom()
        {
            if (cameraController && cameraController.ActiveState is CameraSniperRifleState) {
                var sniperState = cameraController.ActiveState as CameraSniperRifleState;

                sniperState.UpdateZoom(zoomAmount, maxZoomAmount, weaponCam);
            }
        }
    }
}
