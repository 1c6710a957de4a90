/*
 * Draws editor gizmo spheres on the four bottom corners of this object's BoxCollider while the
 * object is selected.
 */
using UnityEngine;

public class DrawBoxCorners : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	void OnDrawGizmosSelected()
	{
		BoxCollider col = GetComponent<BoxCollider>();
		Gizmos.color = Color.green;
		// Size is the full extent, so half of it reaches a corner: size (2,2,2) at center zero
		// gives local corner (-1,-1,1). The radii grow from 0.2 to 0.8 so each corner can be told
		// apart.
		Gizmos.DrawSphere( transform.TransformPoint( col.center + new Vector3( -col.size.x, -col.size.y, col.size.z) * 0.5f), 0.2f );
		Gizmos.DrawSphere( transform.TransformPoint( col.center + new Vector3( col.size.x,-col.size.y ,col.size.z) * 0.5f), 0.4f );
		Gizmos.DrawSphere( transform.TransformPoint( col.center + new Vector3( col.size.x, -col.size.y, -col.size.z) * 0.5f), 0.6f );
		Gizmos.DrawSphere( transform.TransformPoint( col.center + new Vector3( -col.size.x, -col.size.y, -col.size.z) * 0.5f), 0.8f );
	}
}
