/*
 * Shows the splash object only the first time, tracked by a PlayerPrefs flag, and hides it after
 * showTime seconds or a click, then disables itself.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	[SerializeField]
	private GameObject splashObject;
	[SerializeField]
	private float showTime = 2f;

	private float timer;

	void Start()
	{
		if (PlayerPrefs.GetInt("ShownSplash", 0) == 1)
		{
			Hide();
			return;
		}
		PlayerPrefs.SetInt("ShownSplash", 1);
		if (splashObject)
		{
			splashObject.SetActive(true);
		}
	}

	void Update()
	{
		// Unscaled time keeps the timer running even when the game's time scale is zero.
		timer += Time.unscaledDeltaTime;
		if (timer >= showTime || Input.GetMouseButtonDown(0))
		{
			Hide();
		}
	}

	void Hide()
	{
		if (splashObject)
		{
			splashObject.SetActive(false);
		}
		enabled = false;
	}
}
