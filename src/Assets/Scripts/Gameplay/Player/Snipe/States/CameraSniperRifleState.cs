/*
 * Drives the scoped rifle camera: it turns touch drags or mouse motion into clamped yaw and pitch,
 * adds recoil kick, curve-driven sway and automatic panning toward a helper-chosen target, and
 * handles field-of-view zoom with a click sound. Initialize reads saved preferences, Start resets
 * per-session state, and Update builds the frame's rotation from input, recoil and pan. At the end
 * of Update the result is written either through the sway path or directly. LateUpdate then tilts
 * the rifle mesh by how far the aim moved this frame. TransferToState tells the camera controller
 * when to leave for the transition or bullet-follow states.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using tactical.gamemode.sniper;
using tactical.menu;
using tactical.sound;
using tactical.misc;
using tactical.objects.weapons;
using tactical.gamemode;

namespace tactical.camera
{
public class CameraSniperRifleState : CameraBaseState
{
	/// <summary>
	/// Serializable so the values can be set in the Unity inspector.
	/// </summary>
	[System.Serializable]
	public class SniperRifleProperties
	{
		public float mouseInputSensitivityFactor = 1.0f;
		public float touchInputSensitivityFactor = 3.5f;

		/// <summary>
		/// Half-width, in degrees, of the look range around the starting yaw and pitch; Start turns
		/// these into the current min and max bounds.
		/// </summary>
		public float maxRotationX = 25.0f;
		public float maxRotationY = 25.0f;

		public AnimationCurve swayRotationCurveX;
		public AnimationCurve swayRotationCurveY;

		public float minFOV = 20.0f;
		public float maxFOV = 60.0f;

		public bool activateSway = true;
		public bool activateRecoil = true;
		public float fireRecoilMinAngleY = 0.5f;
		public float fireRecoilMaxAngleY = 1.5f;
		public float fireRecoilAngleX = 0.5f;
		/// <summary>
		/// Duration of the kick phase, further scaled by the rolled kick angle in UpdateRecoil,
		/// while fireRecoilReturnTime is the duration of the return phase.
		/// </summary>
		public float fireRecoilTime = 0.1f;
		public float fireRecoilReturnTime = 0.75f;

		public Text debugText;
		
		/// <summary>
		/// The time of this curve's last key is taken as the full pan duration, so the curve needs
		/// at least one key.
		/// </summary>
		public AnimationCurve cameraPanAccelerationCurve;

		public Transform[] aimTargets;
	}

	/// <summary>
	/// Yaw (X) and pitch (Y) in degrees; the code's X drives the camera's Y euler axis and Y drives
	/// the negated X axis.
	/// </summary>
	private float initialRotationX = 0.0f, initialRotationY = 0.0f;
	private float currentRotationX = 0.0f, currentRotationY = 0.0f;
	private float currentMinX, currentMaxX;
	private float currentMinY, currentMaxY;
	private Vector2 firstTouchPos = Vector2.zero;
	/// <summary>
	/// Screen-space distance, in pixels, a finger must move from its first position before
	/// enableJoystick is set; Start derives it from the screen height.
	/// </summary>
	private float touchRadius = 50;

	private Quaternion preferredAimRotation;
	private Quaternion currentAimRotation;

	/// <summary>
	/// SwayFactor captured at Start, so Update can restore it after the pan-to-target helper forces
	/// it to 1.
	/// </summary>
	private float originalSniperSway = 1.0f;

	enum RecoilState : int
	{
		RECOIL_RECOIL = 0,
		RECOIL_BACK
	}

	RecoilState currentRecoilState = RecoilState.RECOIL_RECOIL;
	private bool fireRecoilActive = false;
	private float fireRecoilLerpTime = 0.0f;
	private float fireRecoilRotationX = 0.0f, fireRecoilRotationY = 0.0f;
	private float fireRecoilStartRotationY = 0.0f, fireRecoilStartRotationX = 0.0f;
	private float fireRecoilEndRotationX = 0.0f, fireRecoilEndRotationY = 0.0f;

	private float swayRotationCurveTimeX = 0.0f, swayRotationCurveTimeY = 0.0f;

	private TouchPhase lastFramePhase = TouchPhase.Canceled;
	private TouchPhase otherFingerLastFramePhase = TouchPhase.Canceled;
	public SniperRifleProperties Properties { get; set; }

	private ZoomHudKnob zoomHudKnob;

	private Vector2 deltaMovement;
	/// <summary>
	/// Holds the fingerId that owns camera movement; -1000 is the marker for no owning finger.
	/// </summary>
	private int moveTouchIndex;

	private int indexOfLastZoomSound;
	public float sensePercentage { get; set; }
	public float cameraSmoothModifier = 0.085f;
	public float cameraDirectModifier = 2.25f;

	private bool enableJoystick;

	private Transform currentPanTarget;
	private bool panTargetReached;

	private Quaternion cameraPanStartRotation;
	private float cameraPanRotationTime;

	private bool cameraSwayEnabled;
	private bool cameraPanToTargetActive;

	private bool hasMovedShootFinger;
	private bool hasEverMovedFinger;
	private float timePressed;
	private float touchTimer;

	private Camera weaponCam;

	public override void Initialize()
	{
		// Pitch is negated so that dragging up increases currentRotationY.
		initialRotationX = CameraComponent.transform.localEulerAngles.y;
		initialRotationY = -CameraComponent.transform.localEulerAngles.x; //for proper up down

		sensePercentage = 0.5f;

		if (ActiveSniperRifle.Instance)
		{
			// DIRECT is the default; a saved preference overrides it, with a separate key on
			// minigun levels.
			ActiveSniperRifle.Instance.movementType = Rifle.CameraMovementType.DIRECT;

			if(GameHelpers.IsMinigunLevel)
			{
				GameObject weaponCamObj = GameObject.Find("FPSWeaponCamera");
				if(weaponCamObj)
				{
					weaponCam = weaponCamObj.GetComponent<Camera>();
				}
				if (PlayerPrefs.HasKey("MinigunCameraType"))
				{
					ActiveSniperRifle.Instance.movementType = (Rifle.CameraMovementType)PlayerPrefs.GetInt("MinigunCameraType");
				}
			}
			else if (PlayerPrefs.HasKey("SniperCameraType"))
			{
				ActiveSniperRifle.Instance.movementType = (Rifle.CameraMovementType)PlayerPrefs.GetInt("SniperCameraType");
			}

			startRotationY = ActiveSniperRifle.Instance.RifleMeshObject.transform.localRotation.eulerAngles.y; 
		}
		

		if (PlayerPrefs.HasKey("SniperCameraSense"))
		{
			sensePercentage = PlayerPrefs.GetFloat("SniperCameraSense");
		}
	}

	public override void Start()
	{
		CameraComponent.transform.position = ActiveSniperRifle.Instance.transform.position;

		// Coming back from the bullet camera keeps the aim from before it, so the angles are only
		// reset on a fresh entry.
		if (!BulletCameraJustFinished)
		{
			currentRotationX = initialRotationX;
			currentRotationY = initialRotationY;
		}
		
		if (!BulletCameraJustFinished)
		{
			CameraComponent.fieldOfView = Properties.maxFOV;
		}
		else
		{
			// Example: MinZoom 1.5 gives 60 / 1.5 = 40 degrees, the widest FOV the zoom clamps
			// allow.
			CameraComponent.fieldOfView = (60.0f / ActiveSniperRifle.Instance.RifleProperties.General.MinZoom);
		}

		currentMinX = initialRotationX - Properties.maxRotationX;
		currentMaxX = initialRotationX + Properties.maxRotationX;
		currentMinY = initialRotationY - Properties.maxRotationY;
		currentMaxY = initialRotationY + Properties.maxRotationY;

		preferredAimRotation = CameraComponent.transform.rotation;

		swayRotationCurveTimeX = 0.0f;
		swayRotationCurveTimeY = 0.0f;

		cameraSwayEnabled = Properties.activateSway;
		deltaMovement = Vector2.zero;
		moveTouchIndex = -1000;

		if (EventSystem.current != null)
		{
			// Zero threshold lets UI drags register on the first pixel of movement.
			EventSystem.current.pixelDragThreshold = 0;
		}

		currentPanTarget = null;
		panTargetReached = false;

		originalSniperSway = ActiveSniperRifle.Instance.RifleProperties.General.SwayFactor;

		cameraPanToTargetActive = false;
		// Cleared here so the next entry that does not come from the bullet camera resets aim and
		// FOV.
		BulletCameraJustFinished = false;

		// Example: a 1080-pixel screen with cameraJoystickRadius 10 gives a 108-pixel radius.
		touchRadius = Screen.height * (GamePlayerStats.cameraJoystickRadius / 100f);
	}

	/// <summary>
	/// Offsets currentAimRotation by two curves sampled at the time elapsed since the sway clocks
	/// were last reset, scaled by the rifle's SwayFactor. Update seeds currentAimRotation from
	/// preferredAimRotation before each call, so sway never accumulates across frames.
	/// </summary>
	private void UpdateSway()
	{
		Vector3 euler = currentAimRotation.eulerAngles;
		swayRotationCurveTimeX += Time.deltaTime;
		swayRotationCurveTimeY += Time.deltaTime;
		euler.x += Properties.swayRotationCurveX.Evaluate(swayRotationCurveTimeX) * ActiveSniperRifle.Instance.RifleProperties.General.SwayFactor;
		euler.y += Properties.swayRotationCurveY.Evaluate(swayRotationCurveTimeY) * ActiveSniperRifle.Instance.RifleProperties.General.SwayFactor;
		currentAimRotation = Quaternion.Euler(euler);
	}

	/// <summary>
	/// Runs a two-phase recoil. The kick phase eases from 0 to the rolled angles, then the return
	/// phase eases back to 0, and the result lands in fireRecoilRotationX and fireRecoilRotationY.
	/// Those offsets are added to the aim in Update.
	/// </summary>
	private void UpdateRecoil()
	{
		if (ActiveSniperRifle.Instance.StartRecoil == true)
		{
			currentRecoilState = RecoilState.RECOIL_RECOIL;

			float factor = ActiveSniperRifle.Instance.RifleProperties.General.RecoilFactor;
			fireRecoilActive = true;
			fireRecoilLerpTime = 0.0f;
			// Kick angles are rolled per shot and scaled by the rifle's RecoilFactor. Vertical
			// kick is always between the min and max angle, while sideways kick can go either way.
			fireRecoilEndRotationY = Random.Range(Properties.fireRecoilMinAngleY, Properties.fireRecoilMaxAngleY) * factor;
			fireRecoilEndRotationX = Random.Range(-Properties.fireRecoilAngleX, Properties.fireRecoilAngleX) * factor;
			fireRecoilStartRotationY = fireRecoilEndRotationY;
			fireRecoilStartRotationX = -fireRecoilEndRotationX;
		}
		else
		{
			if (fireRecoilActive)
			{
				if (currentRecoilState == RecoilState.RECOIL_RECOIL)
				{
					float factor = fireRecoilEndRotationY;
					// Kick duration is fireRecoilTime times the kick angle. Example: 0.1 s and a
					// 1.5 degree kick give 0.15 s, so bigger kicks take longer.
					fireRecoilLerpTime += (Time.deltaTime / (Properties.fireRecoilTime * factor));
					fireRecoilRotationY = Mathf.SmoothStep(0.0f, fireRecoilEndRotationY, fireRecoilLerpTime);
					fireRecoilRotationX = Mathf.SmoothStep(0.0f, -fireRecoilEndRotationX, fireRecoilLerpTime);

					if (fireRecoilLerpTime >= 1.0f)
					{
						// The lerp clock is reset here so the return phase starts from zero.
						currentRecoilState = RecoilState.RECOIL_BACK;
						fireRecoilLerpTime = 0.0f;
					}
				}
				else
				{
					fireRecoilLerpTime += (Time.deltaTime / (Properties.fireRecoilReturnTime));
					// Goes from the kick's final value down to 0. Example: startY 1.2 gives 1.2 at
					// t=0 and 0 at t=1; X mirrors this, starting at the kick's end value of -endX.
					fireRecoilRotationY = fireRecoilStartRotationY + Mathf.SmoothStep(0.0f, -fireRecoilStartRotationY, fireRecoilLerpTime);
					fireRecoilRotationX = fireRecoilStartRotationX - Mathf.SmoothStep(0.0f, fireRecoilStartRotationX, fireRecoilLerpTime);

					if (fireRecoilLerpTime >= 1.0f)
					{
						fireRecoilActive = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Captures the camera's world rotation as the pan origin and restarts the pan clock. Sway is
	/// off while panning so it does not fight the pan.
	/// </summary>
	private void StartCameraPanToTarget()
	{
		cameraPanStartRotation = CameraComponent.transform.rotation;
		cameraPanRotationTime = 0.0f;
		cameraSwayEnabled = false;
	}

	/// <summary>
	/// Rotates the main camera from the captured origin toward the current pan target along the
	/// acceleration curve. It then syncs the aim state so manual control resumes from wherever the
	/// pan left the camera.
	/// </summary>
	private void UpdateCameraPanToTarget()
	{
		Quaternion startRotation = cameraPanStartRotation;
		Quaternion sniperBaseRotation = CameraComponent.transform.localRotation;

		Quaternion endRotation = Quaternion.LookRotation((currentPanTarget.transform.position - CameraComponent.transform.position));

		float totalLerpTime = Properties.cameraPanAccelerationCurve.keys[Properties.cameraPanAccelerationCurve.length - 1].time;
		float aimMultiplier = 1.0f;
		if (PanToTargetHelper.Instance.IsUsedAsSoftboost())
		{
			// As a soft boost the clock advances by the curve length per second, so the pan always
			// takes about one second. Example: a curve ending at 2 advances 2 per second.
			aimMultiplier = totalLerpTime;
		}
		else if(PanToTargetHelper.Instance.IsHitmanCamera)
		{
			aimMultiplier *= 3.0f;
		}

		// Capped at the curve end, so once finished the camera stays on the curve's final value
		// and keeps tracking the target.
		cameraPanRotationTime = Mathf.Min(cameraPanRotationTime + Time.deltaTime * aimMultiplier, totalLerpTime);
		
		Camera.main.transform.rotation = Quaternion.Lerp(cameraPanStartRotation, endRotation, Properties.cameraPanAccelerationCurve.Evaluate(cameraPanRotationTime));
		Vector3 euler = Camera.main.transform.localEulerAngles;
		// Roll is zeroed so the look rotation never tilts the horizon.
		euler.z = 0.0f;
		Camera.main.transform.localEulerAngles = euler;

		currentAimRotation = Camera.main.transform.localRotation;
		preferredAimRotation = currentAimRotation;

		swayRotationCurveTimeX = swayRotationCurveTimeY = 0f;

		// Shifts the manual yaw and pitch by the angle this frame's pan moved. Without it, the
		// next manual frame would snap back to the pre-pan angles.
		currentRotationX -= Mathf.DeltaAngle(currentAimRotation.eulerAngles.y, sniperBaseRotation.eulerAngles.y);
		currentRotationY += Mathf.DeltaAngle(currentAimRotation.eulerAngles.x, sniperBaseRotation.eulerAngles.x);
	}

	/// <summary>
	/// Resetting the sway clocks restarts the sway curves from time 0 when manual aiming resumes.
	/// </summary>
	private void StopCameraPanToTarget()
	{
		swayRotationCurveTimeX = swayRotationCurveTimeY = 0.0f;
		cameraPanToTargetActive = false;
		cameraPanRotationTime = 0.0f;
		cameraSwayEnabled = true;
	}
	
	public override void Update()
	{
		Debug.Log(ActiveSniperRifle.Instance.movementType);

		if (SniperGameMode.IsInSummary)
			return;

		if (PanToTargetHelper.Instance.GetIsActive())
		{
			// The pan helper runs with a fixed sway factor; the rifle's own value comes back once
			// it is inactive.
			ActiveSniperRifle.Instance.RifleProperties.General.SwayFactor = 1.0f;
		}

		else
		{
			ActiveSniperRifle.Instance.RifleProperties.General.SwayFactor = originalSniperSway;
		}

		if (!zoomHudKnob && ActiveSniperRifle.Instance.IsInScope)
		{
			// The knob is looked up lazily and only once the scope is up.
			zoomHudKnob = Object.FindObjectOfType<ZoomHudKnob>();
		}

		if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_CLIP_CHANGE)
		{
			if (zoomHudKnob)
			{
				zoomHudKnob.zoomAmount = 0;
			}
		}

		// Example: a scope ZoomFactor of 6 gives a 10-degree minimum FOV; it is refreshed every
		// frame so scope changes take effect at once.
		Properties.minFOV = 60.0f / ActiveSniperRifle.Instance.RifleProperties.Scope.ZoomFactor;

		if (!PanToTargetHelper.Instance.GetIsActive())
		{
			if (Properties.activateSway && cameraSwayEnabled && !PanToTargetHelper.Instance.GetIsActive())
			{
				// Sway starts from the preferredAimRotation stored at the end of the previous
				// Update.
				currentAimRotation = preferredAimRotation;
				UpdateSway();
			}
		}

		// Holding the middle mouse button on Windows turns vertical mouse motion into zoom. The
		// return below skips aiming, recoil and pan for that frame.
		if (!PanToTargetHelper.Instance.GetIsActive() && Input.GetMouseButton(2) &&
			(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor))
		{
			// 2 is the middle mouse key

			if (ActiveSniperRifle.Instance.IsInScope || GameHelpers.IsMinigunLevel)
			{
				float zoom = CameraComponent.fieldOfView;
				zoom -= Input.GetAxis("Mouse Y");

				zoom = Mathf.Clamp(zoom, Properties.minFOV, Properties.maxFOV / ActiveSniperRifle.Instance.RifleProperties.General.MinZoom);
				CameraComponent.fieldOfView = zoom;

				if (weaponCam)
				{
					weaponCam.fieldOfView = zoom;
				}

				// The sound plays when the whole zoom level changes. Example: FOV 30 gives level 2
				// and FOV 20 gives level 3.
				float currentCamFieldOfView = (60.0f / Camera.main.fieldOfView);

				if ((int)(currentCamFieldOfView) != indexOfLastZoomSound)
				{
					indexOfLastZoomSound = (int)currentCamFieldOfView;
					SoundManager.instance.PlaySound("player_scope_zooming", 1f, 128);
				}
			}
			return;
		}
		else
		{	
			// Sensitivity shrinks with FOV so zoomed-in aim moves slower. Example: FOV 20 gives
			// one third of the factor.
			float mouseSensitivity = CameraComponent.fieldOfView / 60.0f * Properties.mouseInputSensitivityFactor;
			float touchSensitivity = Properties.touchInputSensitivityFactor * (CameraComponent.fieldOfView / 60.0f);

			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				bool isZoomKnobInputActive = false;
				Rifle.CameraMovementType currentCamType = ActiveSniperRifle.Instance.movementType;
				int numberOfTouches = Input.touchCount;
				for (int i = 0; i < numberOfTouches; i++)
				{
					Touch touch = Input.GetTouch(i);
					bool isTouching = CameraHelpers.AmITouchingAButton(i);
					// A touch qualifies when not scoped and not on a button, always in HITMAN
					// mode, or when scoped and not on a button or the zoom knob's finger.
					if ((!PanToTargetHelper.Instance.GetIsActive() && !isTouching && !ActiveSniperRifle.Instance.IsInScope) || //sniper
						(currentCamType == Rifle.CameraMovementType.HITMAN || //hitman
						(zoomHudKnob != null && !isTouching && ActiveSniperRifle.Instance.IsInScope && touch.fingerId != zoomHudKnob.zoomKnobTouchIndex)))//zoom
					{
						// The first qualifying finger that begins a touch claims movement
						// ownership.
						if(moveTouchIndex == -1000)
						{
							if(touch.phase == TouchPhase.Began)
							{
								moveTouchIndex = touch.fingerId;
								deltaMovement = Vector2.zero;
							}
						}

						// Outside HITMAN mode, every finger except the owner is ignored.
						if(moveTouchIndex != touch.fingerId &&
							currentCamType != Rifle.CameraMovementType.HITMAN )
						{
							continue;
						}

						switch (currentCamType)
						{
							case Rifle.CameraMovementType.SMOOTH:
								// A lone finger held for 0.5 s or longer flags the touch as
								// moving.
								if (numberOfTouches <= 1)
								{
									touchTimer += Time.deltaTime;
									if (touchTimer >= 0.5f)
									{
										GameHelpers.TouchIsMoving = true;
									}
								}
								else
								{
									if(!GameHelpers.HoldingFireButtonDown)
									{
										if(GameHelpers.IsZooming)
										{
											// This break leaves only the switch. The current
											// touch's delta is not applied, but the rotation step
											// below still uses the deltaMovement carried from
											// earlier frames.
											break;
										}
									}
								}

	
								// SMOOTH accumulates deltas, so the camera keeps turning while the
								// finger rests away from where it started.
								deltaMovement += CameraHelpers.FixedTouchDelta(touch, touchSensitivity * sensePercentage * cameraSmoothModifier);

								if (enableJoystick == false)
								{
									// Squared distances avoid a square root.
									if ((firstTouchPos - touch.position).sqrMagnitude > (touchRadius * touchRadius))
									{
										enableJoystick = true;
									}
								}

								if (touch.phase == TouchPhase.Began)
								{
									deltaMovement = Vector2.zero;
									firstTouchPos = touch.position;
									enableJoystick = false;
								}

								if(touch.phase == TouchPhase.Ended)
								{
									deltaMovement = Vector2.zero;
									GameHelpers.TouchIsMoving = false;
									// Lifting the owning finger frees ownership, so the next touch
									// that begins can claim it.
									moveTouchIndex = -1000;
									touchTimer = 0.0f;
									enableJoystick = false;
								}
								break;

							case Rifle.CameraMovementType.DIRECT:
								if (numberOfTouches <= 1)
								{
									touchTimer += Time.deltaTime;
									if (touchTimer >= 0.5f)
									{
										GameHelpers.TouchIsMoving = true;
									}
								}
								else
								{
									if (!GameHelpers.HoldingFireButtonDown)
									{
										if (GameHelpers.IsZooming)
										{
											break;
										}
									}
								}

								// DIRECT replaces the delta each frame, so the camera only moves
								// while the finger moves.
								deltaMovement = CameraHelpers.FixedTouchDelta(touch, touchSensitivity * sensePercentage * cameraDirectModifier);
								if (touch.phase == TouchPhase.Began)
								{
									deltaMovement = Vector2.zero;
								}

								if (touch.phase == TouchPhase.Ended)
								{
									moveTouchIndex = -1000;
									GameHelpers.TouchIsMoving = false;
									touchTimer = 0.0f;
									deltaMovement = Vector2.zero;
								}
								break;
						}

						if (PanToTargetHelper.Instance.GetIsActive() == false)
						{
							// The lerp factor is unscaledDeltaTime times 50. At 60 fps that is
							// about 0.83 of the delta; at 50 fps or slower Lerp clamps to the full
							// delta.
							currentRotationX = Mathf.Lerp(currentRotationX, currentRotationX + deltaMovement.x, Time.unscaledDeltaTime * 50.0f);
							currentRotationX = Mathf.Clamp(currentRotationX, currentMinX, currentMaxX);
							currentRotationY = Mathf.Lerp(currentRotationY, currentRotationY + deltaMovement.y, Time.unscaledDeltaTime * 50.0f); //for proper up down
							currentRotationY = Mathf.Clamp(currentRotationY, currentMinY, currentMaxY);
						}
						else
						{
							deltaMovement = Vector2.zero;
						}

						// Non-HITMAN modes stop after the first processed touch; HITMAN lets every
						// qualifying finger add rotation.
						if(currentCamType != Rifle.CameraMovementType.HITMAN)
						{
							break;
						}
					}
				}
			}
			else
			{
				if(PanToTargetHelper.Instance.GetIsActive() == false)
				{
					float fakeLerpFactor = 1.0f;
					// Maps 1 from the 0..1 range to 0.75..1, which gives 0.75 + 1 × 0.25 = 1.
					fakeLerpFactor = ReMapRange(fakeLerpFactor, 0f, 1f, 0.75f, 1f);

					currentRotationX += (Input.GetAxis("Mouse X") * mouseSensitivity) * fakeLerpFactor;
					currentRotationX = Mathf.Clamp(currentRotationX, currentMinX, currentMaxX);
					currentRotationY += (Input.GetAxis("Mouse Y") * mouseSensitivity) * fakeLerpFactor; //for proper up down
					currentRotationY = Mathf.Clamp(currentRotationY, currentMinY, currentMaxY);
				}				
			}
		}

		// Recoil runs after input so its offsets are current when the final rotation is built
		// below.
		if (Properties.activateRecoil)
		{
			UpdateRecoil();
		}

		// Ends the pan once the helper turns off, re-enabling sway.
		if (cameraPanToTargetActive)
		{
			if (PanToTargetHelper.Instance.GetIsActive() == false)
			{
				StopCameraPanToTarget();
			}
		}

		if (PanToTargetHelper.Instance.GetIsActive())
		{
			if (!cameraPanToTargetActive)
			{
				// Only the first active frame captures the pan origin; later frames keep it.
				StartCameraPanToTarget();
			}
			
			cameraPanToTargetActive = true;
			UpdatePanToTarget();
		}
		else
		{
			// Recoil is added on top of the clamped manual angles, so it can push past the look
			// bounds. Negative pitch in Unity looks up, so a positive kick raises the view.
			preferredAimRotation = Quaternion.Euler(-currentRotationY - fireRecoilRotationY, currentRotationX + fireRecoilRotationX, 0.0f);
			if (Properties.activateSway)
			{
				// With sway on, the swayed rotation computed earlier this frame is applied instead
				// of the new preferred one.
				CameraComponent.transform.localEulerAngles = currentAimRotation.eulerAngles;
			}
			else
			{
				CameraComponent.transform.localEulerAngles = preferredAimRotation.eulerAngles;
			}
		}
	}

	/// <summary>
	/// The weapon tilt must be computed before the previous angles are overwritten, because it
	/// reads this frame's change.
	/// </summary>
	public override void LateUpdate()
	{
		UpdateWeaponAnimation();

		previousRotationX = currentRotationX;
		previousRotationY = currentRotationY;
	}

	/// <summary>
	/// Arms the kick phase with fresh random angles, using the same setup UpdateRecoil performs
	/// when the rifle's StartRecoil flag is set.
	/// </summary>
	public void StartRecoil()
	{
		if (ActiveSniperRifle.Instance.StartRecoil == true)
		{
			currentRecoilState = RecoilState.RECOIL_RECOIL;

			float factor = ActiveSniperRifle.Instance.RifleProperties.General.RecoilFactor;
			fireRecoilActive = true;
			fireRecoilLerpTime = 0.0f;
			fireRecoilEndRotationY = Random.Range(Properties.fireRecoilMinAngleY, Properties.fireRecoilMaxAngleY) * factor;
			fireRecoilEndRotationX = Random.Range(-Properties.fireRecoilAngleX, Properties.fireRecoilAngleX) * factor;
			fireRecoilStartRotationY = fireRecoilEndRotationY;
			fireRecoilStartRotationX = -fireRecoilEndRotationX;
		}
	}

	/// <summary>
	/// When the helper reports a new target, the pan restarts from the current rotation and no
	/// rotation step runs that frame. Otherwise it reports whether the pan curve has finished and
	/// keeps rotating toward the target.
	/// </summary>
	private void UpdatePanToTarget()
	{
		Quaternion endRotation = Quaternion.LookRotation((PanToTargetHelper.Instance.GetTargetPosition() - CameraComponent.transform.position).normalized);
		Quaternion startRotation = currentAimRotation;

		if (PanToTargetHelper.Instance.IsUsedAsSoftboost())
		{
			AutoZoom();
		}

		if (PanToTargetHelper.Instance.GetTarget() != currentPanTarget)
		{
			if(cameraPanToTargetActive)
			{
				StartCameraPanToTarget();
			}

			currentPanTarget = PanToTargetHelper.Instance.GetTarget();
			panTargetReached = false;
		}
		else
		{
			float totalLerpTime = Properties.cameraPanAccelerationCurve.keys[Properties.cameraPanAccelerationCurve.length - 1].time;
			// The small epsilon absorbs float error when the clock is capped at the curve end.
			if (cameraPanRotationTime >= totalLerpTime - 0.0001f)
			{
				panTargetReached = true;
			}

			if (!panTargetReached)
			{
				PanToTargetHelper.Instance.SetAtTarget(false);
				
				UpdateCameraPanToTarget();
			}
			else
			{
				PanToTargetHelper.Instance.SetAtTarget(true);
				UpdateCameraPanToTarget();
			}
		}
	}

	public void UpdateZoom(float zoomValue, float maxValue)
	{
		float zoomValueFinal = CameraComponent.fieldOfView;
		// Maps zoomValue linearly onto the FOV range. Example: minFOV 10, widest FOV 40 and
		// maxValue 1 give FOV 10 at zoomValue 1 and 40 at zoomValue 0.
		zoomValueFinal = Properties.minFOV + (Properties.maxFOV / ActiveSniperRifle.Instance.RifleProperties.General.MinZoom - Properties.minFOV) * Mathf.Abs(zoomValue - maxValue) / maxValue;
		zoomValueFinal = Mathf.Clamp(zoomValueFinal, Properties.minFOV, Properties.maxFOV / ActiveSniperRifle.Instance.RifleProperties.General.MinZoom);
		CameraComponent.fieldOfView = zoomValueFinal;

		// The sound plays when the whole part of FOV mod 20 changes. Example: 35 gives 15 and 34.5
		// gives 14.
		float tempZoomValue = (Camera.main.fieldOfView % 20.0f);
		if ((int)(tempZoomValue) != indexOfLastZoomSound)
		{
			indexOfLastZoomSound = (int)(tempZoomValue);
			SoundManager.instance.PlaySound("player_scope_zooming", 1f, 128);
		}
	}

	/// <summary>
	/// Same mapping as the overload above, also copying the FOV to the given weapon camera so both
	/// views zoom together.
	/// </summary>
	public void UpdateZoom(float zoomValue, float maxValue,Camera weaponCam)
	{
		float zoomValueFinal = CameraComponent.fieldOfView;
		zoomValueFinal = Properties.minFOV + (Properties.maxFOV / ActiveSniperRifle.Instance.RifleProperties.General.MinZoom - Properties.minFOV) * Mathf.Abs(zoomValue - maxValue) / maxValue;
		zoomValueFinal = Mathf.Clamp(zoomValueFinal, Properties.minFOV, Properties.maxFOV / ActiveSniperRifle.Instance.RifleProperties.General.MinZoom);
		CameraComponent.fieldOfView = zoomValueFinal;
		if(weaponCam)
		{
			weaponCam.fieldOfView = zoomValueFinal;
		}

		float tempZoomValue = (Camera.main.fieldOfView % 20.0f);
		if ((int)(tempZoomValue) != indexOfLastZoomSound)
		{
			indexOfLastZoomSound = (int)(tempZoomValue);
			SoundManager.instance.PlaySound("player_scope_zooming", 1f, 128);
		}
	}

	public override CameraStateType TransferToState()
	{
		// The sniper transition wins over the bullet camera when both are requested.
		if(CameraController.StartSniperTransition)
		{
			return CameraStateType.STATE_SNIPER_TRANSITION;
		}

		if(ActiveSniperRifle.Instance.StartBulletCamera)
		{
			// The flag is consumed here so the bullet-follow state is entered once per request.
			ActiveSniperRifle.Instance.StartBulletCamera = false;
			return CameraStateType.STATE_SNIPER_FOLLOW_BULLET;
		}

		// STATE_NONE keeps this state active.
		return CameraStateType.STATE_NONE;
	}

	/// <summary>
	/// Each frame moves the FOV toward minFOV by TimeUntilShooting / MaxTimeUntilShooting. A ratio
	/// of 0 leaves the FOV unchanged, and a ratio of 1 jumps straight to minFOV.
	/// </summary>
	private void AutoZoom()
	{
		float zoomValueFinal = CameraComponent.fieldOfView;
		float target = Properties.minFOV;
		float zoomFactor = PanToTargetHelper.Instance.TimeUntilShooting / PanToTargetHelper.Instance.MaxTimeUntilShooting;
		float lerpFov = Mathf.Lerp(zoomValueFinal, target, zoomFactor);
		CameraComponent.fieldOfView = lerpFov;

		float tempZoomValue = (60.0f / Camera.main.fieldOfView);
		if ((int)(tempZoomValue) != indexOfLastZoomSound)
		{
			indexOfLastZoomSound = (int)(tempZoomValue);
			SoundManager.instance.PlaySound("player_scope_zooming", 1f, 128);
		}
	}

	#region Weapon Animation
	/// <summary>
	/// Tilts the rifle mesh against the aim direction by up to 6 degrees whenever the per-frame
	/// angle change exceeds 0.1 degrees, disabling its Animator meanwhile. After 0.1 s without such
	/// movement the mesh eases back to 0 and the Animator is re-enabled.
	/// </summary>
	private void UpdateWeaponAnimation()
	{
		float deltaX = previousRotationX - currentRotationX;
		float deltaY = previousRotationY - currentRotationY;

		float absDeltaX = Mathf.Abs(deltaX);
		float absDeltaY = Mathf.Abs(deltaY);

		Animator gunAnimator = ActiveSniperRifle.Instance.RifleMeshObject.GetComponent<Animator>();

		if (deltaX > 0.1f && ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
		{
			gunAnimator.enabled = false;
			weaponRotateYTimer = 0.1f;
			// The lerp rate scales with the size of this frame's movement, so fast sweeps tilt the
			// gun quicker.
			weaponRotationY = Mathf.Lerp(weaponRotationY, -6.0f, Time.deltaTime * absDeltaX);
		}
		else if (deltaX < -0.1f && ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
		{
			gunAnimator.enabled = false;
			weaponRotateYTimer = 0.1f;
			weaponRotationY = Mathf.Lerp(weaponRotationY, 6.0f, Time.deltaTime * absDeltaX);
		}
		else
		{
			weaponRotateYTimer -= Time.deltaTime;
			if (weaponRotateYTimer <= 0.0f)
			{
				weaponRotationY = Mathf.Lerp(weaponRotationY, 0.0f, Time.deltaTime * 3.0f);
				gunAnimator.enabled = true;
			}
		}

		if (deltaY > 0.1f && ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
		{
			gunAnimator.enabled = false;
			weaponRotateXTimer = 0.1f;
			weaponRotationX = Mathf.Lerp(weaponRotationX, 6.0f, Time.deltaTime * absDeltaY);
		}
		else if (deltaY < -0.1f && ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
		{
			gunAnimator.enabled = false;
			weaponRotateXTimer = 0.1f;
			weaponRotationX = Mathf.Lerp(weaponRotationX, -6.0f, Time.deltaTime * absDeltaY);
		}
		else
		{
			weaponRotateXTimer -= Time.deltaTime;
			if (weaponRotateXTimer <= 0.0f)
			{
				weaponRotationX = Mathf.Lerp(weaponRotationX, 0.0f, Time.deltaTime * 3.0f);
				gunAnimator.enabled = true;
			}
		}

		totalXRot += weaponRotationX;
		totalYRot += weaponRotationY;

		// The mesh's local rotation is written directly every frame.
		ActiveSniperRifle.Instance.RifleMeshObject.transform.localRotation = Quaternion.Euler(weaponRotationX, weaponRotationY, 0.0f);
	}
	
	private float weaponRotationX = 0.0f;
	private float weaponRotationY = 0.0f;

	private float weaponRotateXTimer = 0.0f;
	private float weaponRotateYTimer = 0.0f;

	private float previousRotationX = 0.0f;
	private float previousRotationY = 0.0f;

	private float totalXRot = 0.0f;
	private float totalYRot = 0.0f;

	private float startRotationY = 0.0f;

	public bool BulletCameraJustFinished;

	#endregion

	/// <summary>
	/// Linearly maps s from the range a1..a2 onto b1..b2; a1 and a2 must differ.
	/// </summary>
	private float ReMapRange(float s, float a1, float a2, float b1, float b2)
	{
		return b1 + (s - a1) * (b2 - b1) / (a2 - a1);
	}
}
}
