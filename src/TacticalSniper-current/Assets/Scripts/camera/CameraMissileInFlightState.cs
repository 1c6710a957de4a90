/*
 * Chases the missile. LateUpdate turns the camera toward a point offset in the missile's local
 * axes and moves it toward another such point, both by frame-rate-scaled Lerp. TransferToState
 * watches the missile's state and hands the offsets to the lock-target state, or the camera's last
 * per-frame movement to the crashed state, before the controller switches. A missing camera or
 * missile only logs in Initialize and makes LateUpdate do nothing.
 */
using System;
using UnityEngine;
using tactical.gamemode.missile;
using tactical.objects.vehicles.missile;

namespace tactical.camera{
	public class CameraMissileInFlightState : CameraBaseState {

		[System.Serializable]
		public class MissileInFlightProperties
		{
			public Camera camera;
			public Missile missile;
			public Vector3 followOffset;
			public Vector3 lookOffset;
			public float cameraFieldOfView = 60f;
			public float moveSpeed = 1f;
			public float lookSpeed = 1f;
		}

		private MissileGameMode gameMode;
		[SerializeField]
		private float speed = 1f;
		private Vector3 lastVelocity;


		public MissileInFlightProperties Properties { get; set; }

		public override void Initialize ()
		{
			if (Properties.missile == null) {
				Debug.LogWarning ("No missile assigned");
			} 
			
			if (Properties.camera == null) {
				Debug.LogWarning ("No camera assigned");
			}


			if (Properties.camera != null) {
				// Seeds lastVelocity with the camera's forward, so a crash before the first
				// LateUpdate still gives the crashed state a direction.
				lastVelocity = Properties.camera.transform.forward;
			}


			gameMode = GameObject.FindObjectOfType<MissileGameMode> ();

		}
		
		public override void Start()
		{

			if (Properties.camera != null) {
				Properties.camera.fieldOfView = Properties.cameraFieldOfView;
			}


		}

		public override void LateUpdate()
		{
			if (Properties.camera == null || Properties.missile == null )
			{
				return;
			}
			
			Camera cameraToUse = Properties.camera;
			Transform target = Properties.missile.transform;

			Vector3 cameraTargetPosition = cameraToUse.transform.position;
			Vector3 lookTargetPosition = target.position;

			// Offsets use the missile's right, up and forward, so they turn with it; a
			// followOffset of (0, 2, -5) sits 2 units up and 5 behind.
			lookTargetPosition += target.right * Properties.lookOffset.x;
			lookTargetPosition += target.up * Properties.lookOffset.y;
			lookTargetPosition += target.forward * Properties.lookOffset.z;

			Vector3 dif = lookTargetPosition - cameraToUse.transform.position;

			// Using the missile's up as the up vector makes the camera roll with the missile.
			Quaternion look = Quaternion.LookRotation( dif.normalized, target.up );
			cameraToUse.transform.rotation = Quaternion.Lerp( cameraToUse.transform.rotation, look, Time.deltaTime * Properties.lookSpeed );
						
			cameraTargetPosition = target.position;
			// Apply position offsets
			cameraTargetPosition += target.right * Properties.followOffset.x;
			cameraTargetPosition += target.up * Properties.followOffset.y;
			cameraTargetPosition += target.forward * Properties.followOffset.z;

			Vector3 lastCameraPosition = cameraToUse.transform.position;
			cameraToUse.transform.position = Vector3.Lerp (cameraToUse.transform.position, cameraTargetPosition, Time.deltaTime * Properties.moveSpeed);

			// Displacement over this frame, not per second; the crashed state normalizes it, so
			// only its direction carries over.
			lastVelocity = cameraToUse.transform.position - lastCameraPosition;

		}

		public override CameraStateType TransferToState()
		{
			CameraStateType result = CameraStateType.STATE_NONE;

			// Values are written into the controller's shared property objects before the switch.
			// The crashed state reads initialDirection in its Start, which ActivateState calls
			// right after. Any other missile state keeps this camera.
			switch (Properties.missile.CurrentState) {
				case Missile.MissileState.InFlightArmed:{
					// Since it is in flight armed transfer to camera lock target state
					this.CameraController.MissileLockTargetProperties.initialFollowOffset = Properties.followOffset;
					this.CameraController.MissileLockTargetProperties.initialLookOffset = Properties.lookOffset;

					result = CameraStateType.STATE_MISSILE_LOCKTARGET;
				}
					break;
				case Missile.MissileState.Chrashed:
				case Missile.MissileState.Exploded:
				{
					this.CameraController.MissileCrashedProperties.initialDirection = lastVelocity;
					result = CameraStateType.STATE_MISSILE_CRASHED;
				}
					break;
				default:
					break;
			}

			return result;
		}

	}
}
