/*
 * Saves a PNG of the current frame into a Screenshots folder under the application data path,
 * scaled by resolutionFactor and named from the active scene and the current 12-hour time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;

public class ScreenshotScript : MonoBehaviour {

	public int resolutionFactor =1;
	void Update ()
	{
	}
	
	public void TakeScreenshot()
	{
		Debug.Log ("About to take screenshot");
		// Names carry only hour, minute and second, so a second shot within the same second is
		// skipped.
		if(!File.Exists(Application.dataPath+"/Screenshots/"+SceneManager.GetActiveScene().name+DateTime.Now.ToString("hh mm ss") + ".png"))
		{
			Application.CaptureScreenshot(Application.dataPath+"/Screenshots/"+SceneManager.GetActiveScene().name+DateTime.Now.ToString("hh mm ss") + ".png",resolutionFactor);
			Debug.Log("Screenshot saved!  "+ SceneManager.GetActiveScene().name + DateTime.Now.ToString("hh mm ss"));
		}
		else
		{
			Debug.Log("Skipped! Screenshot already exists : "+ SceneManager.GetActiveScene().name + DateTime.Now.ToString("hh mm ss"));
		}
	}
}
