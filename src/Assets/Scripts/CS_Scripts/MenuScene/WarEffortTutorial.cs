/*
 * Scripts a one-time narrated tutorial for the first War Effort sniper mission, driven from
 * LateUpdate once the screen fader has finished. subtitleIndex walks the subtitles array in
 * ranges: 0–4 is the intro, 5–7 the bail-out hint started by the first health change, 8–11 the
 * forced bail-out when health drops below 3, and 12–14 the supply-drop hint started when
 * SupplyDrop is assigned. The bail-out and supply-drop hints freeze play with PauseGame and a time
 * scale of 0, then resume once SubtitleManager has nothing queued. The seen flag in
 * GamePlayerStats is set on the first start, so later runs disable the component.
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.gamemode.sniper;
using tactical.hud;
using tactical.misc;

namespace tactical.menu {

	public class WarEffortTutorial : MonoBehaviour {

		[SerializeField]
		private GameObject narrator;
		[SerializeField]
		private GameObject[] subtitles;
		[SerializeField]
		private GameObject bailOutMenu;
		[SerializeField]
		private Button closeButton;

		private int subtitleIndex = 0;
		/// <summary>
		/// Health snapshot from Start. Any later difference from it starts the bail-out hint.
		/// </summary>
		private int playerHealth;
		private bool toldAboutBailOut;
		private bool toldAboutSupplyDrop;
		private bool startShowingBailout;
		private bool startShowingSupplyDrop;
		private bool forceBailOut;

		private SubtitleManager subtitleManager;

		private GameObject supplyDrop;
		private GameObject bailOutArrow;
		private GameObject bailOutButtonPanel;

		public GameObject SupplyDrop
		{
			get { return supplyDrop;}
			set { supplyDrop = value;}
		}

		// Use this for initialization
		void Start () {

			// The tutorial is marked as seen before it plays, so leaving the mission partway
			// through does not bring it back.
			if (tactical.gamemode.GamePlayerStats.SeenWarEffortTutorial == 0) {
				tactical.gamemode.GamePlayerStats.SeenWarEffortTutorial = 1;
			} else {

				//This will disable WarEffortTutorial if the Player has already seen it before. :)
				this.enabled = false;
				return;
			}

			
			bailOutMenu = GameObject.Find ("OfferMenu");
			bailOutButtonPanel = GameObject.Find ("BailoutPanel");
			if (bailOutButtonPanel)
			{
				FindBailOutArrow();
			}
			if (bailOutMenu != null)
			{
				GameObject closeButtonObject = GameHelpers.FindChildRecursive (bailOutMenu, "CloseButton", true);
				// Makes the offer menu's close button non-interactable, so the bail-out offer
				// cannot be dismissed while the tutorial runs.
				closeButton = closeButtonObject.GetComponent<Button>();
				closeButton.interactable = false;
			}
			playerHealth = (int)SniperGameMode.PlayerHealth;
			subtitleManager = FindObjectOfType<SubtitleManager>();
		}
		
		// Update is called once per frame
		void LateUpdate () {
			if ( !FullscreenFader.IsFadedOut ) {
				return;
				}

			// Re-shows the narrator every frame. The check at the end of the method can hide it
			// again in the same frame.
			if (subtitleIndex < 16)
					narrator.SetActive (true);

				// Activates one intro subtitle per frame for indices 0 to 4. The length check
				// skips any index the array does not have.
				if (subtitleIndex < 5) {
					if (subtitleIndex < subtitles.Length)
						subtitles [subtitleIndex].SetActive (true);
					subtitleIndex++;
				}

				// Starts the bail-out hint only when health differs from the snapshot, nothing is
				// queued, and no other hint has started or finished.
				if (!subtitleManager.HaveSubtitlesWaiting () && playerHealth != (int)SniperGameMode.PlayerHealth && !startShowingBailout && !toldAboutBailOut && !startShowingSupplyDrop && !forceBailOut) {
					startShowingBailout = true;
					subtitleIndex = 5;
					if (subtitleIndex < subtitles.Length)
						subtitles [subtitleIndex].SetActive (true);
				}

				if (startShowingBailout && !toldAboutBailOut) {
					// Advances one subtitle per frame from 5 up to 7. On the frame the index is
					// already 7, the game freezes and the bail-out arrow appears.
					if (subtitleIndex != 7) {
						subtitleIndex++;
						if (subtitleIndex < subtitles.Length)
							subtitles [subtitleIndex].SetActive (true);
					} else {
						toldAboutBailOut = true;

						PauseGame.paused = true;
						if (bailOutArrow)
							bailOutArrow.SetActive (true);
						TimeScaleManager.SetTimeScale (0f);
					}
				}

				// Resumes play once the subtitle queue drains. toldAboutBailOut stays set, so this
				// hint does not repeat.
				if (startShowingBailout && toldAboutBailOut && !subtitleManager.HaveSubtitlesWaiting ()) {
					startShowingBailout = false;
					PauseGame.paused = false;
					TimeScaleManager.SetTimeScale (1f);
					if (bailOutArrow)
						bailOutArrow.SetActive (false);
				}

				// The supply-drop hint waits for SupplyDrop to be assigned from outside and for
				// the bail-out hints to be inactive, then pans the camera toward the drop.
				if (!subtitleManager.HaveSubtitlesWaiting () && supplyDrop != null && !startShowingSupplyDrop && !toldAboutSupplyDrop && !startShowingBailout && !forceBailOut) {
					startShowingSupplyDrop = true;
					subtitleIndex = 12;
					if (subtitleIndex < subtitles.Length)
						subtitles [subtitleIndex].SetActive (true);
					GameHelpers.StopHoldBreath (false);
					PanToTargetHelper.Instance.SetIsActive (true);
					PanToTargetHelper.Instance.SetTarget (supplyDrop.transform);
				}

				if (startShowingSupplyDrop && !toldAboutSupplyDrop) {
					if (subtitleIndex != 14) {
						subtitleIndex++;
						if (subtitleIndex < subtitles.Length)
							subtitles [subtitleIndex].SetActive (true);
					} else if (PanToTargetHelper.Instance.IsAtTarget ()) {
						toldAboutSupplyDrop = true;

						PauseGame.paused = true;

						TimeScaleManager.SetTimeScale (0f);
					}
				}

				if (startShowingSupplyDrop && toldAboutSupplyDrop && !subtitleManager.HaveSubtitlesWaiting ()) {
					startShowingSupplyDrop = false;
					PauseGame.paused = false;
					TimeScaleManager.SetTimeScale (1f);
					PanToTargetHelper.Instance.SetIsActive (false);
				}

				// A health value below 3, such as 2, forces the bail-out stage once. Unlike the
				// other stages, it does not wait for the subtitle queue or for other hints.
				if (!forceBailOut && (int)SniperGameMode.PlayerHealth < 3) {
					subtitleIndex = 8;
					if (subtitleIndex < subtitles.Length)
						subtitles [subtitleIndex].SetActive (true);
					forceBailOut = true;
					PauseGame.paused = true;
					TimeScaleManager.SetTimeScale (0f);
					bailOutArrow.SetActive (true);
				}

				// Looks up the offer menu until it exists. Subtitles 9 to 11 then advance one per
				// frame, but only while that menu is visible.
				if (forceBailOut) {
					if (bailOutMenu == null) {
						bailOutMenu = GameObject.Find ("OfferMenu");
					} else if (bailOutMenu.activeInHierarchy) {
						if (closeButton == null) {
							closeButton = GameObject.Find ("CloseButton").GetComponent<Button> ();
							closeButton.interactable = false;
						}
						if (subtitleIndex != 11) {
							subtitleIndex++;
							if (subtitleIndex < subtitles.Length)
								subtitles [subtitleIndex].SetActive (true);
						}
					}
				}


				// Hides the narrator on the summary screen, or when the queue is empty at index 5,
				// 7, 11 or 14.
				if (SniperGameMode.IsInSummary || (!subtitleManager.HaveSubtitlesWaiting () && (subtitleIndex == 5 || subtitleIndex == 7 || subtitleIndex == 11 || subtitleIndex == 14)))
					narrator.SetActive (false);
			}

		private void FindBailOutArrow()
		{
			
			// Includes inactive children so a hidden arrow is still found. If several children
			// match, the last one found is kept.
			RectTransform[] t = bailOutButtonPanel.GetComponentsInChildren<RectTransform> (true);

			for (int i = 0; i < t.Length; ++i) {

				if (t [i].name == "BailOutArrow") {
					bailOutArrow = t [i].gameObject;
				}
			}
		}
	}
}
