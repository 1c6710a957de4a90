/*
 * Lets the player browse the rifles of a SniperRifleSelection prefab, see their stats and level,
 * and equip an owned one. Show loads the selection once and starts at the equipped rifle. The
 * arrow methods wrap around the list and swap the displayed rifle after a timed transition, gated
 * by the displayer's changeWeapon flag. UpdateInfo fills the stat container and plays an unlock or
 * upgrade effect when a rifle's level has risen since it was last shown.
 */
using System.Collections;
using System.Collections.Generic;
using tactical.gamemode;
using tactical.objects.weapons;
using tactical.persistentstorage;
using UnityEngine;

namespace tactical.menu.store
{
	public class SniperRifleStore : MonoBehaviour
	{
		[SerializeField]
		private WeaponStoreContainer container;
		[SerializeField]
		private SniperRifleDisplayer displayer;
		[SerializeField]
		private WeaponEffectHandler effectHandler;
		[SerializeField]
		private float changeWeaponTime = 0.3f;

		private SniperRifleSelection rifleSelection;
		/// <summary>
		/// Holds the level each weapon id had when it was last displayed, so purchases made while
		/// the store is open can be detected.
		/// </summary>
		private readonly Dictionary<int, int> shownLevels = new Dictionary<int, int>();

		public WeaponScriptableObject CurrentWeapon { get; private set; }

		void Awake()
		{
			// changeWeapon starts true and afterwards is toggled only through the displayer's
			// enable and disable events, which block the arrows during a transition.
			displayer.changeWeapon = true;
			displayer.enableChangeWeapon += () => displayer.changeWeapon = true;
			displayer.disableChangeWeapon += () => displayer.changeWeapon = false;
		}

		public void Show()
		{
			if (rifleSelection == null)
			{
				rifleSelection = ((GameObject)Instantiate(Resources.Load("SniperRifleSelection"))).GetComponent<SniperRifleSelection>();
			}
			CurrentWeapon = rifleSelection.GetWeaponWithId(GamePlayerStats.WeaponSelectedID);
			// The store counts as seen even when the selected id matches no rifle and nothing is
			// shown.
			GamePlayerStats.SeenWeaponStore = true;
			if (CurrentWeapon == null)
			{
				return;
			}
			if (displayer)
			{
				displayer.SetWeapon(CurrentWeapon);
			}
			UpdateInfo();
		}

		// the arrows: the next or previous rifle of the selection, once the display has put the shown one away
		public void NextWeapon()
		{
			ChangeWeapon(1);
		}

		public void PreviousWeapon()
		{
			ChangeWeapon(-1);
		}

		private void ChangeWeapon(int step)
		{
			if (CurrentWeapon == null || !displayer.changeWeapon)
			{
				return;
			}
			WeaponScriptableObject[] weapons = rifleSelection.WeaponSelectionArray;
			int index = System.Array.IndexOf(weapons, CurrentWeapon);
			// Adding the length before the modulo wraps both ways: with 4 rifles, index 0 and step
			// -1 gives (0 - 1 + 4) % 4 = 3, and index 3 and step 1 gives 0.
			CurrentWeapon = weapons[(index + step + weapons.Length) % weapons.Length];
			displayer.changeWeapon = false;
			displayer.OnStartChangingWeapon(changeWeaponTime);
			StartCoroutine(ShowWeaponAfterTransition());
		}

		private IEnumerator ShowWeaponAfterTransition()
		{
			// CurrentWeapon is read after the wait, so the rifle shown is the one current when the
			// transition ends.
			yield return new WaitForSeconds(changeWeaponTime);
			displayer.SetWeapon(CurrentWeapon);
			UpdateInfo();
		}

		// equips the shown rifle if the player owns it
		public void Equip()
		{
			if (CurrentWeapon == null || GamePlayerStats.weaponLevels[CurrentWeapon.weaponID] == 0)
			{
				return;
			}
			GamePlayerStats.WeaponSelectedID = CurrentWeapon.weaponID;
			StorageManager.SaveData2(true);
			UpdateInfo();
		}

		private void UpdateInfo()
		{
			int level = GamePlayerStats.weaponLevels[CurrentWeapon.weaponID];
			int shownLevel;
			// The first display of a rifle only records its level. An effect needs a recorded
			// level lower than the current one: 0 to 1 plays the unlock effect and 1 to 2 the
			// upgrade effect.
			if (shownLevels.TryGetValue(CurrentWeapon.weaponID, out shownLevel) && level > shownLevel)
			{
				if (effectHandler)
				{
					if (shownLevel == 0)
					{
						effectHandler.PlayUnlockEffect();
					}
					else
					{
						effectHandler.PlayUpgradeEffect();
					}
				}
				displayer.OnUpgrade();
			}
			shownLevels[CurrentWeapon.weaponID] = level;
			if (container)
			{
				RifleParts.RifleDesc desc = CurrentWeapon.rifleProperties;
				container.weaponNameText.text = CurrentWeapon.weaponName;
				container.dmgText.text = desc.General.HitDamage.ToString();
				container.zoomText.text = desc.Scope.ZoomFactor.ToString();
				container.reloadText.text = desc.General.ReloadTime.ToString();
				container.clipText.text = desc.General.ClipSize.ToString();
				container.levelText.text = level.ToString();
				container.levelSlider.value = level;
				// All four stat rows show the rifle's overall level.
				foreach (UnityEngine.UI.Text levelText in new[] { container.dmgLevelText, container.zoomLevelText, container.reloadLevelText, container.clipLevelText })
				{
					levelText.text = level.ToString();
				}
				foreach (UnityEngine.UI.Slider slider in new[] { container.dmgSlider, container.zoomSlider, container.reloadSlider, container.clipSlider })
				{
					slider.value = level;
				}
				container.equipButton.SetActive(level > 0);
				container.equipText.text = GamePlayerStats.WeaponSelectedID == CurrentWeapon.weaponID ? "EQUIPPED" : "EQUIP";
			}
		}
	}
}
