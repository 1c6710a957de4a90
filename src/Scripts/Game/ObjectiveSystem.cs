/*
 * Tracks a level's objectives, reveals them on screen and turns their completion or failure into
 * the win or lose outcome and star award. Objectives are gathered once in Awake and looked up by
 * id through static methods that all go through the single instance. AddObjective queues an id,
 * and Update releases queued ids one at a time as a centred popup that later slides away and
 * becomes a line of objective text. CompleteObjective and FailObjective handle sounds, parent
 * objectives, star loss and the switch of the sniper or gunship game state. Popup and text objects
 * come from pools built in Awake, so Awake must run before any static call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using tactical.gamemode;
using tactical.scene;
using tactical.menu;
using tactical.sound;
using tactical.gamemode.sniper;
using tactical.misc;
using tactical.objects.weapons;

namespace tactical.objectivesystem {

	public class ObjectiveSystem : MonoBehaviour {

		/// <summary>
		/// Set in Awake; every static method dereferences it, so calling one before Awake throws
		/// rather than returning a default.
		/// </summary>
		static ObjectiveSystem instance = null;

		// Used for Output
		private BaseObjective[] allObjectiveArray;
		/// <summary>
		/// Maps objective id to its text object; SortedList keeps entries ordered by id, which is
		/// the order UpdateText stacks them on screen, and Add throws if an id is added twice.
		/// </summary>
		private SortedList objectiveTextList;
		/// <summary>
		/// Popups wait in idlePopupList until their idle time runs out, then move to
		/// movingPopupList until they finish and are turned into text.
		/// </summary>
		private List<ObjectivePopup> idlePopupList;
		private List<ObjectivePopup> movingPopupList;

		/// <summary>
		/// Vertical spacing in pixels between stacked idle popups, used both to place a new popup
		/// and to step the rest up.
		/// </summary>
		[SerializeField]
		private float popupOffsetY = 30.0f;
		/// <summary>
		/// Awake converts this percentage to pixels, for example 4.15 on a 1080-pixel screen gives
		/// 44.82 pixels between text lines.
		/// </summary>
		[SerializeField]
		private float objectiveTextOffsetY = 4.15f; // percentage of the screen height
		[SerializeField]
		private float subObjectiveTextOffsetX = 2.0f;

		// Cheat code executions
		[SerializeField]
		private bool winAllObjectives;
		[SerializeField]
		private bool failAllObjectives;
		[SerializeField]
		private GameObject wonBadge;
		[SerializeField]
		private GameObject failBadge;

		// Queue to use a delay for activating objectives so the text animations
		// do not overlap each other. Please use AddObjective rather than ActivateObjective
		// directly in other scripts
		private float objectiveActivationCooldown = 2.0f;
		/// <summary>
		/// Ids waiting to be activated; AddObjective skips an id already waiting, but an id that
		/// has left the queue can be queued again.
		/// </summary>
		private Queue<int> objectiveActivationQueue;

		private bool hasFinished = false;
		private bool inGunShipMode = false;

		private MusicController music;

		/// <summary>
		/// Starts at 3 in Awake and is reduced by FailObjective; on victory it is copied to
		/// SniperGamePlayer.StarsEarned before pending objectives are subtracted.
		/// </summary>
		private int starsToAward;

		private GameObject[] preInstantiatedPopups; // pre-instantiate the popups to avoid lag spikes during the objective activation
		private GameObject[] preInstantiatedText;

		/// <summary>
		/// Awake is called when the script instance is being loaded.
		/// </summary>
		void Awake() {
			// Set the static instance for the objective system
			instance = this;

			// Only objectives present in the scene at Awake are known; GetObjectiveFromId returns
			// null for any other id.
			allObjectiveArray = GameObject.FindObjectsOfType<BaseObjective>();
			objectiveTextList = new SortedList();

			objectiveActivationQueue = new Queue<int>();
			idlePopupList = new List<ObjectivePopup>();
			movingPopupList = new List<ObjectivePopup>();

			// With no objectives the system switches its own object off, and the pools below are
			// not built.
			if (allObjectiveArray.Length == 0) {
				gameObject.SetActive(false);
			}

			// Percentages become pixels here, so the serialized values must be read as percentages
			// and are converted only once per load; a screen resize later is not reflected.
			objectiveTextOffsetY = objectiveTextOffsetY/100.0f*Screen.height;
			subObjectiveTextOffsetX = subObjectiveTextOffsetX/100.0f*Screen.width;

			hasFinished = false;

			music = FindObjectOfType<MusicController>();

			starsToAward = 3; // Start at max and lose stars
			SniperGamePlayer.StarsEarned = 0;

			/* Avoid objective 'pop in' issues */

			if (allObjectiveArray.Length > 0)
			{
				// Builds one popup and one text object per objective; the getters reuse only
				// inactive entries and return null once all are active.
				preInstantiatedPopups = new GameObject[allObjectiveArray.Length];
				for (int i = 0; i < preInstantiatedPopups.Length; ++i)
				{
					preInstantiatedPopups[i] = (GameObject)Instantiate(Resources.Load("Objectives\\NewObjectivePopup"));
					preInstantiatedPopups[i].hideFlags = HideFlags.HideInHierarchy;
					preInstantiatedPopups[i].SetActive(false);
				}

				preInstantiatedText = new GameObject[allObjectiveArray.Length];
				for (int i = 0; i < preInstantiatedText.Length; ++i)
				{
					preInstantiatedText[i] = (GameObject)Instantiate(Resources.Load("Objectives\\NewObjectiveText"));
					preInstantiatedText[i].hideFlags = HideFlags.HideInHierarchy;
					preInstantiatedText[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Clears the shared objective info and forwards OnDisable to every objective this system
		/// found.
		/// </summary>
		void OnDisable() {
			SniperGamePlayer.ObjectiveInfo.Clear();

			for (int i = 0; i < allObjectiveArray.Length; ++i) {
				allObjectiveArray[i].OnDisable();
			}
		}

		/// <summary>
		/// Gunship mode is detected by the mere presence of a GunshipGameMode in the scene, and it
		/// suppresses the shared success and failure sounds.
		/// </summary>
		void Start() {
			if (FindObjectOfType<GunshipGameMode>()) {
				inGunShipMode = true;
			}
		}

		/// <summary>
		/// Linear search by ObjectiveId; the first match wins, and null comes back when nothing
		/// matches.
		/// </summary>
		public static BaseObjective GetObjectiveFromId(int objectiveId) {
			foreach (var objective in instance.allObjectiveArray) {
				if (objective.ObjectiveId == objectiveId) {
					return objective;
				}
			}

			return null;
		}

		/// <summary>
		/// These four query methods answer false for an unknown id instead of throwing.
		/// </summary>
		public static bool ObjectiveIsCompleted(int objectiveId) {
			BaseObjective obj = GetObjectiveFromId(objectiveId);
			if (obj != null) {
				return obj.IsCompleted;
			}
			return false;
		}

		public static bool ObjectiveIsFailed(int objectiveId) {
			BaseObjective obj = GetObjectiveFromId(objectiveId);
			if (obj != null) {
				return obj.IsFailed;
			}
			return false;
		}

		public static bool ObjectiveIsActive(int objectiveId) {
			BaseObjective obj = GetObjectiveFromId(objectiveId);
			if (obj != null) {
				return obj.IsActive;
			}
			return false;
		}

		public static bool ObjectiveIsDone(int objectiveId) {
			BaseObjective obj = GetObjectiveFromId(objectiveId);
			if (obj != null) {
				return obj.IsDone;
			}
			return false;
		}

		/// <summary>
		/// Takes a pooled text object, parents it under the "Panel" child and registers it in
		/// objectiveTextList under the objective's id. Sub-objectives are shifted right by
		/// subObjectiveTextOffsetX. ignoreStateChange is true when called from completion or
		/// failure and false when called from the popup path.
		/// </summary>
		private GameObject InstantiateText(BaseObjective targetObjective, bool ignoreStateChange) {
			GameObject gameObj = GetInstantiatedText();
			Text objectiveText = gameObj.GetComponent<Text>();
			objectiveText.text = targetObjective.ObjectiveDescription;

			gameObj.transform.SetParent(instance.transform.Find("Panel"), false);

			Vector3 pos = gameObj.transform.position;
			if (!targetObjective.IsMainObjective) {
				pos.x += instance.subObjectiveTextOffsetX;
			}

			gameObj.transform.position = pos;

			gameObj.GetComponent<ObjectiveText>().Objective = targetObjective;
			gameObj.GetComponent<ObjectiveText>().IgnoreStateChange = ignoreStateChange;

			// Set the pair
			objectiveTextList.Add(targetObjective.ObjectiveId, gameObj);

			return gameObj;
		}

		/// <summary>
		/// Places the popup at screen centre, lowered by one popupOffsetY per popup already idle;
		/// with two idle popups and the default 30, y is Screen.height / 2 - 60.
		/// </summary>
		private GameObject InstantiatePopup(BaseObjective targetObjective) {
			GameObject gameObj = GetInstantiatedPopup();
			Text popupText = gameObj.GetComponent<Text>();
			ScrollText scroller = gameObj.GetComponent<ScrollText>();
			scroller.ShowText(targetObjective.PopupObjectiveDescription);
			gameObj.GetComponent<ObjectivePopup>().ObjectiveId = targetObjective.ObjectiveId;

			gameObj.transform.SetParent(instance.transform, false);

			Vector3 pos = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);
			pos.y -= idlePopupList.Count * popupOffsetY;

			popupText.rectTransform.position = pos;

			return gameObj;
		}


		/// <summary>
		/// Preferred entry point for activation: it only queues the id, and
		/// UpdateObjectiveActivation does the work later.
		/// </summary>
		public static void AddObjective(int objectiveId) {
			if (!instance.objectiveActivationQueue.Contains(objectiveId)) {
				instance.objectiveActivationQueue.Enqueue(objectiveId);
			}
		}

		/// <summary>
		/// Shows a popup only for RENDER_IMMEDIATELY objectives; other render types get their text
		/// when completed or failed. The reveal sound falls back to "com_start" only for main
		/// objectives in a sniper level, and OnObjectiveActivated is called last.
		/// </summary>
		private bool ActivateObjective(int objectiveId) {
			BaseObjective targetObjective = GetObjectiveFromId(objectiveId);

			if (targetObjective != null) {
				if (targetObjective.TextRendering == BaseObjective.RenderType.RENDER_IMMEDIATELY) {
					GameObject gameObj = InstantiatePopup(targetObjective);
					idlePopupList.Add(gameObj.GetComponent<ObjectivePopup>());
				}

				if (targetObjective.revealSound != null) {
					SoundManager.instance.PlaySound(targetObjective.revealSound, 0.5f);
				} else if (targetObjective.IsMainObjective && SniperGamePlayer.IsInSniperLevel) {
					SoundManager.instance.PlaySound("com_start", 0.5f);
				}

				targetObjective.OnObjectiveActivated();
			}

			return false;
		}

		/// <summary>
		/// Returns early for an objective already completed, which also stops the parent recursion
		/// below from finishing a parent twice.
		/// </summary>
		public static void CompleteObjective(int objectiveId) {

			// Do not retrigger completed objectives
			BaseObjective targetObjective = GetObjectiveFromId(objectiveId);
			if (targetObjective.IsCompleted) { return; }

			// Check for rendering
			if (targetObjective.TextRendering == BaseObjective.RenderType.RENDER_ON_COMPLETION || targetObjective.TextRendering == BaseObjective.RenderType.RENDER_ON_COMPLETION_FAILURE) {
				// Text for on-completion render types is created before OnObjectiveCompleted runs.
				instance.InstantiateText(targetObjective, true);
			}

			// Pass completion to everything that uses the objective
			targetObjective.OnObjectiveCompleted();

			// Check for victory, if we've triggered an objective that ends the game, or the only left active objective is an subobjective
			bool hasWon = false;
			if (targetObjective.CompleteEndsGame) {
				hasWon = true;
			}

			// isLastObjective becomes true when any main objective is still active, so the victory
			// branch runs when this objective ends the game or no main objective remains active.
			bool isLastObjective = false;
			for (int i = 0; i < instance.allObjectiveArray.Length; ++i) {
				BaseObjective obj = instance.allObjectiveArray[i];
				if (!obj.IsMainObjective) {
					continue;
				}

				if (obj.IsActive) {
					isLastObjective = true;
					break;
				}
			}

			if (targetObjective.completedSound != null) {
				SoundManager.instance.PlaySound(targetObjective.completedSound, 0.5f);
			}

			// Victory screen
			if (hasWon || !isLastObjective) {

				// Check for parent objective and trigger it if we're the last active subobjective
				if (targetObjective.ParentObjectiveId != BaseObjective.ID_NOT_SET) {
					// A completed sub-objective completes its parent only while the parent is
					// active; this recursive call can itself reach the victory handling.
					BaseObjective parentObjective = GetObjectiveFromId(targetObjective.ParentObjectiveId);
					if (parentObjective.IsActive) {
						CompleteObjective(targetObjective.ParentObjectiveId);
					}
				}

				// If it's the victory screen, play the success sounds
				if (targetObjective.ParentObjectiveId == BaseObjective.ID_NOT_SET && !instance.inGunShipMode) {
					// Shared success sounds play only for top-level objectives outside gunship
					// mode; "com_win" is used only when the objective has no completedSound of its
					// own.
					SoundManager.instance.PlaySound("objective_success", 2.0f);
					if (targetObjective.completedSound == null && SniperGamePlayer.IsInSniperLevel) {
						SoundManager.instance.PlaySound("com_win", 0.5f);
					}
				}

				// Handle victory actions
				SceneCommon sceneCommon = FindObjectOfType<SceneCommon>();
				// Without a SceneCommon in the scene no game state changes and no stars are
				// awarded.
				if (sceneCommon != null) {
					// -- Sniper gameplay 
					if (sceneCommon.CurrentSceneType == SceneCommon.SceneType.SCENE_SNIPER && SniperGameMode.GameState != SniperGameMode.SniperGameState.SNIPERGAME_FAILED) {
						//win
						SniperGamePlayer.StarsEarned = instance.starsToAward;
						// Skipped when the sniper game has already failed, so a later completion
						// cannot turn a loss into a win.
						SniperGameMode.SwitchGameState(SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS);

						// Show stars
						if (instance.wonBadge != null) {
							instance.wonBadge.SetActive(true);
						}

						GamePlayerStats.TotalEnemiesKilled = GameHelpers.DeadEnemySoldierList.Count + GameHelpers.DeadEnemySniperList.Count;
						// Each objective neither completed nor failed costs its worthStars:
						// starting from 3, one failed objective worth 1 leaves 2, and one still
						// pending objective worth 1 then leaves 1.
						for (int i = 0; i < instance.allObjectiveArray.Length; i++) {
							if (!instance.allObjectiveArray[i].IsCompleted && !instance.allObjectiveArray[i].IsFailed) {
								SniperGamePlayer.StarsEarned -= instance.allObjectiveArray[i].worthStars;
							}
						}
					
					}
					// -- Gunship gameplay
					else if (sceneCommon.CurrentSceneType == SceneCommon.SceneType.SCENE_GUNSHIP && GunshipGameMode.GameState != GunshipGameMode.GunshipGameState.GUNSHIPGAME_FAILED) {
						// Same award rule as the sniper branch, without the kill count.
						SniperGamePlayer.StarsEarned = instance.starsToAward;
						GunshipGameMode.SwitchGameState(GunshipGameMode.GunshipGameState.GUNSHIPGAME_SUCCESS);

						// Show stars
						if (instance.wonBadge != null) {
							instance.wonBadge.SetActive(true);
						}

						for (int i = 0; i < instance.allObjectiveArray.Length; i++) {
							if (!instance.allObjectiveArray[i].IsCompleted && !instance.allObjectiveArray[i].IsFailed) {
								SniperGamePlayer.StarsEarned -= instance.allObjectiveArray[i].worthStars;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns early for an objective already failed. Positive worthStars is taken from
		/// starsToAward immediately, so it is lost even if the level is later won.
		/// </summary>
		public static void FailObjective(int objectiveId) {
			BaseObjective targetObjective = GetObjectiveFromId(objectiveId);
			if (targetObjective.IsFailed) { return; }
			if (targetObjective.worthStars > 0) {
				instance.starsToAward -= targetObjective.worthStars;
			}

			if (targetObjective.failureSound != null) {
				SoundManager.instance.PlaySound(targetObjective.failureSound, 0.5f);
			}

			// Check if the parent objective should also fail
			if (targetObjective.FailEndsGame) {
				// The parent gets OnObjectiveFailed directly rather than going through
				// FailObjective, so the parent's stars, sounds and text are not handled here.
				if (targetObjective.ParentObjectiveId != BaseObjective.ID_NOT_SET) {
					BaseObjective objectiveToFail = ObjectiveSystem.GetObjectiveFromId(targetObjective.ParentObjectiveId);
					objectiveToFail.OnObjectiveFailed();
				}

				// Play the failure sounds
				if (!instance.inGunShipMode) {
					if (targetObjective.failureSound == null && SniperGamePlayer.IsInSniperLevel) {
						SoundManager.instance.PlaySound("com_fail", 0.5f);
					}

					SoundManager.instance.PlaySound("objective_failed", 2.0f);
				}

				// FailureReason is recorded only when a SceneCommon exists, and only for
				// objectives that end the game.
				SceneCommon sceneCommon = FindObjectOfType<SceneCommon>();

				// Stop editing game state if we've already won
				if (sceneCommon != null) {
					SniperGamePlayer.FailureReason = targetObjective.FailureReason;

					// -- Handle actions for sniper gameplay 
					if (sceneCommon.CurrentSceneType == SceneCommon.SceneType.SCENE_SNIPER && SniperGameMode.GameState != SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS) {
						SniperGameMode.SwitchGameState(SniperGameMode.SniperGameState.SNIPERGAME_FAILED);

						// Show X
						if (instance.failBadge != null) {
							instance.failBadge.SetActive(true);
						}

						// Resets the sniper rifle state once the sniper game is marked failed.
						ActiveSniperRifle.Instance.CurrentRifleState = Rifle.RifleState.RIFLESTATE_NONE;
					}
					// -- Handle actions for gunship gameplay
					else if (sceneCommon.CurrentSceneType == SceneCommon.SceneType.SCENE_GUNSHIP && GunshipGameMode.GameState != GunshipGameMode.GunshipGameState.GUNSHIPGAME_SUCCESS) {
						GunshipGameMode.SwitchGameState(GunshipGameMode.GunshipGameState.GUNSHIPGAME_FAILED);

						// Show X
						if (instance.failBadge != null) {
							instance.failBadge.SetActive(true);
						}
					}
				}
			}

			// Text for on-failure render types is created before OnObjectiveFailed, which runs
			// last, after every game-state change above.
			if (targetObjective.TextRendering == BaseObjective.RenderType.RENDER_ON_FAILURE || targetObjective.TextRendering == BaseObjective.RenderType.RENDER_ON_COMPLETION_FAILURE) {
				instance.InstantiateText(targetObjective, true);
			}

			targetObjective.OnObjectiveFailed();
		}

		/// <summary>
		/// Moves at most one popup from idle to moving and at most one finished popup to text per
		/// frame. Only the head of the idle list is allowed to enter idle, so popups time out one
		/// after another.
		/// </summary>
		private void UpdatePopups() {
			// Step the objectives to Idle
			if (idlePopupList.Count > 0) {
				idlePopupList[0].CanEnterIdle = true;
			}

			// Start the movement of idle popup
			ObjectivePopup finishedPopup = null;
			for (int i = 0; i < idlePopupList.Count; i++) {
				ObjectivePopup popup = idlePopupList[i];

				if (popup.IdleTimeLeft <= 0.0f) {
					finishedPopup = popup;
					break;
				}
			}

			// Once one popup leaves, every remaining idle popup moves up by popupOffsetY to fill
			// the gap.
			if (finishedPopup != null) {
				finishedPopup.CanStartMovement = true;
				movingPopupList.Add(finishedPopup);
				idlePopupList.Remove(finishedPopup);

				// Let the idle popups slowly step up the list
				for (int i = 0; i < idlePopupList.Count; i++) {
					ObjectivePopup popup = idlePopupList[i];
					popup.StepUp(popupOffsetY);
				}
			}

			// Generate the text when the popup is done
			finishedPopup = null;
			for (int i = 0; i < movingPopupList.Count; i++) {
				ObjectivePopup popup = movingPopupList[i];
				if (popup.IsDone) {
					finishedPopup = popup;
					break;
				}
			}

			// Generate the objective text
			if (finishedPopup != null) {
				int targetObjectiveId = finishedPopup.ObjectiveId;

				// Free the item
				movingPopupList.Remove(finishedPopup);
				// Deactivating the popup returns it to the pool, since GetInstantiatedPopup reuses
				// inactive entries.
				finishedPopup.gameObject.SetActive(false);

				// Instantiate and add it to the list
				InstantiateText(GetObjectiveFromId(targetObjectiveId), false);
			}
		}

		/// <summary>
		/// Stacks active texts downward from the Panel's y in id order; inactive texts are skipped
		/// and take no slot.
		/// </summary>
		private void UpdateText() {
			// Update the objective text position
			Transform rect = transform.Find("Panel").transform;
			float posY = rect.position.y;
			for (int i = 0; i < objectiveTextList.Count; ++i) {
				GameObject targetObject = (GameObject)objectiveTextList.GetByIndex(i);
				if (!targetObject.activeSelf) { continue; }

				Vector3 pos = targetObject.transform.position;
				pos.y = posY;
				targetObject.transform.position = pos;

				posY -= objectiveTextOffsetY;
			}
		}

		private void UpdateObjectiveActivation() {
			// Delay objective activation so you don't get a swarm of text at once
			if (objectiveActivationCooldown > 0.0f && idlePopupList.Count == 0 && movingPopupList.Count == 0) {
				// The cooldown counts down only while no popup is on screen, and it uses unscaled
				// time, so it still advances when the game is paused with timeScale 0.
				objectiveActivationCooldown -= Time.unscaledDeltaTime;
			}
			// Activation also waits for FullscreenFader.IsFadedOut, so queued objectives stay
			// queued during a fade.
			if (objectiveActivationQueue.Count > 0 && FullscreenFader.IsFadedOut && objectiveActivationCooldown <= 0.0f) {
				int objectiveId = objectiveActivationQueue.Dequeue();

				ActivateObjective(objectiveId);

				// After the first activation the wait becomes 0.01 seconds of popup-free time, so
				// the next queued objective appears just after the previous popup has cleared.
				objectiveActivationCooldown = 0.01f;
			}

		}

		void Update() {

			// Cheat code!
			if (winAllObjectives) {
				// Inspector flags act as one-shot triggers: they are reset after use, and win
				// takes priority if both are set.
				CompleteAllObjectives(true);
				winAllObjectives = false;
			}
			else if (failAllObjectives) {
				CompleteAllObjectives(false);
				failAllObjectives = false;
			}

			// Activation runs first, so a popup created this frame is already in the idle list
			// when UpdatePopups runs.
			UpdateObjectiveActivation();
			UpdatePopups();
			UpdateText();
		}

		/// <summary>
		/// Logs and does nothing when there is no instance or no objective. Objectives already
		/// completed or failed are skipped by the early returns in CompleteObjective and
		/// FailObjective, including parents completed through recursion earlier in the loop.
		/// </summary>
		public static void CompleteAllObjectives(bool winObjectives)
		{
			// please don't nullcrash :)
			if (instance == null || instance.allObjectiveArray.Length == 0)
			{
				Debug.Log("Cheat menu: Unable to update mission status");
				return;
			}

			// if we want to win all objs, loop through each one
			for (int i = 0; i < instance.allObjectiveArray.Length; i++)
			{
				// win
				if (winObjectives)
				{
					CompleteObjective(instance.allObjectiveArray[i].ObjectiveId);
				}

				// fail
				else
				{
					FailObjective(instance.allObjectiveArray[i].ObjectiveId);
				}

			}
		}

		// This is relevant for babyproofing systems that use sharedobjectives to conditionally complete other objectives

		public static bool ManualObjectiveActivation(int objectiveId)
		{
			// These three methods return false for an unknown id; otherwise they pass back the
			// objective's own result.
			BaseObjective obj = GetObjectiveFromId(objectiveId);
			if (obj == null)
			{
				return false;
			}
			return obj.ManualActivation();
		}

		public static bool ManualObjectiveCompletion(int objectiveId)
		{
			BaseObjective obj = GetObjectiveFromId(objectiveId);
			if (obj == null)
			{
				return false;
			}
			return obj.ManualCompletion();
		}

		public static bool ManualObjectiveFailure(int objectiveId)
		{
			BaseObjective obj = GetObjectiveFromId(objectiveId);
			if (obj == null)
			{
				return false;
			}
			return obj.ManualFailure();
		}

		/// <summary>
		/// Returns the first inactive pooled popup after activating it and making it visible in the
		/// hierarchy again; it returns null when every pooled popup is active.
		/// </summary>
		GameObject GetInstantiatedPopup()
		{
			for (int i = 0; i < preInstantiatedPopups.Length; ++i)
			{
				if (!preInstantiatedPopups[i].activeSelf)
				{
					preInstantiatedPopups[i].SetActive(true);
					preInstantiatedPopups[i].hideFlags = HideFlags.None;
					return preInstantiatedPopups[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Same pooling rule as the popup getter, applied to the text pool.
		/// </summary>
		GameObject GetInstantiatedText()
		{
			for (int i = 0; i < preInstantiatedText.Length; ++i)
			{
				if (!preInstantiatedText[i].activeSelf)
				{
					preInstantiatedText[i].SetActive(true);
					preInstantiatedText[i].hideFlags = HideFlags.None;
					return preInstantiatedText[i];
				}
			}

			return null;
		}
	}
}
