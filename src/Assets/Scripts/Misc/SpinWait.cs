/*
 * Loading indicator with a reference count: the first StartSpin creates an image under the message
 * canvas, and the image is destroyed when matching StopSpin calls bring the count back to zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tactical.misc
{
	public static class SpinWait
	{
		private static GameObject spinner;
		private static int spinCount;

		public static void StartSpin()
		{
			if (spinner == null)
			{
				spinCount = 0;
				spinner = message.MessageManager.CreateObject("SpinWait", message.MessageManager.CanvasRoot());
				spinner.AddComponent<Image>();
			}
			spinCount++;
		}

		public static void StopSpin()
		{
			if (spinCount > 0)
			{
				spinCount--;
			}
			if (spinCount == 0 && spinner != null)
			{
				Object.Destroy(spinner);
				spinner = null;
			}
		}

		public static bool IsActive()
		{
			return spinner != null;
		}
	}
}
