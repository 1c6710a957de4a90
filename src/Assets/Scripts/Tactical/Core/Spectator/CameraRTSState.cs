/*
 * Controls an overhead strategy-style camera. The mouse wheel zooms by moving the camera
 * vertically and tilting it, while the keyboard axes and middle-button drag move it across the
 * level. Optional screen-border scrolling also moves it when the cursor is near an edge. All
 * movement for a frame is summed in world axes, and any axis whose result would leave the level
 * square or the zoom height range is dropped for that frame.
 */
using System;

using UnityStandardAssets.CrossPlatformInput;

namespace tactical.camera
{
    using UnityEngine;

    public class CameraRTSState : CameraBaseState
    {
        [Serializable]
        public class RTSProperties
        {
            public bool MouseAtScreenBorderMovesCamera;
            public float LevelArea = 1000f;
            public float ScrollArea = 25f;
            public float ScrollSpeed = 25f;
            public float DragSpeed = 100f;

            public float ZoomSpeed = 25f;
            public float ZoomMin = 20f;
            public float ZoomMax = 100f;

            public float PanSpeed = 50f;
            public float PanAngleMin = 25f;
            public float PanAngleMax = 30f;

        }

        public RTSProperties Properties
        {
            get;
            set;
        }

        /// <summary>
        /// Copies of Properties taken in Initialize; editing Properties later has no effect until
        /// Initialize runs again.
        /// </summary>
        private float LevelArea;
        private float ScrollArea;
        private float ScrollSpeed;
        private float DragSpeed;
        private float ZoomSpeed;
        private float ZoomMin;
        private float ZoomMax;
        private float PanSpeed;
        private float PanAngleMin;
        private float PanAngleMax;
        private bool MouseAtScreenBorderMovesCamera;

        public override void Initialize()
        {
            LevelArea = Properties.LevelArea;
            ScrollArea = Properties.ScrollArea;
            ScrollSpeed = Properties.ScrollSpeed;
            DragSpeed = Properties.DragSpeed;

            ZoomSpeed = Properties.ZoomSpeed;
            ZoomMin = Properties.ZoomMin;
            ZoomMax = Properties.ZoomMax;

            PanSpeed = Properties.PanSpeed;
            PanAngleMin = Properties.PanAngleMin;
            PanAngleMax = Properties.PanAngleMax;

            MouseAtScreenBorderMovesCamera = Properties.MouseAtScreenBorderMovesCamera;
        }

        public override void Start()
        {
        }

        public override void Update()
        {
            var movement = Vector3.zero;

            // ZoomSpeed enters here and again below, so the height step scales with its square.
            // Example: wheel 0.1, ZoomSpeed 25 and 0.02 s give zoomChange 0.05 and a step of 1.25
            // units down.
            var zoomChange = CrossPlatformInputManager.GetAxis("Mouse ScrollWheel") * ZoomSpeed * Time.deltaTime;
            
            if (zoomChange != 0f)
            {
                movement -= Vector3.up * ZoomSpeed * zoomChange;
            }
            
            // The tilt moves against the zoom: scrolling in lowers the pitch and scrolling out
            // raises it, clamped to the pan angle range.
            var newPanAngle = CameraComponent.transform.eulerAngles.x - zoomChange * PanSpeed;
            newPanAngle = Mathf.Clamp(newPanAngle, PanAngleMin, PanAngleMax);

            // The tilt is written when zooming out or while the camera is below half of ZoomMax,
            // so it can clamp the pitch even with no wheel input. Writing eulerAngles this way
            // resets yaw and roll to zero.
            if (zoomChange < 0 || CameraComponent.transform.position.y < ZoomMax / 2f)
            {
                CameraComponent.transform.eulerAngles = new Vector3(newPanAngle, 0f, 0f);
            }

            movement += new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));

            if (Input.GetMouseButton(2))
            {
                // Subtracting the mouse delta moves the camera opposite to the drag, so the ground
                // follows the cursor.
                movement -= new Vector3(CrossPlatformInputManager.GetAxis("Mouse X") * DragSpeed * Time.deltaTime, 0f, CrossPlatformInputManager.GetAxis("Mouse Y") * DragSpeed * Time.deltaTime);
            }
            else
            {
                // Border scrolling applies only when not dragging and with the option on;
                // ScrollArea is the width in pixels of each edge band.
                if (MouseAtScreenBorderMovesCamera)
                {
                    if (CrossPlatformInputManager.mousePosition.x < ScrollArea)
                    {
                        movement += Vector3.right * -ScrollSpeed * Time.deltaTime;
                    }

                    if (CrossPlatformInputManager.mousePosition.x >= Screen.width - ScrollArea)
                    {
                        movement += Vector3.right * ScrollSpeed * Time.deltaTime;
                    }

                    if (CrossPlatformInputManager.mousePosition.y < ScrollArea)
                    {
                        movement += Vector3.forward * -ScrollSpeed * Time.deltaTime;
                    }

                    if (CrossPlatformInputManager.mousePosition.y > Screen.height - ScrollArea)
                    {
                        movement += Vector3.forward * ScrollSpeed * Time.deltaTime;
                    }
                }
            }

            // The bounds are tested against where the full step would land.
            var targetLocation = CameraComponent.transform.position + movement;

            // An axis that would cross its bound loses its whole step this frame instead of being
            // clamped, so the camera can stop up to one step short of the edge.
            if (targetLocation.x < -LevelArea || LevelArea < targetLocation.x)
            {
                movement.x = 0f;
            }

            if (targetLocation.y < ZoomMin || ZoomMax < targetLocation.y)
            {
                movement.y = 0f;
            }

            if (targetLocation.z < -LevelArea || LevelArea < targetLocation.z)
            {
                movement.z = 0f;
            }

            CameraComponent.transform.position += movement;
        }

        public override CameraStateType TransferToState()
        {
            // Always STATE_NONE, whatever the input.
            return CameraStateType.STATE_NONE;
        }
    }
}
