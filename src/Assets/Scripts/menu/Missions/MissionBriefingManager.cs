/*
 * Shows the briefing for the selected level and starts that level: SetScriptableInfo fills the
 * panel and remembers the level, and StartMission loads it through MenuManager.
 */
using tactical.scene;
using UnityEngine;
using UnityEngine.UI;

public class MissionBriefingManager : MonoBehaviour
{
	public static MissionBriefingManager Instance;

	[SerializeField]
	private GameObject briefingPanel;
	[SerializeField]
	private Text levelNameText;
	[SerializeField]
	private Text briefingText;
	[SerializeField]
	private Text rewardText;
	[SerializeField]
	private Image missionThumbnail;

	private MenuManager menuManager;
	private LevelInfoScriptableObject levelInfo;

	void Awake()
	{
		Instance = this;
		// Starts with no level selected, which hides the panel.
		SetScriptableInfo(null, null);
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Init(MenuManager manager)
	{
		menuManager = manager;
	}

	public void SetScriptableInfo(LevelInfoScriptableObject info, LevelSelectButton button)
	{
		levelInfo = info;
		// Forwarded before the null check, so the difficulty view also receives null.
		if (tactical.menu.LevelDifficultyDescriptionManager.Instance != null)
			tactical.menu.LevelDifficultyDescriptionManager.Instance.SetLevelInfoScriptableObject(info, button);
		// Unity's bool conversion skips UI references that are unassigned or destroyed.
		if (briefingPanel)
		{
			briefingPanel.SetActive(info != null);
		}
		if (info == null)
		{
			return;
		}
		if (levelNameText)
		{
			levelNameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(info.levelName);
		}
		if (briefingText)
		{
			briefingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(info.briefingTag);
		}
		if (rewardText && info.levelReward != null)
		{
			rewardText.text = info.levelReward.cashReward.ToString();
		}
		if (missionThumbnail)
		{
			missionThumbnail.sprite = info.missionThumbnail;
		}
	}

	public void StartMission()
	{
		if (levelInfo == null)
		{
			return;
		}
		// Falls back to a scene search when Init was never called.
		if (menuManager == null)
		{
			menuManager = FindObjectOfType<MenuManager>();
		}
		MenuManager.lastSceneName = levelInfo.sceneName;
		menuManager.StartLevelButtonClicked();
		// The second argument is true only for sniper missions.
		menuManager.LoadLevel(levelInfo.sceneName, levelInfo.missionType == SceneCommon.SceneType.SCENE_SNIPER, levelInfo.briefingTag);
	}
}
