/*
 * Copies the saved LastSniperScene name into a static field on start.
 */
using UnityEngine;

public class GetLevelNameForAnalytics : MonoBehaviour {
    public static string lastScene = string.Empty;
	// Use this for initialization
	void Start () {
        lastScene = PlayerPrefs.GetString( "LastSniperScene" );
	}
}
