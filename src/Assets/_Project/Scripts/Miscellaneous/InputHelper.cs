/*
 * Static input helpers that turn the current frame's touch or mouse state into a double-click
 * flag, a zoom step, pan and rotation deltas, and a swipe direction. Each method branches on the
 * platform: Android and iPhone read touches, and every other platform reads the mouse and the
 * scroll-wheel axis. The two HandleDoubleClick overloads share one armed flag and click time, and
 * UpdateSwipe and ResetSwipe share the swipe fields. These methods are meant to be polled once per
 * frame, and no instance is involved.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace tactical.misc
{
    // InputHelper - mostly just calculations querable from everywhere
    public class InputHelper : MonoBehaviour
    {
        private static bool oneClick = false;
        private static float lastClickTime = 0f;
        /// <summary>
        /// Seconds allowed between the two clicks. The expiry check only runs when a
        /// HandleDoubleClick overload is called, so polling must continue between clicks.
        /// </summary>
        private static float maxTimeBetweenClicks = 0.4f;
        private static Vector2 doubleClickStartPosition = Vector2.zero;
        /// <summary>
        /// Tap tolerance as a share of screen height: on a screen 1080 pixels high, a touch may
        /// travel 67.5 pixels and still count.
        /// </summary>
        private static float epsilonScreenSizeFraction = 0.0625f;

        //Swipe detection variables
        private static bool couldBeSwipe = false;
        private static Vector2 startPos = Vector2.zero;
        private static float startTime = 0f;
        private static float minSwipeDist = 30f;
        /// <summary>
        /// In seconds, measured with Time.time from the touch's Began phase.
        /// </summary>
        private static float maxSwipeTime = 10f;

        /// <summary>
        /// A click counts only if it lands on aTarget; the first hit arms the shared flag, and a
        /// second hit returns true and disarms it. The flag is shared across targets and with the
        /// parameterless overload, so hits on two different colliders inside the window also return
        /// true.
        /// </summary>
        public static bool HandleDoubleClick(Collider aTarget, Camera cameraToUseForRayCast)
        {
         	if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
         	{                
				if (Input.touchCount == 1) 
				{
					var firstTouch = Input.GetTouch(0);
					// If first touch - store its screen position in an instance variable
					if (firstTouch.phase == TouchPhase.Began) 
					{
						doubleClickStartPosition = firstTouch.position;
					}

					// If this is the end of the touch (as opposed to a drag or a still-down touch)
					if (firstTouch.phase == TouchPhase.Ended) 
					{
						// If the distance between the touch start and end is sufficiently small
						if ((doubleClickStartPosition - firstTouch.position).magnitude < Screen.height * epsilonScreenSizeFraction) 
						{
							//is this clicking on the target asset?
							var ray = cameraToUseForRayCast.ScreenPointToRay( firstTouch.position);
							RaycastHit currentHit;
							// Check if you tapped within the target object.
							if ( aTarget.Raycast (ray, out currentHit, 5000) || aTarget.bounds.IntersectRay (ray)) 
							{
								// Handle actual double click
								if (oneClick == false) 
								{
									oneClick = true;
									lastClickTime = Time.time;
								} 
								else 
								{
									oneClick = false;
									return true;
								}
							}
						}
					}
				}
         	}
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    var ray = cameraToUseForRayCast.ScreenPointToRay(Input.mousePosition);
                    // Visible only in the Scene view: draws a one-unit ray that stays for 50
                    // seconds.
                    Debug.DrawRay(ray.origin, ray.direction, Color.cyan, 50);

                    RaycastHit currentHit;
                    // Unlike the touch path, the mouse path has no bounds fallback and reacts on
                    // button down rather than on release.
                    if ( aTarget.Raycast (ray, out currentHit, 5000))
                    {
                        if (oneClick == false)
                        {
                            oneClick = true;
                            lastClickTime = Time.time;
                        }
                        else
                        {
                            oneClick = false;
                            return true;
                        }
                    }
                }
                
         	}

			// Runs after the click checks, so a second click that returns true never reaches it.
			if (oneClick == true && Time.time - lastClickTime > maxTimeBetweenClicks) 
            {
				oneClick = false;
			} 
            
			return false;
        }
        
        /// <summary>
        /// Uses the same arming logic as the collider overload, but any tap or click anywhere
        /// counts, and touches count on Began instead of Ended.
        /// </summary>
        public static bool HandleDoubleClick()
        {
         	if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
         	{                
				if (Input.touchCount == 1) 
				{
					var firstTouch = Input.GetTouch(0);
					if (firstTouch.phase == TouchPhase.Began) 
					{
						var ray = Camera.main.ScreenPointToRay( firstTouch.position);
						if (oneClick == false) 
						{
							oneClick = true;
							lastClickTime = Time.time;
						} 
						else 
						{
							oneClick = false;
							return true;
						}
					}
				}
         	}
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    if (oneClick == false)
                    {
                        oneClick = true;
                        lastClickTime = Time.time;
                    }
                    else
                    {
                        oneClick = false;
                        return true;
                    }
                }
                
         	}

            if (oneClick == true && Time.time - lastClickTime > maxTimeBetweenClicks) 
            {
                oneClick = false;
			} 
            
			return false;
        }

        public static float CalculateZoom(out bool playerInteracted)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {   
                if (Input.touchCount == 2)
                {
                    // Store both touches.
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);
    
                    // Find the position in the previous frame of each touch.
                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
    
                    // Find the magnitude of the vector (the distance) between the touches in each frame.
                    float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
    
                    // Find the difference in the distances between each frame.
                    float touchDistMagnitude = prevTouchDeltaMag - touchDeltaMag;

                    playerInteracted = true;
                    return touchDistMagnitude;
                }
            }
            else
            {
                // The wheel gives a fixed step of 10 however far it turned, signed like the pinch:
                // backward gives +10 and forward gives -10.
                float scrollDist = 10.0f;
                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    playerInteracted = true;
                    return scrollDist;
                }
                else if (Input.GetAxis("Mouse ScrollWheel") > 0) //player has scrolled forward
                {
                    playerInteracted = true;
                    return -scrollDist;
                }
            }
            // Also reached on touch platforms when there are not exactly two touches.
            playerInteracted = false;
            return 0;
        }

        public static Vector2 CalculatePan(out bool interacted)
        {
            interacted = false;
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {   
                if (Input.touchCount == 2)
                {
                    // Store both touches.
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    // Set on any two-finger frame, even when the pair isn't moving and zero is
                    // returned.
                    interacted = true;
                    if (touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved)
                    {
                        // Only the first finger's motion is used, halved: a delta of (20, -8) pans
                        // (10, -4).
                        var x = touchZero.deltaPosition.x * 0.5f;
                        var y = touchZero.deltaPosition.y * 0.5f;
                        
                        return new Vector2(x, y);
                    }
                }
                else
                {
                    interacted = false;
                }
                
            }
            else
            {
                if (Input.GetMouseButton(2))
                {
                    var x = Input.GetAxis("Mouse X");
                    var y = Input.GetAxis("Mouse Y");
                    interacted = true;
                    
                    return new Vector2(x, y);
                }
            }
            return Vector2.zero;
        }

        /// <summary>
        /// The ref flags are only ever set to true here, so clearing them is the caller's job. A
        /// press or tap start raises firstTap and returns zero for that frame.
        /// </summary>
        public static Vector2 CalculateRotation(ref bool firstTap, ref bool isInputPressedDown)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {   
                if (Input.touchCount == 1)
                {
                    Touch firstTouch = Input.GetTouch(0);
                    if (firstTouch.phase == TouchPhase.Began)
                    {
                        firstTap = true;
                        return Vector2.zero;
                    }
                    
                    // A finger held still marks the input as pressed but returns zero.
                    if (firstTouch.phase == TouchPhase.Stationary)
                    {
                        isInputPressedDown = true;
                    }
                    
                    if (firstTouch.phase == TouchPhase.Moved)
                    {
                        // X is inverted and both axes are scaled by 0.1: a move of (40, 10) pixels
                        // gives (-4, 1).
                        return new Vector2(-firstTouch.deltaPosition.x * 0.1f, firstTouch.deltaPosition.y * 0.1f);
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    firstTap = true;
                    return Vector2.zero;
                }
                if (Input.GetMouseButton(0))
                {
                    isInputPressedDown = true;
                    return new Vector2(-Input.GetAxis("Mouse X") , Input.GetAxis("Mouse Y"));
                }
            }
                 
            return Vector2.zero;
        }
        
        // Call whenever your finger is released from the screen.
        public static void ResetSwipe()
        {
            // Clears the armed flag, which the Ended branch of UpdateSwipe leaves set.
            couldBeSwipe = false;
        }

        // Update mobile logic
        // Returns 1 for a swipe to the left, -1 for a swipe to the right, 0 (to be ignored) otherwise
        public static int UpdateSwipe()
        {
            if (Input.touchCount > 0)
            {
                // Only the first touch is tracked.
                Touch touch = Input.touches[0];

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        couldBeSwipe = true;
                        startPos = touch.position;
                        startTime = Time.time;
                        break;

                    case TouchPhase.Moved:
                        var unsignedDeltaTime = Time.time - startTime;
                        var differenceBetweenStartPosAndCurrentPos = (touch.position - startPos).magnitude;
 
                        // The mid-drag threshold is minSwipeDist squared times two, which is 1800
                        // pixels, far above the 30 pixels used on release. The distance includes
                        // vertical travel, while the direction comes from x alone.
                        if (couldBeSwipe && (unsignedDeltaTime < maxSwipeTime) &&
                            (differenceBetweenStartPosAndCurrentPos > minSwipeDist*minSwipeDist*2))
                        {
                            // It's a swipe
                            float sign = Mathf.Sign(touch.position.x - startPos.x);
                            // Cleared so that a swipe seen mid-drag is reported once and not again
                            // on release.
                            couldBeSwipe = false;
                            // A finger that moved left (x fell) returns 1, and one that moved
                            // right returns -1. Mathf.Sign gives 1 for zero, so a move with no
                            // change in x returns -1.
                            if (sign < 0)
                            {
                                return 1;
                            }
                            if (sign > 0)
                            {
                                return -1;
                            }
                        }
                        break;

                    case TouchPhase.Stationary:
                        break;

                    case TouchPhase.Ended:
                        var unsignedDeltaTimeEnd = Time.time - startTime;
                        var differenceBetweenStartPosAndCurrentPosEnd = (touch.position - startPos).magnitude;
 
                        // On release, the plain 30-pixel distance applies and couldBeSwipe stays
                        // set.
                        if (couldBeSwipe && (unsignedDeltaTimeEnd < maxSwipeTime) &&
                            (differenceBetweenStartPosAndCurrentPosEnd > minSwipeDist))
                        {
                            // It's a swipe
                            float sign = Mathf.Sign(touch.position.x - startPos.x);
                            if (sign < 0)
                            {
                                return 1;
                            }
                            if (sign > 0)
                            {
                                return -1;
                            }
                        }
                        break;
                }
            }
            // Returned when there are no touches, and for Began, Stationary and Canceled phases or
            // any move below the thresholds.
            return 0;
        }
    }
}
