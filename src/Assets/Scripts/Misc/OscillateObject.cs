/*
 * Swings the Euler angles between from and to along a sine curve mapped to 0..1, with speed in
 * cycles per second. It only advances when ManualUpdate is called.
 */
using UnityEngine;

public class OscillateObject : MonoBehaviour
{
	public Vector3 from = new Vector3 (0.0f, 0.0f, 135.0f);
	public Vector3 to = new Vector3 (0.0f, 0.0f, 225.0f);
	public float speed = 1.0f;

	float	accumulator = 0.0f;

	public void ManualUpdate ()
	{
		float overTime = (Mathf.Sin (accumulator * speed * Mathf.PI * 2.0f) + 1.0f) / 2.0f;
		accumulator += Time.deltaTime;

		transform.eulerAngles = Vector3.Lerp (from, to, overTime);
	}
}
