/*
 * Spins the object about its Y axis at speed degrees per second, starting from a random heading.
 */
using UnityEngine;

public class Rotateobject : MonoBehaviour {

	public float speed;
	
	void Start()
	{
		transform.Rotate(new Vector3(0, Random.Range(0f, 360f), 0));
	}
	void Update()
	{
		transform.Rotate(new Vector3(0, speed * Time.deltaTime, 0));

	}
	
}
