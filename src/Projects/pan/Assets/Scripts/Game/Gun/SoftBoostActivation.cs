/*
 * Finds the boost components among this object's children, shows each boost's stock count from
 * GamePlayerStats in optional Text labels, and turns button presses into boost activations. Air
 * strike and wolfpack toggle on and off; the other boosts only activate. When a boost refuses to
 * activate and its count is zero or below, PauseGame opens the store panel for that product.
 * SoftBoostButtonControl then clears the air strike and wolfpack buttons and ends those two
 * boosts. Static Instance references for the air strike and wolfpack boosts are republished on
 * Awake, OnEnable and Start.
 */
using UnityEngine;
using tactical.sound;
using UnityEngine.UI;
using tactical.storeandaccount;
using tactical.gamemode;

namespace tactical.softboost
{
public class SoftBoostActivation : MonoBehaviour
{
	/// <summary>
	/// Receives the button visuals and the store-panel reset; the press and activation methods call
	/// it without a null check, so it must be assigned.
	/// </summary>
	[SerializeField] private SoftBoostButtonControl softBoostButtonControl;
	/// <summary>
	/// UpdateText skips any unassigned label. ActivateAddMarkers, ActivateDamageBoost and
	/// ActivateFollowTargetBoost write their own labels unchecked, so those three must be set.
	/// </summary>
	[SerializeField] private Text airStrikeText;
	[SerializeField] private Text addMarkersText;
	[SerializeField] private Text damageBoostText;
	[SerializeField] private Text followTargetText;
	[SerializeField] private Text wolfPackText;
	[SerializeField] private Text penetratingBulletText;
	/// <summary>
	/// Spawned under the main camera on each successful AddMarkers activation; if left empty, no
	/// effect appears.
	/// </summary>
	[SerializeField] GameObject autoscanEffect;

	/// <summary>
	/// None of these are serialized; Start fills them from child components.
	/// </summary>
	AirStrikeBoost airStrikeBoost;
	AddMarkersBoost addMarkersBoost;
	DamageBoost damageBoost;
	FollowTargetBoost followTargetBoost;
	WolfPackBoost wolfPackBoost;
	PenetratingBulletBoost penetratingBulletsBoost;

	/// <summary>
	/// Read once in Start; Update only reacts to the Alpha1 key when this is SCENE_GUNSHIP.
	/// </summary>
	tactical.scene.SceneCommon.SceneType sceneType;
	/// <summary>
	/// Found under the parent transform in Start and used to open the store panel when a boost has
	/// run out.
	/// </summary>
	PauseGame pauseGame;

	/// <summary>
	/// When true, every activation skips CanActivate; air strike still refuses to start while it is
	/// already running.
	/// </summary>
	bool isCheating = false;

	/// <summary>
	/// Unity runs Awake, then OnEnable, then Start, so the boost fields are first filled in Start.
	/// That is why Start repeats these assignments after its lookup.
	/// </summary>
	void Awake()
	{
		AirStrikeBoost.Instance = this.airStrikeBoost;
		WolfPackBoost.Instance = this.wolfPackBoost;
	}

	/// <summary>
	/// FindObjectOfType must find a SceneCommon, or reading CurrentSceneType fails. PauseGame is
	/// searched under the parent, so this object needs a parent. The statics are republished only
	/// after the child lookup has run.
	/// </summary>
	void Start() 
	{
		sceneType = FindObjectOfType<tactical.scene.SceneCommon>().CurrentSceneType;
		airStrikeBoost = base.transform.GetComponentInChildren<AirStrikeBoost>();
		addMarkersBoost = base.transform.GetComponentInChildren<AddMarkersBoost>();
		damageBoost = base.transform.GetComponentInChildren<DamageBoost>();
		followTargetBoost = base.transform.GetComponentInChildren<FollowTargetBoost>();
		wolfPackBoost = base.transform.GetComponentInChildren<WolfPackBoost>();
		penetratingBulletsBoost = base.transform.GetComponentInChildren<PenetratingBulletBoost>();

		UpdateText();

		AirStrikeBoost.Instance = this.airStrikeBoost;
		WolfPackBoost.Instance = this.wolfPackBoost;

		pauseGame = base.transform.parent.GetComponentInChildren<PauseGame>();
	}

    /// <summary>
    /// Republishes the two statics each time the object is re-enabled; on the first enable this
    /// runs before Start.
    /// </summary>
    private void OnEnable()
    {
        AirStrikeBoost.Instance = this.airStrikeBoost;
        WolfPackBoost.Instance = this.wolfPackBoost;
    }

