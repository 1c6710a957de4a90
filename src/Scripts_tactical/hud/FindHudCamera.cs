/*
 * Points the attached Canvas's world camera at the scene's HudCamera object when both exist, then
 * disables itself.
 */
using UnityEngine;

public class FindHudCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Canvas theCanvas = GetComponent<Canvas>();
        if( theCanvas != null )
        {
            GameObject hudCameraObject = GameObject.Find( "HudCamera" );
            if( hudCameraObject != null )
            {
                theCanvas.worldCamera = hudCameraObject.GetComponent<Camera>();
            }
        }
        enabled = false;
	}
}
