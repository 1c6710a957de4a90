/*
 * Counts active noise sources; removals never take the count below zero.
 */
using UnityEngine;

namespace tactical.misc
{
	public class EnvironmentNoise : MonoBehaviour
	{
		private int noiseCount;

		public void AddNoise()
		{
			noiseCount++;
		}

		public void RemoveNoise()
		{
			if (noiseCount > 0)
			{
				noiseCount--;
			}
		}
	}
}
