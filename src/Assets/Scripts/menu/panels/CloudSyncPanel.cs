using UnityEngine;
using tactical.misc;
using UnityEngine.UI;
using SmartLocalization;

namespace tactical.menu
{
	/// <summary>
	/// Full-screen panel shown during cloud sync, reached through the static ShowPanel.
	/// </summary>
	public class CloudSyncPanel : FullscreenPanelFader 
	{
		[SerializeField]
		Text cloudSyncText;
		[SerializeField]
		Text dontTurnOffText;
		//Awake should force setup of the static "instance"
		void Awake()
		{
			// Set up "instance"
			CloudSyncPanel.instance = this;
			
			// Call Initialise from base class
			Initialize();
			
			// Localise texts
			cloudSyncText.text = LanguageManager.Instance.GetTextValue("cloudSync");
		}
		
		////// STATICS //////
		
		static CloudSyncPanel instance = null;

		static public void ShowPanel(bool show)
		{
			instance.ShowPanelInternal(show);
		}
	}
}
