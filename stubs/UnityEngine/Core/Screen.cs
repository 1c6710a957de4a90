// Stand-in for UnityEngine (the Unity engine, not rebuilt): screen size and cursor state.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		internal static int w = 1920, h = 1080;
		public static int width => w;
		public static int height => h;
		public static bool fullScreen { get; set; } = true;
		/// <summary>
		/// refreshRate is fixed at 60 here, while Unity reports the display's real rate.
		/// </summary>
		public static Resolution currentResolution => new Resolution { width = w, height = h, refreshRate = 60 };
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) { w = width; h = height; fullScreen = fullscreen; }
	}

	public enum CursorLockMode { None, Locked, Confined }
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}
}