    /// <summary>
    /// Copies each stock count into its label. Unity's bool conversion skips labels that are
    /// unassigned or destroyed.
    /// </summary>
    public void UpdateText()
    {
        if((bool)airStrikeText)
        {
            airStrikeText.text = GamePlayerStats.AirStrikeCount.ToString();
        }
        if((bool)addMarkersText)
        {
            addMarkersText.text = GamePlayerStats.AddMarkersCount.ToString();
        }
        if((bool)damageBoostText)
        {
            damageBoostText.text = GamePlayerStats.DamageBoostCount.ToString();
        }
        if((bool)followTargetText)
        {
            followTargetText.text = GamePlayerStats.FollowTargetCount.ToString();
        }
        if((bool)wolfPackText)
        {
            wolfPackText.text = GamePlayerStats.WolfPackCount.ToString();
        }
        if((bool)penetratingBulletText)
        {
            penetratingBulletText.text = GamePlayerStats.PenetratingBulletCount.ToString();
        }
    }

    /// <summary>
    /// Instantiates the prefab, parents it to Camera.main and zeroes its local position so it sits
    /// at the camera origin. This needs a camera tagged MainCamera whenever the prefab is set.
    /// </summary>
    void InstatiateAutoScanEffect()
    {
        if ((bool)autoscanEffect)
        {
            GameObject eff = (GameObject)GameObject.Instantiate(autoscanEffect);
            eff.transform.SetParent(Camera.main.transform);
            eff.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// While paused, gameplay input is ignored and only the labels refresh, on a mouse press or
    /// touch. Unpaused in the gunship scene, the Alpha1 key runs AddMarkers with string.Empty as
    /// its store ID.
    /// </summary>
    void Update()
    {
        if(PauseGame.paused)
        {
            if(Input.GetMouseButtonDown(0) || Input.touchCount > 0)
            {
                UpdateText();
            }
            return;
        }

        if (sceneType == scene.SceneCommon.SceneType.SCENE_GUNSHIP)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                ActivateAddMarkers(string.Empty);
            }
        }
    }

    /// <summary>
    /// Refreshes the labels, then sets the air strike and wolfpack buttons from their boosts'
    /// IsActive. If either reference is still missing, for example before Start has run, both are
    /// looked up again first.
    /// </summary>
    public void UpdateGUI()
    {
        UpdateText();

		if (airStrikeBoost == null || wolfPackBoost == null) {
			airStrikeBoost = base.transform.GetComponentInChildren<AirStrikeBoost>();
			wolfPackBoost = base.transform.GetComponentInChildren<WolfPackBoost>();
		}
		
        softBoostButtonControl.ToggleAirStrikeButton(airStrikeBoost.IsActive);
        softBoostButtonControl.ToggleWolfpackBoostButton(wolfPackBoost.IsActive);
    }

    /// <summary>
    /// Starts only if the air strike is not running and CanActivate (or isCheating) allows it.
    /// Otherwise the store panel opens only when the count is zero or below. Example: count 2,
    /// already running, so both conditions fail and nothing happens.
    /// </summary>
    void ActivateAirStrike(string storeID)
    {
		if ((airStrikeBoost.CanActivate() || isCheating) && !airStrikeBoost.IsActive)
		{
			airStrikeBoost.Activate();
            UpdateText();
		} 
		else if(GamePlayerStats.AirStrikeCount <= 0) 
		{
            pauseGame.ShowSoftboostPanel(StoreProductType.PRODUCT_AIR_STRIKE, storeID);
            softBoostButtonControl.ToggleWolfpackBoostButton(false);
            softBoostButtonControl.ToggleAirStrikeButton(false);
            softBoostButtonControl.DeactivateActiveSoftBoosts();
        }
    }

    void DeactivateAirStrike()
    {
        airStrikeBoost.Deactivate();
    }

    /// <summary>
    /// A press while the air strike is active ends it; otherwise it tries to start. The button is
    /// then set from the resulting IsActive, so a refused start or the store path leaves it shown
    /// as inactive.
    /// </summary>
    public void AirStrikeButtonPressed(string storeID)
    {
        SoundManager.instance.PlaySound("button_click");
        tactical.gamemode.sniper.GameHelpers.ButtonPressedLastFrame = true;
        if (airStrikeBoost.IsActive)
        {
            DeactivateAirStrike();
        }
        else
        {
            ActivateAirStrike(storeID);
        }

        softBoostButtonControl.ToggleAirStrikeButton(airStrikeBoost.IsActive);
    }

    /// <summary>
    /// Same toggle flow as AirStrikeButtonPressed, applied to the wolfpack boost and its button.
    /// </summary>
    public void WolfpackButtonPressed(string storeID)
    {
        SoundManager.instance.PlaySound("button_click");
        tactical.gamemode.sniper.GameHelpers.ButtonPressedLastFrame = true;
        if (wolfPackBoost.IsActive)
        {
            DeactivateWolfPackBoost();
        }
        else
        {
            ActivateWolfPackBoost(storeID);
        }
        softBoostButtonControl.ToggleWolfpackBoostButton(wolfPackBoost.IsActive);
    }

