using UnityEngine;

namespace misc.appsflyertracking
{
public class InitAppsFlyer : MonoBehaviour {

	// Use this for initialization
	void Start () {
			// Sets the app ID, then initializes, once when this object starts.
			AppsFlyer.setAppID ("YOUR_APP_ID");
			AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
}
