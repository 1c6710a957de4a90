/*
 * Counts the timer down each frame while a Text is assigned, shows the whole seconds left, and
 * destroys the child named Marker Objective once the timer passes zero.
 */
using System.Timers;
using tactical.gamemode.sniper;
using UnityEngine;
using UnityEngine.UI;

public class SupplyDropCountdown : MonoBehaviour
{
	private void Start()
	{
		marker = transform.Find("Marker Objective");
	}

	private void Update()
	{
		if (text)
		{
			timer -= Time.deltaTime;
			if (timer < 0)
			{
				timer = 0;
				if (marker)
					Destroy(marker.gameObject);
			}
			text.text = "ETA: " + (int)timer + "s".ToString();
		}
	}

	[HideInInspector]
	public Text text;
	public float timer = 30f;
	private Transform marker;
}
