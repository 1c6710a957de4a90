/*
 * Tours a list of viewpoints after the missile hits. For each CameraViewPoint in order, the camera
 * is moved and turned by that point's modes and speeds. Once it stays within the point's tolerance
 * for DurationToWait seconds, the next point is taken. After the last one, the missile game mode
 * is told to stop waiting, every frame from then on. Start resets the index and timers, while
 * Initialize only logs missing references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using tactical.objects.vehicles.missile;
using tactical.gamemode.missile;
using tactical.gamemode;

namespace tactical.camera{
	public class CameraMissileHitState : CameraBaseState {

		[System.Serializable]
		public class MissileHitProperties
		{
			public MissileGameMode missileGameMode;
			public Camera camera;
			public Missile missile;
			public List<CameraViewPoint> viewPoints;
			public float cameraFieldOfView = 60f;
		}

		Quaternion targetRotation;
		Vector3 targetPosition;

		int currentViewPointIndex;
		[SerializeField]
		bool allViewPointsVisited;

		private float currentTimer;
		private float currentTimerMax;

		private float currentTranslationSpeed = 1f;
		private float currentOrientationSpeed = 1f;
		private float currentInPositionTolerance = 1f;

		public MissileHitProperties Properties { get; set; }

		public override void Initialize ()
		{
			if (Properties.missile == null) {
				Debug.LogWarning ("No missile assigned");
			} 

			if (Properties.camera == null) {
				Debug.LogWarning ("No camera assigned");
			}

			if (Properties.missileGameMode == null) {
				Debug.LogWarning ("No MissileGameMode assigned");
			}
		}
		
		public override void Start()
		{

			if (Properties.camera != null) {
				Properties.camera.fieldOfView = Properties.cameraFieldOfView;
			}

			targetPosition = Vector3.zero;
			targetRotation = Quaternion.identity;
			currentViewPointIndex = 0;

			currentTimer = 0f;
			currentTimerMax = 0f;

			
		}

		public override void LateUpdate()
		{
			if (Properties.camera == null) {
				return;
			}

			// Checked before the list is read, so the index is never past the end; an empty list
			// counts as visited at once.
			if (currentViewPointIndex >= Properties.viewPoints.Count) {
				allViewPointsVisited = true;

                if (Properties.missileGameMode != null)
                {
                    Properties.missileGameMode.WaitForCameraState = false;
                }
			}
			
			if (allViewPointsVisited == false)
			{
				Camera camera = Properties.camera;

				// Target, speeds, tolerance and wait are reread every frame, so changes to the
				// current viewpoint take effect at once.
				CameraViewPoint viewPoint = Properties.viewPoints[currentViewPointIndex];

				targetPosition = viewPoint.transform.position;
				targetRotation = viewPoint.transform.rotation;

				currentTranslationSpeed = viewPoint.TranslationSpeed;
				currentOrientationSpeed = viewPoint.OrientationSpeed;
				currentInPositionTolerance = viewPoint.InPositionTolerance;
				currentTimerMax = viewPoint.DurationToWait;

				// Set jumps straight to the target. Lerp moves a deltaTime·speed fraction of the
				// remaining gap each frame. Vector3.Slerp treats both positions as vectors from
				// the world origin, blending their angle and length.
				if (viewPoint.TranslationMode == CameraViewPoint.TranslationModes.Set) 
				{
					camera.transform.position = targetPosition;
				} 
				else if (viewPoint.TranslationMode == CameraViewPoint.TranslationModes.Lerp) 
				{
					camera.transform.position = Vector3.Lerp (camera.transform.position, targetPosition, Time.deltaTime * currentTranslationSpeed);
				} 
				else if (viewPoint.TranslationMode == CameraViewPoint.TranslationModes.Slerp) 
				{
					camera.transform.position = Vector3.Slerp(camera.transform.position, targetPosition, Time.deltaTime * currentTranslationSpeed);
				}

				if (viewPoint.OrientationMode == CameraViewPoint.OrientationModes.Set) 
				{
					camera.transform.rotation = targetRotation;
				} 
				else if (viewPoint.OrientationMode == CameraViewPoint.OrientationModes.Lerp) 
				{
					camera.transform.rotation = Quaternion.Lerp (camera.transform.rotation, targetRotation, Time.deltaTime * currentOrientationSpeed);
				}
				else if (viewPoint.OrientationMode == CameraViewPoint.OrientationModes.Slerp)
				{
					camera.transform.rotation = Quaternion.Slerp (camera.transform.rotation, targetRotation, Time.deltaTime * currentOrientationSpeed);
				}
				
				// Compares squared distances to skip a square root, so a tolerance of 2 accepts
				// sqrMagnitude up to 4. Leaving the tolerance resets the timer, so the wait must
				// be continuous; a DurationToWait of 0 advances on the first frame in range.
				if ( (targetPosition - camera.transform.position).sqrMagnitude <= currentInPositionTolerance * currentInPositionTolerance) 
				{
					currentTimer += Time.deltaTime;
					if ( currentTimer >= currentTimerMax ){
						currentViewPointIndex++;
						currentTimer = 0;
					}
				}
				else
				{
					currentTimer = 0;
				}
			}
		}

		public override CameraStateType TransferToState()
		{
			return CameraStateType.STATE_NONE;
		}

	}
}
