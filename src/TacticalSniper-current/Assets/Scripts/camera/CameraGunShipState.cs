/*
 * Steers the gunship camera. Each Update turns touch drags (on Android and iOS) or mouse movement
 * (elsewhere) into accumulated yaw and pitch, clamps them to limits around the starting
 * orientation, and writes the result as world Euler angles offset by the parent's yaw. Zoom is a
 * field of view kept between the FOV values of the GunShipCannon25 and GunShipCannon105
 * components, changed by middle-mouse drag or by UpdateZoom. Touch mode and sensitivity are read
 * from PlayerPrefs in Initialize, and TransferToState always returns STATE_NONE, so this state
 * never asks to leave.
 */
using System;
using UnityEngine;
using tactical.gamemode.sniper;
using UnityEngine.UI;
using tactical.misc;
using UnityEngine.EventSystems;
using tactical.objects.weapons;
using tactical.objects.vehicles;

namespace tactical.camera
{
	public class CameraGunShipState : CameraBaseState {
		
		[System.Serializable]
		public class GunShipProperties
		{
			public float yawLimit = 45f;
			public float pitchMax = 40f;
			public float pitchMin = -60f;
			
			public float mouseSpeed = 1f;
			
			public float touchSpeed = 100f;			
		}

		public bool scrollCamera { get; set; }
		public float sensePercentage { get; set; }
        public GunShipProperties Properties { get; set; }

		float yaw;
		float pitch;
		/// <summary>
		/// startYaw is the camera's world yaw when Initialize ran; yaw is clamped to startYaw ±
		/// yawLimit.
		/// </summary>
		float startYaw;

        float minZoom = 1f;

        Vector3 firstpoint;
        Vector3 secondpoint;

        float xAngle = 0f;
        float yAngle = 0f;
        float xAngTemp = 0f;
        float yAngTemp = 0f;

        Vector2 deltaMovement = Vector2.zero;

        /// <summary>
        /// -1000 is the sentinel for no finger being tracked; only a touch that begins away from a
        /// Button or Slider claims the slot.
        /// </summary>
        int moveTouchIndex;

		float minFov;
		float maxFov;

		GunShip gunShip;

        float touchTimer = 0f;

        public override void Initialize()
        {
            startYaw = CameraComponent.transform.rotation.eulerAngles.y;
			yaw = startYaw;
			pitch = CameraComponent.transform.rotation.eulerAngles.x;			
			gunShip = UnityEngine.Object.FindObjectOfType<tactical.objects.vehicles.GunShip>();
			// Without a GunShip in the scene, minFov and maxFov stay 0, so every FOV clamp yields
			// 0.
			if ( gunShip )
			{
				minFov = gunShip.GetComponent<tactical.objects.weapons.GunShipCannon25>().FOV;
				maxFov = gunShip.GetComponent<tactical.objects.weapons.GunShipCannon105>().FOV;
			}

            scrollCamera = false;
            sensePercentage = 0.5f;

            moveTouchIndex = -1000;

            if (PlayerPrefs.HasKey("GunShipCameraType"))
            {
                // A stored 1 selects scroll mode; any other stored value selects direct drag.
                scrollCamera = PlayerPrefs.GetInt("GunShipCameraType") == 1 ? true : false;
            }

            if (PlayerPrefs.HasKey("GunShipCameraSense"))
            {
                sensePercentage = PlayerPrefs.GetFloat("GunShipCameraSense");
            }

        }

        public override void Start()
        {

        }

