/*
 * Draws a gizmo line raylength units long along this object's forward axis in rayColor, whether or
 * not the object is selected.
 */
using UnityEngine;

namespace tactical.utility{
public class DrawTransformForward : MonoBehaviour 
{
	[SerializeField]
	private Color rayColor = Color.white;
	
	[SerializeField]
	private float raylength = 10;
	
	void OnDrawGizmos()
	{
		Gizmos.color = rayColor;
		Gizmos.DrawLine(transform.position,transform.position + transform.forward * raylength);
	}
}
}
