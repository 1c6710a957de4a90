/*
 * Sets up the wolf pack tutorial once per saved preferences. Start adds one wolf pack charge,
 * hooks the button so a press hides the animated arrow and hides and locks the cursor, refreshes
 * the optional soft-boost display, and stores the key. Update runs the step check only when a
 * MenuManager exists and the fader reports faded out.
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

public class Tutorial136Manager : MonoBehaviour
{
	[SerializeField] private GameObject tutorialObject;

    [SerializeField] private GameObject animatedArrowWolfPack;

    [SerializeField] private Button wolfPackButton;

	[SerializeField] private bool autoStart = true;
	[SerializeField] private tactical.softboost.SoftBoostActivation softBoostActivation;

	private MenuManager menuManager;
	private Observer observer;
	private int tutorialIndex = 0;
	private int menuIndex = 0;
	private bool shownWolfPack = false;
	private bool playedSound;

	private bool goToNextScreen = true;
	private bool firstFrame = true;

	private float delayTimer = 0;
	private int frameCounter = 0;

	void Start ()
	{
		if(PlayerPrefs.HasKey ("Tutorial136"))
		{
			tutorialObject.SetActive(false);
			this.enabled = false;
			return;
		}

		menuManager = FindObjectOfType<MenuManager> ();
        observer = GetComponent<Observer>();
		// Adds to the count rather than setting it, so an existing count is kept and one charge is
		// added.
		GamePlayerStats.WolfPackCount ++;

		wolfPackButton.onClick.AddListener(() =>
		{
			OnWolfPack();
		});
		// The refresh comes after the increment so the displayed count includes the added charge.
		if(softBoostActivation != null)
		{
			softBoostActivation.UpdateText();
			softBoostActivation.UpdateGUI();
		}
		PlayerPrefs.SetInt("Tutorial136", 1);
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

	private void OnWolfPack()
	{
		shownWolfPack = true;
		animatedArrowWolfPack.SetActive(false);
        
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
	}
}
