/*
 * Sets up the auto-scan and piercing-shot tutorial once per saved preferences. Start grants one
 * marker and one penetrating bullet, hooks both buttons, refreshes the soft-boost display if one
 * is assigned and stores the key. A press of either button hides its own animated arrow and hides
 * and locks the cursor. Update calls the step check only while a MenuManager exists and the fader
 * reports faded out.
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

public class Tutorial004Manager : MonoBehaviour
{

    [SerializeField] private GameObject animatedArrowScan;
    [SerializeField] private GameObject animatedArrowPiercing;

    [SerializeField] private Button autoScanButton;
    [SerializeField] private Button piercingButton;

	[SerializeField] private GameObject tutorialObject;

	[SerializeField] private bool autoStart = true;
	[SerializeField] private tactical.softboost.SoftBoostActivation softBoostActivation;

	private MenuManager menuManager;
	private Observer observer;
	private int tutorialIndex = 0;
	private int menuIndex = 0;
	private bool shownAutoScan = false;
	private bool shownPiercing = false;
	private bool playedSound;

	private bool goToNextScreen = true;
	private bool firstFrame = true;

	private float delayTimer = 0;
	private int frameCounter = 0;

	void Start ()
	{
		if(PlayerPrefs.HasKey ("Tutorial004"))
		{
			tutorialObject.SetActive(false);
			this.enabled = false;
			return;
		}

		menuManager = FindObjectOfType<MenuManager> ();
        observer = GetComponent<Observer>();
		// Assignment, not addition, so the player holds exactly one of each for the tutorial.
		GamePlayerStats.AddMarkersCount = 1;
		GamePlayerStats.PenetratingBulletCount = 1;

		autoScanButton.onClick.AddListener(() =>
		{
			OnAutoScan();
		});
		piercingButton.onClick.AddListener(() =>
		{
			OnPiercing();
		});
		// softBoostActivation is optional; when assigned, its text and GUI are refreshed after the
		// counts change so they show the new values.
		if(softBoostActivation != null)
		{
			softBoostActivation.UpdateText();
			softBoostActivation.UpdateGUI();
		}
		// The key is written at once, so any later Start hides the tutorial object.
		PlayerPrefs.SetInt("Tutorial004", 1);
	}

	void Update()
	{

		if (menuManager && FullscreenFader.IsFadedOut) 
		{
			if (goToNextScreen) {
				goToNextScreen = false;
			}
			CheckForTutorialInput (tutorialIndex);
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
		return;
	}

	private void OnAutoScan()
	{
		shownAutoScan = true;
		animatedArrowScan.SetActive(false);
        
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
	}

	private void OnPiercing()
	{
		shownPiercing = true;
		animatedArrowPiercing.SetActive(false);
        
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
	}
}
