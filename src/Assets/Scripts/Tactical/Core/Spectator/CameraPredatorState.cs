/*
 * Follows a Predator vehicle with a camera held at a fixed offset in the vehicle's own axes,
 * turning toward a look point also set in those axes. Both the turn and the move are eased by
 * frame-time lerps. Once the vehicle is no longer in flight, the state also clears the game mode's
 * WaitForCameraState flag every frame. It never requests a move to another camera state.
 */
using System;

using UnityEngine;

namespace tactical.camera
{
    public class CameraPredatorState : CameraBaseState
    {
        [Serializable]
        public class PredatorProperties
        {
            public Camera camera;
            public tactical.objects.vehicles.Predator vehicle;
            public tactical.gamemode.predator.PredatorGameMode predatorGameMode;
            public Vector3 followOffset;
            public Vector3 lookOffset;
            public float cameraFieldOfView = 60.0f;

            public float moveSpeed = 1.0f;

            public float lookSpeed = 1.0f;

        }

        public PredatorProperties Properties
        {
            get;
            set;
        }

        [SerializeField]
        private float speed = 1.0f;
        private Vector3 lastVelocity;

        /// <summary>
        /// Missing references only log warnings here; LateUpdate then skips all work while the
        /// camera or vehicle is missing.
        /// </summary>
        public override void Initialize()
        {
            if (Properties.vehicle == null)
            {
                Debug.LogWarning("CameraPredatorState: No vehicle assigned");
            }

            if (Properties.camera == null)
            {
                Debug.LogWarning("CameraPredatorState: No camera assigned");
            }

            if (Properties.camera != null)
                lastVelocity = Properties.camera.transform.forward;
        }

        public override void Start()
        {
            if (Properties.camera != null)
                Properties.camera.fieldOfView = Properties.cameraFieldOfView;
        }

        public override void LateUpdate()
        {
            if (Properties.camera == null || Properties.vehicle == null)
                return;

            // Runs every late frame after the vehicle leaves InFlight, for as long as this state
            // stays active.
            if (Properties.predatorGameMode != null && Properties.vehicle.CurrentState != tactical.objects.vehicles.Predator.PredatorState.InFlight)
            {
                Properties.predatorGameMode.WaitForCameraState = false;
            }

            var camera = Properties.camera;

            var target = Properties.vehicle.transform;

            var position = camera.transform.position;

            // rotate
            Vector3 lookPoint = target.position;
            // The look offset is measured along the vehicle's right, up and forward axes, so the
            // aim point turns and rolls with it.
            lookPoint += Properties.lookOffset.x * target.transform.right;
            lookPoint += Properties.lookOffset.y * target.transform.up;
            lookPoint += Properties.lookOffset.z * target.transform.forward;

            var lookDirection = lookPoint - camera.transform.position;
            var rotation = Quaternion.LookRotation(lookDirection.normalized, target.up);

            // Turns a share of deltaTime × lookSpeed toward the target rotation each frame; with
            // the vehicle's up as the up vector, the camera banks with the vehicle.
            camera.transform.rotation = Quaternion.Lerp(camera.transform.rotation, rotation, Time.deltaTime * Properties.lookSpeed);


            // position
            position = target.position;
            position += Properties.followOffset.x * target.transform.right;
            position += Properties.followOffset.y * target.transform.up;
            position += Properties.followOffset.z * target.transform.forward;

            var oldCameraPosition = camera.transform.position;
            // Moves a share of deltaTime × moveSpeed of the remaining gap each frame. Example: at
            // 30 fps with moveSpeed 3, the camera covers 10 percent of the distance per frame.
            camera.transform.position = Vector3.Lerp(camera.transform.position, position, Time.deltaTime * Properties.moveSpeed);
            lastVelocity = camera.transform.position - oldCameraPosition;
        }

        public override CameraStateType TransferToState()
        {
            // Always STATE_NONE, whatever the vehicle does.
            var nextState = CameraStateType.STATE_NONE;

            return nextState;
        }
    }
}
