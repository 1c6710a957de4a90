using UnityEngine;
using UnityEngine.UI;

public class ShowAppVersion : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		// Needs a Text component on this object. Version 1.2 shows as "v1.2".
		GetComponent<Text>().text = "v" + Application.version;
	}
}
