/*
 * Shows Unity Ads video placements and grants in-game rewards when a video plays to the end. Each
 * Show method returns early while the shared clickedAd flag is set. Otherwise it records an
 * analytics event (except the default ad) and stores the screen or mode object to notify later. If
 * the placement is ready, it sets clickedAd, stops StorageManager's load/save on pause/resume and
 * attaches a result callback. The callback clears those flags, and on Finished grants the reward,
 * notifies the stored object and saves. SelectSoftBoost and SetMyCoolDownTimer must run before the
 * soft boost video finishes, because its callback reads the values they store.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using tactical.menu.chestOpening;
using tactical.gamemode;
using tactical.menu.sniper;
using tactical.storeandaccount;
using tactical.persistentstorage;
using System.Collections.Generic;

public class ShowAds : MonoBehaviour
{
	public string zoneId;
	
	// energy ad
	public int rewardEnergyQty = 1;	
	/// <summary>
	/// Set by ShowEnergyAd (scene search) or ShowSummaryAd; the energy and summary callbacks read
	/// it to decide which screen plays the reward effect.
	/// </summary>
	private SummaryScreen summaryScreen = null;
	private MenuManager menuManager = null;
	
	// chest opening ad
	private ChestHandler chestHandler = null;
	/// <summary>
	/// Passed to ChestHandler.WatchMovie when a chest video finishes, so each completed chest video
	/// grants this many keys (3 by default).
	/// </summary>
	public int rewardKeysQty = 3;
	
	// bailout ad
	private WaveGameMode waveGameMode = null;

	// pause ad
	private PauseGame pauseGame = null;
	
	/// <summary>
	/// True from the moment a video is shown until its callback runs; every Show method returns at
	/// once while it is set, so only one video can be in flight.
	/// </summary>
	private bool clickedAd = false;
	/// <summary>
	/// Index of the soft boost to grant, 0 to 4; any other value grants no boost, but the callback
	/// still rechecks the cooldown timer and saves.
	/// </summary>
	private int selectedSoftBoost = 0;
	private FreeSoftBoostCooldownTimer freeSoftBoostCooldownTimer = null;
	
	// Initialize the Ads service:
	void Start () {
		// Initialize the plugin with the game Id of the platform running this script.
		if (Application.platform == RuntimePlatform.Android) {
			// Ads are initialized only on Android and iPhone; on any other platform no Initialize
			// call is made here.
			Advertisement.Initialize ("UNITY_ADS_ANDROID_GAME_ID");
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Advertisement.Initialize ("UNITY_ADS_IOS_GAME_ID");
		}
		
		// chest opening ad
		chestHandler = (ChestHandler)FindObjectOfType(typeof(ChestHandler));
	}
	
	// small ad
	public void ShowDefaultAd() {
		// The default placement's callback only logs and resets clickedAd, so no reward is granted
		// and the storage flag is not touched.
		if (clickedAd) {
			return;
		}
		
		// Check if the ad is ready before trying to display it.
		if (Advertisement.IsReady ()) {
			// The flag is set before Show so that a second tap while the video is up hits the
			// early return above.
			clickedAd = true;
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;
			Advertisement.Show (options);
		} else {
			Debug.Log ("Ads not ready for default zone");
		}
	}
	
	// energy ad
	public void ShowEnergyAd()
	{
		if (clickedAd) {
			return;
		}
		// The event is sent before the readiness check, so it is counted even when no video is
		// shown.
		Analytics.CustomEvent("Watched_Add", new Dictionary<string, object>
                               { 
                                { "energyVideo", 1 }} );
		// Both screens are searched on every call; if a SummaryScreen exists, the energy callback
		// plays the effect there and skips the pause screen.
		summaryScreen = (SummaryScreen)FindObjectOfType(typeof(SummaryScreen));
		pauseGame = (PauseGame)FindObjectOfType (typeof(PauseGame));
		// Check if the ad is ready before trying to display it.
		if (Advertisement.IsReady("energyVideo")) {
			clickedAd = true;
			//show options should have a callback method assigned here.
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleEnergyShowResult;
			// StorageManager's pause/resume loading and saving stay off while the video runs; the
			// placement's callback sets the flag back to false first thing.
			StorageManager.DisableLoadSaveOnPauseResume = true;
			Advertisement.Show("energyVideo", options);
		} else {
			Debug.Log(String.Format("Ads not ready for zone '{0}'", "energyVideo"));
		}
	}
	
	// chest opening ad
	public void ShowChestOpeningAd() {
		if (clickedAd) {
			return;
		}
		Analytics.CustomEvent("Watched_Add", new Dictionary<string, object>
                               { 
                                { "chestVideo", 1 }} );
		// Check if the ad is ready before trying to display it.
		if (Advertisement.IsReady("chestVideo")) {
			clickedAd = true;
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleChestOpeningShowResult;
			StorageManager.DisableLoadSaveOnPauseResume = true;
			Advertisement.Show("chestVideo", options);
		} else {
			Debug.Log(String.Format("Ads not ready for zone '{0}'", "chestVideo"));
		}
	}
	
	// bailout ad
	public void ShowBailOutAd(WaveGameMode waveMode)
	{
		if (clickedAd) {
			return;
		}
		Analytics.CustomEvent("Watched_Add", new Dictionary<string, object>
                               { 
                                { "bailoutVideo", 1 }} );
		// Stored before the readiness check, so it replaces the previous wave mode even when no
		// video is shown.
		waveGameMode = waveMode;
		// Check if the ad is ready before trying to display it.
		if (Advertisement.IsReady("bailoutVideo")) {
			clickedAd = true;
			//show options should have a callback method assigned here.
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleBailOutShowResult;
			StorageManager.DisableLoadSaveOnPauseResume = true;
			Advertisement.Show("bailoutVideo", options);

		} else {
			Debug.Log(String.Format("Ads not ready for zone '{0}'", "bailoutVideo"));
		}
	}
	
	// summary ad
	public void ShowSummaryAd(SummaryScreen summary)
	{
		if (clickedAd) {
			return;
		}
		Analytics.CustomEvent("Watched_Add", new Dictionary<string, object>
                               { 
                                { "summaryVideo", 1 }} );
		summaryScreen = summary;
		// Check if the ad is ready before trying to display it.
		if (Advertisement.IsReady("summaryVideo")) {
			clickedAd = true;
			//show options should have a callback method assigned here.
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleSummaryShowResult;
			StorageManager.DisableLoadSaveOnPauseResume = true;
			Advertisement.Show("summaryVideo", options);
		} else {
			Debug.Log(String.Format("Ads not ready for zone '{0}'", "summaryVideo"));
		}
	}
	
	// free diamond ad
	public void ShowFreeDiamondAd(MenuManager menu)
	{
		if (clickedAd) {
			return;
		}
		Analytics.CustomEvent("Watched_Add", new Dictionary<string, object>
                               { 
                                { "freeDiamondVideo", 1 }} );
		menuManager = menu;
		// Check if the ad is ready before trying to display it.
		if (Advertisement.IsReady("freeDiamondVideo")) {
			clickedAd = true;
			//show options should have a callback method assigned here.
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleFreeDiamondShowResult;
			StorageManager.DisableLoadSaveOnPauseResume = true;
			Advertisement.Show("freeDiamondVideo", options);
			
		} else {
			Debug.Log(String.Format("Ads not ready for zone '{0}'", "freeDiamondVideo"));
		}
	}
	
	/// <summary>
	/// Must be called before the soft boost video finishes; the callback branches on this stored
	/// index.
	/// </summary>
	public void SelectSoftBoost(int SOFTBOOST) 
	{
		selectedSoftBoost = SOFTBOOST;
	}
	
	/// <summary>
	/// Stores the timer that HandleFreeSoftBoostShowResult calls CheckStatus on after granting a
	/// boost.
	/// </summary>
	public void SetMyCoolDownTimer(FreeSoftBoostCooldownTimer FSBCDT)
	{
		freeSoftBoostCooldownTimer = FSBCDT;
	}
	
	public void ShowFreeSoftBoostAd(MenuManager menu)
	{
		if (clickedAd) {
			return;
		}
		// Unlike the other ads, the event key here is a spaced label, not the placement name.
		Dictionary<string, object> test = new Dictionary<string, object>();
		test.Add("Free Soft Boost", 1);
		Analytics.CustomEvent("Watched_Add", test);
		menuManager = menu;
		// Check if the ad is ready before trying to display it.
		if (Advertisement.IsReady("freesoftboost")) {
			clickedAd = true;
			//show options should have a callback method assigned here.
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleFreeSoftBoostShowResult;
			StorageManager.DisableLoadSaveOnPauseResume = true;
			Advertisement.Show("freesoftboost", options);
			
		} else {
			Debug.Log(String.Format("Ads not ready for zone '{0}'", "freesoftboost"));
		}
	}
	
	
	// energy ad
	void HandleEnergyShowResult (ShowResult result)
	{
		// Reset before the switch, so Skipped and Failed also re-enable saving and allow the next
		// ad.
		StorageManager.DisableLoadSaveOnPauseResume = false;
		clickedAd = false;
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("Video completed. User rewarded " + rewardEnergyQty + " credits.");
			//Add energy
			GamePlayerStats.AddEnergy(rewardEnergyQty);
			
			// Only one effect plays; the summary screen wins when both references are set.
			if (summaryScreen != null) {
				//play energy reward at summary screen
				summaryScreen.WatchedEnergyAd();
			} else if (pauseGame != null) {
				//play energy reward at pause screen
				pauseGame.PlayEnergyEffect();
			}
			// Saves immediately so the granted energy is persisted.
			StorageManager.SaveData2(true);
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		}
	}
	
	// chest opening ad
	void HandleChestOpeningShowResult (ShowResult result)
	{
		StorageManager.DisableLoadSaveOnPauseResume = false;
		clickedAd = false;
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("Video completed. User rewarded " + rewardKeysQty + " credits.");
			//Reward the user for watching the ad to completion.
			if (chestHandler) {
				chestHandler.WatchMovie(rewardKeysQty);
			}
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		}
	}
	
	// bailout ad
	void HandleBailOutShowResult (ShowResult result)
	{
		StorageManager.DisableLoadSaveOnPauseResume = false;
		clickedAd = false;
		switch (result) {
		// Finished tells the wave mode the whole ad was watched and saves, while Skipped and
		// Failed both call AdCancelled, so the wave mode hears back in every case.
		case ShowResult.Finished:	
			if (waveGameMode) {
				waveGameMode.ShownWholeAd();
			}
			StorageManager.SaveData2(true);
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			if (waveGameMode) {
				waveGameMode.AdCancelled();
			}
			break;
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			if (waveGameMode) {
				waveGameMode.AdCancelled();
			}
			break;
		}
	}
	
	
	// summary ad
	void HandleSummaryShowResult (ShowResult result)
	{
		StorageManager.DisableLoadSaveOnPauseResume = false;
		clickedAd = false;
		switch (result) {
		case ShowResult.Finished:
			if (summaryScreen != null) {
				summaryScreen.WatchedAd();
			}
			StorageManager.SaveData2(true);
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		}
	}
	
	// free diamond ad
	void HandleFreeDiamondShowResult (ShowResult result)
	{
		StorageManager.DisableLoadSaveOnPauseResume = false;
		clickedAd = false;
		switch (result) {
		case ShowResult.Finished:
			// Each completed free diamond video adds exactly one ruby before the menu effect plays
			// and the game saves.
			GamePlayerStats.AddRubies(1);
			menuManager.PlayFreeDiamondEffect();
			StorageManager.SaveData2(true);
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		}
	}
	
	
	void HandleShowResult (ShowResult result)
	{
		// The default ad never changes the storage flag, so only clickedAd needs resetting here.
		clickedAd = false;
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("Video completed. User rewarded " + 1 + " credits.");
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		}
	}
	
	void HandleFreeSoftBoostShowResult (ShowResult result)
	{
		StorageManager.DisableLoadSaveOnPauseResume = false;
		clickedAd = false;
		switch (result) {
		case ShowResult.Finished:
			// The AccountTimer is searched for at reward time, not when the ad starts.
			AccountTimer accountTimer = (AccountTimer)UnityEngine.Object.FindObjectOfType(typeof(AccountTimer));
			// Example: with selectedSoftBoost 2, cooldown 2 is reset, DamageBoostCount goes up by
			// one and the FreeSoftBoostDamageBoost pref is set to 1.
			if (selectedSoftBoost == 0){
				accountTimer.ResetCooldownTimer(0);
				GamePlayerStats.AirStrikeCount++;
				PlayerPrefs.SetInt("FreeSoftBoostAirStrike", 1);
			} else if (selectedSoftBoost == 1){				
				accountTimer.ResetCooldownTimer(1);
				GamePlayerStats.AddMarkersCount++;
				PlayerPrefs.SetInt("FreeSoftBoostAutoScanner", 1);
			} else if (selectedSoftBoost == 2){
				accountTimer.ResetCooldownTimer(2);
				GamePlayerStats.DamageBoostCount++;
				PlayerPrefs.SetInt("FreeSoftBoostDamageBoost", 1);
			} else if (selectedSoftBoost == 3){				
				accountTimer.ResetCooldownTimer(3);
				GamePlayerStats.WolfPackCount++;
				PlayerPrefs.SetInt("FreeSoftBoostWolfPack", 1);
			} else if (selectedSoftBoost == 4){
				accountTimer.ResetCooldownTimer(4);
				GamePlayerStats.PenetratingBulletCount++;
				PlayerPrefs.SetInt("FreeSoftBoostPiercingBullets", 1);
			}
			// Runs after whichever branch was taken, so the registered cooldown timer sees the
			// reset cooldown before the save.
			freeSoftBoostCooldownTimer.CheckStatus();
			StorageManager.SaveData2(true);
			break;
		case ShowResult.Skipped:
			Debug.LogWarning ("Video was skipped.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("Video failed to show.");
			break;
		}
	}
}
