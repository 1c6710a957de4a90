/*
 * Moves the camera from wherever it is when the state starts to the sniper aiming pose over a
 * fixed interpolation span, then hands control to the sniper rifle state. Start snapshots the
 * camera pose and the target, Update advances a 0..1 progress value and blends toward the target,
 * and TransferToState reports the hand-off once progress is nearly complete. The speed factor and
 * blend type come from the Properties object, which is assigned from outside this class.
 */
using System;
using tactical.misc;
using UnityEngine;

namespace tactical.camera
{
	/// <summary>
	/// Transition between gunship and start of sniper mission
	/// </summary>
	public class CameraSniperTransitionState : CameraBaseState
	{
		[Serializable]
		public class SniperTransitionProperties
		{
			/// <summary>
			/// Chooses straight interpolation or spherical interpolation for both the position and
			/// the rotation.
			/// </summary>
			public TransitionType transitionType;
			/// <summary>
			/// Scales how fast progress runs from 0 to 1: 1.0 takes one second, 2.0 takes half a
			/// second.
			/// </summary>
			public float transitionSpeedFactor = 1.0f;
		}

		public enum TransitionType
		{
			TRANSITION_LERP,
			TRANSITION_SLERP
		}

		/// <summary>
		/// Camera pose captured in Start; every frame blends from this fixed pose, not from the
		/// previous frame's result.
		/// </summary>
		private Vector3 startPosition;
		private Quaternion startRotation;

		/// <summary>
		/// Blend progress clamped to 0..1; also read by TransferToState to decide the hand-off.
		/// </summary>
		private float currentUpdateTime;

		public CameraSniperTransitionState() {
		}

		public SniperTransitionProperties Properties {
			get;set;
		}

		public Transform TargetTransform {
			get;set;
		}
		
		public override void Initialize() {
		}
		
		public override void Start() {
			// This is the first position when the player is considered to be sniper aiming
			TargetTransform = CameraController.TargetSniperTransform;
			
			startPosition = CameraComponent.transform.position;
			startRotation = CameraComponent.transform.rotation;
			
			// Clears the controller's request flag so the same transition is not started again
			// while this one runs.
			CameraController.StartSniperTransition = false;
			currentUpdateTime = 0.0f;
		}
		
		public override void Update() {
			// Example: with a factor of 1.0 and frames of 0.016 s, progress reaches the 0.99
			// hand-off threshold after about 62 frames.
			currentUpdateTime = Mathf.Min( 1.0f, currentUpdateTime + Time.deltaTime * Properties.transitionSpeedFactor );
			
			Vector3 updatePosition;
			Quaternion updateRotation;
			if ( Properties.transitionType == TransitionType.TRANSITION_LERP ) {
				// TargetTransform is read every frame, so a target that moves during the blend is
				// still followed.
				updatePosition = Vector3.Lerp( startPosition, TargetTransform.position, currentUpdateTime );
				updateRotation = Quaternion.Lerp( startRotation, TargetTransform.rotation, currentUpdateTime );
			}
			else { /* TransitionType.TRANSITION_SLERP */
				// Vector3.Slerp treats both positions as vectors from the world origin, so the
				// path curves around the origin rather than running straight.
				updatePosition = Vector3.Slerp( startPosition, TargetTransform.position, currentUpdateTime );
				updateRotation = Quaternion.Slerp( startRotation, TargetTransform.rotation, currentUpdateTime );
			}
			
			CameraComponent.transform.position = updatePosition;
			CameraComponent.transform.rotation = updateRotation;
		}

		public override CameraStateType TransferToState() {
			// The threshold sits just under 1 so the hand-off comes at the end of the blend; until
			// then STATE_NONE is returned.
			if ( currentUpdateTime >= 0.99f ) {
				return CameraStateType.STATE_SNIPER_RIFLE;
			}
			
			return CameraStateType.STATE_NONE;
		}
	}
}
