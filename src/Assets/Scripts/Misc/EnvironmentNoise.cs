using UnityEngine;

namespace tactical.misc
{
	public class EnvironmentNoise : MonoBehaviour
	{
		private int noiseCount;

		public bool IsNoisy
		{
			get { return noiseCount > 0; }
		}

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
