/*
 * At Start, merges the meshes of this object and its children into one new mesh on this object and
 * deactivates the source objects.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CombineMeshes:MonoBehaviour 
{
	public CombineMeshes()
	{

	}

	void Start () 
	{
			
		// Includes this object's own MeshFilter, so its original mesh is merged too and its object
		// is switched off, then back on at the end.
		MeshFilter[] meshFilters = GetComponentsInChildren< MeshFilter >();   
		
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];  
		for (int i = 0; i < meshFilters.Length; i++) 
		{  
			combine[i].mesh = meshFilters[i].sharedMesh;   
			
			// Maps each mesh into this object's local space, so the merged mesh renders where the
			// parts were.
			combine[i].transform= transform.worldToLocalMatrix * meshFilters[i].transform.localToWorldMatrix;   
			
			(meshFilters[i].gameObject as GameObject).active=false;              
		}     
		
		transform.GetComponent< MeshFilter >().mesh = new Mesh();  
		transform.GetComponent< MeshFilter >().mesh.CombineMeshes(combine, false); 
		(transform as Transform).gameObject.active=true;
	}
}
