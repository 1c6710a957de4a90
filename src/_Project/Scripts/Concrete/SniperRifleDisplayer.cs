/*
 * Shows a 3D copy of the selected weapon in a store menu and animates it with a state machine that
 * idles, pulses on upgrade, zooms in for touch-rotation inspection, resets, zooms out, and shrinks
 * or grows while weapons change. The public methods only set one-shot flags or swap the model.
 * Update reads those flags once per frame, picks the next state, and then clears them. When the
 * state changes, Update sets the countdown timer and captures the scale, pose and light value the
 * new state animates from. Lighting blends between a locked rig and a normal rig through
 * LightFraction, driven by the weapon's level. Events tell listeners when zooming starts or ends
 * and when weapon changing is blocked or allowed.
 */
using System;
using tactical.gamemode;
using tactical.misc;
using tactical.objects.weapons;
using UnityEngine;

namespace tactical.menu
{
    public class SniperRifleDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Raised when the state machine enters ZoomingIn.
        /// </summary>
        public event Action zoomingIn;
        /// <summary>
        /// Raised when the state machine enters ZoomingOut or TransitioningOut.
        /// </summary>
        public event Action zoomingOut;
        /// <summary>
        /// Raised on entering ZoomingIn, together with zoomingIn; enableChangeWeapon is raised only
        /// on entering Default again.
        /// </summary>
        public event Action disableChangeWeapon;
        public event Action enableChangeWeapon;

        [HideInInspector] public bool changeWeapon;
        [HideInInspector] public bool updateWeaponScale;

        [SerializeField] private Transform weaponParent;
        [SerializeField] private OscillateObject oscillateObject;

        [SerializeField] private Light normalDirectionalLight;
        [SerializeField] private float normalDirectionalLightIntensity = 1.5f;
        [SerializeField] private float normalAmbientLightIntensity = 1f;
        [SerializeField] private Light lockedPointLight;
        [SerializeField] private float lockedPointLightIntensity = 1f;
        [SerializeField] private Light lockedDirectionalLight;
        [SerializeField] private float lockedDirectionalLightIntensity = 1f;
        /// <summary>
        /// Start overwrites the serialized value with the normal light's current intensity, and
        /// Update writes it back when the menu closes.
        /// </summary>
        [SerializeField] private float directionalLightIntensityOutsideWeaponStore;
        [SerializeField] private float zoomInDuration;
        [SerializeField] private float zoomOutDuration;
        [SerializeField] private float rotationSpeed;
        [SerializeField] private float rotationStoppingSpeed;
        [SerializeField] private float rotationStoppingFactor;
        [SerializeField] private float rotationStoppingEpsilon;
        [SerializeField] private float zoomMinDistanceFromCamera;
        [SerializeField] private float zoomMaxDistanceFromCamera;
        [SerializeField] private float inspectInactiveDelay;
        [SerializeField] private float inspectResetDuration;
        [SerializeField] private float inspectStuckTime;
        [SerializeField] private float upgradePulseTime;
        [SerializeField] private bool zoomInIsLit;
        [SerializeField] private bool enableInspectLockedWeapons;

        /// <summary>
        /// These scale targets are uniform, applied to all three axes of weaponParent.
        /// OnStartChangingWeapon replaces the transition time, and the new value also times the
        /// following TransitioningIn.
        /// </summary>
        private float scalingTransitionTime = 0.3f;
        private float scalingMinimumScale = 0.03f;
        private float scalingDefaultScale = 1f;
        private float scalingInspectingScale = 1.2f;
        private float scalingUpgradePulseScale = 1.05f;

        /// <summary>
        /// lastState starts at Default, the enum's zero value, and Start also sets state to
        /// Default. So no entry action runs on the first frame, and enableChangeWeapon is not
        /// raised at startup.
        /// </summary>
        private State state;
        private State lastState;

        /// <summary>
        /// Counts down by deltaTime only while the menu is open. Each timed state sets it on entry,
        /// and a negative value means the time is up.
        /// </summary>
        private float stateTimer;

        /// <summary>
        /// One-shot requests set by the public methods. They are cleared after each switch, but
        /// only on frames where the menu is open, so a request made while it is closed waits until
        /// it opens.
        /// </summary>
        private bool shouldTransitionOut;
        private bool shouldTransitionBackIn;
        private bool shouldGoBack;
        private bool shouldUpgrade;

        private Vector3 scalingFromScale;

        /// <summary>
        /// rotationCurrentSpeed is the per-frame rotation input, or the coasting speed after
        /// release. rotationCurrentAverageSpeed is a smoothed copy that becomes the fling speed
        /// when the drag ends.
        /// </summary>
        private Vector3 rotationCurrentSpeed;
        private Vector3 rotationCurrentAverageSpeed;
        private bool rotationDragging;

