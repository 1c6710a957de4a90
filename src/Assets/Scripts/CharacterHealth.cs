/*
 * Stores a character's health; it counts as alive while above zero.
 */
using UnityEngine;

namespace tactical.characters
{
	public class CharacterHealth : MonoBehaviour
	{
		[SerializeField]
		private float health = 1f;

		public float Health
		{
			get { return health; }
			set { health = value; }
		}

		public bool IsAlive
		{
			get { return health > 0f; }
		}

		public void ReduceHealth(float amount)
		{
			// Hits clamp at zero. The Health setter does not clamp.
			health = Mathf.Max(0f, health - amount);
		}
	}
}
