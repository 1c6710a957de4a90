/*
 * Holds the authored description of one weapon as an asset: store data, prefabs for the weapon,
 * arms and scope, base rifle stats with per-level increases, heat values, spread, firing mode,
 * effects and store placement. It holds only data, and the Header attributes label each field in
 * the Unity inspector.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using static tactical.objects.weapons.RifleParts;

/// <summary>
/// Contains all the information about a weapon
/// </summary>
[CreateAssetMenu(fileName = "NewWeapon", menuName = "WeaponInfo/New Weapon", order = 1)]
public class WeaponScriptableObject : ScriptableObject 
{
	/// <summary>
	/// The header states the ID rule, but nothing in this class enforces that IDs are unique or
	/// contiguous.
	/// </summary>
	[Header("Unique ID, should be incremental from 0-numWepons-1")]
	public int weaponID = 0;
	[Header("Name shown in-game")]
	public string weaponName = "Weapon Name";
	[Header("Buy in store price")]
	public int buyPrice = 0;
	[Header("Should this be available in the store")]
	public bool buyable = true;

	[Header("Weapon Prefabs")]
	public List<GameObject> weaponPrefabs;
	[Header("FPS Arms parented to weapon")]
	public GameObject fpsArms;
	/// <summary>
	/// Both Header attributes sit on scopePrefabs, so the inspector shows the two labels stacked
	/// above that one field.
	/// </summary>
	[Header("(currently only one scope supported)")]
	[Header("Scope Prefabs, shown when scoped")]
	public List<GameObject> scopePrefabs;

	[Header("Weapon Base Stats")]
	public RifleDesc rifleProperties;	
	[Header("Stats increase per level")]
	public List<LevelUpDesc> levelUpProperties;
	/// <summary>
	/// Per these headers, heating is added for each bullet, while cooling scaled by frame time
	/// lowers the heat, and an overheated weapon waits overHeatedTimer seconds before it can fire
	/// again.
	/// </summary>
	[Header("Value multiplied with delta time, lowers overheat level")]
	public float cooling = 1.0f;
	[Header("Used for cooling down weapon when not firing")]
	public float coolingReplenish = 1.0f;
	[Header("Heating value added by each bullet")]
	public float heating = 0.2f;
	[Header("When overheated how long until we can fire again")]
	public float overHeatedTimer = 2.0f;
	[Header("Spread of bullets in angles")]
	public float spread = 1.0f;

	[Header("Is this an automatic weapon")]
	public bool autoFire = false;
	[Header("Shoot sound effect to play")]
	public string soundFx;
	[Header("Optional muzzle flash")]
	public GameObject muzzleFlash;
	/// <summary>
	/// These two headers both sit above cartridgeEffect, so the automatic-only heading appears
	/// directly over that field.
	/// </summary>
	[Header("Optional cartridge eject effect")]
	[Header("Below only for Automatic weapons")]
	public GameObject cartridgeEffect;

	[Header("Where should this be placed in the store?")]
	public Vector3 inStorePosition = Vector3.zero;
	[Header("By what factor should this be scaled when displayed in the store?")]
	public float inStoreScale = 1;


}