        public override void Update()
        {

            // While the summary shows, input is ignored and the camera rotation is not rewritten.
            if (GunshipGameMode.IsInSummary) return;

			if (Application.platform == RuntimePlatform.Android || 
			    Application.platform == RuntimePlatform.IPhonePlayer)
            {				
                if (Input.touchCount > 0)
                {                    
                    for (int i = 0; i < Input.touchCount; i++)
                    {                        
                        Touch touch = Input.GetTouch(i);

                        if (!CameraHelpers.AmITouchingAButton(i))
                        {
                            // A finger is claimed only in its Began phase, so a touch that started
                            // on a button and slid off never takes over rotation.
                            if (moveTouchIndex == -1000)
                            {
                                if (touch.phase == TouchPhase.Began)
                                {
                                    moveTouchIndex = touch.fingerId;
                                    deltaMovement = Vector2.zero;
                                }
                            }
                        }

                        if (moveTouchIndex == touch.fingerId)
                        {                          
                            // With one finger down, 0.5 s of accumulated frame time sets
                            // TouchIsMoving. With several fingers, rotation continues only while
                            // the fire button is held; otherwise the loop stops and nothing
                            // rotates this frame.
                            if (Input.touchCount <= 1)
                            {
                                touchTimer += Time.deltaTime;
                                if (touchTimer >= 0.5f)
                                {
                                    GunshipGameMode.TouchIsMoving = true;
                                }
                            }
                            else
                            {
                                if (!GunshipGameMode.HoldingFireButtonDown)
                                    break;
                            }

							float touchSpeed = Properties.touchSpeed;
							// When currentGun is 0, drag speed is cut to 42%, so 100 becomes 42.
							if ( gunShip && gunShip.currentGun == 0)
							{
								touchSpeed *= 0.42f;
							}
                            // Scroll mode adds each frame's delta at one eighth of the speed and
                            // keeps the sum, so the view keeps turning while the finger stays
                            // down. Drag mode uses only this frame's delta and clears it after
                            // applying. With touchSpeed 100 and sensePercentage 0.5, the factor is
                            // 50 for drag and 6.25 for scroll.
                            if (scrollCamera)
                            {                                
                                deltaMovement += CameraHelpers.FixedTouchDelta(touch, sensePercentage * touchSpeed * 0.125f);
                            }
                            else
                            {
                                deltaMovement = CameraHelpers.FixedTouchDelta(touch, sensePercentage * touchSpeed);
                            }


                            // On release the delta is cleared before it is applied, so the last
                            // frame adds no rotation, and the finger slot is freed.
                            if (touch.phase == TouchPhase.Ended)
                            {
                                deltaMovement = Vector2.zero;
                                GunshipGameMode.TouchIsMoving = false;
                                touchTimer = 0f;
                                moveTouchIndex = -1000;
                            }

                            yaw += deltaMovement.x;
                            pitch -= deltaMovement.y;

                            if (!scrollCamera)
                            {
                                deltaMovement = Vector2.zero;
                            }

                            // Only the tracked finger moves the camera; touches after it in the
                            // list are not examined this frame.
                            break;
                        }
                    }
                }				

            }
            else
            {
                if (Input.GetMouseButton(2))
                {
					float FOV = CameraComponent.fieldOfView;
					FOV -= Input.GetAxis("Mouse Y");

					// minZoom is 1, so the upper bound is maxFov itself.
					FOV = Mathf.Clamp(FOV,minFov,maxFov / minZoom);
					CameraComponent.fieldOfView = FOV;

                }
                else
                {
                    yaw += UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse X") * Properties.mouseSpeed;
                    pitch -= UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse Y") * Properties.mouseSpeed;
                }
            }

			// The limit is measured around the parent's yaw plus startYaw. Example: parent yaw 90,
			// startYaw 10, yawLimit 45 and yaw 70 give curYaw 160, clamped into 55..145 to 145.
			// yaw is then clamped into -35..55 to 55, so input beyond the limit does not build up.
			float curYaw = CameraComponent.transform.parent.rotation.eulerAngles.y + yaw;
			float initialYaw = CameraComponent.transform.parent.rotation.eulerAngles.y;
			initialYaw += startYaw;
			curYaw = Mathf.Clamp( curYaw, initialYaw - Properties.yawLimit, initialYaw + Properties.yawLimit );
			pitch = Mathf.Clamp( pitch, Properties.pitchMin, Properties.pitchMax );
			yaw = Mathf.Clamp( yaw, startYaw - Properties.yawLimit, startYaw + Properties.yawLimit );	

            CameraComponent.transform.eulerAngles = new Vector3(pitch, curYaw, 0f);
        	
        }

		/// <summary>
		/// Changes the GunShipProperties object that the controller also holds, so the new speed
		/// stays for every later read of Properties.
		/// </summary>
		public void ChangeTouchSpeed(int value)
		{
			Properties.touchSpeed += value;
		}

		public override CameraStateType TransferToState()
		{
			return CameraStateType.STATE_NONE;
		}

		/// <summary>
		/// Maps zoomValue linearly onto the FOV range: zoomValue equal to maxValue gives minFov,
		/// and zero gives maxFov. Example: minFov 10, maxFov 50, maxValue 4 and zoomValue 2 give 10
		/// + 40·2/4 = 30. maxValue must be non-zero.
		/// </summary>
		public void UpdateZoom(float zoomValue, float maxValue)
		{
			float FOV = CameraComponent.fieldOfView;
			FOV = minFov + (maxFov / minZoom - minFov) * Mathf.Abs(zoomValue - maxValue) / maxValue;

			FOV = Mathf.Clamp(FOV, minFov, maxFov / minZoom);
			CameraComponent.fieldOfView = FOV;
		}

	}
}
