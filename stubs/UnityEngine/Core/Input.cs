// Stand-in for UnityEngine (the Unity engine, not rebuilt): keyboard, mouse, touch and axis input, fed by the host through EngineHost.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(), downs = new HashSet<KeyCode>(), ups = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Touch[] touchList = new Touch[0];
		internal static Vector3 mouse;
		internal static void NextFrame()
		{
			downs.Clear(); ups.Clear();
			foreach (var k in held) if (!last.Contains(k)) downs.Add(k);
			foreach (var k in last) if (!held.Contains(k)) ups.Add(k);
			lastButtons.Clear(); lastButtons.UnionWith(buttons);
			buttons.Clear(); buttons.UnionWith(axes.Where(a => a.Value != 0).Select(a => a.Key));
			last.Clear(); last.UnionWith(held);
		}
		static readonly HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
		static KeyCode Key(string name) => name switch { "Fire1" => KeyCode.Mouse0, "Jump" => KeyCode.Space, "Submit" => KeyCode.Return, "Cancel" => KeyCode.Escape, _ => KeyCode.None };
		internal static void Reset() { held.Clear(); last.Clear(); downs.Clear(); ups.Clear(); axes.Clear(); buttons.Clear(); lastButtons.Clear(); touchList = new Touch[0]; mouse = default; }

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => downs.Contains(key);
		public static bool GetKeyUp(KeyCode key) => ups.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static Vector3 mousePosition => mouse;
		/// <summary>
		/// An axis name the host never fed gives 0 here, whereas Unity throws an ArgumentException
		/// for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
		/// <summary>
		/// Outside host-fed axes, only Fire1, Jump, Submit and Cancel map to keys here. Any other
		/// name gives false, whereas Unity throws for a button that is not set up.
		/// </summary>
		public static bool GetButton(string buttonName) => buttons.Contains(buttonName) || GetKey(Key(buttonName));
		public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName) && !lastButtons.Contains(buttonName) || GetKeyDown(Key(buttonName));
		public static bool GetButtonUp(string buttonName) => !buttons.Contains(buttonName) && lastButtons.Contains(buttonName) || GetKeyUp(Key(buttonName));
		public static int touchCount => touchList.Length;
		public static Touch GetTouch(int index) => touchList[index];
		public static Touch[] touches => (Touch[])touchList.Clone();
	}
}
