/*
 * Places a screen-space icon over this object's world position every frame and keeps a
 * scan-progress slider for it. Start builds the runtime pieces first: a slider canvas instance, an
 * Animator on the "MarkerIcon" child and an optional text element. It then registers the marker
 * with MarkerSystem, so Update depends on fields that Start fills. Update reads the public
 * IsActive, IsScanning and ActivationTimeLeft values. It clamps the icon to a circle or a
 * rectangle according to MarkerSystem's render mode, and shows the slider only while the marker is
 * scanning but not yet active. The marker text appears once the animator has left
 * "MarkerStartAnim".
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.misc;
using UnityEngine.UI.Extensions;

namespace tactical.markersystem
{
    public class Marker : MonoBehaviour
    {
        /// <summary>
        /// When false, the raw screen position is used without clamping, so the icon can leave the
        /// screen.
        /// </summary>
        [SerializeField]
        private bool stayOnScreen = true;

        /// <summary>
        /// Prefab instantiated under this marker in Start. It needs a Billboard component, which
        /// Start uses without a null check, and a Slider somewhere in its children.
        /// </summary>
        [SerializeField]
        public GameObject SliderCanvas;
        private Slider slider;

        [SerializeField]
        private MarkerTypes markerType;
        public MarkerTypes MarkerType
        {
            get { return markerType; }
        }
        /// <summary>
        /// Divided by MarkerSystem.MarkerActivationTime in RenderScanMeter to get the slider fill.
        /// </summary>
        [HideInInspector]
        public float ActivationTimeLeft;

        [SerializeField]
        private bool activeOnStart;

        /// <summary>
        /// Only a non-empty value makes Start create the text element. If it is empty, no text is
        /// handled at all.
        /// </summary>
        [SerializeField]
        private string markerText = string.Empty;
        [SerializeField]
        private int markerTextSize = 25;
        [SerializeField]
        private Color markerTextColor = Color.white;
        [SerializeField]
        private Font markerTextFont;
        /// <summary>
        /// Local offset from the icon, since the text object is parented to MarkerIcon.
        /// </summary>
        [SerializeField]
        private Vector3 markerTextOffset = new Vector3(0, -24f, 0);

        /// <summary>
        /// These flags only matter when markerText is non-empty. Start then hands the created Text
        /// to a SupplyDropCountdown or a SupplyDropSelfDestruct on myFlareParent, and iAmAFlare
        /// wins if both are set.
        /// </summary>
        public bool iAmAFlare;
        public bool iSupplyDropAFlare;
        public GameObject myFlareParent;

        /// <summary>
        /// Latch so EnableText runs only once, after the start animation ends.
        /// </summary>
        private bool markerTextEnabled;
        private RectTransform markerIconTransform;
        private Text markerTextComponent;
        private Image markerIconImage;
        private bool handleMarkerText;
        public RectTransform MarkerIconTransform { get { return markerIconTransform; } }
        private Transform textPanelTransform;

        private Transform objectTransform;
        private Animator animator;
        /// <summary>
        /// Recomputed every Update, so the clamping follows changes in resolution.
        /// </summary>
        private float screenHalfWidth;
        private float screenHalfHeight;
        public float ScanBlockedMarkerTime { get; set; }

        public bool IsActive { get; set; }
        public bool IsScanning { get; set; }

        void Start()
        {
            if (SliderCanvas != null)
            {
                GameObject GO = Instantiate(SliderCanvas) as GameObject;
                GO.transform.SetParent(this.transform);
                GO.transform.localPosition = Vector3.zero;
                Billboard billboard = GO.GetComponent<Billboard>();
                billboard.scaleCanvasByDistance = false;
                billboard.scaleCanvasByCameraFOV = true;
                slider = GO.GetComponentInChildren<Slider>();
            }
            if (slider != null)
            {
                slider.value = 0;
            }

            screenHalfWidth = Screen.width / 2.0f;
            screenHalfHeight = Screen.height / 2.0f;
            // The tracked object is this marker's parent. StartPanToTarget searches under it.
            objectTransform = this.transform.parent;

            // The cast assumes MarkerIcon is a RectTransform. If the child is missing, the
            // following GetComponent call throws.
            markerIconTransform = (RectTransform)this.transform.Find("MarkerIcon");
            markerIconImage = markerIconTransform.GetComponent<Image>();

            // The Panel child is optional. Every later use checks it for null.
            textPanelTransform = (RectTransform)markerIconTransform.Find("Panel");

            // The Animator starts disabled unless activeOnStart is set. Unscaled time keeps it
            // animating when Time.timeScale is 0.
            animator = markerIconTransform.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = Resources.Load("Animators/MarkerIcon") as RuntimeAnimatorController;
            animator.enabled = activeOnStart;
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;

            /* If we have marker text, create the text element */
            handleMarkerText = (markerText.Length > 0) ? true : false;
            if (handleMarkerText)
            {
                // Created hidden. Update shows it through EnableText only after the start
                // animation.
                GameObject textGameObject = new GameObject("MarkerText");
                textGameObject.transform.SetParent(this.transform.Find("MarkerIcon"));
                markerTextComponent = textGameObject.AddComponent<Text>();
                textGameObject.AddComponent<BestFitOutline>();
               
                if (iAmAFlare && myFlareParent)
                {
                    myFlareParent.GetComponent<SupplyDropCountdown>().text = this.markerTextComponent;
                }
                else if (iSupplyDropAFlare && myFlareParent)
                {
                    myFlareParent.GetComponent<SupplyDropSelfDestruct>().text = this.markerTextComponent;
                }

                markerTextComponent.text = markerText;
                markerTextComponent.alignment = TextAnchor.MiddleCenter;
                markerTextComponent.font = markerTextFont;
                markerTextComponent.color = markerTextColor;
                markerTextComponent.fontSize = markerTextSize;
                // Overflow keeps long labels on one line instead of wrapping them inside the rect.
                markerTextComponent.horizontalOverflow = HorizontalWrapMode.Overflow;

                RectTransform rectTransform = textGameObject.transform as RectTransform;
                rectTransform.localPosition = markerTextOffset;
                rectTransform.localRotation = Quaternion.identity;

                textGameObject.SetActive(false);
            }

            if (textPanelTransform != null)
            {
                textPanelTransform.gameObject.SetActive(false);
            }

            // Registration comes last, so MarkerSystem only sees a fully built marker.
            MarkerSystem.AddMarker(this, activeOnStart);
        }

        void OnDestroy()
        {
            MarkerSystem.RemoveMarker(this);
            if (markerIconTransform != null)
            {
                Destroy(markerIconTransform.gameObject);
                markerIconTransform = null;
            }
        }

        void OnDisable()
        {
            if (markerIconTransform != null)
            {
                markerIconTransform.gameObject.SetActive(false);
            }
        }

        public void Activate()
        {
            StartAnimator();
            if (textPanelTransform != null)
            {
                textPanelTransform.gameObject.SetActive(true);
            }
        }

        private void EnableText()
        {
            markerTextComponent.text = markerText;
            markerTextComponent.gameObject.SetActive(true);
        }

        void Update()
        {
            // Set from IsActive every frame. The Calculate methods may switch it off again in the
            // same frame when the marker is behind the camera.
            markerIconImage.enabled = this.IsActive;

            if (handleMarkerText && !markerTextEnabled)
            {
                // Checks animator layer 0. The text stays hidden while the current state is still
                // "MarkerStartAnim".
                if (!animator.GetCurrentAnimatorStateInfo(0).IsName("MarkerStartAnim"))
                {
                    EnableText();
                    markerTextEnabled = true;
                }
            }

            screenHalfWidth = Screen.width / 2.0f;
            screenHalfHeight = Screen.height / 2.0f;
            if (IsActive)
            {
                Vector3 iconPos;
                if (MarkerSystem.GetRenderMode() == MarkerSystemRenderMode.CircleMode)
                {
                    iconPos = CalculateAreaCircleMode();
                }
                else
                {
                    iconPos = CalculateAreaRectMode();
                }
                markerIconTransform.position = iconPos;
            }

            // The meter shows only while scanning and not yet active. The slider's parent object
            // is what gets toggled.
            if ((!IsActive && IsScanning))
            {
                if (slider != null)
                {
                    slider.transform.parent.gameObject.SetActive(true);
                }
                RenderScanMeter();
            }
            else if(slider != null)
            {
                slider.transform.parent.gameObject.SetActive(false);
            }
        }

        private void RenderScanMeter()
        {
            // Fill rises as the time left falls. For example, with MarkerActivationTime 2 and
            // ActivationTimeLeft 0.5, the fill is 1 - 0.25 = 0.75.
            float val = 1 - (ActivationTimeLeft / MarkerSystem.MarkerActivationTime);
            if (slider != null)
            {
                slider.value = val;
            }
        }

        public void StartPanToTarget()
        {
            // Does nothing if the scene object is absent. A child named "AttackTransform" of the
            // tracked object is preferred over the object itself as the pan target.
            GameObject parametersGO = GameObject.Find("_SniperSceneParameters");
            if (parametersGO != null)
            {
                FollowTarget panTarget = parametersGO.GetComponentInChildren<FollowTarget>();
                panTarget.isMarkerTarget = true;

                Transform attackTransform = objectTransform.Find("AttackTransform");
                if (attackTransform != null)
                {
                    panTarget.AddTarget(attackTransform);
                }
                else
                {
                    panTarget.AddTarget(objectTransform);
                }
                panTarget.WakeUp();
            }
        }

        private Vector3 CalculateAreaCircleMode()
        {
            Vector3 dirToMarker = (transform.position - Camera.main.transform.position).normalized;
            // A positive dot product means the marker is in front of the camera. Points behind it
            // would project to mirrored screen positions, so the icon is hidden there and zero is
            // returned.
            if (Vector3.Dot(dirToMarker, Camera.main.transform.forward) > 0)
            {
                Vector3 iconPos = Camera.main.WorldToScreenPoint(this.transform.position);
                // Depth is zeroed so it does not count toward the distance from the centre.
                iconPos.z = 0;
                // Radius of the clamping circle. For example, at 1080 px height with a factor of
                // 0.8, the radius is 540 × 0.8 = 432 px, and an offset of (600, 0) from centre
                // becomes (432, 0).
                float clampHeigth = screenHalfHeight * MarkerSystem.ClampCircleScreenHeightFactor;

                Vector3 fromCenterPos = iconPos - new Vector3(screenHalfWidth, screenHalfHeight, 0);
                if (stayOnScreen)
                {
                    if (fromCenterPos.magnitude > clampHeigth)
                    {
                        fromCenterPos.Normalize();
                        fromCenterPos = fromCenterPos * clampHeigth;
                    }
                    iconPos = fromCenterPos + new Vector3(screenHalfWidth, screenHalfHeight, 0);
                }
                return iconPos;
            }
            else
            {
                markerIconImage.enabled = false;
                return Vector3.zero;
            }
        }

        private Vector3 CalculateAreaRectMode()
        {
            Vector3 dirToMarker = (transform.position - Camera.main.transform.position).normalized;
            if (Vector3.Dot(dirToMarker, Camera.main.transform.forward) > 0)
            {
                // Unlike circle mode, the depth from WorldToScreenPoint is kept in z.
                Vector3 iconPos = Camera.main.WorldToScreenPoint(this.transform.position);

                if (stayOnScreen)
                {
                    // Each axis is clamped on its own to ClampRectScreenDistance from the edges.
                    // For example, with a width of 1920 and a distance of 50, x = 1900 becomes
                    // 1870.
                    if (iconPos.x - MarkerSystem.ClampRectScreenDistance < 0)
                    {
                        iconPos.x = MarkerSystem.ClampRectScreenDistance;
                    }
                    else if (iconPos.x + MarkerSystem.ClampRectScreenDistance > Screen.width)
                    {
                        iconPos.x = Screen.width - MarkerSystem.ClampRectScreenDistance;
                    }

                    if (iconPos.y - MarkerSystem.ClampRectScreenDistance < 0)
                    {
                        iconPos.y = MarkerSystem.ClampRectScreenDistance;
                    }
                    else if (iconPos.y + MarkerSystem.ClampRectScreenDistance > Screen.height)
                    {
                        iconPos.y = Screen.height - MarkerSystem.ClampRectScreenDistance;
                    }
                }
                return iconPos;
            }
            else
            {
                markerIconImage.enabled = false;
                return Vector3.zero;
            }
        }

        /// <summary>
        /// Activate has the same effect as this method.
        /// </summary>
        public void StartAnimator()
        {
            animator.enabled = true;
            if (textPanelTransform != null)
            {
                textPanelTransform.gameObject.SetActive(true);
            }
        }
    }
}
