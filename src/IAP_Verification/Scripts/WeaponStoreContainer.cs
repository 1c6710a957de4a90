/*
 * Holds Inspector-assigned text, slider and button references for one weapon's store entry; Start
 * is empty, so it adds no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponStoreContainer : MonoBehaviour
{
	public Text weaponNameText;
	public Text dmgText, zoomText, reloadText, clipText, dmgLevelText, zoomLevelText, reloadLevelText, clipLevelText, levelText, equipText;

	public Slider dmgSlider, zoomSlider, reloadSlider, clipSlider, levelSlider;

	public GameObject equipButton;

	void Start ()
	{
		
	}
}
