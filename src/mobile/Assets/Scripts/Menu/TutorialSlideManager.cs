/*
 * Drives a scripted sniper tutorial as a state machine keyed by tutorialIndex and stepped once per
 * LateUpdate after the fader has finished. Each stage watches the rifle state, camera state, field
 * of view, timers or the Observer's notified flag. When a stage's condition holds, it calls
 * GoToNextTutorialScreen, which increments the index, re-arms the firstFrame setup and removes the
 * current subtitle. Stages also switch HUD buttons, the narrator and the hint hands and their
 * animators on or off, walk subtitleIndex through the subtitles list, and open or close
 * interactiveTutorialScreens through MenuManager. Objectives 11 and 12 are activated and objective
 * 10 is completed through the ObjectiveSystem.
 */
using tactical.camera;
using tactical.gamemode.sniper;
using tactical.hud;
using tactical.hud.sniper;
using tactical.objectivesystem;
using tactical.objectivesystem.activation;
using tactical.objects.weapons;
using tactical.misc;
using tactical.sound;
using tactical.softboost;
using UnityEngine;
using System.Collections.Generic;

public class TutorialSlideManager : MonoBehaviour
{
	[SerializeField]
	private bool autoStart = true;
	
	[SerializeField]
	private List<Menu> interactiveTutorialScreens;
	
	[SerializeField]
	private GameObject holdBreathGameObject;
	
	[SerializeField]
	private GameObject objectives;
	
	[SerializeField]
	private GameObject narrator;
	
	[SerializeField]
	private List<GameObject> subtitles;
	/// <summary>
	/// Position in subtitles. Stages advance it step by step, and stages 5 and 6 force it to 10 and
	/// 12. Each subtitle entry is therefore tied to a stage by its place in the list.
	/// </summary>
	private int subtitleIndex = 0;
	
	[SerializeField]
	private GameObject rightHand;
	[SerializeField]
	private GameObject leftHand;
	[SerializeField]
	private Animator rightAnimator;
	[SerializeField]
	private Animator leftAnimator;
	
	[SerializeField]
	private SoftBoostButtonControl softBoosts;
	
	[SerializeField]
	private GameObject reloadButton;

	private MenuManager menuManager;
	private Observer observer;
	private SubtitleManager subtitleManager;
	
	private bool goToNextScreen = true;
	private bool shownRifleTut = true, shownScopeTut = true, firstFrame = true;
	private int tutorialIndex = 0;
	private bool startedReloading = false;
	
	/// <summary>
	/// holdBreathTimer counts time spent in stage 7 from its first frame, in scope or not.
	/// tutorialTimer is shared by the stages and reset on most transitions.
	/// </summary>
	private float holdBreathTimer = 0.0f;
	private float tutorialTimer = 0f;
	
	/// <summary>
	/// Hides the narrator, soft boosts, objectives, the aim, fire and hold-breath buttons and the
	/// reload button, so that each stage can reveal them one at a time.
	/// </summary>
	private void Start()
	{
		narrator.SetActive(false);
		menuManager = FindObjectOfType<MenuManager>();
		subtitleManager = FindObjectOfType<SubtitleManager>();
		
		softBoosts.gameObject.SetActive(false);
		observer = GetComponent<Observer>();
		cameraMovement = Camera.main.transform.rotation.eulerAngles;
		
		if (objectives)
		{
			objectives.SetActive(false);
		}
		
		SniperHud.Instance.StartAimButtonObject.SetActive(false);
		SniperHud.Instance.FireButtonObject.SetActive(false);
		SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
		reloadButton.SetActive(false);
	}
	
