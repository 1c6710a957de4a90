using UnityEngine;

/// <summary>
/// Holds a weapon screen prefab reference; Start and Update are empty.
/// </summary>
public class WeaponStashManager : MonoBehaviour {

	[SerializeField]
	private GameObject weaponScreenPrefab;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
