using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Holds no fields; its constructor, Start and Update do nothing.
/// </summary>
public class GunshipSoundController : MonoBehaviour {
	public GunshipSoundController()
	{
	}
	// Use this for initialization
	void Start () {}	
	// Update is called once per frame
	void Update () {}
}
