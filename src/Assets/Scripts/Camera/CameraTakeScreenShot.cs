/*
 * Walks through build scenes one at a time and saves a PNG thumbnail of each under
 * Assets/Resources/MainMenu/LevelThumbnails. The component lives in the main menu, survives scene
 * loads, and loads the first target scene from Awake. Each later load runs OnLevelWasLoaded, which
 * starts the screenshot coroutine. After the capture, the coroutine picks the next index and loads
 * that scene. The static index carries the position across loads, either stepping through all
 * build scenes or consuming the specificIndexes list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace tactical.camera
{

	public class CameraTakeScreenShot : MonoBehaviour
	{

		/// <summary>
		/// Static so the current build index survives each scene load.
		/// </summary>
		private static int index = 0;
		[Header("Specify singular starting point")]
		public bool startAtIndex;
		public int newIndex;
		[Space(10f)]
		[Header("Render odd scenes")]
		public bool useSpecificIndexes;
		public List<int> specificIndexes;
		[Space(10f)]
		[Header("Overwrite old files")]
		public bool reShoot;
		[Space(30f)]

		Camera cam;
		Camera screenshotCam;
		ReadSceneNames RDN;
		GameObject SH;
		bool fired = false;

		private void Awake()
		{
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				// Keeps this object alive across the scene changes that it triggers.
				DontDestroyOnLoad(this.gameObject);
				setNextScene();
			}
		}

		void OnLevelWasLoaded( )
		{
			Debug.Log("Loaded Index: " + index);
			// In list mode the next index was already chosen before the load, so only the capture
			// is set up here.
			if (useSpecificIndexes == true && startAtIndex == false)
			{
				Setup();
			} 
			else if (useSpecificIndexes == false)
			{
				// In sequential mode this call changes nothing once startAtIndex has been cleared;
				// the index was already advanced in TakeScreenshot.
				setNextScene();
				Setup();
			}
			else
			{
				// Reached only when both startAtIndex and useSpecificIndexes are set.
				Debug.Log("All done! Powering Down.");
			}
		}

		void setNextScene()
		{
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				Debug.Log("This is Main Menu. Running setup.");
				if (startAtIndex == true && useSpecificIndexes == false)
				{
					// startAtIndex is cleared so that the override is applied once, not on every
					// later load.
					index = newIndex;
					startAtIndex = false;
				}
				else if (useSpecificIndexes == true && startAtIndex == false && specificIndexes.Count > 0)
				{
					// From the menu the first list entry is read but not removed; later calls read
					// the head and remove it.
					index = specificIndexes[0];
				}
				Debug.Log("Loading first Index: " + index);
				SceneManager.LoadScene(index);
			}  
			else if (startAtIndex == true && useSpecificIndexes == false)
			{
				index = newIndex;
				startAtIndex = false;
			}
			else if (useSpecificIndexes == true && startAtIndex == false && specificIndexes.Count > 0)
			{
				Debug.Log("Setting Index: " + specificIndexes[0]);
				index = specificIndexes[0];
				specificIndexes.RemoveAt(0);
			}
		}
		
		void Setup()
		{
			DontDestroyOnLoad(this.gameObject);
			cam = Camera.main;
			RDN = FindObjectOfType<ReadSceneNames>();
			SH = GameObject.Find("_SceneCommon");
			// If the scene has an object named ScreenshotCamera, it replaces the main camera for
			// the capture.
			if (GameObject.Find("ScreenshotCamera"))
			{
				GameObject sCam = GameObject.Find("ScreenshotCamera");
				Camera.main.enabled = false;
				cam = sCam.GetComponent<Camera>();
				cam.enabled = true;
				Debug.Log("Found a special cam. Using it!");
			}
			Debug.Log("Starting screenshot Coroutine");
			StartCoroutine("TakeScreenshot");
		}
		
		IEnumerator TakeScreenshot()
		{
			// The waits keep the capture out of the first frames after a load; the shared scene
			// object is hidden before the shot.
			yield return new WaitForSeconds(0.25f);
			if (SH)
			{
				SH.SetActive(false);
			}
			Debug.Log("About to take screenshot");
			yield return new WaitForSeconds(1.0f);
			// Without reShoot, an existing thumbnail is kept and the scene is skipped.
			if (File.Exists(Application.dataPath + "/Resources/MainMenu/LevelThumbnails/" + SceneManager.GetActiveScene().name + ".png") == false)
			{
				// A super size of 1 saves the image at the current screen resolution.
				Application.CaptureScreenshot(Application.dataPath + "/Resources/MainMenu/LevelThumbnails/" + SceneManager.GetActiveScene().name + ".png", 1);
				Debug.Log("Screenshot saved! Level: " + SceneManager.GetActiveScene().name + "  " + index);
			} 
			else if (reShoot == true)
			{
				Application.CaptureScreenshot(Application.dataPath + "/Resources/MainMenu/LevelThumbnails/" + SceneManager.GetActiveScene().name + ".png", 1);
				Debug.Log("Screenshot saved! Level: " + SceneManager.GetActiveScene().name + "  " + index);
			}
			else
			{
				Debug.Log("Skipped scene! Screenshot already exists : " + SceneManager.GetActiveScene().name + "  " + index );
			}
			yield return new WaitForSeconds(0.25f);
			if (useSpecificIndexes && specificIndexes.Count > 0)
			{
				setNextScene();
				SceneManager.LoadScene(index);
			}
			else if (useSpecificIndexes == false)
			{
				// Sequential mode goes up by one, and loading stops once the index passes the last
				// build scene.
				index++;
				if (index < SceneManager.sceneCountInBuildSettings)
				{
				SceneManager.LoadScene(index);
				}
			}
		}
	}
}
