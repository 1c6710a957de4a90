// The markers' prefabs: the icon animator (Animators/MarkerIcon: the start animation, then idle) and the scan meter a Marker
// instantiates over its target (a Billboard canvas holding the Slider). The objective popup and text row are the mission's (Prefabs.Mission.cs).
using UnityEngine;
using UnityEngine.UI;

namespace Tactical.Player
{
	public static partial class Prefabs
	{
		public const string MarkerScanMeter = "Markers/ScanMeter";

		static partial void RegisterObjectives()
		{
			EngineHost.RegisterAsset("Animators/MarkerIcon", () => new RuntimeAnimatorController { name = "MarkerIcon" }
				.State("MarkerStartAnim", 0.5f).State("MarkerIdle").Transition("MarkerStartAnim", "MarkerIdle", null));
			EngineHost.RegisterPrefab(MarkerScanMeter, () =>
			{
				var go = Build.Object("ScanMeter", null, typeof(RectTransform), typeof(Canvas), typeof(Billboard));
				Build.Object("Slider", go.transform, typeof(RectTransform), typeof(Slider));
				return go;
			});
		}
	}
}
