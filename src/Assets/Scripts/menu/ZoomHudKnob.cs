/*
 * Turns touch input into a sniper scope zoom level and hands it to the camera's sniper rifle
 * state. Only on mobile platforms, Update chooses a mode from the active rifle's movement type: by
 * default a finger that begins on this object's UI collider is tracked by fingerId and its
 * vertical drag changes zoomAmount and scrolls the knob texture; in HITMAN mode a two-finger pinch
 * changes zoomAmount and sets a shared GameHelpers flag. Both paths clamp zoomAmount and call
 * Zoom. Entering the scope resets zoom and sets the field of view from the rifle's minimum zoom.
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.camera;
using tactical.objects.weapons;
using tactical.gamemode.sniper;

namespace tactical.menu
{
    public class ZoomHudKnob : MonoBehaviour
    {
        [SerializeField]
        private Vector3 rotationAxis;
        [SerializeField]
        private RawImage zoomImage;

        private CameraController cameraController;
        /// <summary>
        /// Current zoom level, clamped between 0 and maxZoomAmount (7.5 after Start), and reset to
        /// 0 on enable and on scope entry.
        /// </summary>
        public float zoomAmount;
        private float maxZoomAmount;
        private float zoomSpeed = 1.4f;
        private bool startedZoom = false;

        private Camera hudCamera;
        private UnityStandardAssets.CrossPlatformInput.Joystick joystick;

        private Vector2 oldPos;
        private int uiLayerMask;
        private float startUVScroll;

        /// <summary>
        /// fingerId of the touch that owns the knob, or -1000 when no finger owns it; Update tests
        /// against -1000 as the free marker.
        /// </summary>
        public int zoomKnobTouchIndex { get; set; }

        public static string name1 = "hi";

        GUIStyle style = new GUIStyle();

        void Start()
        {
            zoomAmount = 0;
            maxZoomAmount = 7.5f;
            cameraController = FindObjectOfType<CameraController>();
            // The knob is hit-tested with rays from this camera rather than the main camera.
            hudCamera = GameObject.Find("HudCamera").GetComponent<Camera>();

            if (!hudCamera)
                Debug.LogError("HudCamera is missing, make sure to use the Main Camera prefab");

            zoomKnobTouchIndex = -1000;
            joystick = FindObjectOfType<UnityStandardAssets.CrossPlatformInput.Joystick>();
            // Knob raycasts consider only colliders on the UI layer.
            uiLayerMask = LayerMask.GetMask("UI");

            startUVScroll = zoomImage.uvRect.y;
        }

        void OnEnable()
        {
            // Each re-enable starts the zoom level from zero; the camera only sees it at the next
            // Zoom call.
            zoomAmount = 0;
        }

        void Update()
        {
            // Touch handling runs only on iPhone and Android players; on other platforms Update
            // does nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                switch (ActiveSniperRifle.Instance.movementType)
                {
                    // Any movement type other than HITMAN uses the drag knob.
                    default:
                        if (Input.touchCount > 0)
                        {
                            for (int i = 0; i < Input.touchCount; i++)
                            {
                                // Until the scope entry has been seen, every touch resets the drag
                                // origin, zoom and owner, so the knob can be grabbed only from the
                                // frame after scoping in.
                                if (!startedZoom)
                                {
                                    oldPos = Input.GetTouch(i).position;
                                    zoomAmount = 0;
                                    zoomKnobTouchIndex = -1000;
                                }

                                // No finger owns the knob yet, so look for a touch that has just
                                // begun over this object.
                                if (zoomKnobTouchIndex == -1000)
                                {
                                    if (Input.GetTouch(i).phase == TouchPhase.Began)
                                    {
                                        RaycastHit hit;
                                        Ray ray = hudCamera.ScreenPointToRay(Input.GetTouch(i).position);
                                        if (Physics.Raycast(ray, out hit, float.MaxValue, uiLayerMask)) // Is this triggered by our zoom knob?
                                        {
                                            if (hit.collider.gameObject == this.gameObject)
                                            {
                                                zoomKnobTouchIndex = Input.GetTouch(i).fingerId;
                                                oldPos = Input.GetTouch(i).position;
                                                // Once the knob is claimed, the other touches are
                                                // not scanned this frame.
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {

                                    if (Input.GetTouch(i).fingerId == zoomKnobTouchIndex)
                                    { // Have we begun to zoom?
                                        // Lifting the owning finger frees the knob, and continue
                                        // skips the move check for that touch.
                                        if (Input.GetTouch(i).phase == TouchPhase.Ended)
                                        {
                                            zoomKnobTouchIndex = -1000;
                                            continue;
                                        }
                                    }

                                    if (Input.GetTouch(i).fingerId == zoomKnobTouchIndex)
                                    { // Have we begun to zoom?
                                        if (Input.GetTouch(i).phase == TouchPhase.Moved)
                                        {
                                            // Zoom changes by pixel drag times frame time times
                                            // 1.4: a 50-pixel upward move over 0.02 s adds 50 ×
                                            // 0.02 × 1.4 = 1.4, and a downward move lowers it.
                                            zoomAmount += (Input.GetTouch(i).position.y - oldPos.y) * Time.unscaledDeltaTime * zoomSpeed;
                                            // The texture offset moves against the drag direction
                                            // at a fixed 0.1 rate.
                                            float yValue = zoomImage.uvRect.y - (Input.GetTouch(i).position.y - oldPos.y) * Time.unscaledDeltaTime * 0.1f;

                                            zoomAmount = Mathf.Clamp(zoomAmount, 0, maxZoomAmount);

                                            // The texture scrolls only while zoom is strictly
                                            // inside its range, so dragging past either end leaves
                                            // the image still while zoom stays clamped.
                                            if (zoomAmount >= 0.00001f && zoomAmount <= maxZoomAmount - 0.00001f)
                                            {
                                                zoomImage.uvRect = new Rect(zoomImage.uvRect.x, yValue, zoomImage.uvRect.width, zoomImage.uvRect.height);
                                            }

                                            Zoom();
                                            // Moving the drag origin to the current position makes
                                            // each frame count only that frame's movement.
                                            oldPos = Input.GetTouch(i).position;
                                        }
                                    }
                                }

                            }
                        }
                        break;
                    case Rifle.CameraMovementType.HITMAN:

                        // Pinch zoom needs exactly two touches, with no moving touch or button
                        // press recorded in GameHelpers.
                        if (Input.touchCount == 2 && !GameHelpers.TouchIsMoving && !GameHelpers.ButtonPressedLastFrame)
                        {
                            GameHelpers.IsZooming = true;

                            Touch oneFingerTouch = Input.GetTouch(0);
                            Touch twoFingerTouch = Input.GetTouch(1);

                            // Previous positions are rebuilt from deltaPosition so finger spacing
                            // can be compared across frames.
                            Vector2 oneFingerTouchPrevPos = oneFingerTouch.position - oneFingerTouch.deltaPosition;
                            Vector2 twoFingerTouchPrevPos = twoFingerTouch.position - twoFingerTouch.deltaPosition;

                            float prevTouchDeltaMag = (oneFingerTouchPrevPos - twoFingerTouchPrevPos).magnitude;
                            float touchDeltaMag = (oneFingerTouch.position - twoFingerTouch.position).magnitude;

                            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                            // The difference is positive when the fingers close, so its negation
                            // zooms in on a spread: spacing going from 200 to 220 pixels over
                            // 0.016 s adds 20 × 0.016 × 14 = 4.48.
                            zoomAmount += -deltaMagnitudeDiff * Time.unscaledDeltaTime * (zoomSpeed * 10);

                            zoomAmount = Mathf.Clamp(zoomAmount, 0, maxZoomAmount);
                            Zoom();
                        } else if (GameHelpers.IsZooming && Input.touchCount == 0)
                        {
                            GameHelpers.IsZooming = false;
                        }
                        break;
                }

                // On the first in-scope frame the zoom resets and the field of view becomes 60
                // divided by the rifle's MinZoom; MinZoom 4 gives 15 degrees.
                if (ActiveSniperRifle.Instance.IsInScope && !startedZoom)
                {
                    zoomAmount = 0;
                    startedZoom = true;
                    Camera.main.fieldOfView = 60 / ActiveSniperRifle.Instance.RifleProperties.General.MinZoom;
                } else
                {
                    // Otherwise startedZoom follows the scope state, so leaving the scope rearms
                    // the reset for the next entry.
                    startedZoom = ActiveSniperRifle.Instance.IsInScope;
                }
            }
        }

        public void Zoom()
        {
            // The zoom is passed on only when a camera controller exists and its active state is a
            // CameraSniperRifleState; otherwise Zoom does nothing.
            if (cameraController && cameraController.ActiveState as CameraSniperRifleState != null)
                ((CameraSniperRifleState)cameraController.ActiveState).UpdateZoom(zoomAmount, maxZoomAmount);
        }
    }
}
