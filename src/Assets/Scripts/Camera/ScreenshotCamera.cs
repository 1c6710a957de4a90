using UnityEngine;


/// <summary>
/// Holds no logic. CameraTakeScreenShot finds the camera by the object name ScreenshotCamera, not
/// by this component.
/// </summary>
[ExecuteInEditMode]
public class ScreenshotCamera : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		
	}
}
