/*
 * Swaps this object's renderer to the set material when called, if both exist.
 */
using UnityEngine;

namespace tactical.effects
{
	public class MaterialChanger : MonoBehaviour
	{
		[SerializeField]
		private Material material;

		public void ChangeMaterial()
		{
			Renderer rend = GetComponent<Renderer>();
			if (rend != null && material != null)
				rend.material = material;
		}
	}
}
