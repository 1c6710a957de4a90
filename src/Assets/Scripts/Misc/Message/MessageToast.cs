/*
 * Shows text lines and removes itself after a duration counted in unscaled time, so it keeps
 * running while the time scale is 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tactical.misc.message
{
	public class MessageToast : MonoBehaviour
	{
		const float FadeTime = 0.5f;

		private float timeLeft;
		private bool fadeOut;
		private bool exitApplication;
		private Text[] lines;

		internal void Show(float duration, bool fade, bool exit, params string[] texts)
		{
			timeLeft = duration;
			fadeOut = fade;
			exitApplication = exit;
			// A single text is named Message; otherwise the lines are named Title, Message and
			// Bottom in order.
			string[] names = texts.Length == 1 ? new string[] { "Message" } : new string[] { "Title", "Message", "Bottom" };
			lines = new Text[texts.Length];
			for (int i = 0; i < texts.Length; i++)
			{
				lines[i] = MessageManager.CreateText(transform, names[i], texts[i]);
			}
		}

		void Update()
		{
			timeLeft -= Time.unscaledDeltaTime;
			if (fadeOut && timeLeft < FadeTime)
			{
				foreach (Text line in lines)
				{
					Color color = line.color;
					// Over the last 0.5 s the alpha falls linearly: 0.25 s left gives an alpha of
					// 0.5.
					color.a = Mathf.Clamp01(timeLeft / FadeTime);
					line.color = color;
				}
			}
			if (timeLeft <= 0.0f)
			{
				enabled = false;
				if (exitApplication)
				{
					Application.Quit();
				}
				Destroy(gameObject);
			}
		}
	}
}
