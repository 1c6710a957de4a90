/*
 * Polls this object's VehicleHealth every 0.1 seconds and shows the remaining share of the
 * starting health on a slider.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using tactical.objects.vehicles;

public class BossHealthBar : MonoBehaviour {
	private float startHealth;
	public Slider slider;
	private VehicleHealth vh;

	// Use this for initialization
	void Start () {
		vh = gameObject.GetComponent<VehicleHealth>();
		startHealth = vh.health;
		StartCoroutine("updateUI");
	}

	IEnumerator updateUI()
	{
		// At 50 health out of a starting 200, the slider shows 0.25.
		float percentage = vh.health / startHealth;
		slider.value = percentage;
		yield return new WaitForSeconds(0.1f);
		StartCoroutine("updateUI");
	}
}
