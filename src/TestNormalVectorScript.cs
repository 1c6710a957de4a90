/*
 * Spawns a debug marker five units below this object. Every UpdateFrequency seconds it casts a ray
 * forward and moves the marker to the hit point, with the marker's up axis along the surface
 * normal.
 */
using UnityEngine;
using System.Collections;

public class TestNormalVectorScript : MonoBehaviour {

	public GameObject debugObject;
	private GameObject tempDebugObject;
	public float UpdateFrequency = 0.5f;
	private MeshCollider MC;
	// Use this for initialization
	void Start () 
	{
		tempDebugObject = GameObject.Instantiate(debugObject, transform.position + new Vector3(0,-5,0), debugObject.transform.rotation) as  GameObject;
		
		StartCoroutine("TrackGround");
	}
	
	void LateUpdate () 
	{
	}
	
	private IEnumerator TrackGround()
	{
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(transform.position, transform.forward, out hit, Mathf.Infinity))
		{
			tempDebugObject.transform.position = hit.point;
			tempDebugObject.transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
			Debug.DrawLine(transform.position, hit.point, Color.red);
		}
		
		yield return new WaitForSeconds(UpdateFrequency);
		// Each run starts a fresh coroutine after the wait instead of looping, and a miss leaves
		// the marker where it was.
		StartCoroutine("TrackGround");
	}
}
