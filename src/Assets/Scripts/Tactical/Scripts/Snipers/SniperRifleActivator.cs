/*
 * Builds the player's weapon for a sniper scene and forwards HUD input to it. Awake publishes this
 * component as Instance, then picks the weapon data by the selected ID or the inspector override.
 * It instantiates the prefab for the weapon level, copies stats, effects, arms and scope onto
 * ActiveSniperRifle.Instance, and shows either the sniper or the minigun HUD. Non-auto weapons
 * then take their stats from a streaming-assets XML file plus tech bonuses. The public input
 * methods forward calls to ActiveSniperRifle.Instance, and Update keeps the rifle at the scene's
 * rifle transform every frame.
 */
using UnityEngine;
using tactical.gamemode;
using tactical.gamemode.sniper;
using System.Xml;
using System.IO;
using System.Globalization;
using tactical.softboost;
using UnityEngine.UI;
using tactical.scene;
using tactical.camera;
using tactical.misc;

namespace tactical.objects.weapons
{
	public class SniperRifleActivator : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake, so a later instance replaces an earlier one.
		/// </summary>
		private static SniperRifleActivator instance = null;
		public static SniperRifleActivator Instance { get { return instance; } }

        /// <summary>
        /// When set, this weapon replaces the player's selection, and a non-auto override always
        /// uses level 1 stats.
        /// </summary>
        [Header("Force this weapon to be used")]

        [SerializeField]
        private WeaponScriptableObject overrideWeapon;

        /// <summary>
        /// The button and zoom fields are looked up only when a non-auto weapon is activated, so
        /// they stay null on minigun levels.
        /// </summary>
        private GameObject fireButton;
		
		private GameObject aimButton;

		private RawImage zoomImage;
		private Text zoomText;

		void Awake ()
		{
			instance = this;
			
			// Activate appropriate rifle
			ActivateRifle ();
		}
		
