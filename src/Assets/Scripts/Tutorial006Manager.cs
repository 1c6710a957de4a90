/*
 * Shows its own game object only the first time: Start deactivates it when the Tutorial006 key
 * exists, otherwise stores the key.
 */
using ch.sycoforge.Decal;
using tactical.camera;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.hud;
using tactical.hud.sniper;
using tactical.menu;
using tactical.misc;
using tactical.objects.vehicles;
using tactical.objects.weapons;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial006Manager : MonoBehaviour
{
	void Start ()
	{
		if(PlayerPrefs.HasKey ("Tutorial006"))
		{
			this.gameObject.SetActive(false);
			return;
		}
		PlayerPrefs.SetInt("Tutorial006", 1);
	}
}
