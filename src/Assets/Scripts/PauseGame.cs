/*
 * Drives the in-level pause and options menu: it stops and restarts game time through
 * TimeScaleManager, swaps menus through the MenuManager on the same object, and hides or shows the
 * sniper/minigun or gunship HUD canvas depending on SceneCommon's scene type. Start copies saved
 * PlayerPrefs camera settings into the UI controls, disables the controls that do not apply to the
 * current weapon, and then calls UnPause. The UI callbacks then write changes back to PlayerPrefs
 * and to the camera state that is active at that moment. Restart, the energy popup and BuyEnergy
 * share the GamePlayerStats energy and ruby balances, and the static paused flag is shared with
 * other code.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using tactical.scene;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.storeandaccount;
using tactical.camera;
using tactical.objectivesystem;
using tactical.misc;
using tactical.objects.weapons;
using tactical.menu.pinch;


public class PauseGame : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by all instances and readable from anywhere. Every method that
	/// changes the time scale sets it to match: true at scale 0, false at scale 1.
	/// </summary>
	public static bool paused = false;
	[SerializeField] private Menu pauseMenu;
	[SerializeField] private Menu inGameMenu;
	[SerializeField] private Menu loadingMenu;
	[SerializeField] private Menu buySoftboostPanel;
	[SerializeField] private GameObject debugOptionsPanel;
	[SerializeField] private GameObject FPSPanel;
	[SerializeField] private GameObject CanvasGunship; 
	[SerializeField] private GameObject SniperAndMinigunCanvas;
	[SerializeField] private Toggle gunShipCameraTypeToggle;
	[SerializeField] private Slider gunShipCameraSenseSlider;

	[SerializeField] private Toggle sniperCameraTypeToggleSmooth;
	[SerializeField] private Toggle sniperCameraTypeToggleDirect;
	[SerializeField] private Toggle sniperCameraTypeToggleHitman;
	[SerializeField] private Slider sniperCameraSenseSlider;

	[SerializeField] private Slider cameraJoystickSlider;

	[SerializeField] private Menu popUpBuyEnergyMenu;
	[SerializeField] private GameObject genericDiamondStore;
	/// <summary>
	/// Update, PlayEnergyEffect and Play index elements 0 and 1 directly, so the array needs at
	/// least two systems.
	/// </summary>
	[SerializeField] private ParticleSystem[] energyEffects;

	private MenuManager menuManager;
	private NotificationsMaster notificationsMaster;
	[SerializeField] private tactical.menu.LoadingScreen loadingScreen;
	/// <summary>
	/// Set by PlayEnergyEffect. While it is true, Update steps the particles by hand, so they keep
	/// moving even when the time scale is 0.
	/// </summary>
	private bool simulateEnergyEffect;
    // Use this for initialization		
    void Start()
	{
		// Get references.
		this.menuManager = GetComponent<MenuManager>();
		// The object is optional. When none is found, notificationsMaster stays null and Restart
		// skips the energy reminder.
		if (FindObjectOfType<NotificationsMaster>())
		{
			this.notificationsMaster = FindObjectOfType<NotificationsMaster>();
		}

		//Do camera prefs.
		if(PlayerPrefs.HasKey("GunShipCameraType"))
        {
			// The stored value is 1 when the scrolling gunship camera was chosen, as written by
			// ToggleGunshipCameraType.
			gunShipCameraTypeToggle.isOn = (PlayerPrefs.GetInt("GunShipCameraType") == 1);
        }

		if (PlayerPrefs.HasKey("GunShipCameraSense"))
		{
			gunShipCameraSenseSlider.value = PlayerPrefs.GetFloat("GunShipCameraSense");
		}

		if (PlayerPrefs.HasKey("SniperCameraSense"))
		{
			sniperCameraSenseSlider.value = PlayerPrefs.GetFloat("SniperCameraSense");
		}

		if (cameraJoystickSlider != null)
		{
			cameraJoystickSlider.value = GamePlayerStats.cameraJoystickRadius;
		}

		// Saved camera types are 0 for smooth, 1 for direct and 2 for hitman, the same codes that
		// ToggleCameraTypeToggles writes. Minigun levels and sniper levels keep separate keys, and
		// both default to 1 (direct).
		int sniperCameraType = 0;

		if (GameHelpers.IsMinigunLevel)
        {
            sniperCameraType = PlayerPrefs.GetInt("MinigunCameraType", 1);
			if (sniperCameraType == 0)
			{
				this.sniperCameraTypeToggleSmooth.isOn = true;
				this.sniperCameraTypeToggleDirect.isOn = false;
				this.sniperCameraTypeToggleHitman.isOn = false;
			}
			else if (sniperCameraType == 1)
			{
				this.sniperCameraTypeToggleSmooth.isOn = false;
				this.sniperCameraTypeToggleDirect.isOn = true;
				this.sniperCameraTypeToggleHitman.isOn = false;
			}
			else
			{
				this.sniperCameraTypeToggleSmooth.isOn = false;
				this.sniperCameraTypeToggleDirect.isOn = true;
				this.sniperCameraTypeToggleHitman.isOn = false;
			}

			// Writes the value back, so the key exists from now on even when it was only the
			// default.
			PlayerPrefs.SetInt("MinigunCameraType", sniperCameraType);
		}
        else
		{
			sniperCameraType = PlayerPrefs.GetInt("SniperCameraType", 1);
			if (sniperCameraType == 0)
			{
				this.sniperCameraTypeToggleSmooth.isOn = true;
				this.sniperCameraTypeToggleDirect.isOn = false;
				this.sniperCameraTypeToggleHitman.isOn = false;
			}
			else if(sniperCameraType == 1)
			{
				this.sniperCameraTypeToggleSmooth.isOn = false;
				this.sniperCameraTypeToggleDirect.isOn = true;
				this.sniperCameraTypeToggleHitman.isOn = false;
			}
			else
			{
				this.sniperCameraTypeToggleSmooth.isOn = false;
				this.sniperCameraTypeToggleDirect.isOn = true;
				this.sniperCameraTypeToggleHitman.isOn = false;
			}

			PlayerPrefs.SetInt("SniperCameraType", sniperCameraType);
		}

		if (PlayerPrefs.HasKey("SniperCameraSense"))
		{
			sniperCameraSenseSlider.value = PlayerPrefs.GetFloat("SniperCameraSense");
		}

		// When there is no active rifle, every sniper camera control is greyed out. When there is
		// one, the gunship controls are greyed out instead, and minigun levels also lose the
		// hitman option.
		if ((bool)ActiveSniperRifle.Instance)
		{
			if (GameHelpers.IsMinigunLevel)
			{
				this.TurnToggleInteractable(this.sniperCameraTypeToggleHitman, false);
				this.TurnToggleInteractable(this.gunShipCameraTypeToggle, false);
				this.TurnSliderInteractable(this.gunShipCameraSenseSlider, false);
			}
			else
			{
				this.TurnToggleInteractable(this.gunShipCameraTypeToggle, false);
				this.TurnSliderInteractable(this.gunShipCameraSenseSlider, false);
			}

		}
		else
		{
			this.TurnToggleInteractable(this.sniperCameraTypeToggleSmooth, false);
			this.TurnToggleInteractable(this.sniperCameraTypeToggleDirect, false);
			this.TurnToggleInteractable(this.sniperCameraTypeToggleHitman, false);
			this.TurnSliderInteractable(this.sniperCameraSenseSlider, false);
		}

		// Ends setup in the running state: time scale 1, paused false, gameplay canvas active and
		// in-game menu showing.
		this.UnPause();
	}

    private void Update()
    {
		if (energyEffects != null && simulateEnergyEffect)
        {
			// Time.unscaledDeltaTime is used because the effect may play while time is stopped,
			// for example behind the pause menu.
			energyEffects[0].Simulate(Time.unscaledDeltaTime, true, false);
			energyEffects[1].Simulate(Time.unscaledDeltaTime, true, false);
		}
	}

	public void Pause()
	{
		// Time stops at once, but the menus and canvases change only when a pause menu is
		// assigned.
		TimeScaleManager.SetTimeScale(0);
		paused = true;

		if (this.pauseMenu)
		{
			this.menuManager.ShowMenu(this.pauseMenu);
		
			if(SceneCommon.Instance.CurrentSceneType==SceneCommon.SceneType.SCENE_SNIPER)
			{
				SniperAndMinigunCanvas.SetActive(false);
			}else{
				CanvasGunship.SetActive(false);
			}
		}
	}

	public void UnPause()
	{
        TimeScaleManager.SetTimeScale(1);
        paused = false;

        // Set before gameplay resumes, so any code that reads this flag treats the current frame
        // as one that already had a button press.
        GameHelpers.ButtonPressedLastFrame = true;

		if(SceneCommon.Instance.CurrentSceneType==SceneCommon.SceneType.SCENE_SNIPER)
		{
			SniperAndMinigunCanvas.SetActive(true);
		}else{
			CanvasGunship.SetActive(true);
		}

		// The in-game menu is shown and the energy popup closed only when a pause menu exists, as
		// in Pause.
		if (this.pauseMenu)
		{
			this.menuManager.ShowMenu(this.inGameMenu);
			if (popUpBuyEnergyMenu != null)
			{
				popUpBuyEnergyMenu.gameObject.SetActive(false);
			}
		}
	}

	public void Restart()
	{
		// Proceeds when energy is available or when restarting is free. For example, with
		// EnergyCurrency 0 and CostsEnergy true it falls through to the reminder and the
		// buy-energy popup, and nothing is charged.
		if (GamePlayerStats.EnergyCurrency > 0 || !GamePlayerStats.CostsEnergy)
		{
			if (GamePlayerStats.CostsEnergy)
            {
				GamePlayerStats.UseEnergy(1);
			}

			// Time is restored before the reload so that the new scene does not start frozen.
			TimeScaleManager.SetTimeScale(1); 
			paused = false;

			loadingScreen.gameObject.SetActive(true);
			this.loadingScreen.LoadScene(SceneManager.GetActiveScene().name, LoadSceneMode.Single);
		}
		else
		{
			if (notificationsMaster != null)
            {
				notificationsMaster.TriggerEnergyReminder();
			}
			popUpBuyEnergyMenu.gameObject.SetActive(true);
		}
	}

	public void Quit()
	{
        TimeScaleManager.SetTimeScale(1);
        paused = false;

		// The destination is always the main menu. The flags below only tell MenuManager which
		// panel to open there.
		String scene = "MainMenu";

		// Each "came from" flag is consumed and turned into a "go directly" flag. The mission
		// panel takes priority when both are set.
		if(MenuManager.cameFromMissionPanel)
		{
			MenuManager.cameFromMissionPanel = false;
			MenuManager.goDirectlyToMissionPanel = true;
		}
		else if(MenuManager.cameFromWarEffortPanel)
		{
			MenuManager.cameFromWarEffortPanel = false;
			MenuManager.goDirectlyToWarEffortPanel = true;
		}


		if (scene != null && (scene.Length > 0))
		{
			loadingScreen.gameObject.SetActive(true);
			this.loadingScreen.LoadScene(scene, LoadSceneMode.Single);
		}
	}

    private void ToggleCameraTypeToggles(Toggle toggle, CameraSniperRifleState rifleState)
    {
        // Only the toggle that was turned on acts, so the event for the one being switched off
        // returns here.
        if (!toggle.isOn)
        {
            return;
        }

        int cameraType = 0;

        // Toggles are matched by comparing hash codes. Any toggle that is neither smooth nor
        // direct is handled as hitman.
        if (toggle.GetHashCode() == sniperCameraTypeToggleSmooth.GetHashCode())
        {
			// When the rifle already uses this mode, the method returns before anything is saved
			// or the GUI is rebuilt.
			if (ActiveSniperRifle.Instance.movementType == Rifle.CameraMovementType.SMOOTH)
            {
				return;
            }

			// The rifle GUI is rebuilt only in sniper game mode and not on minigun levels. The
			// current scope state is passed through so it is kept.
			if ((!GameHelpers.IsMinigunLevel) && (bool)SniperGameMode.Instance)
            {
				SniperRifleActivator.Instance.ReInitGUI(Rifle.CameraMovementType.SMOOTH, ActiveSniperRifle.Instance.IsInScope);
			}

			this.sniperCameraTypeToggleSmooth.isOn = true;
			this.sniperCameraTypeToggleDirect.isOn = false;
			this.sniperCameraTypeToggleHitman.isOn = false;

			ActiveSniperRifle.Instance.movementType = Rifle.CameraMovementType.SMOOTH;

			cameraType = 0;
		}
        
		else if (toggle.GetHashCode() == sniperCameraTypeToggleDirect.GetHashCode())
        {
			if (ActiveSniperRifle.Instance.movementType == Rifle.CameraMovementType.DIRECT)
            {
				return;
            }

			if ((!GameHelpers.IsMinigunLevel) && (bool)SniperGameMode.Instance)
			{
				SniperRifleActivator.Instance.ReInitGUI(Rifle.CameraMovementType.DIRECT, ActiveSniperRifle.Instance.IsInScope);
			}

			this.sniperCameraTypeToggleSmooth.isOn = false;
			this.sniperCameraTypeToggleDirect.isOn = true;
			this.sniperCameraTypeToggleHitman.isOn = false;

			ActiveSniperRifle.Instance.movementType = Rifle.CameraMovementType.DIRECT;

			cameraType = 1;
		}
		else
        {
			if (ActiveSniperRifle.Instance.movementType == Rifle.CameraMovementType.HITMAN)
            {
				return;
            }

			if ((!GameHelpers.IsMinigunLevel) && (bool)SniperGameMode.Instance)
			{
				SniperRifleActivator.Instance.ReInitGUI(Rifle.CameraMovementType.HITMAN, ActiveSniperRifle.Instance.IsInScope);
			}

			this.sniperCameraTypeToggleSmooth.isOn = false;
			this.sniperCameraTypeToggleDirect.isOn = false;
			this.sniperCameraTypeToggleHitman.isOn = true;

			ActiveSniperRifle.Instance.movementType = Rifle.CameraMovementType.HITMAN;

			cameraType = 2;
		}

		// Stored under the same key that Start reads, chosen by level type, so each mode remembers
		// its own choice.
		if (GameHelpers.IsMinigunLevel)
        {
			PlayerPrefs.SetInt("MinigunCameraType", cameraType);
		}
        else
        {
			PlayerPrefs.SetInt("SniperCameraType", cameraType);
		}
	
	}

	public void ToggleCameraType( Toggle toggle)
	{
		CameraController camControl = Camera.main.GetComponent<CameraController>();
		// The cast yields null when the camera is in any other state, so the toggle then has no
		// effect and nothing is saved.
		CameraSniperRifleState camState = camControl.ActiveState as CameraSniperRifleState;
		if( camControl && camState != null )
		{
			ToggleCameraTypeToggles(toggle, camState);
		}	
	}

	public void ChangeCameraSensitivity( Slider slider )
	{
		CameraController camControl = Camera.main.GetComponent<CameraController>();
		CameraSniperRifleState camState = camControl.ActiveState as CameraSniperRifleState;
		// Only the live camera needs the sniper state. The preference below is saved either way,
		// and Start applies it to the slider next time.
		if( camControl && camState != null )
		{
			camState.sensePercentage = slider.value;

		}
        PlayerPrefs.SetFloat("SniperCameraSense", slider.value);
    }

    public void ToggleGunshipCameraType(Toggle toggle)
    {
        CameraController camControl = Camera.main.GetComponent<CameraController>();
        CameraGunShipState camState = camControl.ActiveState as CameraGunShipState;
        if (camControl && camState != null)
        {
			camState.scrollCamera = toggle.isOn;
        }

		int cameraType = 0;
		// Stored as 1 for on and 0 for off, which matches the "== 1" check in Start.
		if (toggle.isOn)
        {
			cameraType = 1;
		}
		PlayerPrefs.SetInt("GunShipCameraType", cameraType);
	}

    public void ChangeGunshipCameraSensitivity(Slider slider)
    {
        CameraController camControl = Camera.main.GetComponent<CameraController>();
        CameraGunShipState camState = camControl.ActiveState as CameraGunShipState;
        if (camControl && camState != null)
        {
            camState.sensePercentage = slider.value;

        }
        PlayerPrefs.SetFloat("GunShipCameraSense", slider.value);
    }

	public void ShowSoftboostPanel(StoreProductType type, string storeID)
	{
		// Stops time without hiding the gameplay canvas. CloseSoftboostPanel is the matching call
		// that resumes.
		paused = true;
		TimeScaleManager.SetTimeScale(0);
        if (this.buySoftboostPanel)
		{
			this.menuManager.ShowMenu(this.buySoftboostPanel);
			// Passes the product type and store ID to the store menu under the panel. The panel
			// must contain an IngameSoftBoostStoreMenu.
			this.buySoftboostPanel.GetComponentInChildren<IngameSoftBoostStoreMenu>().Enable(type, storeID);
		}
	}

	
	/// <summary>
	/// Sets interactability, tints the checkmark graphic with the toggle's normal or disabled
	/// color, and wraps the existing label text in a rich-text color tag of that same color. Needs
	/// a graphic with an Image and a child Text.
	/// </summary>
	private void TurnToggleInteractable(Toggle toggle, bool isOn)
	{
		if (isOn)
		{
			toggle.interactable = true;

			toggle.graphic.GetComponent<Image>().color = toggle.colors.normalColor;
			string s = toggle.GetComponentInChildren<Text>().text;

			toggle.GetComponentInChildren<Text>().text = "<color=#" + ColorUtility.ToHtmlStringRGBA(toggle.colors.normalColor) + ">" + s + "</color>";
		} 
		else
        {
			toggle.interactable = false;

			toggle.graphic.GetComponent<Image>().color = toggle.colors.disabledColor;
			string s = toggle.GetComponentInChildren<Text>().text;

			toggle.GetComponentInChildren<Text>().text = "<color=#" + ColorUtility.ToHtmlStringRGBA(toggle.colors.disabledColor) + ">" + s + "</color>";
		}
	}

	/// <summary>
	/// Same as the toggle version, but the tint goes on the slider's fill rect Image.
	/// </summary>
	private void TurnSliderInteractable(Slider slider, bool isOn)
	{
		if (isOn)
		{
			slider.interactable = true;
			slider.fillRect.GetComponent<Image>().color = slider.colors.normalColor;

			string s = slider.GetComponentInChildren<Text>().text;

			slider.GetComponentInChildren<Text>().text = "<color=#" + ColorUtility.ToHtmlStringRGBA(slider.colors.normalColor) + ">" + s + "</color>";
		}
		else
		{
			slider.interactable = false;
			slider.fillRect.GetComponent<Image>().color = slider.colors.disabledColor;
			string s = slider.GetComponentInChildren<Text>().text;

			slider.GetComponentInChildren<Text>().text = "<color=#" + ColorUtility.ToHtmlStringRGBA(slider.colors.disabledColor) + ">" + s + "</color>";
		}
	}

	public void CloseSoftboostPanel()
	{
		paused = false;
		TimeScaleManager.SetTimeScale(1);
		if ( this.buySoftboostPanel)
		{
			this.menuManager.ShowMenu(this.inGameMenu);
		}
	}

	public void ClearAllObjectives()
    {
		ObjectiveSystem.CompleteAllObjectives(true);
    }

	public void FailAllObjectives()
    {
		ObjectiveSystem.CompleteAllObjectives(false);
	}

	public void ToggleDebugOptions()
    {
		if (debugOptionsPanel.activeSelf)
        {
			debugOptionsPanel.SetActive(false);
		}
		else
        {
			debugOptionsPanel.SetActive(true);
		}
    }

	public void ToggleFPS()
	{
		if (FPSPanel.activeSelf)
		{
			FPSPanel.SetActive(false);
		}
		else
		{
			FPSPanel.SetActive(true);
		}
	}

	public void ToggleAutoPause()
    {
		FPSCounter fps = FPSPanel.GetComponent<FPSCounter>();
		fps.AutoPause = !fps.AutoPause;
	}

	/// <summary>
	/// Builds "#RRGGBB" with alpha dropped; for example, pure red (1, 0, 0) gives "#FF0000".
	/// </summary>
	string ToRGBHex(Color c)
	{
		return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
	}
	byte ToByte(float f)
	{
		// Clamping keeps out-of-range channels inside a byte. 1.2 becomes 255, and 0.5 gives 127
		// because 127.5 is truncated.
		f = Mathf.Clamp01(f);
		return (byte)(f * 255);
	}

	public void CloseEnergyStore()
    {
		popUpBuyEnergyMenu.gameObject.SetActive(false);
    }

	public void BuyEnergy()
    {
		// Trades 10 rubies for 5 energy. With 12 rubies the player is left with 2 and the popup
		// closes. With 9, the diamond store opens and the popup still closes.
		if (GamePlayerStats.RubyCurrency >= 10)
        {
			GamePlayerStats.AddEnergy(5);
			GamePlayerStats.UseRubies(10);

			CloseEnergyStore();

			PlayEnergyEffect();
		}
		else
        {
			genericDiamondStore.SetActive(true);
			CloseEnergyStore();
		}
    }

	public void PlayEnergyEffect()
    {
		simulateEnergyEffect = true;
		// A time of zero with restart true resets both systems. Update then advances them each
		// frame from that point.
		energyEffects[0].Simulate(0, true, true);
		energyEffects[1].Simulate(0, true, true);
	}

	public void ToggleCamerTest()
    {
		GamePlayerStats.testNewCamera = !GamePlayerStats.testNewCamera;
    }

	public void ChangeJoystickRadius(Slider slider)
    {
		GamePlayerStats.cameraJoystickRadius = slider.value;
    }

}
