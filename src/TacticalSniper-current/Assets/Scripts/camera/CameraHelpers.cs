/*
 * Static helpers for camera input: checking whether a touch is over a UI Button or Slider,
 * frame-rate-corrected touch deltas, and a sniper-transition request on the scene's
 * CameraController. The touch-delta helpers keep static state shared by every caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace tactical.camera {
	public class CameraHelpers : MonoBehaviour
	{

		/// <summary>
		/// Shared by all fingers and callers, so FixedTouchDelta measures against the last position
		/// any caller passed.
		/// </summary>
		private static Vector2 oldPos = Vector2.zero;
        private static int fingerTracker = -1;
        private static bool ignoreFirstDelta = true;

	    public CameraHelpers()
	    {
	    }
		
		/// <summary>
		/// Assumes a CameraController exists in the scene; it only sets StartSniperTransition and
		/// the target, and nothing moves here.
		/// </summary>
		public static void MoveToTransform(Transform t)
		{
			CameraController cameraController = UnityEngine.Object.FindObjectOfType<CameraController>();
			cameraController.StartSniperTransition = true;
			cameraController.TargetSniperTransform = t;
		}

		/// <summary>
		/// True only when an EventSystem exists, the pointer is over UI, and the selected object
		/// carries a Button or Slider.
		/// </summary>
		public static bool AmITouchingAButton(int index)
		{			
			EventSystem ev = EventSystem.current;
			
			if ( ev == null )
			{				
				return false;
			}
			if ( !ev.IsPointerOverGameObject (index) )
			{			
				return false;
			}
			
			if ( !ev.currentSelectedGameObject )
			{
				return false;
			}
			
			if( ev.currentSelectedGameObject != null &&
			   ev.currentSelectedGameObject.GetComponent<Button>() == null &&
			   ev.currentSelectedGameObject.GetComponent<Slider>() == null)
			{
				return false;
			}
			
			return true;		
		}

		public static string WhichButtonAmITouching(int index)
		{			
			EventSystem ev = EventSystem.current;
			if ( ev != null && ev.IsPointerOverGameObject (index) && ev.currentSelectedGameObject != null )
			{
				return ev.currentSelectedGameObject.name;
			}
			return string.Empty;
		}

		private static bool flag = true;
		private static float previousFps = 30f;
		
		public static Vector2 FixedTouchDelta(Touch touch, float speed)
		{
			if ( touch.phase == TouchPhase.Began)
			{
				flag = true;
				oldPos = touch.position;
			}
			
            float fps = (1f * Time.timeScale) / Time.unscaledDeltaTime;
			float deltaTime = Time.unscaledDeltaTime;

            // Frames longer than 0.04 s fall back to the previous frame's rate, capped at 0.04.
            // Example: with timeScale 1, a previous frame of 0.02 s gives previousFps 50, so a 0.1
            // s frame uses 0.02.
            if (deltaTime > 0.04f)
            {
                deltaTime = 1f / previousFps;
                deltaTime = Mathf.Clamp(deltaTime, 0f, 0.04f);
            }
            
			Vector2 result = ( touch.position - oldPos) * deltaTime * speed;

			oldPos = touch.position;
            previousFps = fps;

			// ignoreFirstDelta is never set back to true, so only the first call in the program
			// returns zero.
			if (ignoreFirstDelta)
			{
				ignoreFirstDelta = false;
				return Vector2.zero;
			}
			
            return result;
		}
		
		public static float FixedTouchDeltaTime(Touch touch)
		{
			// Ratio of the frame's unscaled time to the touch's own delta. A zero touch.deltaTime
			// makes the division infinite or NaN, which falls back to 1. Example: 0.016 / 0.008 =
			// 2.
			float deltaTime = Time.unscaledDeltaTime / touch.deltaTime ;			

			if ( deltaTime == 0 || float.IsNaN(deltaTime) || float.IsInfinity(deltaTime) )
			{
				deltaTime = 1f;
			}
			
			return deltaTime;
		}
		
	}
}