		void ActivateRifle ()
		{
            // The selection prefab is loaded only to look up the weapon data, and it is destroyed
            // right after the rifle prefab is instantiated.
            GameObject selectionHandler = (GameObject)Instantiate(Resources.Load("SniperRifleSelection"));
            SniperRifleSelection handlerScript = selectionHandler.GetComponent<SniperRifleSelection>();
            WeaponScriptableObject wsb = handlerScript.GetCurrentRifle(GamePlayerStats.WeaponSelectedID);
            if (overrideWeapon)
            {
                wsb = overrideWeapon;
            }
            // The level is read from the player's stats for whichever weapon is in use, including
            // an override; a non-auto override then drops it to 1.
            int weaponLevel = GamePlayerStats.weaponLevels[wsb.weaponID];
            if(overrideWeapon) 
            {
                if (!wsb.autoFire)
                    weaponLevel = 1;
            }
            // Clamping to 1..20 and then truncating the level divided by 7 picks the prefab:
            // levels 1-6 give index 0, 7-13 give 1, and 14-20 give 2.
            float clampedWeaponLevel = Mathf.Clamp(weaponLevel, 1, 20);

            GameObject sniperRifle = (GameObject)Instantiate(wsb.weaponPrefabs[(int)(clampedWeaponLevel / 7)]);
            Destroy(selectionHandler);

			ActiveSniperRifle.Instance = sniperRifle.GetComponent<SniperRifle>();
           

			// A prefab without a SniperRifle component is set up as a minigun, and its
			// AssaultRifle becomes the active rifle.
			if(ActiveSniperRifle.Instance == null)
			{
				AssaultRifle assaultRifle = sniperRifle.GetComponent<AssaultRifle>();
                //---------------- minigun cooling
				assaultRifle.Cooling = wsb.cooling + (wsb.cooling * TechModifiers.minigunCooling[GamePlayerStats.TechMinigunCoolingLevel]);
				assaultRifle.Heating = wsb.heating;
				assaultRifle.OverHeatedTimer = wsb.overHeatedTimer;
                //---------------- minigun spread
				assaultRifle.WeaponSpread = wsb.spread - (wsb.spread * TechModifiers.miniGunSpreadReduction[GamePlayerStats.TechMinigunSpreadLevel]);
				ActiveSniperRifle.Instance = assaultRifle;
			}


			ActiveSniperRifle.Instance.SoundFx = wsb.soundFx;
			ActiveSniperRifle.Instance.RifleProperties.General.ClipChangeTime = wsb.rifleProperties.General.ClipChangeTime;
			//-------------------------- clip size
			if (!wsb.autoFire)
			{
				// Non-auto weapons start from base clip size and reload time plus tech bonuses,
				// for example clip 6 plus 2 gives 8 and reload 1.0 minus 20% gives 0.8; the XML
				// block further down may replace both values.
				ActiveSniperRifle.Instance.RifleProperties.General.ClipSize = wsb.rifleProperties.General.ClipSize + (int)TechModifiers.clipIncrease[GamePlayerStats.TechClipIncrease];
				//------------------------ reload time
				ActiveSniperRifle.Instance.RifleProperties.General.ReloadTime = wsb.rifleProperties.General.ReloadTime - (wsb.rifleProperties.General.ReloadTime * TechModifiers.reloadTimeDecrease[GamePlayerStats.TechReloadTime]);
			}
			else
			{
				// Auto-fire weapons copy their base values unchanged, including zoom and recoil,
				// and get no tech bonuses here.
				ActiveSniperRifle.Instance.RifleProperties.General.ClipSize = wsb.rifleProperties.General.ClipSize;
				ActiveSniperRifle.Instance.RifleProperties.General.ReloadTime = wsb.rifleProperties.General.ReloadTime;
				ActiveSniperRifle.Instance.RifleProperties.General.MinZoom = wsb.rifleProperties.General.MinZoom;
				ActiveSniperRifle.Instance.RifleProperties.General.RecoilFactor = wsb.rifleProperties.General.RecoilFactor;
				ActiveSniperRifle.Instance.RifleProperties.Scope.ZoomFactor = wsb.rifleProperties.Scope.ZoomFactor;
			}

            // Local position and rotation are saved before reparenting because setting
            // transform.parent keeps the world pose; restoring them makes the prefab's offsets
            // relative to ArmsContainer.
            if(wsb.fpsArms)
            {
                GameObject arms = (GameObject)Instantiate(wsb.fpsArms);
                
                Vector3 armPos = arms.transform.localPosition;
                Quaternion armRot = arms.transform.localRotation;
                

                arms.transform.parent = ActiveSniperRifle.Instance.RifleMeshObject.transform.Find("ArmsContainer");
                arms.transform.localScale = Vector3.one;
                arms.transform.localRotation = armRot;
                arms.transform.localPosition = armPos;
            }
            
			ActiveSniperRifle.Instance.MuzzleFlash = wsb.muzzleFlash;
			ActiveSniperRifle.Instance.CartridgeEffect = wsb.cartridgeEffect;
			// Only the first scope prefab is ever instantiated.
			ActiveSniperRifle.Instance.ScopeMeshObject = (GameObject)Instantiate (wsb.scopePrefabs[0]);

			// Increase this particular rifle params
			if (wsb.autoFire) {
                // On minigun levels, hit damage is 90% of this level's enemy health: enemy health
                // 200 gives 180 per hit.
                ActiveSniperRifle.Instance.autoFire = true;
                // GameObject.Find only returns active objects, so both HUD overlays must be active
                // when Awake runs; the unused one is then turned off.
                GameObject sniperGUI = GameObject.Find("SniperHUDOverlay");
                sniperGUI.SetActive(false);

                GameObject miniGun = GameObject.Find("MinigunHUDOverlay");
                miniGun.SetActive(true);
                GameHelpers.IsMinigunLevel = true;
                ActiveSniperRifle.Instance.RifleProperties.General.HitDamage = GamePlayerStats.EnemyHealthThisLevel * 0.9f;
			} else {
                ActiveSniperRifle.Instance.autoFire = false;
                GameObject sniperGUI = GameObject.Find("SniperHUDOverlay");
				sniperGUI.SetActive(true);
                // These child names must match the HUD hierarchy; if Transform.Find returns null,
                // reading .gameObject throws.
                GameObject controls = sniperGUI.transform.Find("RightCornerControls").gameObject;
				fireButton = controls.transform.Find("FirebuttonContainer").Find("FireButton").gameObject;
				aimButton = controls.transform.Find("AimPanel Container").Find("Aim Panel").gameObject;
				
				// For zoom info
				GameObject zoomCanvasGUI = sniperGUI.transform.Find("ZoomPanel").gameObject;
				zoomText = zoomCanvasGUI.GetComponentInChildren<Text> ();
				zoomImage = zoomCanvasGUI.GetComponent<RawImage> ();

				GameObject miniGun = GameObject.Find("MinigunHUDOverlay");
				miniGun.SetActive (false);
				GameHelpers.IsMinigunLevel = false;
			}
			
			Debug.Log ("Activating rifle: " + ActiveSniperRifle.Instance.name);
			ActiveSniperRifle.Instance.gameObject.SetActive (true);

    #region REFRESH WEAPON STATS UPGRADE
            // On platforms where streamingAssetsPath is a URL, the file is fetched through WWW
            // with a busy wait that holds the frame until the download finishes; elsewhere it is
            // read straight from disk.
            string path = Application.streamingAssetsPath + "/WeaponStats/TacticalSupportWeaponStats.xml";
            // Holds the XML text of the stats file.
            string dataAsJson;
            if (path.Contains("://") || path.Contains(":///"))
            {
                WWW www = new WWW(path);
                while (!www.isDone)
                {
                }
                dataAsJson = www.text;
            }
            else
            {
                dataAsJson = File.ReadAllText(path);
            }

            if (!wsb.autoFire)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(dataAsJson);
                // Selects the element data/<weaponName>; if the weapon is missing from the file,
                // rootNode is null and the loop throws.
                XmlNode rootNode = xmlDoc.SelectSingleNode("data/" + wsb.weaponName);
                foreach (XmlNode child in rootNode.ChildNodes)
                {
                    if (child.Name == "Stats")
                    {
                        // Stats levels in the file are zero-based, so player level 3 matches
                        // Level="2"; the unclamped level is used, so a level above 20 looks for
                        // its own entry.
                        if (int.Parse(child.Attributes.GetNamedItem("Level").Value) == (weaponLevel - 1))
                        {
                            // Floats are parsed with the invariant culture so that a decimal point
                            // parses the same on every device locale.
                            ActiveSniperRifle.Instance.RifleProperties.General.ClipChangeTime = float.Parse(child.Attributes.GetNamedItem("ClipChange").Value, CultureInfo.InvariantCulture);
                            ActiveSniperRifle.Instance.RifleProperties.General.ClipSize = int.Parse(child.Attributes.GetNamedItem("ClipSize").Value);
                            ActiveSniperRifle.Instance.RifleProperties.General.HitDamage = float.Parse(child.Attributes.GetNamedItem("Damage").Value, CultureInfo.InvariantCulture);
                            ActiveSniperRifle.Instance.RifleProperties.General.ReloadTime = float.Parse(child.Attributes.GetNamedItem("Reload").Value, CultureInfo.InvariantCulture);
                            ActiveSniperRifle.Instance.RifleProperties.General.SwayFactor = float.Parse(child.Attributes.GetNamedItem("Sway").Value, CultureInfo.InvariantCulture);
                            ActiveSniperRifle.Instance.RifleProperties.General.Velocity = float.Parse(child.Attributes.GetNamedItem("BulletVelocity").Value, CultureInfo.InvariantCulture);
                            ActiveSniperRifle.Instance.RifleProperties.General.RecoilFactor = float.Parse(child.Attributes.GetNamedItem("Recoil").Value, CultureInfo.InvariantCulture);
                            ActiveSniperRifle.Instance.RifleProperties.Scope.ZoomFactor = float.Parse(child.Attributes.GetNamedItem("Zoom").Value, CultureInfo.InvariantCulture);
                            ActiveSniperRifle.Instance.RifleProperties.General.MinZoom = float.Parse(child.Attributes.GetNamedItem("MinZoom").Value, CultureInfo.InvariantCulture); 
                        }
                    }
                }
                // Caps the base-damage tech level at 1 and writes the capped value back into the
                // player stats.
                if (GamePlayerStats.TechBaseDamage > 0)
                    GamePlayerStats.TechBaseDamage = 1;

                // Tech bonuses go on top of the XML values: damage 50 with a 0.1 increase gives
                // 55, and reload 2.0 with a 0.25 decrease gives 1.5; zoom adds a flat amount
                // instead of a fraction.
                ActiveSniperRifle.Instance.RifleProperties.General.HitDamage += ActiveSniperRifle.Instance.RifleProperties.General.HitDamage * TechModifiers.baseDamageIncrease[GamePlayerStats.TechBaseDamage];
                ActiveSniperRifle.Instance.RifleProperties.General.ClipSize += (int)TechModifiers.clipIncrease[GamePlayerStats.TechClipIncrease];
                ActiveSniperRifle.Instance.RifleProperties.General.ReloadTime -= ActiveSniperRifle.Instance.RifleProperties.General.ReloadTime * TechModifiers.reloadTimeDecrease[GamePlayerStats.TechReloadTime];
                ActiveSniperRifle.Instance.RifleProperties.General.SwayFactor -= ActiveSniperRifle.Instance.RifleProperties.General.SwayFactor * TechModifiers.swayDecrease[GamePlayerStats.TechSwayDecrease];
                ActiveSniperRifle.Instance.RifleProperties.Scope.ZoomFactor = ActiveSniperRifle.Instance.RifleProperties.Scope.ZoomFactor + TechModifiers.zoomIncrease[GamePlayerStats.TechZoomIncrease];
            }
            #endregion
        }

        /// <summary>
        /// SMOOTH and DIRECT behave the same: the fire button and zoom image are shown only when in
        /// scope and otherwise left as they are, while HITMAN hides them; fireButton and zoomImage
        /// are set only for non-auto weapons.
        /// </summary>
        public void ReInitGUI(Rifle.CameraMovementType movementType, bool inScope)
		{
			switch (movementType) {
			case Rifle.CameraMovementType.SMOOTH:
				if(inScope){
					fireButton.SetActive(true);
					zoomImage.enabled = true;
				}
				if(aimButton)
				aimButton.SetActive(true);
				break;
			case Rifle.CameraMovementType.DIRECT:
				if(inScope){
					fireButton.SetActive(true);
					zoomImage.enabled = true;
				}
				if(aimButton)
				aimButton.SetActive(true);
				break;
			case Rifle.CameraMovementType.HITMAN:
				fireButton.SetActive(false);
				if(aimButton)
				aimButton.SetActive(false);
				zoomImage.enabled = false;
				break;
			}
		}

		/// <summary>
		/// A touch counts as inside the scope when it is within 0.65 of the screen height from the
		/// centre: on a 1920x1080 screen the radius is 702 px, so a touch at (960, 200), which is
		/// 340 px away, counts.
		/// </summary>
		public bool IsPressedInsideScope(Vector2 touchPos)
		{
			Vector2 centerPos = new Vector2(Screen.width*0.5f, Screen.height*0.5f);
			float dist = Vector2.Distance(centerPos, touchPos);
			float scopeRadius = Screen.height*0.65f;
			if(dist < scopeRadius)
				return true;
			return false;
		}

		/// <summary>
		/// An active air strike takes every press. Otherwise the rifle fires only when it is not
		/// reloading or changing clip and pan-to-target is not acting as a soft boost; an active
		/// wolf pack shoots alongside, and each shot starts camera recoil.
		/// </summary>
		public void Fire()
		{
			// Set before any early return, so the hold flag is true for as long as the button is
			// down, even when no shot is fired.
			GameHelpers.HoldingFireButtonDown = true;
			if(AirStrikeBoost.Instance != null && AirStrikeBoost.Instance.IsActive)
			{
				AirStrikeBoost.Instance.Fire();
			}
			else
			{
				if(ActiveSniperRifle.Instance.CurrentRifleState != Rifle.RifleState.RIFLESTATE_RELOAD && ActiveSniperRifle.Instance.CurrentRifleState != Rifle.RifleState.RIFLESTATE_CLIP_CHANGE )
				{
					if(PanToTargetHelper.Instance.IsUsedAsSoftboost())
						return;

					if(WolfPackBoost.Instance != null && WolfPackBoost.Instance.IsActive)
					{
						WolfPackBoost.Instance.ShootIfAble();				
					}
					ActiveSniperRifle.Instance.ShootRifle();
                    
                    Camera.main.GetComponent<CameraController>().RecoilStartUpdate();
				}
			}

            
        }
		
		public void StopFire() {
			GameHelpers.HoldingFireButtonDown = false;
			ActiveSniperRifle.Instance.StopShooting ();
		}
		
		public void StartAim() {
			ActiveSniperRifle.Instance.StartAim ();
		}
		
		/// <summary>
		/// In HITMAN mode the touch spawns a target for the rifle to turn toward, and aiming starts
		/// 0.1 s later through Invoke by method name, so the rifle's StartAim must keep that name.
		/// </summary>
		public void StartAim(Vector3 touchPos) {
			if (ActiveSniperRifle.Instance.movementType == Rifle.CameraMovementType.HITMAN ){
				ActiveSniperRifle.Instance.SpawnTargetAndRotateTowardsIt (touchPos);
				ActiveSniperRifle.Instance.Invoke("StartAim",0.1f);
			}
			else
				ActiveSniperRifle.Instance.StartAim ();
		}
		
		public void StopAim() {
			ActiveSniperRifle.Instance.StopAim ();
		}
		
		/// <summary>
		/// Flags the press in GameHelpers before changing the clip.
		/// </summary>
		public void ChangeClip() {
			GameHelpers.ButtonPressedLastFrame = true;
			ActiveSniperRifle.Instance.ChangeClip ();
		}
		
		/// <summary>
		/// Requires ActiveSniperRifle.Instance and SniperSceneParameters.Instance to exist on every
		/// frame.
		/// </summary>
		void Update () {
			// Position updation for continuos repositioning under camera
			ActiveSniperRifle.Instance.transform.position = SniperSceneParameters.Instance.RifleTransform.position;
		}
		
		void OnDrawGizmos ()
		{
		}
		
	}
}
