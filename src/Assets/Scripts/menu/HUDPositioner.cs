/*
 * Places HUD objects relative to the edges of a perspective camera's view. For each item it finds
 * the item's depth along the camera's forward axis, computes the half-height and half-width of the
 * view at that depth, and picks the matching anchor point, a corner or top or bottom center, on
 * that plane. ResetPositions, called at Start, moves each item to its anchor point plus its stored
 * offset, so the item keeps its distance from the screen edge as the aspect ratio changes.
 * SavePositions does the reverse, storing each item's current offset from its anchor.
 */
using UnityEngine;

namespace tactical
{
    namespace menu
    {
        public class HUDPositioner : MonoBehaviour
        {
            /// <summary>
            /// The six points an item can be pinned to; left and right use the half-width, upper
            /// and lower use the half-height, and the Center entries stay on the camera's vertical
            /// centerline.
            /// </summary>
            private enum AnchorPoint
            {
                UpperLeft,
                UpperCenter,
                UpperRight,
                LowerLeft,
                LowerCenter,
                LowerRight
            }

            /// <summary>
            /// One positioned object: its transform, the anchor it is pinned to, and its
            /// world-space offset from that anchor, as set in the inspector or by SavePositions.
            /// </summary>
            [System.Serializable]
            private class HUDItem
            {
                public Transform hudItem = null;
                /// <summary>
                /// new AnchorPoint() is the enum's zero value, UpperLeft.
                /// </summary>
                public AnchorPoint anchor = new AnchorPoint();
                /// <summary>
                /// Added directly to the anchor point in world space, so it does not scale with
                /// depth.
                /// </summary>
                public Vector3 offset = Vector3.zero;
            }

            [SerializeField]
            private Camera hudCamera = null;

            [SerializeField]
            private HUDItem[] hudItems = null;

            private void Start()
            {
                ResetPositions();
            }

            private void Update()
            {

            }

            private void SavePositions()
            {
                // Without a camera nothing is computed; hudItems is not checked and must be
                // assigned.
                if (!hudCamera)
                {
                    Debug.Log("No HUD camera assigned in inspector");
                    return;
                }

                for (int i = 0; i < hudItems.Length; ++i)
                {
                    HUDItem currentItem = hudItems[i];

                    currentItem.offset = CalculateOffset(currentItem);
                }
            }

