// Stand-in for UnityEngine (the Unity engine, not rebuilt): frame time, advanced by EngineHost.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float dt, udt, t, ut, rt, ft, scale = 1f, fdt = 0.02f;
		internal static bool inFixed;
		internal static int frames;
		public static float deltaTime => inFixed ? fdt : dt;
		public static float unscaledDeltaTime => udt;
		public static float time => inFixed ? ft : t;
		public static float unscaledTime => ut;
		/// <summary>
		/// This moves only when a frame is stepped, unlike Unity, where it reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup => rt;
		public static float fixedTime => ft;
		public static float fixedDeltaTime { get => fdt; set => fdt = value > 0.0001f ? value : 0.0001f; }
		public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }
		public static int frameCount => frames;
		internal static void Reset() { dt = udt = t = ut = rt = ft = 0; scale = 1f; fdt = 0.02f; frames = 0; inFixed = false; }
	}
}
