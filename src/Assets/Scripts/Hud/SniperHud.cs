/*
 * Runs the sniper HUD as a scene singleton. Awake publishes the instance and caches the HUD
 * camera, reload slider, bullet panel animator and up to fifteen bullet images. Start then moves
 * the active rifle's scope and rifle meshes under this HUD and applies the normal layout. Most
 * control goes through static methods that act on that instance, so they work only after Awake has
 * run. A static flag carries the empty-clip event from callers to Update, which also refreshes the
 * zoom label on a timer and manages the reload nag arrow, while the tutorial toggle saves and
 * restores the HUD state around a forced scope view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using tactical.gamemode.sniper;
using tactical.scene;
using tactical.objects.weapons;
namespace tactical.hud.sniper
{
	public class SniperHud: MonoBehaviour  {
		[SerializeField]
		private Text zoomText;
		private Image[] bulletImageArray;
		private float timeLeftToZoomCheck;
		public GameObject reloadIndicatorObject;

		[SerializeField]
		private float timeBetweenZoomChecks = 0.1f;
		/// <summary>
		/// Static so that IndicateEmptyClip can set it without an instance; Update consumes it and
		/// clears it once.
		/// </summary>
		static bool clipEmpty=false;
		static int numTimesWeaponClicked=0;
		Animator bulletPanelAnimator;
		
		private Color disabledButtonColor = new Color(1.0f, 1.0f, 1.0f, 0.3f);

		public enum SniperHudState
		{
			SNIPERHUD_NOT_SET=0,
			SNIPERHUD_NORMAL,
			SNIPERHUD_SCOPE
		}
		
		public enum BulletState
		{
			BULLET_ENABLED=0,
			BULLET_DISABLED,
			BULLET_HIDDEN
		}
	
		[SerializeField]
		private GameObject startAimButtonObject;
	
		[SerializeField]
		private GameObject stopAimButtonObject;
		
		[SerializeField]
		private GameObject deployDroneButtonObject;
		
		[SerializeField]
		private GameObject fireButtonObject;
		
		[SerializeField]
		private GameObject holdBreathButtonObject;

		[SerializeField]
		private GameObject nightVisionButtonObject;

		[SerializeField]
		private GameObject softBoostContainerObject;

		[SerializeField]
		private GameObject topPanelObject;

		[SerializeField]
		private GameObject bulletPanelObject;

		[SerializeField]
		private GameObject zoomSliderObject;

		private Image holdBreathButtonImage;
		
		private SniperHudState currentState=SniperHudState.SNIPERHUD_NORMAL;
		
		public Slider reloadSlider{ get; set; }

		[SerializeField]
		private GameObject reloadNagArrow;

		[SerializeField]
		private GameObject nightVisionNagArrow;

		
		/// <summary>
		/// Set in Awake. The static methods dereference it, so calling them before any SniperHud
		/// has woken throws a NullReferenceException.
		/// </summary>
		private static SniperHud instance=null;
		
		/// <summary>
		/// Defaults to SNIPERHUD_NOT_SET, so ending a tutorial that was never started restores the
		/// scope layout.
		/// </summary>
		SniperHudState hudStateAtTutorialStart;

		
		public static SniperHud Instance
		{
			get { return instance; }
		}
		
		public GameObject StartAimButtonObject
		{
			get {
				return startAimButtonObject;
			}
		}
		
		public GameObject StopAimButtonObject
		{
			get {
				return stopAimButtonObject;
			}
		}
		
		public GameObject FireButtonObject
		{
			get {
				return fireButtonObject;
			}
		}

		public GameObject HoldBreathButtonObject
		{
			get {
				return holdBreathButtonObject;
			}
		}

		public GameObject DeployDroneButtonObject
		{
			get {
				return deployDroneButtonObject;
			}
		}
		
		private Image scopeVignetteImage;
		public Image ScopeVignetteImage
		{
			get{ return scopeVignetteImage; }
		}

		[SerializeField]
		private AnimationCurve holdBreathVignetteCurve;
		
		
		public AnimationCurve HoldBreathVignetteCurve
		{
			get{ return holdBreathVignetteCurve; }
		}
		[SerializeField]
		private AnimationCurve holdBreathButtonAlphaCurve;
		
		/// <summary>
		/// Static, so the night-vision nag arrow is shown at most once across all SniperHud
		/// instances for as long as this flag stays set.
		/// </summary>
		static bool shownNagArrow=false;
		
		void Awake(){
			instance=this;
			// The camera-space canvas is pointed at the object named HudCamera only when both
			// exist; otherwise the canvas keeps its current camera.
			Transform hudCameraSpace=this.transform.Find("SniperHUDCameraSpace");
			if (hudCameraSpace!=null)
			{
				Canvas c=hudCameraSpace.GetComponent<Canvas>();
				if (c!=null)
				{
					GameObject cameraObj=GameObject.Find("HudCamera");
					if (cameraObj)
						c.worldCamera=cameraObj.GetComponent<Camera>();					
				}
			}
			
			reloadSlider=reloadIndicatorObject.GetComponentInChildren<Slider>();
			
			bulletPanelAnimator=bulletPanelObject.GetComponent<Animator>();		

			// Children named Bullet 1 to Bullet 15 fill slots 0 to 14. A missing child leaves a
			// null slot, which the bullet methods skip.
			bulletImageArray=new Image[15];
			for (int i=1;i<=15;i++)
			{
				GameObject bulletObj=GameHelpers.FindChildRecursive(this.gameObject,"Bullet "+i,false);
				if (bulletObj)
					bulletImageArray[i-1]=bulletObj.GetComponent<Image>();
			}
		}
		// Use this for initialization
		void Start () {
			// Starting at zero makes the first Update refresh the zoom label straight away.
			timeLeftToZoomCheck=0.0f;

			// Start expects SniperHUDCameraSpace with WeaponMesh and ScopeMesh children, plus an
			// ActiveSniperRifle instance; Find returns null when a child is missing, and the
			// chained calls then throw.
			Transform weaponMesh=this.transform.Find("SniperHUDCameraSpace").Find("WeaponMesh");
			Transform scopeMesh=this.transform.Find("SniperHUDCameraSpace").Find("ScopeMesh");
			Transform scopeMeshObj=ActiveSniperRifle.Instance.ScopeMeshObject.transform;
			// The scope mesh is reparented, and its local rotation, scale and anchored position
			// are reset so it sits at the ScopeMesh origin.
			scopeMeshObj.SetParent(scopeMesh);
			scopeMeshObj.localRotation=Quaternion.identity;
			scopeMeshObj.localScale=Vector3.one;
			scopeMeshObj.GetComponent<RectTransform>().anchoredPosition3D=Vector3.zero;

			GameObject outerVingette=GameHelpers.FindChildRecursive(scopeMeshObj.gameObject,"OuterVingette",false);
			if (outerVingette!=null)
			{
				scopeVignetteImage=outerVingette.GetComponent<Image>();
			}

			// The vignette starts at the value of the curve's first key on x and y, so the curve
			// needs at least one key. For example, a first key of 1.2 gives a scale of (1.2, 1.2,
			// 1).
			float start=holdBreathVignetteCurve.keys[0].value;
			if (scopeVignetteImage!=null)
				scopeVignetteImage.transform.localScale=new Vector3(start,start,1);


			Transform sniperRifleMesh=ActiveSniperRifle.Instance.RifleMeshObject.transform;
			// SetParent keeps the world pose by default, which changes the local values. Saving
			// them first and restoring them afterwards keeps the rifle at its old local offset
			// under WeaponMesh.
			Vector3 oldLocalPosition=sniperRifleMesh.localPosition;
			Quaternion oldLocalRotation=sniperRifleMesh.localRotation;
			sniperRifleMesh.SetParent(weaponMesh); // Move rifle mesh stuff inside the sniper hud  container

			for (int i=0;i<sniperRifleMesh.childCount;i++)
			{
				Transform child=sniperRifleMesh.GetChild(i).transform;
				// Every direct child except ArmsContainer is snapped to the parent origin with no
				// rotation and unit scale.
				if (child.name!="ArmsContainer")
				{
					child.localPosition=Vector3.zero;
					child.localRotation=Quaternion.Euler(0,0,0);
					child.localScale=Vector3.one;
				}
			}
			
			sniperRifleMesh.localScale=Vector3.one;
			sniperRifleMesh.localRotation=oldLocalRotation;
			sniperRifleMesh.localPosition=oldLocalPosition;
			
			// currentState starts as NORMAL, and SetHudState returns early when the state is
			// unchanged. Without this reset, the normal button layout would never be applied.
			currentState=SniperHudState.SNIPERHUD_NOT_SET;
			
			SetHudState(SniperHudState.SNIPERHUD_NORMAL);
			holdBreathButtonImage=holdBreathButtonObject.GetComponent<Image>();
		}
		
		public static void SetHudState(SniperHudState newState)
		{
			// Because of this early return, the layout is applied only on a real state change.
			if (newState==instance.currentState)
				return;

			instance.currentState=newState;			
			if (newState==SniperHudState.SNIPERHUD_NORMAL)
			{
				instance.startAimButtonObject.SetActive(true);
				instance.stopAimButtonObject.SetActive(false);
				instance.fireButtonObject.SetActive(false);
				instance.deployDroneButtonObject.SetActive(true);
				instance.holdBreathButtonObject.SetActive(false);
				instance.nightVisionButtonObject.SetActive(false);
				instance.topPanelObject.SetActive(false);
				instance.zoomSliderObject.SetActive(false);
				instance.nightVisionNagArrow.SetActive(false);
				// update GUI
				if (GameHelpers.IsMinigunLevel==false)
				{
					if (SniperGameMode.Instance)
					{
						SniperRifleActivator.Instance.ReInitGUI(ActiveSniperRifle.Instance.movementType,false);
					}
				}
			}
			else 
			{
				// Any state other than NORMAL, including NOT_SET, takes the scope layout.
				instance.startAimButtonObject.SetActive(false);
				instance.stopAimButtonObject.SetActive(true);
				instance.fireButtonObject.SetActive(true);
				instance.deployDroneButtonObject.SetActive(false);
				instance.holdBreathButtonObject.SetActive(true);
				// The night vision button is switched on only on night levels; this branch never
				// switches it off, which happens only in the NORMAL branch.
				if (SniperSceneParameters.Instance.AtNightLevel)
				{
					instance.nightVisionButtonObject.SetActive(true);
					if (shownNagArrow==false)
					{
						shownNagArrow=true;
						instance.nightVisionNagArrow.SetActive(true);
					}
				}
				instance.topPanelObject.SetActive(true);
				instance.zoomSliderObject.SetActive(true);
				// update GUI
				if (GameHelpers.IsMinigunLevel==false)
				{
					if (SniperGameMode.Instance)
					{
						SniperRifleActivator.Instance.ReInitGUI(ActiveSniperRifle.Instance.movementType,true);
					}
				}
			}
		}

		public void HideNightVisionNagArrow()
		{
			instance.nightVisionNagArrow.SetActive(false);
		}

		
		public static void HideAllBullets()
		{
			for (int i=0;i<instance.bulletImageArray.Length;i++)
			{
				Image img=instance.bulletImageArray[i];
				if (img)
				{
					Color col=img.color;
					col.a=0.0f;
					img.color=col;	
					// Every image becomes fully transparent, and an image whose index is greater
					// than CurrentClipSize is also deactivated. For example, with a clip size of
					// 5, slots 6 to 14 are deactivated while slot 5 stays active.
					if (i>ActiveSniperRifle.Instance.CurrentClipSize)
					{
						img.gameObject.SetActive(false);
					}
				}
			}	
		}

		public static void SetBulletState(int index,BulletState state)
		{
			// Indices at or past the array length are ignored.
			if (index>=instance.bulletImageArray.Length) {
				return;
			}
			
			Image img=instance.bulletImageArray[index];
			if (img)
			{
				Color col=img.color;
				// Enabled is opaque, disabled is quarter alpha and hidden is transparent; only the
				// alpha changes, and the tint stays.
				if (state==BulletState.BULLET_ENABLED)
				{
					col.a=1.0f;
				}
				else if (state==BulletState.BULLET_DISABLED)
				{
					col.a=0.25f;
				}
				else{
					col.a=0.0f;
				}
				img.color=col;	
				
			}	
		}
		// Update is called once per frame
		void Update () {
			// With the default 0.1 s interval, the zoom label refreshes about ten times a second
			// rather than every frame.
			timeLeftToZoomCheck-=Time.deltaTime;
			if (timeLeftToZoomCheck <= 0.0f) {
				timeLeftToZoomCheck=timeBetweenZoomChecks;
				UpdateZoomCheck ();
			}
			if (holdBreathButtonImage)
			{
				Color col=holdBreathButtonImage.color;
				// While the player holds breath, the alpha is written every frame; otherwise it is
				// written only when it has dropped below 1.
				if (GameHelpers.IsHoldingBreath==true)
				{
					// full alpha while holding breath
					col.a=1.0f;
					holdBreathButtonImage.color=col;
				}
				else if (col.a<1.0f)
				{
					col.a=1;
					holdBreathButtonImage.color=col;
				}
			}
			if (clipEmpty)
			{
				// The panel animation restarts from normalized time 0 on each empty-clip event,
				// even if it is still playing.
				bulletPanelAnimator.Play("Base Layer.BulletPanel",-1, 0.0f);
				clipEmpty=false; 
				// The reload nag arrow appears only from the second recorded click onwards.
				// IndicateEmptyClip(1) only plays the animation, while IndicateEmptyClip(2) also
				// shows the arrow.
				if(numTimesWeaponClicked>=2)
				{
					if(reloadNagArrow)
					{
						reloadNagArrow.SetActive(true);
					}
				}
			}
			// This check runs every frame after the show step. The arrow therefore survives only
			// while the clip is empty and the scope is up; if it is shown out of scope, it is
			// hidden in the same frame.
			if (ActiveSniperRifle.Instance.CurrentClipSize>0 || ActiveSniperRifle.Instance.IsInScope==false)
			{
				if(reloadNagArrow)
				{
					reloadNagArrow.SetActive(false);
				}
			}
		}
		
		void UpdateZoomCheck () {
			// F1 gives one decimal place, so a ZoomFactor of 6.48 shows as X6.5.
			zoomText.text="X"+ActiveSniperRifle.Instance.ZoomFactor.ToString("F1");
		}

		public static void IndicateEmptyClip(int numClicks)
		{
			clipEmpty=true;
			numTimesWeaponClicked=numClicks;
		}

		public void DeactivateFireButton()
		{
			// Only the tint changes, to alpha 0.3; the button object itself is not deactivated.
			FireButtonObject.GetComponent<Image>().color=disabledButtonColor;
		}

		public void ActivateFireButton()
		{
			FireButtonObject.GetComponent<Image>().color=Color.white;
		}

		public void ToggleHudForTutorial(bool showTutorial){
			if (showTutorial==true)
			{
				// The state is captured before the switch to scope, so hiding the tutorial can
				// restore the layout the player had.
				hudStateAtTutorialStart=currentState; // store current HUD state

			}
			
			if (showTutorial==true)
			{	
				SniperHud.SetHudState(SniperHudState.SNIPERHUD_SCOPE);
				ActiveSniperRifle.Instance.ToggleWeaponScopeView(true);

			}
			else 
			{
				// Only a saved NORMAL state returns to the unscoped view; any other saved state,
				// NOT_SET included, keeps the scope.
				if (hudStateAtTutorialStart==SniperHudState.SNIPERHUD_NORMAL)
				{
					SniperHud.SetHudState(SniperHudState.SNIPERHUD_NORMAL);
					ActiveSniperRifle.Instance.ToggleWeaponScopeView(false);
				}
				else
				{
					SniperHud.SetHudState(SniperHudState.SNIPERHUD_SCOPE);
					ActiveSniperRifle.Instance.ToggleWeaponScopeView(true);
				}
			}
		}
	}


}
