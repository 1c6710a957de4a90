/*
 * Drives one selectable level marker on the War Effort map. Clicking it picks a random level from
 * its list, publishes that level's reward, scene and briefing data through static fields on
 * SniperGamePlayer, MenuManager and WarEffortHandler, and moves the shared reticle and start
 * button onto it. Each frame it hides the reticle and start button when another menu is current,
 * and runs the animator only while the canvas group is fully opaque. It also fades the continent
 * outline in or out according to PlayOutLineEffect. A repeating timer started in Start makes the
 * collider a trigger and clears the outline flag while the War Effort menu is not current.
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.menu;
using tactical.misc;
using tactical.scene;

/// <summary>
/// With this attribute Start, Update and OnDisable also run in the editor, so the serialized
/// references below need to be assigned there as well.
/// </summary>
[ExecuteInEditMode]
public class WarEffortButton : MonoBehaviour
{
	[SerializeField]
	public LevelInfoScriptableObject[] levelInfoScriptableObject;
	[SerializeField]
	public CurrentUnderdog myContinent;
	[SerializeField]
	private Image ContinentOutLine;
	[HideInInspector]
	public bool PlayOutLineEffect;

	private Text levelNameText;
	private Text rewardText;

	private MenuManager menuManager;
	private MenuTutorial menuTutorial;

	private CustomRandomGenerator random = new CustomRandomGenerator();

	private Menu warEffortMenu;
	private BoxCollider bCollider;

	private Animator animator;

	[SerializeField]
	private GameObject levelSelectReticle;

	[SerializeField]
	private GameObject startButton;

	[SerializeField]
	public CanvasGroup canvasGroup;

	private void Start()
	{
		menuManager = FindObjectOfType<MenuManager>();
		menuTutorial = FindObjectOfType<MenuTutorial>();

		animator = gameObject.GetComponent<Animator> ();
		animator.SetBool ("play", false);

		warEffortMenu = GameObject.Find("War Effort").GetComponent<Menu>();

		bCollider = GetComponent<BoxCollider>();

		ContinentOutLine.color = Color.clear;

		startButton.SetActive(false);

		// Polls the collider state every quarter second, starting at once, instead of every frame.
		InvokeRepeating("UpdateCollider", 0, 0.25f);
	}

	private void Update()
	{
		//the location of Level Select Reticle and "Start" Green Button
		if (menuManager.CurrentMenu != warEffortMenu)
		{
			levelSelectReticle.SetActive(false);
			startButton.SetActive(false);
		}

		// Uses exact equality, so any alpha below 1 (for example 0.99 mid-fade) sets the play flag
		// false. The animator is re-enabled only here, after OnDisable turned it off.
		if (canvasGroup.alpha == 1)
		{
			animator.SetBool ("play", true);
			animator.enabled = true;
		}
		else {
			animator.SetBool ("play", false);
		}

		if (PlayOutLineEffect == true)
		{
			if (ContinentOutLine.color.a <= 0.8f)
			{
				// Eases alpha toward 1 by a fraction of 2 × deltaTime of the remaining gap, which
				// is about 3% per frame at 60 fps. The outer check stops these updates once alpha
				// passes 0.8.
				float alpha = Mathf.Lerp(ContinentOutLine.color.a, 1, 2 * Time.deltaTime);
				Color color = new Color(1, 1, 1, alpha);
				ContinentOutLine.color = color;

				if (ContinentOutLine.color.a > 1)
				{
					ContinentOutLine.color = new Color(1, 1, 1, 0.8f);
				}
			}
		}
		else
		{
			// Fades out toward 0 at twice the fade-in factor.
			float alpha = Mathf.Lerp(ContinentOutLine.color.a, 0, 4 * Time.deltaTime);
			Color color = new Color(1, 1, 1, alpha);
			ContinentOutLine.color = color;
			if (ContinentOutLine.color.a <= 0)
			{
				ContinentOutLine.color = Color.clear;
			}
		}
	}

	private void OnDisable()
	{
		// Resets the marker to 1% scale and turns off the animator and outline, so the next enable
		// starts from a hidden state.
		float scaleSize = 0.01f;
		transform.localScale = new Vector3(scaleSize, scaleSize, scaleSize);
		if (animator)
		animator.enabled = false;
		PlayOutLineEffect = false;
		ContinentOutLine.color = Color.clear;
	}

	public void SetButtonInfo(string name, int cashReward, int levelIndex)
	{
	}

	public void ButtonClicked()
	{
		// Ignores clicks while the VoxelBuster popup is up. During the unfinished menu tutorial it
		// also ignores every button except the one the tutorial selected.
		if (MenuManager.IsVoxelBusterPopupActive || (!menuTutorial.TutorialDone() && menuTutorial.selectedWarEffort != this))
			return;
		
		// Play menu button sound
		menuManager.PlayButtonClicked();

		LevelInfoScriptableObject levelObject = levelInfoScriptableObject[random.RandomRange(0, levelInfoScriptableObject.Length)];
		
		SniperGamePlayer.ExpReward = levelObject.levelReward.expGain;
		
		SniperGamePlayer.CashReward = levelObject.levelReward.cashReward;
		
		MenuManager.cameFromWarEffortPanel = true;
		MenuManager.cameFromMissionPanel = false;
		MenuManager.lastSceneName = levelObject.sceneName;
		
		// Set the level Briefing Tag and actual name in preparation for switching to the loading screen
		string[] continent = levelObject.name.Split();
		WarEffortHandler.levelRegion = continent[1];
		WarEffortHandler.levelName = levelObject.sceneName;
		WarEffortHandler.levelBriefingTag = levelObject.briefingTag;
		WarEffortHandler.sceneType = levelObject.missionType;

		levelSelectReticle.SetActive(true);
		levelSelectReticle.transform.position = this.transform.position;
		startButton.SetActive(true);

		// Sets the war-effort flag only when this button's continent equals the heat map's current
		// underdog.
		if (myContinent == WarEffortHeatMapParticleController.Instance.currentUnderdog)
		{
			GamePlayerStats.HelpingTheWarEffort = true;
		}
		else
		{
			GamePlayerStats.HelpingTheWarEffort = false;
		}


	}

	private void UpdateCollider()
	{
		// Keeps the collider solid only while the War Effort menu is current. Otherwise it becomes
		// a trigger and the outline is told to fade out in Update.
		if (warEffortMenu == menuManager.CurrentMenu)
		{
			bCollider.isTrigger = false;
		}
		else
		{
			bCollider.isTrigger = true;
			PlayOutLineEffect = false;
		}
	}
	

}