	/// <summary>
	/// Camera euler angles and field of view from the previous frame. Stage 1 sums rotation change
	/// and stage 3 sums zoom change from these baselines.
	/// </summary>
	private Vector3 cameraMovement;
	private float cameraDeltaMovement = 0.0f;
	private float zoomValue;
	private float deltaZoom = 0.0f;
	/// <summary>
	/// LateUpdate runs after every Update in the frame, so while at stage 0 the aim button is
	/// hidden even if an earlier Update enabled it. Stage logic runs only when MenuManager was
	/// found and the fader reports faded out.
	/// </summary>
	private void LateUpdate()
	{
		if(tutorialIndex == 0)
			SniperHud.Instance.StartAimButtonObject.SetActive(false);
		
		if (menuManager && FullscreenFader.IsFadedOut)
		{
			if (goToNextScreen)
			{
				goToNextScreen = false;
			}
			
			CheckForTutorialInput(tutorialIndex);
		}
	}
	
	
	/// <summary>
	/// Re-arming firstFrame lets the next stage run its one-time setup, and clearing playedSound
	/// lets that stage play its voice line once.
	/// </summary>
	private void GoToNextTutorialScreen()
	{
		tutorialIndex++;
		goToNextScreen = true;
		firstFrame = true;
		playedSound = false;
		
		subtitleManager.RemoveCurrentSubtitle ();
	}
	
