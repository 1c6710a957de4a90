/*
 * Drives a camera that follows a locked-on missile. It eases both the follow offset and the look
 * offset from their initial values toward their final ones, so the framing changes smoothly after
 * the state starts. Each late frame the camera turns toward one point and moves toward another,
 * both set in the missile's own axes and both approached by frame-time lerps. Once the missile
 * reports that it crashed or exploded, TransferToState names the matching follow-up camera state.
 */
using System;

using UnityEngine;

namespace tactical.camera
{
    public class CameraMissileLockTargetState : CameraBaseState
    {
        [Serializable]
        public class MissileLockTargetProperties
        {
            public Camera camera;
            public tactical.objects.vehicles.missile.Missile missile;
            public Vector3 initialFollowOffset;
            public Vector3 initialLookOffset;
            public Vector3 followOffset;
            public Vector3 lookOffset;
            public float cameraFieldOfView = 60.0f;
            public float transitionSpeed = 1.0f;

            public float moveSpeed = 1.0f;

            public float lookSpeed = 1.0f;

        }

        /// <summary>
        /// Must be assigned before Initialize, Start or LateUpdate run, because each of them reads
        /// it without a null check.
        /// </summary>
        public MissileLockTargetProperties Properties
        {
            get;
            set;
        }

        [SerializeField]
        private float speed = 1.0f;
        private Vector3 lastVelocity;
        /// <summary>
        /// Offsets in use this frame; Start resets them to the initial ones.
        /// </summary>
        public Vector3 currentFollowOffset;
        public Vector3 currentLookOffset;

        public override void Initialize()
        {
            if (Properties.camera == null)
            {
                Debug.LogWarning("No camera assigned");
                return;
            }

            lastVelocity = Properties.camera.transform.forward;
        }

        public override void Start()
        {
            currentFollowOffset = Properties.initialFollowOffset;
            currentLookOffset = Properties.initialLookOffset;

            if (Properties.camera != null)
                Properties.camera.fieldOfView = Properties.cameraFieldOfView;
        }

        public override void LateUpdate()
        {
            if (Properties.camera == null || Properties.missile == null)
                return;

            var camera = Properties.camera;

            var target = Properties.missile.transform;

            var position = camera.transform.position;


            // A lerp with t = deltaTime × transitionSpeed closes a fixed share of the remaining
            // gap each frame, so the offsets approach the targets without landing on them. At 60
            // fps and speed 1 that share is about 1.7 percent per frame; a t of 1 or more snaps
            // straight to the target.
            currentFollowOffset = Vector3.Lerp(currentFollowOffset, Properties.followOffset, Time.deltaTime * Properties.transitionSpeed);
            currentLookOffset = Vector3.Lerp(currentLookOffset, Properties.lookOffset, Time.deltaTime * Properties.transitionSpeed);
            // rotate
            Vector3 lookPoint = target.position;
            // The offset is applied along the missile's right, up and forward axes, so it turns
            // with the missile.
            lookPoint += currentLookOffset.x * target.transform.right;
            lookPoint += currentLookOffset.y * target.transform.up;
            lookPoint += currentLookOffset.z * target.transform.forward;

            var lookDirection = lookPoint - camera.transform.position;
            // Using the missile's up vector makes the camera roll with the missile.
            var rotation = Quaternion.LookRotation(lookDirection.normalized, target.up);

            camera.transform.rotation = Quaternion.Lerp(camera.transform.rotation, rotation, Time.deltaTime * Properties.lookSpeed);


            // position
            position = target.position;
            position += currentFollowOffset.x * target.transform.right;
            position += currentFollowOffset.y * target.transform.up;
            position += currentFollowOffset.z * target.transform.forward;

            var oldCameraPosition = camera.transform.position;
            camera.transform.position = Vector3.Lerp(camera.transform.position, position, Time.deltaTime * Properties.moveSpeed);
            // Records the camera's displacement this frame, not divided by frame time.
            lastVelocity = camera.transform.position - oldCameraPosition;
        }

        public override CameraStateType TransferToState()
        {
            // A destroyed or unassigned missile compares equal to null here, and the state then
            // returns STATE_NONE.
            if (Properties.missile == null)
            {
                return CameraStateType.STATE_NONE;
            }

            var nextState = CameraStateType.STATE_NONE;
            switch (Properties.missile.CurrentState)
            {
                case objects.vehicles.missile.Missile.MissileState.Chrashed:
                    // Clears the direction on the crashed state's properties before handing over
                    // to that state.
                    this.CameraController.MissileCrashedProperties.initialDirection = Vector3.zero;
                    nextState = CameraStateType.STATE_MISSILE_CRASHED;
                    break;
                case objects.vehicles.missile.Missile.MissileState.Exploded:
                    nextState = CameraStateType.STATE_MISSILE_HIT;
                    break;
                default:
                    nextState = CameraStateType.STATE_NONE;
                    break;

            }

            return nextState;
        }
    }
}
