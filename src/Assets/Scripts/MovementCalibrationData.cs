using UnityEngine;

namespace tactical.characters
{
	// Yaw correction (degrees) per movement direction (whole degrees 0..360) for the 8-way locomotion blend trees:
	// between two sampled directions the blended clip drifts towards the nearer sample, so the input is turned against it.
	public static class MovementCalibrationData
	{
		public static readonly float[] WalkCalibrationData = Build(6f);

		public static readonly float[] RunCalibrationData = Build(9f);

		private static float[] Build(float maxDrift)
		{
			// 361 entries so that both 0 and 360 index directly. 11.25° gives sin(90°), full
			// drift; 45° gives sin(360°), zero.
			float[] data = new float[361];
			for (int angle = 0; angle <= 360; angle++)
			{
				data[angle] = maxDrift * Mathf.Sin(angle * 8f * Mathf.Deg2Rad);
			}
			return data;
		}
	}
}
