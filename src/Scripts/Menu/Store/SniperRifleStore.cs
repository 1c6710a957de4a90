using tactical.gamemode;
using tactical.objects.weapons;
using UnityEngine;

namespace tactical.menu.store
{
	public class SniperRifleStore : MonoBehaviour
	{
		[SerializeField]
		private WeaponStoreContainer container;
		[SerializeField]
		private SniperRifleDisplayer displayer;

		private SniperRifleSelection rifleSelection;

		public WeaponScriptableObject CurrentWeapon { get; private set; }

		public void Show()
		{
			if (rifleSelection == null)
			{
				rifleSelection = ((GameObject)Instantiate(Resources.Load("SniperRifleSelection"))).GetComponent<SniperRifleSelection>();
			}
			CurrentWeapon = rifleSelection.GetWeaponWithId(GamePlayerStats.WeaponSelectedID);
			GamePlayerStats.SeenWeaponStore = true;
			if (CurrentWeapon == null)
			{
				return;
			}
			if (displayer)
			{
				displayer.SetWeapon(CurrentWeapon);
			}
			if (container)
			{
				RifleParts.RifleDesc desc = CurrentWeapon.rifleProperties;
				int level = GamePlayerStats.weaponLevels[CurrentWeapon.weaponID];
				container.weaponNameText.text = CurrentWeapon.weaponName;
				container.dmgText.text = desc.General.HitDamage.ToString();
				container.zoomText.text = desc.Scope.ZoomFactor.ToString();
				container.reloadText.text = desc.General.ReloadTime.ToString();
				container.clipText.text = desc.General.ClipSize.ToString();
				container.levelText.text = level.ToString();
				container.levelSlider.value = level;
				container.equipButton.SetActive(level > 0);
			}
		}
	}
}
