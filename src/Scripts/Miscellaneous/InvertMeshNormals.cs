/*
 * Flips a mesh's faces by reversing its triangle index order, then rebuilds collision by
 * destroying existing colliders immediately and adding a MeshCollider.
 */
using System.Linq;
using UnityEngine;

namespace tactical.misc
{
	public class InvertMeshNormals : MonoBehaviour
	{
		public void Execute ()
		{
			RemoveCurrentColliders();
			InvertMesh();
            gameObject.AddComponent<MeshCollider>();
		}

		private void RemoveCurrentColliders()
		{
			var colliders = GetComponents<Collider>();
			for (var index = 0; index < colliders.Length; index++)
			{
				DestroyImmediate(colliders[index]);
			}
		}

		private void InvertMesh()
		{
		    Mesh mesh = GetComponent<MeshFilter>().mesh;
		    // Reversing [0,1,2,3,4,5] gives [5,4,3,2,1,0], so each triangle keeps its vertices but
		    // winds the opposite way.
		    mesh.triangles = mesh.triangles.Reverse().ToArray();
		}
	}
}
