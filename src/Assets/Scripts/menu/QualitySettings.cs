using UnityEngine;

namespace tactical.menu
{
	public class QualitySettings : MonoBehaviour
	{
		public static string QualitySettingsName = "QualitySettings";
		public static string BloomName = "Bloom";
		public static string VignetteName = "Vignette";

		// The options menu's choices, read by SetResolution and the sniper camera
		public void SetQuality(int level)
		{
			PlayerPrefs.SetInt(QualitySettingsName, level);
		}

		public void SetBloom(UnityEngine.UI.Toggle toggle)
		{
			PlayerPrefs.SetInt(BloomName, toggle.isOn ? 1 : 0);
		}

		public void SetVignette(UnityEngine.UI.Toggle toggle)
		{
			PlayerPrefs.SetInt(VignetteName, toggle.isOn ? 1 : 0);
		}

		// Leaving the options menu keeps its choices: applies the quality level and writes the settings
		public void OnExitMenu()
		{
			if (PlayerPrefs.HasKey(QualitySettingsName))
				UnityEngine.QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(QualitySettingsName), true);
			PlayerPrefs.Save();
		}
	}
}
