/*
 * Once timeToDie is set and a Text is assigned, counts the timer down and shows the whole seconds
 * left. At zero it spawns destructionFX and destroys the parent object.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupplyDropSelfDestruct : MonoBehaviour
{
	private void Update()
	{
		if (text)
		{
			if (timeToDie)
			{
				timer -= Time.deltaTime;
				if (timer < 0)
				{
					timer = 0;
					if (destructionFX)
					{
						Instantiate(destructionFX, transform.position, destructionFX.transform.rotation);
					}
					Destroy(transform.parent.gameObject);
				}
				text.text = "Self destruct: " + (int)timer + "s".ToString();
			}
		}
	}

	[HideInInspector]
	public Text text;
	public bool timeToDie;
	public float timer = 30f;
	public GameObject destructionFX;
}
