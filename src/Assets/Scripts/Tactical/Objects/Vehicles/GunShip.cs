/*
 * Keeps one of three cannon components on the gunship active and routes the HUD's fire and
 * weapon-switch buttons to it. The currentGun index chooses the gun: 0 is 25mm, 1 is 40mm and 2 is
 * 105mm. Start must run first, because it fills the guns array, activates the 40mm gun and
 * attaches the button handlers. Each switch deactivates the old cannon before it changes the
 * index. The Equip methods also keep the blue button tint and the visible border on the chosen
 * gun. The Jump input cycles through the guns without touching the HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;

using tactical.gamemode.sniper;
using tactical.characters;
using tactical.characters.soldier2;
using tactical.objects.weapons;
using tactical.sound;
using tactical.camera;
using tactical.misc;

using UnityStandardAssets.CrossPlatformInput;

namespace tactical.objects.vehicles
{
    public class GunShip : MonoBehaviour
    {
         /// <summary>
         /// Index into guns; Start sets it to 1 before any cannon is activated.
         /// </summary>
         public int currentGun { get; set; }
         private GunShipCannon[] guns;

        private GameObject activeBorder25mm;
        private GameObject activeBorder40mm;
        private GameObject activeBorder105mm;

        private Image switch25Image;
        private Image switch40Image;
        private Image switch105Image;
        /// <summary>
        /// Tint for the selected switch button; the other buttons are set back to white.
        /// </summary>
        private Color32 blueCol;

		void Start()
		{
            blueCol = new Color32(62, 156, 205, 255);
            currentGun = 1;
            guns = new GunShipCannon[3];
            guns[0] = GetComponent<tactical.objects.weapons.GunShipCannon25>();
			guns[1] = GetComponent<tactical.objects.weapons.GunShipCannon40>();
			guns[2] = GetComponent<tactical.objects.weapons.GunShipCannon105>();

			// Deactivating every cannon first leaves only the starting gun active.
			for (int i = 0; i < guns.Length; i++) {
				guns[i].Deactivate();
			}
			guns[currentGun].Activate();
			// Borders are found by scene object name. Only the 25mm and 105mm borders are hidden,
			// so the 40mm border stays visible for the starting gun.
			activeBorder25mm = GameObject.Find("Activated25");
            activeBorder40mm = GameObject.Find("Activated40");
			activeBorder105mm = GameObject.Find("Activated105");
            activeBorder25mm.SetActive(false);
            activeBorder105mm.SetActive(false);

			GameObject gunshipCanvas = GameObject.Find ("_CanvasGunShip");
            // Each HUD button gets a handler only if it was found, so a missing button does not
            // stop setup.
            GameObject fireButtonGO = GameHelpers.FindChildRecursive(gunshipCanvas, "FireButton", false);
            if (fireButtonGO)
            {
                // Press starts firing and raises the shared game-mode flag. Held calls Fire each
                // time the event is raised. Release only clears the flag and does not call
                // StopFire.
                fireButtonGO.GetComponent<UISelectableExtension>().OnButtonPress.AddListener((PointerEventData.InputButton d) => { this.StartFire(); });
                fireButtonGO.GetComponent<UISelectableExtension>().OnButtonHeld.AddListener((PointerEventData.InputButton d) => { this.Fire(); });
                fireButtonGO.GetComponent<UISelectableExtension>().OnButtonRelease.AddListener((PointerEventData.InputButton d) => { this.ReleaseFireButton(); });
            }

            GameObject _switch25Button = GameHelpers.FindChildRecursive(gunshipCanvas, "SwitchGun25", false);
            if(_switch25Button)
            {
                _switch25Button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate { Equip25MM(); });
                this.switch25Image = _switch25Button.GetComponent<UnityEngine.UI.Image>();
            }

            GameObject _switch40Button = GameHelpers.FindChildRecursive(gunshipCanvas, "SwitchGun40", false);
            if(_switch40Button)
            {
                _switch40Button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate { Equip40MM(); });
                this.switch40Image = _switch40Button.GetComponent<UnityEngine.UI.Image>();
            }

            GameObject _switch105Button = GameHelpers.FindChildRecursive(gunshipCanvas, "SwitchGun105", false);
            if(_switch105Button)
            {
                _switch105Button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate { Equip105MM(); });
                this.switch105Image = _switch105Button.GetComponent<UnityEngine.UI.Image>();
            }

			// Marks the 40mm button as selected to match currentGun = 1.
			if (this.switch40Image != null) { this.switch40Image.color = blueCol; }
		}
		
		void Update()
		{
			if (CrossPlatformInputManager.GetButtonDown("Jump"))
			{
				// The old cannon is deactivated before the index moves; otherwise two guns would
				// stay active. For example, 2 becomes (2 + 1) % 3 = 0.
				guns[currentGun].Deactivate();
				currentGun = ((currentGun + 1) % guns.Length);
				guns[currentGun].Activate();
			}
		}
		public void StartFire()
		{
			guns[currentGun].StartFire();
			// Static flag on GunshipGameMode, so it is shared rather than kept per gunship.
			GunshipGameMode.HoldingFireButtonDown = true;
		}
		public void Fire()
		{
			guns[currentGun].Fire();
		}
		public void ReleaseFireButton()
		{
			GunshipGameMode.HoldingFireButtonDown = false;
		}
		/// <summary>
		/// Stops the current gun only; it is not attached to any button here.
		/// </summary>
		public void StopFire()
		{
			guns[currentGun].StopFire();
		}

		public void Equip25MM()
		{
			// Same deactivate-then-switch order as in Update, followed by the HUD update so that
			// only the chosen button is blue and only its border shows.
			guns[currentGun].Deactivate();
			currentGun = 0;
			guns[currentGun].Activate();
            this.switch25Image.color = blueCol;
            this.switch40Image.color = Color.white;
            this.switch105Image.color = Color.white;
            activeBorder25mm.SetActive (true);
			activeBorder40mm.SetActive (false);
			activeBorder105mm.SetActive (false);
		}
		public void Equip40MM()
		{
			guns[currentGun].Deactivate();
			currentGun = 1;
			guns[currentGun].Activate();
			this.switch25Image.color = Color.white;
			this.switch40Image.color = blueCol;
			this.switch105Image.color = Color.white;
			activeBorder25mm.SetActive (false);
			activeBorder40mm.SetActive (true);
			activeBorder105mm.SetActive (false);
		}

		public void Equip105MM()
		{
			guns[currentGun].Deactivate();
			currentGun = 2;
			guns[currentGun].Activate();

			this.switch25Image.color = Color.white;
			this.switch40Image.color = Color.white;
			this.switch105Image.color = blueCol;
			activeBorder25mm.SetActive (false);
			activeBorder40mm.SetActive (false);
			activeBorder105mm.SetActive (true);
		}
	}
}
