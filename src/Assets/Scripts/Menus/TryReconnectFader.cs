/*
 * Fades an image and its text together: after a one-second wait from each enable, alpha follows
 * the curve by elapsed time and is copied onto both colours every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tactical.menu
{
	public class TryReconnectFader : MonoBehaviour
	{
		[SerializeField] private AnimationCurve fadeAlphaCurve;
		[SerializeField] private Image image;
		[SerializeField] private Text text;
		private float fadeCurveTimer = 0;
		private float currentAlpha = 1f;
		private float initialFadeSleepTime = 0.5f;

		private void OnEnable()
		{
			fadeCurveTimer = 0;
			initialFadeSleepTime = 1f;
		}

		void Update()
		{
			initialFadeSleepTime -= Time.deltaTime;
			if(initialFadeSleepTime <= 0)
			{
				fadeCurveTimer += Time.deltaTime;
				currentAlpha = fadeAlphaCurve.Evaluate(fadeCurveTimer);
			}
            // Color is a struct, so it is copied, changed and assigned back.
            Color col = image.color;
			col.a = currentAlpha;
			image.color = col;
			col = text.color;
			col.a = currentAlpha;
			text.color = col;
		}
	}
}
