/*
 * Runs a one-time damage-boost tutorial. On the first run it grants one extra damage boost, makes
 * the boost button hide and lock the cursor, and refreshes the soft-boost text and GUI. It then
 * stores a PlayerPrefs flag, so later runs only hide the tutorial object and disable the
 * component. Once a MenuManager has been found and the screen has faded out, Update polls the
 * tutorial input check every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.hud.sniper;
using tactical.sound;
using tactical.softboost;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.camera;
using tactical.objects.weapons;
using tactical.objectivesystem.activation;
using tactical.misc;
using tactical.hud;

public class Tutorial138Manager : MonoBehaviour 
{
	[SerializeField]
	private bool autoStart = true;
	
	[SerializeField]
	private GameObject tutorialObject;
	
	[SerializeField]
	private GameObject animatedArrowDamageBoost;
	[SerializeField]
	private Button damageBoostButton;	
	private MenuManager menuManager;
	private Observer observer;
	private bool goToNextScreen = true, shownDamageBoost = false, firstFrame = true;
	private int tutorialIndex = 0;
	private bool playedSound = false;
	private int menuIndex = 0;
	[SerializeField]
	private SoftBoostActivation softBoostActivation = null;
	
	private float delayTimer = 0f;
	
	private int frameCounter = 0;
	
	void Start()
	{
		// The key is written at the end of Start, so this branch is taken on every run after the
		// first. Disabling the component also stops Update from running.
		if(PlayerPrefs.HasKey("Tutorial138"))
        {
			tutorialObject.SetActive(false);
			this.enabled = false;
			return;
		}
		
		menuManager = FindObjectOfType<MenuManager>();
		observer = GetComponent<Observer>();
		GamePlayerStats.DamageBoostCount++;
		
		// The listener sets shownDamageBoost and locks the cursor each time the boost button is
		// pressed.
		damageBoostButton.onClick.AddListener(() => OnDamageBoost());
		
		if(softBoostActivation != null)
		{
			softBoostActivation.UpdateText();
			softBoostActivation.UpdateGUI();
		}
		
		PlayerPrefs.SetInt("Tutorial138", 1);
	}
	
	private void Update()
	{
		if (menuManager && FullscreenFader.IsFadedOut)
		{
			if (goToNextScreen)
			{
				goToNextScreen = false;
			}
			
			CheckForTutorialInput(tutorialIndex);
		}
	}
	
	
	private void GoToNextTutorialScreen()
	{
		tutorialIndex++;
		goToNextScreen = true;
		firstFrame = true;
		playedSound = false;
	}
	
	private void CheckForTutorialInput(int index)
	{
		if (SniperGameMode.IsInSummary || GunshipGameMode.IsInSummary)
		{
			return;
		}
	}
	
	private void OnDamageBoost()
	{
		shownDamageBoost = true;
		
		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}
}