        /// <summary>
        /// The world z the zoom accumulates into, clamped between the min and max distances. It is
        /// reset to the default z whenever Default is entered.
        /// </summary>
        private float zoomCurrentAddedZoom;

        /// <summary>
        /// The default pose is captured once in Start. The "from" pose is captured when ZoomingOut,
        /// TransitioningOut or InspectWaitingResetting starts, so those states can blend back to
        /// the default pose.
        /// </summary>
        private Vector3 inspectDefaultPosition;
        private Quaternion inspectDefaultRotation;
        private Vector3 inspectFromPosition;
        private Quaternion inspectFromRotation;

        /// <summary>
        /// The first collider receives double-clicks and is the rotation pivot; the second, at 70%
        /// size, is used by the fit-screen check.
        /// </summary>
        private BoxCollider currentRifleCollider;
        private BoxCollider currentRifleScaleCollider;

        private Camera weaponCam;

        private MenuManager menuManager;

        private int currentWeaponId;

        /// <summary>
        /// The previous frame's menu-open flag, used to detect the frames where the menu opens or
        /// closes.
        /// </summary>
        bool lastMyMenuOpen;

        private float lightFraction;
        /// <summary>
        /// The LightFraction captured when a zoom starts, so the zoom can blend lighting from
        /// wherever it was.
        /// </summary>
        private float lightFromValue;
        
        /// <summary>
        /// Clamps to 0..1 and cross-fades the rigs: 0 gives the locked lights full intensity and
        /// turns off the normal light and ambient, while 1 does the reverse. For example, 0.25 puts
        /// the locked lights at 75% and the normal light and ambient at 25% of their configured
        /// intensities.
        /// </summary>
        private float LightFraction {
            get { return lightFraction; }
            set {
                value = Mathf.Clamp01(value);
                lockedDirectionalLight.intensity = (1 - value)*lockedDirectionalLightIntensity;
                lockedPointLight.intensity = (1 - value)*lockedPointLightIntensity;
                normalDirectionalLight.intensity = value * normalDirectionalLightIntensity;
                RenderSettings.ambientIntensity = value * normalAmbientLightIntensity;
                lightFraction = value;
            }
        }

        /// <summary>
        /// Strictly below zero, so a timer set to exactly zero needs one more frame to expire.
        /// </summary>
        private bool StateTimerUp { get { return stateTimer < 0f; } }

        private void Start()
        {
            menuManager = FindObjectOfType<MenuManager>();

            state = State.Default;

            weaponParent.localScale = Vector3.one;

            weaponCam = Camera.main;

            // Zoom accumulation starts from the parent's current world z, the same value that
            // entering Default restores.
            zoomCurrentAddedZoom = weaponParent.position.z;

            // This world pose is the rest pose that every reset, zoom-out and transition-out
            // blends back to.
            inspectDefaultPosition = weaponParent.position;
            inspectDefaultRotation = weaponParent.rotation;

            directionalLightIntensityOutsideWeaponStore = normalDirectionalLight.intensity;
            // The light must be read into the saved field before LightFraction changes its
            // intensity.
            LightFraction = 1f;
        }

