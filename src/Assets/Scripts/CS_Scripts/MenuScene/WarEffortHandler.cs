/*
 * Runs the War Effort menu panel. It shows the support panel at start, sets the underdog once
 * through UnderdogCalculator, and shows the map's line renderers a quarter second after the War
 * Effort menu becomes active, hiding them again when it is left. WarEffortButton.ButtonClicked
 * fills the static level fields, and StartLevel reads them to send an analytics event, bump the
 * matching continent's daily mission counter, record the played week and ask MenuManager to load
 * the scene. StartLevel therefore relies on a button click having filled those fields first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;
using tactical.gamemode;
using tactical.scene;

namespace tactical.menu{
	
	public class WarEffortHandler : MonoBehaviour
	{
		protected bool logInSuccess = false;
		private bool testToLogIn = false;
		
		[SerializeField]
		private GameObject SupportPanel;
		[SerializeField]
		private GameObject GlobalPanel;
		[SerializeField]
		private GameObject RegionalPanel;
		[SerializeField]
		private GameObject PersonalPanel;

		private bool lineRendererEnabled;
		[SerializeField]
		private LineRenderer[] lineRendererArray;
		private float enableLineRenderTimer;
		
		Menu menu;
		MenuManager menuManager;
		
		/// <summary>
		/// Written by WarEffortButton.ButtonClicked and read by StartLevel. Because they are
		/// static, they keep the last selection across instances and scene reloads.
		/// </summary>
		public static string levelRegion;
		public static string levelName;
		public static string levelBriefingTag;
		public static SceneCommon.SceneType sceneType;
		
		[SerializeField]
		UnderdogCalculator underdogCalculator;
		
		private bool isWindows;
		
		private void Awake ()
		{
			SetLineRenderersActive(false);
			// -1 means no countdown is pending. Update counts down only while the timer is
			// positive.
			enableLineRenderTimer = -1;
		}
		
        private void OnEnable()
        {
			SetLineRenderersActive(false);
        }

		private void Start()
		{
			//Show the support panel and turn every other panel off
            SupportPanel.SetActive(true);
            GlobalPanel.SetActive(false);
            RegionalPanel.SetActive(false);
            PersonalPanel.SetActive(false);

			
			//Reference to this menu
			menu = transform.parent.parent.GetComponent<Menu>();
			
			//Set first time for underog image
			underdogCalculator.SetUnderdog();
			
			//Reference to the menu manager
			menuManager = FindObjectOfType<MenuManager>();
		}

		private void Update()
		{
			if (menuManager.WarEffortMenuActive)
			{
				// While the menu is active and the renderers are hidden, this arms a 0.25 s delay.
				// The <= 0 check stops an already running delay from being restarted every frame.
				if (!lineRendererEnabled && enableLineRenderTimer <= 0)
				{
					enableLineRenderTimer = 0.25f;
				}
			}
			else if (lineRendererEnabled)
			{
				SetLineRenderersActive(false);
			}

			if (enableLineRenderTimer > 0)
			{
				enableLineRenderTimer -= Time.deltaTime;

				// At 60 fps about 15 frames pass before the renderers appear. The timer is then
				// parked at -1 again.
				if (enableLineRenderTimer <= 0)
				{
					SetLineRenderersActive(true);
					enableLineRenderTimer = -1;
				}
			}
		}

		public void SetLineRenderersActive(bool enabled)
		{
			for (int i = 0; i < lineRendererArray.Length; ++i)
			{
				lineRendererArray[i].gameObject.SetActive(enabled);
			}
			lineRendererEnabled = enabled;
		}
        
        public void StartLevel()
        {
			// Add analytic events to indicate player chose a War Effort
			const string war_effort = "level_wareffort";
			var eventData = new Dictionary<string, object>();
			eventData.Add (war_effort, levelName);
			Analytics.CustomEvent (war_effort, eventData);
			
			// The region must exactly match the second word of the level asset name. Any other
			// value counts no daily mission, but the level still loads below.
			if (levelRegion == "Australia"){
				DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.PlayWarEffortInAustraila);
			}
			else if (levelRegion == "Africa") {
				DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.PlayWarEffortInAfrica);
			}
			else if (levelRegion == "Asia") {
				DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.PlayWarEffortInAsia);
			}
			else if (levelRegion == "Europe") {
				DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.PlayWarEffortInEurope);
			}
			else if (levelRegion == "SouthAmerica") {
				DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.PlayWarEffortInSouthAmerica);
			}
			else if (levelRegion == "NorthAmerica") {
				DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.PlayWarEffortInNorthAmerica);
			}

			// Records that the current week's war effort has been played.
			GamePlayerStats.WarEffortWeekPlayed = GamePlayerStats.WarEffortWeekCurrent;
			
			// The second argument is true only for sniper scenes.
			menuManager.LoadLevel(levelName, sceneType == SceneCommon.SceneType.SCENE_SNIPER, levelBriefingTag);
        }
	}
}
