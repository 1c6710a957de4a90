using UnityEngine;

namespace tactical.misc
{
	// The impact effect spawned where a bullet hits this surface.
	public class SurfaceImpactEffect : MonoBehaviour
	{
		public GameObject surfaceImpactEffect;
	}
}