        private void Update()
        {
            // A double-click on the current rifle collider counts only with no popup and no
            // SpinWait active. The weapon must also have a level above zero, unless inspecting
            // locked weapons is enabled. If no weapon has been set yet, the null collider skips
            // the check.
            bool zoom = currentRifleCollider != null && !menuManager.IsPopUpActive() &&
                        InputHelper.HandleDoubleClick(currentRifleCollider, weaponCam) && !SpinWait.IsActive() && (enableInspectLockedWeapons || GamePlayerStats.weaponLevels[currentWeaponId] > 0);

            // The display only animates while the current menu's name equals this exact literal.
            bool isMyMenuOpen = menuManager.CurrentMenu.name == "IAP Sniper WPN";

            // When the menu opens, lighting is set for the current weapon: dimmed to 0.25 if its
            // level is 0, otherwise fully normal.
            if (isMyMenuOpen && !lastMyMenuOpen) {
                if (GamePlayerStats.weaponLevels[currentWeaponId] == 0) {
                    LightFraction = 0.25f;
                }
                else {
                    LightFraction = 1f;
                }

                // Marks any running timer as already expired, so a timed state resumes by
                // finishing rather than waiting out a stale countdown.
                stateTimer = -1f;
            }

            if (!isMyMenuOpen && lastMyMenuOpen) {
                LightFraction = 1f;
                // This runs after LightFraction so that the normal light gets its pre-store
                // intensity rather than the rig value.
                normalDirectionalLight.intensity = directionalLightIntensityOutsideWeaponStore;
            }

            lastMyMenuOpen = isMyMenuOpen;

            // Returning early skips the countdown, the state logic and the flag clearing.
            if (!isMyMenuOpen) {
                return;
            }

            stateTimer -= Time.deltaTime;

            // Each state checks its exits in a fixed priority order. Most states check a
            // transition out first, then zoom or back, then interaction or timeout. Entry work for
            // the new state runs after the switch, so its animation begins on the next frame.
            switch (state) {
                case State.Default:
                    // The oscillation is advanced only in Default, Upgrade and InspectIdle, so the
                    // model holds still while zooming, being rotated, resetting or transitioning.
                    oscillateObject.ManualUpdate();

                    if (shouldTransitionOut) {
                        state = State.TransitioningOut;
                    }
                    else if (zoom) {
                        state = State.ZoomingIn;
                    }
                    else if (shouldUpgrade) {
                        state = State.Upgrade;
                    }
                    break;

                case State.Upgrade:
                    oscillateObject.ManualUpdate();

                    if (shouldTransitionOut) {
                        state = State.TransitioningOut;
                    }
                    else if (zoom) {
                        state = State.ZoomingIn;
                    }
                    else if (shouldUpgrade) {
                        // A repeated upgrade while pulsing restarts the pulse timer instead of
                        // changing state.
                        stateTimer = upgradePulseTime;
                    }
                    else if (StateTimerUp) {
                        state = State.Default;
                    }

                    {
                        float s1 = scalingDefaultScale;
                        float s2 = scalingUpgradePulseScale;

                        // Goes from 0 at the pulse start to 1 as the timer reaches zero. The
                        // triangle then gives, for example, 0.25→0.25, 0.5→1 (peak scale) and
                        // 0.75→0.5.
                        float perc = (upgradePulseTime - stateTimer) / upgradePulseTime;

                        // formula to put perc through a triangle function. P^2 from 0 to 1/2 then 1 - x from 1/2 to 1
                        float lerpV;
                        if (perc <= 0.5f) {
                            lerpV = Mathf.Pow(perc * 2f, 2);
                        }
                        else {
                            lerpV = 1 - (perc - 0.5f) * 2;
                        }

                        weaponParent.localScale = Vector3.Lerp(new Vector3(s1, s1, s1), new Vector3(s2, s2, s2), lerpV);

                        // At level 1 the lights fade from locked to normal over the pulse. Level 0
                        // leaves the locked lighting, and higher levels keep full normal lighting.
                        if (GamePlayerStats.weaponLevels[currentWeaponId] == 1) {
                            LightFraction = perc;
                        }
                    }
                    break;

                case State.InspectIdle:
                    oscillateObject.ManualUpdate();

                    {
                        // Rotation is applied before the exit checks, so input on this frame still
                        // turns the model even if the state changes.
                        bool interacting = HandleInteraction();

                        if (shouldTransitionOut) {
                            state = State.TransitioningOut;
                        }
                        else if (zoom || shouldGoBack) {
                            state = State.ZoomingOut;
                        }
                        else if (interacting) {
                            state = State.InspectTouching;
                        }
                        else if (StateTimerUp) {
                            state = State.ZoomingOut;
                        }
                    }
                    break;

                case State.InspectTouching:
                    {
                        bool interacting = HandleInteraction();

                        if (shouldTransitionOut) {
                            state = State.TransitioningOut;
                        }
                        else if (zoom || shouldGoBack) {
                            state = State.ZoomingOut;
                        }
                        else if (!interacting) {
                            // Releasing the touch lets the model keep coasting on its fling speed.
                            state = State.InspectWaitingRotating;
                        }
                    }
                    break;

                case State.InspectWaitingRotating:
                    {
                        bool interacting = HandleInteraction();

                        if (shouldTransitionOut) {
                            state = State.TransitioningOut;
                        }
                        else if (zoom || shouldGoBack) {
                            state = State.ZoomingOut;
                        }
                        else if (interacting) {
                            state = State.InspectTouching;
                        }
                        else if (Math.Abs(rotationCurrentSpeed.magnitude) < rotationStoppingEpsilon) {
                            state = State.InspectWaitingStill;
                        }
                    }
                    break;

                case State.InspectWaitingStill:
                    {
                        bool interacting = HandleInteraction();

                        if (shouldTransitionOut) {
                            state = State.TransitioningOut;
                        }
                        else if (zoom || shouldGoBack) {
                            state = State.ZoomingOut;
                        }
                        else if (interacting) {
                            state = State.InspectTouching;
                        }
                        else if (StateTimerUp) {
                            // After inspectInactiveDelay with no touch, the model starts easing
                            // back to its rest pose.
                            state = State.InspectWaitingResetting;
                        }
                    }
                    break;

                case State.InspectWaitingResetting:
                    {
                        bool interacting = HandleInteraction();

                        float s = scalingInspectingScale;
                        // Goes from 0 to 1 over inspectResetDuration. The Lerp calls clamp it, so
                        // the pose holds at the target if the timer overshoots.
                        float perc = (inspectResetDuration - stateTimer) / inspectResetDuration;
                        weaponParent.position = Vector3.Lerp(inspectFromPosition, inspectDefaultPosition, perc);
                        weaponParent.rotation = Quaternion.Lerp(inspectFromRotation, inspectDefaultRotation, perc);
                        weaponParent.localScale = Vector3.Lerp(scalingFromScale, new Vector3(s, s, s), perc);

                        if (shouldTransitionOut) {
                            state = State.TransitioningOut;
                        }
                        else if (zoom || shouldGoBack) {
                            state = State.ZoomingOut;
                        }
                        else if (interacting) {
                            state = State.InspectTouching;
                        }
                        else if (StateTimerUp) {
                            // Returning to InspectIdle restarts the stuck timer, so a model left
                            // untouched after resetting eventually zooms out.
                            state = State.InspectIdle;
                        }
                    }
                    break;

                case State.ZoomingIn:
                    // Unlike the other states, a second double-click or a back press cancels the
                    // zoom-in before a transition out is checked.
                    if (zoom || shouldGoBack) {
                        state = State.ZoomingOut;
                    }
                    else if (shouldTransitionOut) {
                        state = State.TransitioningOut;
                    }
                    else if (StateTimerUp) {
                        state = State.InspectIdle;
                    }

                    {
                        float s = scalingInspectingScale;
                        // This equals (duration − timer)/duration, so the model grows from its
                        // captured scale to the inspect scale as the timer runs down.
                        float perc = 1 - (stateTimer / zoomInDuration);
                        weaponParent.localScale = Vector3.Lerp(scalingFromScale, new Vector3(s, s, s), perc);


                        // With lit zoom enabled, a locked weapon is brightened toward full normal
                        // lighting during the zoom.
                        if (GamePlayerStats.weaponLevels[currentWeaponId] == 0 && zoomInIsLit) {
                            LightFraction = Mathf.Lerp(lightFromValue, 1f, perc);
                        }
                    }
                    break;

                case State.ZoomingOut:
                    if (shouldTransitionOut) {
                        state = State.TransitioningOut;
                    }
                    else if (StateTimerUp) {
                        state = State.Default;
                    }

                    {
                        float s = scalingDefaultScale;
                        // Blends position, rotation and scale back to the rest pose and default
                        // scale over zoomOutDuration.
                        float perc = (zoomOutDuration - stateTimer) / zoomOutDuration;
                        weaponParent.position = Vector3.Lerp(inspectFromPosition, inspectDefaultPosition, perc);
                        weaponParent.rotation = Quaternion.Lerp(inspectFromRotation, inspectDefaultRotation, perc);
                        weaponParent.localScale = Vector3.Lerp(scalingFromScale, new Vector3(s, s, s), perc);

                        if (GamePlayerStats.weaponLevels[currentWeaponId] == 0 && zoomInIsLit) {
                            // Returns a lit locked weapon to the dimmed 0.25 lighting.
                            LightFraction = Mathf.Lerp(lightFromValue, 0.25f, perc);
                        }
                    }
                    break;

                case State.TransitioningOut:
                    {
                        // This state has no timed exit. It shrinks the model to the minimum scale
                        // at the rest pose and stays there until SetWeapon requests a transition
                        // back in.
                        float s = scalingMinimumScale;
                        float perc = (scalingTransitionTime - stateTimer) / scalingTransitionTime;
                        weaponParent.position = Vector3.Lerp(inspectFromPosition, inspectDefaultPosition, perc);
                        weaponParent.rotation = Quaternion.Lerp(inspectFromRotation, inspectDefaultRotation, perc);
                        weaponParent.localScale = Vector3.Lerp(scalingFromScale, new Vector3(s, s, s), perc);

                        if (shouldTransitionBackIn) {
                            state = State.TransitioningIn;
                        }
                    }
                    break;

                case State.TransitioningIn:
                    {
                        float sFrom = scalingMinimumScale;
                        float sTo = scalingDefaultScale;
                        // Grows the new model from the minimum to the default scale, reusing the
                        // possibly replaced transition time.
                        float perc = (scalingTransitionTime - stateTimer) / scalingTransitionTime;
                        weaponParent.localScale = Vector3.Lerp(new Vector3(sFrom, sFrom, sFrom), new Vector3(sTo, sTo, sTo), perc);

                        if (shouldTransitionOut) {
                            state = State.TransitioningOut;
                        }
                        else if (zoom) {
                            state = State.ZoomingIn;
                        }
                        else if (StateTimerUp) {
                            state = State.Default;
                        }
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Every request lasts exactly one processed frame, whether or not the current state
            // reacted to it.
            shouldTransitionOut = false;
            shouldTransitionBackIn = false;
            shouldGoBack = false;
            shouldUpgrade = false;

            // Entry actions run once, on the frame the state changes.
            if (lastState != state) {
                if (state == State.Default) {
                    // Resetting the zoom depth here means that any later zoom input starts from
                    // the rest depth.
                    zoomCurrentAddedZoom = inspectDefaultPosition.z;
                    if (enableChangeWeapon != null) {
                        enableChangeWeapon();
                    }
                }
                else if (state == State.Upgrade) {
                    stateTimer = upgradePulseTime;
                }

                else if (state == State.TransitioningOut) {
                    // The current scale and pose are captured so that the shrink starts from
                    // wherever the previous state left the model.
                    scalingFromScale = weaponParent.localScale;

                    inspectFromPosition = weaponParent.position;
                    inspectFromRotation = weaponParent.rotation;

                    stateTimer = scalingTransitionTime;

                    if (zoomingOut != null) {
                        zoomingOut();
                    }
                }
                else if (state == State.TransitioningIn) {
                    stateTimer = scalingTransitionTime;

                    // Lighting is chosen for the newly set weapon: dimmed when its level is 0.
                    if (GamePlayerStats.weaponLevels[currentWeaponId] == 0) {
                        LightFraction = 0.25f;
                    }
                    else {
                        LightFraction = 1f;
                    }
                }
                else if (state == State.ZoomingIn) {
                    stateTimer = zoomInDuration;

                    scalingFromScale = weaponParent.localScale;

                    // Reading the property returns the stored fraction without touching the
                    // lights.
                    lightFromValue = LightFraction;

                    if (zoomingIn != null) {
                        zoomingIn();
                    }
                    if (disableChangeWeapon != null) {
                        disableChangeWeapon();
                    }
                }
                else if (state == State.ZoomingOut) {
                    stateTimer = zoomOutDuration;

                    scalingFromScale = weaponParent.localScale;

                    inspectFromPosition = weaponParent.position;
                    inspectFromRotation = weaponParent.rotation;

                    lightFromValue = LightFraction;

                    if (zoomingOut != null) {
                        zoomingOut();
                    }
                }
                else if (state == State.InspectIdle) {
                    // Gives the player inspectStuckTime to start interacting before the view zooms
                    // out.
                    stateTimer = inspectStuckTime;
                }
                else if (state == State.InspectWaitingStill) {
                    stateTimer = inspectInactiveDelay;
                }
                else if (state == State.InspectWaitingResetting) {
                    stateTimer = inspectResetDuration;

                    // Captures the scale and pose the reset blends from.
                    scalingFromScale = weaponParent.localScale;

                    inspectFromPosition = weaponParent.position;
                    inspectFromRotation = weaponParent.rotation;
                }
            }

            lastState = state;
        }

        private bool HandleInteraction()
        {
            // Reports whether the player is touching; rotation is the only interaction it applies.
            return HandleRotation(weaponParent);
        }


        /// <summary>
        /// Replaces the displayed model with a fresh instance for the given weapon and asks the
        /// state machine to grow it in. This only takes effect while in TransitioningOut, so
        /// OnStartChangingWeapon is expected first.
        /// </summary>
        public void SetWeapon(WeaponScriptableObject weaponDesc)
        {
            shouldTransitionBackIn = true;
            // Maak alle vorige kinderen dood aangezien we het kind een child geven.
            if (weaponParent.childCount > 0) {
                // Destroy is deferred to the end of the frame, so childCount stays stable while
                // this loop runs.
                for (int i = 0; i < weaponParent.childCount; i++) {
                    Destroy(weaponParent.GetChild(i).gameObject);
                }
            }

            currentWeaponId = weaponDesc.weaponID;

            // The id is clamped to 1..20 and divided by 7, and the result is truncated. For
            // example, ids 1–6 use prefab 0, 7–13 use prefab 1 and 14–20 use prefab 2, so
            // weaponPrefabs needs at least three entries when high ids are used.
            float transformToIntWeaponID = Mathf.Clamp(weaponDesc.weaponID, 1, 20);
            int weaponPrefabIndex = (int)(transformToIntWeaponID / 7f);

            GameObject weaponObject = Instantiate(weaponDesc.weaponPrefabs[weaponPrefabIndex]);

            // Disabling the rifle script and the animator stops the display copy from running its
            // own behaviour or animation.
            weaponObject.GetComponent<SniperRifle>().enabled = false;
            weaponObject.GetComponentInChildren<Animator>().enabled = false;
            weaponObject.SetActive(true);

            GameObjectChangeLayer(0, weaponObject);

            // Controleer op Rifle
            GameObject rifleChild = weaponObject.transform.Find("Rifle").gameObject;

            // Expects a "Rifle" child with a "MeshContainer" that has at least one child. Find
            // returns null otherwise, and the following calls would then fail.
            Transform mesh = rifleChild.transform.Find("MeshContainer").GetChild(0);
            MeshRenderer meshRenderer = mesh.GetComponent<MeshRenderer>();
            mesh.localPosition = weaponDesc.inStorePosition;

            float scaleInt = weaponDesc.inStoreScale;
            mesh.localScale = new Vector3(scaleInt, scaleInt, scaleInt);

            // Colliders are sized before parenting, so the lossyScale they compensate for is the
            // unparented instance's scale.
            AddCollidersToRifle(rifleChild);

            // Zet het kind in de parent
            weaponObject.transform.SetParent(weaponParent);

            // Resets the instance and the rifle to the parent's origin, so only the mesh keeps its
            // in-store offset and scale.
            weaponObject.transform.localPosition = Vector3.zero;
            weaponObject.transform.localRotation = Quaternion.identity;
            weaponObject.transform.localScale = Vector3.one;

            rifleChild.transform.localPosition = Vector3.zero;
            rifleChild.transform.localRotation = Quaternion.identity;
            rifleChild.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Processed on the next open-menu frame: it starts a pulse from Default or restarts one
        /// already running.
        /// </summary>
        public void OnUpgrade()
        {
            shouldUpgrade = true;
        }

        /// <summary>
        /// Leads to ZoomingOut from ZoomingIn and the inspect states; other states ignore it.
        /// </summary>
        public void OnBackPressed()
        {
            shouldGoBack = true;
        }

        /// <summary>
        /// Sets the object and every descendant to layer 0, recursing depth-first through the
        /// hierarchy.
        /// </summary>
        private void GameObjectChangeLayer(int layer, GameObject objectToChange)
        {
            objectToChange.layer = 0;

            for (int i = 0; i < objectToChange.transform.childCount; i++) {
                GameObjectChangeLayer(0, objectToChange.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Starting from unit scale, the loop shrinks the parent toward zero by a deltaTime
        /// fraction per pass until the scale collider's bounds fit in the camera frustum, or until
        /// the scale reaches zero. It then sets the minimum scale.
        /// </summary>
        private void CheckIfFitsScreen()
        {
            weaponParent.localScale = Vector3.one;
            while (!DoesWeaponFitScreen(currentRifleScaleCollider.bounds)) {
                weaponParent.localScale = Vector3.Lerp(weaponParent.localScale, Vector3.zero, Time.deltaTime);
                if (weaponParent.localScale == Vector3.zero) {
                    break;
                }
            }
            weaponParent.localScale = new Vector3(scalingMinimumScale, scalingMinimumScale, scalingMinimumScale);
        }

        /// <summary>
        /// Frustum planes face inward, so a corner on the negative side of any of the six planes is
        /// outside the view. The weapon fits only if all eight corners pass all six planes.
        /// </summary>
        private bool DoesWeaponFitScreen(Bounds weaponBounds)
        {
            Plane[] cameraFrustumPlanes = GeometryUtility.CalculateFrustumPlanes(weaponCam);

            foreach (Plane camPlane in cameraFrustumPlanes) {
                Vector3[] boundsAllCorners = GetAllCorners(weaponBounds);
                foreach (Vector3 corner in boundsAllCorners) {
                    if (!camPlane.GetSide(corner)) {
                        return false;
                    }
                }
            }
            return true;
        }

        private Vector3[] GetAllCorners(Bounds bounds)
        {
            // The min and max corners are mixed per axis to produce the eight corners of the
            // axis-aligned box.
            Vector3[] corners = new Vector3[8];
            corners[0] = bounds.min;
            corners[1] = bounds.max;
            corners[2] = new Vector3(corners[0].x, corners[0].y, corners[1].z);
            corners[3] = new Vector3(corners[0].x, corners[1].y, corners[0].z);
            corners[4] = new Vector3(corners[1].x, corners[0].y, corners[0].z);
            corners[5] = new Vector3(corners[0].x, corners[1].y, corners[1].z);
            corners[6] = new Vector3(corners[1].x, corners[0].y, corners[1].z);
            corners[7] = new Vector3(corners[1].x, corners[1].y, corners[0].z);
            return corners;
        }

        /// <summary>
        /// Called before SetWeapon. The new duration times both the shrink out and the following
        /// grow in.
        /// </summary>
        public void OnStartChangingWeapon(float newTransitionTime)
        {
            shouldTransitionOut = true;

            scalingTransitionTime = newTransitionTime;
        }

        /// <summary>
        /// Gives each renderer's object two box colliders, reusing the first one if present. It
        /// sizes them from the renderer and keeps, as current, the pair whose first box has the
        /// longest diagonal so far. Pairs that do not beat the longest are destroyed.
        /// </summary>
        private void AddCollidersToRifle(GameObject rifleChild)
        {
            Renderer[] rends = rifleChild.GetComponentsInChildren<Renderer>();
            float longestDis = float.MinValue;
            float d = 0f;
            for (int i = 0; i < rends.Length; i++) {
                BoxCollider[] box = rends[i].gameObject.GetComponents<BoxCollider>();
                if (box.Length < 2) {
                    BoxCollider existing = box.Length > 0 ? box[0] : null;
                    box = new BoxCollider[2];
                    box[0] = existing != null ? existing : rends[i].gameObject.AddComponent<BoxCollider>();
                    box[1] = rends[i].gameObject.AddComponent<BoxCollider>();
                }

                Vector3 ownScale = box[0].gameObject.transform.lossyScale;
                // The inverse of the world scale converts the renderer's world-space bounds into
                // the collider's local units. For example, a lossy y scale of 2 halves the world
                // height.
                ownScale = new Vector3(1 / box[0].gameObject.transform.lossyScale.x, 1 / box[0].gameObject.transform.lossyScale.y, 1 / box[0].gameObject.transform.lossyScale.z);
                // The depth along x is fixed at 0.25, and y and z follow the renderer. The second
                // box is 70% of the first on y and z.
                box[0].size = new Vector3(0.25f, rends[i].bounds.size.y * ownScale.y, rends[i].bounds.size.z * ownScale.z);
                box[1].size = new Vector3(0.25f, (rends[i].bounds.size.y * ownScale.y) * 0.7f, (rends[i].bounds.size.z * ownScale.z) * 0.7f);

                // Centering at minus the local position offsets the boxes back toward the parent's
                // origin.
                box[0].center = -rends[i].gameObject.transform.localPosition;
                box[1].center = -rends[i].gameObject.transform.localPosition;

                d = Vector3.Distance(box[0].bounds.min, box[0].bounds.max);
                if (d > longestDis) {
                    longestDis = d;
                    currentRifleCollider = box[0];
                    currentRifleScaleCollider = box[1];
                }
                else {
                    Destroy(box[0]);
                    Destroy(box[1]);
                }
            }
        }

        /// <summary>
        /// Translates the object along world up and right by the pan amounts. Each axis moves only
        /// if IsInsideScreen accepts the moved collider center. Returns the flag reported by
        /// InputHelper.
        /// </summary>
        private bool HandlePaning(Transform obj)
        {
            bool changedActualPan;
            Vector2 pan = InputHelper.CalculatePan(out changedActualPan);

            if (pan.y != 0f) {
                if (IsInsideScreen(currentRifleCollider.bounds.center + Vector3.up * pan.y, currentRifleCollider.bounds.center)) {
                    obj.Translate(Vector3.up * pan.y, Space.World);
                }
            }

            if (pan.x != 0f) {
                if (IsInsideScreen(currentRifleCollider.bounds.center + Vector3.right * pan.x, currentRifleCollider.bounds.center)) {
                    obj.Translate(Vector3.right * pan.x, Space.World);
                }
            }

            return changedActualPan;
        }

        /// <summary>
        /// Reports whether the player started or continued a drag this frame, and rotates the
        /// object around the rifle collider's center using the current speed.
        /// </summary>
        private bool HandleRotation(Transform obj)
        {
            bool hadStartedManipulating = false;
            bool manipulatingValue = false;
            Vector2 rotation = InputHelper.CalculateRotation(ref hadStartedManipulating, ref manipulatingValue);

            if (hadStartedManipulating) {
                // A new touch stops any coasting immediately.
                rotationCurrentSpeed = Vector3.zero;
                rotationCurrentAverageSpeed = Vector3.zero;
            }

            if (rotation.x != 0f || rotation.y != 0f || manipulatingValue) {
                rotationCurrentSpeed = new Vector3(rotation.x, rotation.y, 0);
                // The average eases toward the live speed by deltaTime×5 per frame, which smooths
                // jitter at the moment of release.
                rotationCurrentAverageSpeed = Vector3.Lerp(rotationCurrentAverageSpeed, rotationCurrentSpeed, Time.deltaTime * 5);
                rotationDragging = true;
            }
            else {

                if (rotationDragging) {
                    // On release, the smoothed drag speed becomes the coasting speed, which gives
                    // the fling.
                    rotationCurrentSpeed = rotationCurrentAverageSpeed;
                    rotationDragging = false;
                }

                ReduceSpeed(ref rotationCurrentSpeed.x);
                ReduceSpeed(ref rotationCurrentSpeed.y);
                ReduceSpeed(ref rotationCurrentSpeed.z);
            }

            // x speed turns the model around the camera's up axis and y speed around its right
            // axis, so drags follow the screen regardless of the model's orientation.
            obj.RotateAround(currentRifleCollider.bounds.center, Camera.main.transform.up, rotationCurrentSpeed.x * rotationSpeed);
            obj.RotateAround(currentRifleCollider.bounds.center, Camera.main.transform.right, rotationCurrentSpeed.y * rotationSpeed);

            return manipulatingValue || hadStartedManipulating;
        }

        /// <summary>
        /// Decelerates toward zero by (f²·factor + base) per second without crossing zero, keeping
        /// the sign. For example, with f=2, factor 0.5, base 1 and a frame of 0.1 s, the speed is
        /// 3, so f becomes 2−0.3=1.7.
        /// </summary>
        private void ReduceSpeed(ref float f)
        {
            float sign = Mathf.Sign(f);

            float speed = Mathf.Pow(f, 2) * rotationStoppingFactor + rotationStoppingSpeed;

            float t = Mathf.Max((Mathf.Abs(f) - speed * Time.deltaTime), 0f);

            f = sign * t;
        }

        /// <summary>
        /// Applies the zoom amount from InputHelper to the object's depth and returns the flag
        /// InputHelper reported.
        /// </summary>
        private bool HandleZoom(Transform obj)
        {
            bool changedActualZoom;
            float zoom = InputHelper.CalculateZoom(out changedActualZoom);

            ZoomPerspCamera(obj, zoom);
            return changedActualZoom;
        }

        /// <summary>
        /// Normalizes both screen points by the screen resolution and accepts the move when the new
        /// point lies strictly within −0.25..0.75 on both axes. Outside that window, it accepts the
        /// move only if it heads back inward.
        /// </summary>
        private bool IsInsideScreen(Vector3 aPos, Vector3 oldPos)
        {
            var posOnScreen = (Vector2)Camera.main.WorldToScreenPoint(aPos);
            var oldPosOnScreen = (Vector2)Camera.main.WorldToScreenPoint(oldPos);

            posOnScreen = new Vector2(posOnScreen.x / Screen.currentResolution.width, posOnScreen.y / Screen.currentResolution.height);
            oldPosOnScreen = new Vector2(oldPosOnScreen.x / Screen.currentResolution.width, oldPosOnScreen.y / Screen.currentResolution.height);

            // Check if weapon is within X% and Y% of the screen
            if (posOnScreen.x < 0.75f && posOnScreen.x > -0.25f && posOnScreen.y < 0.75f && posOnScreen.y > -0.25f) {
                return true;
            }
            else {
                return CheckIfMovingCorrectDirection(posOnScreen, oldPosOnScreen);
            }
        }

        /// <summary>
        /// Only the first out-of-range edge, checked in the order right, left, top, bottom, decides
        /// the result. For example, at x=0.8 a move from 0.82 is accepted, but a move from 0.78 is
        /// not.
        /// </summary>
        private static bool CheckIfMovingCorrectDirection(Vector2 posOnScreen, Vector2 oldPosOnScreen)
        {
            // If the object goes right, we need to reset it to the left (or remain where it is)
            if (posOnScreen.x >= 0.75f) {
                if (posOnScreen.x < oldPosOnScreen.x) {
                    return true;
                }
            }
            // If the object goes left, we need to reset it to the right (or remain where it is)
            else if (posOnScreen.x <= -0.25f) {
                if (posOnScreen.x > oldPosOnScreen.x) {
                    return true;
                }
            }
            // If the object goes up, we need to reset it down (or remain where it is)
            else if (posOnScreen.y >= 0.75f) {
                if (posOnScreen.y < oldPosOnScreen.y) {
                    return true;
                }
            }
            // If the object goes down, we need to reset it up (or remain where it is)
            else if (posOnScreen.y <= -0.25f) {
                if (posOnScreen.y > oldPosOnScreen.y) {
                    return true;
                }
            }
            return false;
        }

        private void ZoomPerspCamera(Transform obj, float amount)
        {
            // The accumulated depth is clamped even when the amount is zero. The position is
            // rewritten only for a nonzero amount, which keeps x and y and sets z to the clamped
            // value.
            zoomCurrentAddedZoom += amount;
            zoomCurrentAddedZoom = Mathf.Clamp(zoomCurrentAddedZoom, zoomMinDistanceFromCamera, zoomMaxDistanceFromCamera);

            if (amount != 0f) {
                obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, zoomCurrentAddedZoom);
            }
        }

        /// <summary>
        /// The explicit values fix the integer order of the states; the default case in Update
        /// throws for any value outside them.
        /// </summary>
        private enum State
        {
            Default = 0, Upgrade = 1, 
            ZoomingIn = 2, InspectIdle = 3, InspectTouching = 4, InspectWaitingRotating = 5, InspectWaitingStill = 6, InspectWaitingResetting = 7, ZoomingOut = 8,
            TransitioningOut = 9, TransitioningIn = 10
        }
    }
}
