/*
 * Marks a scene point the camera can be sent to and holds inspector settings for getting there:
 * how it translates and turns (set, lerp or slerp), the speeds for each, how close counts as
 * arrived, and how long to wait. The class only exposes these values read-only; other code carries
 * out the movement. When the object is selected in the editor, it draws a frustum using the main
 * camera's field of view, clip planes and aspect.
 */
using UnityEngine;

namespace tactical.camera
{
	public class CameraViewPoint : MonoBehaviour 
	{
		
		public enum TranslationModes
		{
			Set,
			Lerp,
			Slerp,
		}
		
		public enum OrientationModes
		{
			Set,
			Lerp,
			Slerp,
		}


		[SerializeField]
		private TranslationModes translateMode;
		
		[SerializeField]
		private OrientationModes orientationMode;
		
		[SerializeField]
		private float duration;
		
		[SerializeField]
		private float translationSpeed = 1.0f;
		
		[SerializeField]
		private float orientationSpeed = 1.0f;
		
		/// <summary>
		/// Distance within which the camera is taken to be at this point.
		/// </summary>
		[SerializeField]
		private float inPositionTolerance = 1.0f;


		public CameraViewPoint() {
		}

		public float InPositionTolerance {
			get { return inPositionTolerance; }
		}

		public TranslationModes TranslationMode {
			get { return translateMode; }
		}

		public OrientationModes OrientationMode {
			get { return orientationMode; }
		}

		public float TranslationSpeed {
			get { return translationSpeed; }
		}

		public float OrientationSpeed {
			get { return orientationSpeed; }
		}

		public float DurationToWait {
			get { return duration; }
		}

		void OnDrawGizmosSelected() {
			// Draws in the viewpoint's local space so the frustum follows its rotation.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawFrustum(transform.position, UnityEngine.Camera.main.fieldOfView, UnityEngine.Camera.main.nearClipPlane, UnityEngine.Camera.main.farClipPlane, UnityEngine.Camera.main.aspect);
		}
	}
}
