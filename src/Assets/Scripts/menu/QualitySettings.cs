using UnityEngine;

namespace tactical.menu
{
	public class QualitySettings : MonoBehaviour
	{
		public static string QualitySettingsName = "QualitySettings";
		public static string BloomName = "Bloom";
		public static string VignetteName = "Vignette";

		// Leaving the options menu keeps its choices: applies the quality level and writes the settings
		public void OnExitMenu()
		{
			if (PlayerPrefs.HasKey(QualitySettingsName))
				UnityEngine.QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(QualitySettingsName), true);
			PlayerPrefs.Save();
		}
	}
}