	/// <summary>
	/// firedRifle is set in stage 4 when a bullet camera or reload is seen, which stops the
	/// take-him-out prompt from starting again.
	/// </summary>
	private bool firedRifle = false;
	private bool startedHoldBreath = false;
	private bool playedSound = false;
	/// <summary>
	/// Does nothing while either game mode shows its summary. A subtitle entry is activated only
	/// when subtitleIndex is inside the list, so an index past the end shows nothing.
	/// </summary>
	private void CheckForTutorialInput(int index)
	{
		if (SniperGameMode.IsInSummary || GunshipGameMode.IsInSummary)
		{
			return;
		}
		
		switch (index)
		{
		// Intro stage. After 0.5 s the narrator and left hand appear with subtitle 0 and the index
		// moves to 1. After 1 s subtitle 2 shows. At 8.5 s the stage advances and shows subtitle
		// 3. The 0.7 s check re-activates the current entry every frame.
		case 0:
			if (firstFrame)
			{
				SniperHud.Instance.StartAimButtonObject.SetActive(false);
				SniperHud.Instance.FireButtonObject.SetActive(false);
				SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
				
				firstFrame = false;
				// The objective with id 11 must exist and carry a ManualObjectiveActivation; the
				// same holds for ids 12 and 10 later.
				BaseObjective baseObjective = ObjectiveSystem.GetObjectiveFromId(11);
				baseObjective.GetComponent<ManualObjectiveActivation>().IsActivated = true;
			}
			
			tutorialTimer += Time.deltaTime;
			
			if (tutorialTimer > 0.5f && !narrator.activeInHierarchy)
			{
				narrator.SetActive(true);
				if (subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
				subtitleIndex ++;
				leftHand.SetActive(true);
			}
			if (tutorialTimer > 0.7f)
			{
				if (subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
			}
			
			if (tutorialTimer > 1.0f && subtitleIndex == 1)
			{
				subtitleIndex++;
				if (subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
			}
			
			if (tutorialTimer > 8.5f)
			{
				GoToNextTutorialScreen();
				leftAnimator.SetInteger("tutorialStage", 1);
				subtitleIndex ++;
				if (subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
				tutorialTimer = 0f;
			}
			break;
		// Look-around stage. It re-samples the camera so the rotation sum starts from zero. Each
		// frame the magnitude of the euler-angle difference is added to the sum. Once the sum
		// passes 100 the timer runs, and after 2.5 s the stage advances to aiming.
		case 1:
			if (firstFrame)
			{
				cameraMovement = Camera.main.transform.rotation.eulerAngles;
				zoomValue = Camera.main.fieldOfView;
				SniperHud.Instance.StartAimButtonObject.SetActive(false);
				SniperHud.Instance.FireButtonObject.SetActive(false);
				SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
				
				firstFrame = false;
			}
			if (Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState)
			{
				if (tutorialIndex < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex]);
				}
			}
			cameraDeltaMovement += (cameraMovement - Camera.main.transform.rotation.eulerAngles).magnitude;
			cameraMovement = Camera.main.transform.rotation.eulerAngles;
			if (cameraDeltaMovement > 100f)
			{
				tutorialTimer += Time.deltaTime;
				if (tutorialTimer > 2.5f)
				{
					GoToNextTutorialScreen();
					leftHand.SetActive(false);
					rightHand.SetActive(true);
					rightAnimator.SetInteger("tutorialStage", 1);
					subtitleIndex++;
					if (subtitleIndex < subtitles.Count)
					{
						subtitles[subtitleIndex].SetActive(true);
					}
					// tutorialIndex has already been incremented, so tutorialIndex - 1 is 1 here.
					// Screens are offset by one from stages: stage N uses
					// interactiveTutorialScreens[N - 1].
					if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
					{
						menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex - 1]);
					}
					tutorialTimer = 0f;
				}
				else if (subtitleIndex == 3)
				{
					leftAnimator.SetInteger("tutorialStage", 0);
					subtitleManager.RemoveCurrentSubtitle();
					subtitleIndex++;
					if (subtitleIndex < subtitles.Count)
					{
						subtitles[subtitleIndex].SetActive(true);
					}
				}
			}
			break;
		// Aim stage, where only the aim button is enabled. When the rifle returns to its normal
		// state, firstFrame is re-armed so the buttons are reset again. Entering the scope or a
		// bullet camera closes screen 1 and advances.
		case 2:
			if (firstFrame)
			{
				SniperHud.Instance.StartAimButtonObject.SetActive(true);
				SniperHud.Instance.FireButtonObject.SetActive(false);
				SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
				
				firstFrame = false;
			}
			if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
			{
				firstFrame = true;
			}
			if ((Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState) || (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE))
			{
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
				GoToNextTutorialScreen();
			}
			break;
		// Zoom stage. Setup waits until the rifle is in scope, then records the field of view as
		// the baseline and shows the next subtitle and screen 2. Leaving the scope re-arms the
		// setup, so each re-entry advances subtitleIndex again.
		case 3:
			if (firstFrame)
			{
				if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					zoomValue = Camera.main.fieldOfView;
					rightAnimator.SetInteger("tutorialStage", 3);
					subtitleIndex++;
					if (subtitleIndex < subtitles.Count)
					{
						subtitles[subtitleIndex].SetActive(true);
					}
					if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
					{
						menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex - 1]);
					}
					SniperHud.Instance.FireButtonObject.SetActive(false);
					SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
					
					firstFrame = false;
				}
			}
			if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
			{
				firstFrame = true;
			}
			if ((Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState) || (ActiveSniperRifle.Instance.CurrentRifleState != Rifle.RifleState.RIFLESTATE_IN_SCOPE))
			{
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
			}
			else
			{
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
				// Field-of-view changes are summed as absolute values, so zooming in and zooming
				// out both count. For example, two frames that each change it by 2 give 4, which
				// is above 3.999 and advances the stage.
				deltaZoom += Mathf.Abs(zoomValue - Camera.main.fieldOfView);
				zoomValue = Camera.main.fieldOfView;
				if (deltaZoom > 3.999f)
				{
					if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
					{
						menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
					}
					rightAnimator.SetInteger("tutorialStage", 0);
					GoToNextTutorialScreen();
					subtitleIndex++;
					if (subtitleIndex < subtitles.Count)
					{
						subtitles[subtitleIndex].SetActive(true);
					}
				}
			}
			break;
		// Firing stage. After 2.6 s the fire button follows the scope state. Unless the rifle has
		// already been fired, screen 3, the hand animation and the take-him-out line are started
		// once.
		case 4:
			tutorialTimer += Time.deltaTime;
			if (tutorialTimer > 2.6f)
			{
				if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					SniperHud.Instance.FireButtonObject.SetActive(true);
				}
				if (ActiveSniperRifle.Instance.IsInScope == false)
				{
					SniperHud.Instance.FireButtonObject.SetActive(false);
				}
				if (!firedRifle && playedSound == false)
				{
					playedSound = true;
					if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
					{
						menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex - 1]);
					}
					rightAnimator.SetInteger("tutorialStage", 2);
					SoundManager.instance.PlaySound("com_takehimout", 0.5f, 128);
				}
			}
			if (firstFrame)
			{
				if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
					
					subtitleIndex++;
					if (subtitleIndex < subtitles.Count)
					{
						subtitles[subtitleIndex].SetActive(true);
					}
					
					firstFrame = false;
				}
			}
			if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
			{
				SniperHud.Instance.FireButtonObject.SetActive(false);
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
				firstFrame = true;
			}
			// A shot is recognised by either the bullet camera or the reload state. The narrator,
			// subtitles and hand are hidden while the shot plays out.
			if ((Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState) || (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_RELOAD))
			{
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
				narrator.SetActive(false);
				subtitleManager.HideSubtitle();
				rightHand.SetActive(false);
				firedRifle = true;
			}
			// The first way to advance is an Observer notification while the rifle is back in
			// scope outside the bullet camera. It resets the timer and brings the narrator and
			// subtitles back.
			if ((observer.notified) && (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE && Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState == false))
			{
				GoToNextTutorialScreen();
				tutorialTimer = 0f;
				narrator.SetActive(true);
				subtitleManager.ShowSubtitle();
				subtitleIndex++;
				if (subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
				rightHand.SetActive(false);
				leftHand.SetActive(true);
				leftAnimator.SetInteger("tutorialStage", 0);
			}
			else if (ActiveSniperRifle.Instance.CurrentClipSize == 0 && Camera.main.GetComponent<CameraController>().ActiveState is CameraSniperFollowBulletState == false)
			{
				GoToNextTutorialScreen();
				narrator.SetActive(true);
				subtitleIndex++;
				rightHand.SetActive(false);
				leftHand.SetActive(true);
				leftAnimator.SetInteger("tutorialStage", 0);
			}
			break;
		// Reload stage. subtitleIndex is forced to 10 however far earlier stages moved it. Once
		// the timer reaches 2.5 s, the reload button and the left-hand animation appear.
		case 5:
			if (firstFrame && subtitleIndex != 10)
			{
				subtitleIndex = 10;
				if (subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
				subtitleManager.ShowSubtitle();
			}
			tutorialTimer += Time.deltaTime;
			if (tutorialTimer >= 2.5f)
			{
				reloadButton.SetActive(true);
				leftAnimator.SetInteger("tutorialStage", 4);
			}
			if (firstFrame)
			{
				if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
				{
					SniperHud.Instance.HoldBreathButtonObject.SetActive(false);
				}
			}
			if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_NORMAL)
			{
				firstFrame = true;
			}
			if (ActiveSniperRifle.Instance.CurrentRifleState != Rifle.RifleState.RIFLESTATE_IN_SCOPE)
			{
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
			}
			else if (startedReloading == false && ActiveSniperRifle.Instance.InBulletCamera == false && tutorialTimer >= 2.5f)
			{
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
			}
			// Seeing the clip-change state marks that reloading has started. After that, the stage
			// advances only once the Observer is notified outside the bullet camera, and then
			// shows screen 5 and the right hand.
			if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_CLIP_CHANGE)
			{
				startedReloading = true;
				rightHand.SetActive(false);
				leftHand.SetActive(false);
				subtitleManager.RemoveCurrentSubtitle();
			}
			else if (startedReloading == true && observer.notified && ActiveSniperRifle.Instance.InBulletCamera == false)
			{
				GoToNextTutorialScreen();
				tutorialTimer = 0f;
				subtitleIndex++;
				if(subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
				leftHand.SetActive(false);
				rightHand.SetActive(true);
				rightAnimator.SetInteger("tutorialStage", 1);
			}
			break;
		// Sets subtitle 12. Entering the scope advances at once and enables the hold-breath
		// button.
		case 6:
			if (firstFrame)
			{
				firstFrame = false;
				subtitleIndex = 12;
				if (subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
			}
			
			if (ActiveSniperRifle.Instance.CurrentRifleState == Rifle.RifleState.RIFLESTATE_IN_SCOPE)
			{
				GoToNextTutorialScreen();
				leftHand.SetActive(false);
				rightHand.SetActive(false);
				SniperHud.Instance.HoldBreathButtonObject.SetActive(true);
			}
			break;
		// Hold-breath stage. Setup closes screen 5 through tutorialIndex - 2, moves the subtitle
		// from 12 to 13, shows the hold-breath object and the objectives, and activates objective
		// 12.
		case 7:
			if (firstFrame)
			{
				rightHand.SetActive(false);
				if (tutorialIndex - 2 < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 2]);
				}
				subtitleIndex++;
				if (subtitleIndex < subtitles.Count)
				{
					subtitles[subtitleIndex].SetActive(true);
				}
				holdBreathGameObject.SetActive(true);
				
				if (objectives)
				{
					objectives.SetActive(true);
				}
				
				BaseObjective baseObjective = ObjectiveSystem.GetObjectiveFromId(12);
				baseObjective.GetComponent<ManualObjectiveActivation>().IsActivated = true;
				
				firstFrame = false;
			}
			
			holdBreathTimer += Time.deltaTime;
			
			if (ActiveSniperRifle.Instance.CurrentRifleState != Rifle.RifleState.RIFLESTATE_IN_SCOPE)
			{
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
				rightHand.SetActive(false);
			}
			else
			{
				// After 4 s in scope, a time scale below 1 counts as breath being held and hides
				// the hints. Otherwise the right hand and screen 6 show until hold breath has
				// started. Between 1 s and 4 s the subtitle index steps from 13 to 14 and stops
				// there.
				if (holdBreathTimer >= 4.0f)
				{
					if (Time.timeScale < 1.0f)
					{
						if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
						{
							menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
						}
						startedHoldBreath = true;
						rightHand.SetActive(false);
						leftHand.SetActive(false);
					}
					else if (startedHoldBreath == false)
					{
						if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
						{
							menuManager.ShowIngameTutorialMenu(interactiveTutorialScreens[tutorialIndex - 1]);
						}
						rightHand.SetActive(true);
						rightAnimator.SetInteger("tutorialStage", 2);
					}
				}
				else if (holdBreathTimer >= 1.0f)
				{
					if(subtitleIndex != 14)
					{
						subtitleIndex++;
						if (subtitleIndex < subtitles.Count)
						{
							subtitles[subtitleIndex].SetActive(true);
						}
					}
				}
				// An x position between -30 and -29 clears startedHoldBreath, so the hold-breath
				// hint can show again.
				if (holdBreathGameObject.transform.position.x > -30f && holdBreathGameObject.transform.position.x < -29f)
				{
					startedHoldBreath = false;
				}
			}
			// The take-out-vehicle line plays once, on the first frame holdBreathTimer reaches 4
			// s, whether or not the rifle is in scope.
			if (!playedSound && holdBreathTimer >= 4.0f)
			{
				playedSound = true;
				SoundManager.instance.PlaySound("com_takeoutvehicle", 0.5f, 128);
			}
			// Once the hold-breath object is inactive, the hints close and the subtitle index
			// steps up to 16. tutorialTimer counts only from this point. After 5 s the narrator
			// hides and objective 10 is marked complete, and this repeats every frame because no
			// stage follows.
			if (!holdBreathGameObject.activeSelf)
			{
				if (tutorialIndex - 1 < interactiveTutorialScreens.Count)
				{
					menuManager.CloseMenu(interactiveTutorialScreens[tutorialIndex - 1]);
				}
				rightHand.SetActive(false);
				leftHand.SetActive(false);
				if(subtitleIndex != 16)
				{
					subtitleIndex++;
					if (subtitleIndex < subtitles.Count)
					{
						subtitles[subtitleIndex].SetActive(true);
					}
				}
				
				tutorialTimer += Time.deltaTime;
				
				if (tutorialTimer > 5.0f)
				{
					subtitleManager.HideSubtitle();
					narrator.SetActive(false);
					BaseObjective baseObjective = ObjectiveSystem.GetObjectiveFromId(10);
					baseObjective.GetComponent<tactical.objectivesystem.completion.ManualObjectiveCompletion>().IsCompleted = true;
				}
			}
			break;
		default:
			break;
		}
	}
	
	public void StartTutorial()
	{
		
	}
}