	/// <summary>
	/// Public entry for the AddMarkers button and the Alpha1 shortcut. Success spawns the autoscan
	/// effect, shows the button's Activated image and refreshes the count.
	/// </summary>
	public void ActivateAddMarkers(string storeID)
	{
        SoundManager.instance.PlaySound("button_click");
        tactical.gamemode.sniper.GameHelpers.ButtonPressedLastFrame = true;
        if (addMarkersBoost.CanActivate() || isCheating)
        {
            addMarkersBoost.Activate();
            InstatiateAutoScanEffect();

            softBoostButtonControl.ToggleAddMarker(true);

            addMarkersText.text = GamePlayerStats.AddMarkersCount.ToString();
        }
        else if (GamePlayerStats.AddMarkersCount <= 0)
        {
            pauseGame.ShowSoftboostPanel(StoreProductType.PRODUCT_ADD_MARKERS, storeID);
            softBoostButtonControl.ToggleWolfpackBoostButton(false);
            softBoostButtonControl.ToggleAirStrikeButton(false);
            softBoostButtonControl.DeactivateActiveSoftBoosts();
        }
    }

    /// <summary>
    /// Success shows the damage boost's Activated image. With no stock, it opens the damage boost
    /// store product with the same reset as the other boosts.
    /// </summary>
    public void ActivateDamageBoost(string storeID)
    {
        SoundManager.instance.PlaySound("button_click");
        tactical.gamemode.sniper.GameHelpers.ButtonPressedLastFrame = true;
        if (damageBoost.CanActivate() || isCheating)
        {
            this.damageBoost.Activate();

            damageBoostText.text = GamePlayerStats.DamageBoostCount.ToString();
            softBoostButtonControl.ToggleDamageBoost(true);
        }
        else if (GamePlayerStats.DamageBoostCount <= 0)
        {
            this.pauseGame.ShowSoftboostPanel(StoreProductType.PRODUCT_DAMAGE_BOOST, storeID);
            softBoostButtonControl.ToggleWolfpackBoostButton(false);
            softBoostButtonControl.ToggleAirStrikeButton(false);
            softBoostButtonControl.DeactivateActiveSoftBoosts();
        }
    }

    /// <summary>
    /// SoftBoostButtonControl keeps no Activated image for follow target, so success only refreshes
    /// its label.
    /// </summary>
    public void ActivateFollowTargetBoost(string storeID)
    {
        SoundManager.instance.PlaySound("button_click");
        tactical.gamemode.sniper.GameHelpers.ButtonPressedLastFrame = true;
        if (followTargetBoost.CanActivate() || isCheating)
        {
            followTargetBoost.Activate();

            followTargetText.text = GamePlayerStats.FollowTargetCount.ToString();
        }
        else if (GamePlayerStats.FollowTargetCount <= 0)
        {
            pauseGame.ShowSoftboostPanel(StoreProductType.PRODUCT_FOLLOW_TARGET, storeID);
            softBoostButtonControl.ToggleWolfpackBoostButton(false);
            softBoostButtonControl.ToggleAirStrikeButton(false);
            softBoostButtonControl.DeactivateActiveSoftBoosts();
        }
    }

    /// <summary>
    /// Called only from WolfpackButtonPressed when the boost is inactive, so it does no IsActive
    /// check of its own.
    /// </summary>
    void ActivateWolfPackBoost(string storeID)
    {
		if (wolfPackBoost.CanActivate() || isCheating) {
			wolfPackBoost.Activate();
			if((bool)wolfPackText)
			{
				wolfPackText.text = GamePlayerStats.WolfPackCount.ToString();
			}
		}
		else if(GamePlayerStats.WolfPackCount <= 0)
		{
			this.pauseGame.ShowSoftboostPanel(StoreProductType.PRODUCT_WOLFPACK, storeID);
            softBoostButtonControl.ToggleWolfpackBoostButton(false);
            softBoostButtonControl.ToggleAirStrikeButton(false);
            softBoostButtonControl.DeactivateActiveSoftBoosts();
        }
	}
	
	void DeactivateWolfPackBoost()
	{
		wolfPackBoost.Deactivate();
	}

    /// <summary>
    /// Works on PenetratingBulletBoost; success refreshes the optional label and shows the piercing
    /// Activated image.
    /// </summary>
    public void ActivatePiercingBullets( string storeID )
    {
        SoundManager.instance.PlaySound("button_click");
        tactical.gamemode.sniper.GameHelpers.ButtonPressedLastFrame = true;
        if(penetratingBulletsBoost.CanActivate() || isCheating)
        {
            penetratingBulletsBoost.Activate();
            if((bool)penetratingBulletText)
            {
                penetratingBulletText.text = GamePlayerStats.PenetratingBulletCount.ToString();
            }
            softBoostButtonControl.TogglePiercing(true);
        }
        else if(GamePlayerStats.PenetratingBulletCount <= 0)
        {
            this.pauseGame.ShowSoftboostPanel(StoreProductType.PRODUCT_PIERCING_BULLETS, storeID);
            softBoostButtonControl.ToggleWolfpackBoostButton(false);
            softBoostButtonControl.ToggleAirStrikeButton(false);
            softBoostButtonControl.DeactivateActiveSoftBoosts();
        }

    }
}
}
