/*
 * Sets the camera's field of view to 50 on narrow screens during Awake.
 */
using UnityEngine;


public class GetRatioAndSetFov : MonoBehaviour
{

	private void Awake()
	{
		Camera cam = gameObject.GetComponent<Camera>();

		// 4:3 (1.33) falls below the threshold; 16:9 (1.78) keeps its set field of view.
		if (cam.aspect < 1.4f)
		{
			Debug.Log(cam.fieldOfView);
			cam.fieldOfView = 50f;
			Debug.Log(cam.fieldOfView);
		}
	}

}
