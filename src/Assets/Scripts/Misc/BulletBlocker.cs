using UnityEngine;

namespace tactical.misc
{
	// Marks an object that stops bullets (no penetration past it).
	public class BulletBlocker : MonoBehaviour
	{
	}
}
