/*
 * Lets the camera drift after a crash. Start turns initialDirection into a velocity of
 * initialSpeed, and LateUpdate moves the assigned camera along it while drag decays it. Once the
 * velocity falls to 0.01, the missile game mode stops waiting for the camera. initialDirection is
 * zeroed in Initialize and written by the in-flight state just before this state starts.
 */
using System;
using UnityEngine;
using tactical.gamemode.missile;

namespace tactical.camera{
	public class CameraMissileCrashedState : CameraBaseState {

		[System.Serializable]
		public class MissileCrashedProperties
		{
			public MissileGameMode missileGameMode;
			public Camera camera;
			public Vector3 initialDirection;
			public float cameraFieldOfView = 60f;
			public float initialSpeed = 1f;
			public float drag = 0.1f;
		}

		private Vector3 velocity;

		public MissileCrashedProperties Properties { get; set; }

		public override void Initialize ()
		{
			if (Properties.camera == null) 
			{
				Debug.Log ("No camera assigned");
			}

			if (Properties.missileGameMode == null) {
				Debug.Log ("No MissileGameMode assigned");
			}

			Properties.initialDirection = Vector3.zero;

		}
		
		public override void Start()
		{
			if (Properties.camera != null) {
				Properties.camera.fieldOfView = Properties.cameraFieldOfView;
			}

			// Only the direction matters here; a zero direction gives zero velocity, which
			// releases the wait on the first LateUpdate.
			velocity = Properties.initialDirection.normalized * Properties.initialSpeed; 

		}

		public override void LateUpdate()
		{
			if (Properties.camera == null )
			{
				return;
			}
			
			Camera cam = Properties.camera;
			Vector3 cameraTargetPosition = cam.transform.position + velocity;

			cam.transform.position = Vector3.Lerp (cam.transform.position, cameraTargetPosition, Time.deltaTime);
			// Each frame keeps about 1 − drag·deltaTime of the velocity; with drag 0.1 at 0.02 s
			// that is 0.998.
			velocity = Vector3.Lerp (velocity, Vector3.zero, Properties.drag * Time.deltaTime);

            if (Properties.missileGameMode != null && velocity.magnitude <= 0.01f)
            {
                Properties.missileGameMode.WaitForCameraState = false;
            }
		}

		public override CameraStateType TransferToState()
		{
			return CameraStateType.STATE_NONE;
		}

	}
}
