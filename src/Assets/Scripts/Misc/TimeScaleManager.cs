/*
 * Reads and writes Unity's global Time.timeScale.
 */
using UnityEngine;

namespace tactical.misc
{
	public static class TimeScaleManager
	{
		public static void SetTimeScale(float timeScale)
		{
			Time.timeScale = timeScale;
		}

		public static float GetTimeScale()
		{
			return Time.timeScale;
		}
	}
}