            /// <summary>
            /// Returns the item's position minus its anchor point, built exactly as in
            /// RePositionItems, so feeding this offset back through RePositionItems reproduces the
            /// current position.
            /// </summary>
            private Vector3 CalculateOffset(HUDItem item)
            {
                Vector3 result = Vector3.zero;

                Transform cameraTransform = this.hudCamera.transform;
                Transform itemTransform = item.hudItem;

                // Straight-line distance from the camera to the item.
                float currentInterpolate = Vector3.Distance(itemTransform.position, cameraTransform.position);

                Vector3 itemCameraVector = itemTransform.position - cameraTransform.position;

                Vector3 cameraDirectionVector = cameraTransform.forward;

                // Projecting that distance onto the camera's forward axis with the cosine of this
                // angle gives the item's depth in view. Example: an item 10 units away and 60
                // degrees off axis has a depth of 5.
                float currentAngle = Vector3.Angle(itemCameraVector, cameraDirectionVector);

                float radAngle = currentAngle * Mathf.Deg2Rad;
                float cosAngle = Mathf.Cos(radAngle);
                float currentDistance = (cosAngle * currentInterpolate);

                Vector3 pointNearCenter = cameraTransform.position;

                float fov = this.hudCamera.fieldOfView;
                // fieldOfView is the camera's full vertical angle, so half of it gives the
                // half-height at a given depth.
                float radFov = (fov / 2f) * Mathf.Deg2Rad;

                float aspect = this.hudCamera.aspect;

                // Example: depth 5 and a 60-degree field of view give a half-height of 5 * tan 30
                // = about 2.89, and with aspect 16/9 a half-width of about 5.13.
                float halfHeightAtCurrent = currentDistance * Mathf.Tan(radFov);
                float halfWidthAtCurrent = halfHeightAtCurrent * aspect;

                Vector3 desiredPosition = Vector3.zero;

                switch (item.anchor)
                {
                    case AnchorPoint.UpperLeft:
                        // Each anchor starts at the camera, moves sideways by the half-width, up
                        // or down by the half-height and forward by the depth, giving a corner or
                        // edge point of the view plane at the item's depth.
                        desiredPosition = pointNearCenter - (cameraTransform.right * (halfWidthAtCurrent));
                        desiredPosition += (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.UpperCenter:
                        // A sideways move of zero keeps the Center anchors on the centerline.
                        desiredPosition = pointNearCenter - (cameraTransform.right * (0f));
                        desiredPosition += (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.UpperRight:
                        desiredPosition = pointNearCenter + (cameraTransform.right * (halfWidthAtCurrent));
                        desiredPosition += (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.LowerLeft:
                        desiredPosition = pointNearCenter - (cameraTransform.right * (halfWidthAtCurrent));
                        desiredPosition -= (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.LowerCenter:
                        desiredPosition = pointNearCenter + (cameraTransform.right * (0f));
                        desiredPosition -= (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.LowerRight:
                        desiredPosition = pointNearCenter + (cameraTransform.right * (halfWidthAtCurrent));
                        desiredPosition -= (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                }

                // The offset is what the item adds to its anchor, measured in world space.
                result = itemTransform.position - desiredPosition;

                return result;
            }



            /// <summary>
            /// Applies the stored offsets once at Start; later camera or aspect changes are not
            /// followed.
            /// </summary>
            private void ResetPositions()
            {
                if (!hudCamera)
                {
                    Debug.Log("No HUD camera assigned in inspector");
                    return;
                }

                for (int i = 0; i < hudItems.Length; ++i)
                {
                    RePositionItems(hudItems[i]);
                }
            }

            private void RePositionItems(HUDItem item)
            {
                // Offset stored in the inspector or by SavePositions.
                Vector3 offsetFromScreenEdge = item.offset;

                Transform cameraTransform = this.hudCamera.transform;
                Transform itemTransform = item.hudItem;

                // Same depth and view-size maths as CalculateOffset, measured from the item's
                // position before it is moved.
                float currentInterpolate = Vector3.Distance(itemTransform.position, cameraTransform.position);

                Vector3 itemCameraVector = itemTransform.position - cameraTransform.position;

                Vector3 cameraDirectionVector = cameraTransform.forward;

                float currentAngle = Vector3.Angle(itemCameraVector, cameraDirectionVector);

                float radAngle = currentAngle * Mathf.Deg2Rad;
                float cosAngle = Mathf.Cos(radAngle);
                float currentDistance = (cosAngle * currentInterpolate);

                Vector3 pointNearCenter = cameraTransform.position;

                float fov = this.hudCamera.fieldOfView;
                float radFov = (fov / 2f) * Mathf.Deg2Rad;

                float aspect = this.hudCamera.aspect;

                float halfHeightAtCurrent = currentDistance * Mathf.Tan(radFov);
                float halfWidthAtCurrent = halfHeightAtCurrent * aspect;

                Vector3 desiredPosition = Vector3.zero;

                switch (item.anchor)
                {
                    case AnchorPoint.UpperLeft:
                        desiredPosition = pointNearCenter - (cameraTransform.right * (halfWidthAtCurrent));
                        desiredPosition += (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.UpperCenter:
                        desiredPosition = pointNearCenter - (cameraTransform.right * (0f));
                        desiredPosition += (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.UpperRight:
                        desiredPosition = pointNearCenter + (cameraTransform.right * (halfWidthAtCurrent));
                        desiredPosition += (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.LowerLeft:
                        desiredPosition = pointNearCenter - (cameraTransform.right * (halfWidthAtCurrent));
                        desiredPosition -= (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.LowerCenter:
                        desiredPosition = pointNearCenter + (cameraTransform.right * (0f));
                        desiredPosition -= (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                    case AnchorPoint.LowerRight:
                        desiredPosition = pointNearCenter + (cameraTransform.right * (halfWidthAtCurrent));
                        desiredPosition -= (cameraTransform.up * halfHeightAtCurrent);
                        desiredPosition += (cameraTransform.forward * currentDistance);
                        break;
                }

                // Final position is the anchor at the item's depth plus the stored offset.
                itemTransform.position = desiredPosition + offsetFromScreenEdge;
            }
        }
    }
}
