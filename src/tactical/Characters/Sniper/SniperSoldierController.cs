using System.Collections;
using UnityEngine;

namespace tactical.characters.sniper
{
	using gamemode.sniper  ;
	using scene         ;
	using sound         ;
	using misc          ;
	using gamemode      ;
	using camera        ;
	using actions   ;
	using tactical.map;
	using tactical.objects.weapons;

	public class SniperSoldierController : InteractiveObject
	{
		public enum AimTargetType
		{
			AIM_TARGET_NONE         ,
			AIM_TARGET_OBJECT       ,
			AIM_TARGET_PLAYER
		};

        public bool OutputDebugInformation;

		[SerializeField]
		float                   timeBetweenTargetUpdates        =   0.33f;

		[SerializeField]
		float                   perceptionRadius                =   100.0f;

		[SerializeField]
		float                   perceptionAngle                 =   180.0f;

		[SerializeField]
		float                   autoDetectPlayerTime            =   -1.0f;

		[Range(0.0f, 100.0f)]

		[SerializeField]
		float           	    laserDistanceToPlayerInPercentage   =   1.0f;

		[SerializeField]
		Color            	    laserColor                      =   Color.red;

		SortedLinkedList<InteractiveObject> sortedTargetsList   =   new SortedLinkedList<InteractiveObject>(10, 5);

		AimTargetType           aimTargetType                   =   AimTargetType.AIM_TARGET_NONE;

		public AimTargetType TargetType
		{
			get
			{
				return aimTargetType;
			}
		}

		[SerializeField]
		TargetPriority          targetPriority;

		BaseAction[]            actionArray;

		BaseAction              activeAction;

		public WaitAction.WaitProperties                        waitProperties;
		public AimAction.AimProperties                          aimProperties;
		public FireAction.FireProperties                        fireProperties;
		public ReloadAction.ReloadProperties                    reloadProperties;
		public IdleAction.IdleProperties                        idleProperties;
		public MoveToPositionAction.MoveToPositionProperties    moveToPositionProperties;
		public LayDownAction.LayDownProperties                  layDownProperties;

		float                   timeLeftToUpdateTarget;

		InteractiveObject       currentTargetObject;

		[SerializeField]
		private AnimationCurve aimSwayCurveX;
		[SerializeField]
		private AnimationCurve aimSwayCurveY;

        public float AimSwayFactor
        {
			get;
			set;
        }

		private float aimSwayTime;

		[SerializeField]
		private GameObject muzzleFlashEffect;

		private ParticleSystem muzzleFlashEmitter;

		private Animator animatorComponent;

		LineRenderer lineRendererComponent;

		LensFlare lensFlareComponent;

		TeamIdentifier teamIdComponent;

		Transform aimTransform;

		CharacterHealth healthComponent;

		[SerializeField]
		Transform aimAtTransform;

		[SerializeField]
		Transform aimFromTransform;

		[SerializeField]
		DamageAreas damageAreas;

		[SerializeField]
		private GameObject laserEffect;

		private float maxLaserAlpha;

		private Transform laserTransform;

		private ParticleSystem laserEmitter;

		private float startLaserSize;

		public Animator       AnimatorComponent
		{
			get
			{
				return animatorComponent;
			}
		}

		public TeamIdentifier TeamIdComponent
		{
			get
			{
				return teamIdComponent;
			}
		}

		public Transform AimTransform
		{
			get
			{
				return aimTransform;
			}
		}

		public CharacterHealth HealthComponent
		{
			get
			{
				return healthComponent;
			}
		}

		public Transform AimAtTransform
		{
			get
			{
				return aimAtTransform;
			}
		}

		public Transform AimFromTransform
		{
			get
			{
				return aimFromTransform;
			}
		}

		bool                     aboutToPerceptPlayer =   false;

		float                    perceptPlayerTimeLeft;

		bool                     hasPerceptedPlayer      =   false;

		Transform                rifleTransform;

		public Transform RifleTransform
		{
			get
			{
				return rifleTransform;
			}
		}

        public bool IsReloading
        {
            get;
            set;
        }

		public bool HasTarget
		{
			get
			{
				return aimTargetType != AimTargetType.AIM_TARGET_NONE;
			}
		}

		public bool IsProning
		{
			get;
			set;
		}

		[HideInInspector]
		public int CurrentClipSize = 0;

		[SerializeField]
		int                        clipSize                =   4;

		[SerializeField]
		float                      fireAccuracy            =   0.5f;

		[SerializeField]
		float                      hitDamage               =   1.0f;

		public bool AboutToPerceptPlayer
		{
			get{return aboutToPerceptPlayer;}
		}

		void Start()
		{
			rifleTransform  = GameHelpers.FindChildRecursive(this.gameObject, "AssaultRifle").transform;

			animatorComponent           =   this.GetComponent<Animator>();

			lineRendererComponent       =   this.GetComponent<LineRenderer>();

			lensFlareComponent          =   this.transform.GetComponentInChildren<LensFlare>();

			teamIdComponent             =   this.transform.parent.GetComponent<TeamIdentifier>();

			aimTransform                =   GameHelpers.FindChildRecursive(this.transform.parent.gameObject, "AimTransform").transform;

			healthComponent             =   this.transform.parent.GetComponent<CharacterHealth>();

			maxLaserAlpha = laserColor.a;

            IsProning = false;

			actionArray                 =   new BaseAction[(int)ActionType.ACTION_COUNT];

			actionArray[(int)ActionType.ACTION_WAIT] = new WaitAction();
			actionArray[(int)ActionType.ACTION_AIM] = new AimAction();
			actionArray[(int)ActionType.ACTION_FIRE] = new FireAction();
			actionArray[(int)ActionType.ACTION_RELOAD] = new ReloadAction();
			actionArray[(int)ActionType.ACTION_IDLE] = new IdleAction();
			actionArray[(int)ActionType.ACTION_MOVE_TO_POSITION] = new MoveToPositionAction();
			actionArray[(int)ActionType.ACTION_LAY_DOWN] = new LayDownAction();		

			((WaitAction)actionArray[(int)ActionType.ACTION_WAIT]).Properties = waitProperties;
			((AimAction)actionArray[(int)ActionType.ACTION_AIM]).Properties = aimProperties;
			((FireAction)actionArray[(int)ActionType.ACTION_FIRE]).Properties = fireProperties;
			((ReloadAction)actionArray[(int)ActionType.ACTION_RELOAD]).Properties = reloadProperties;
			((IdleAction)actionArray[(int)ActionType.ACTION_IDLE]).Properties = idleProperties;
			((MoveToPositionAction)actionArray[(int)ActionType.ACTION_MOVE_TO_POSITION]).Properties = moveToPositionProperties;
			((LayDownAction)actionArray[(int)ActionType.ACTION_LAY_DOWN]).Properties = layDownProperties;		

			foreach(BaseAction action in actionArray)
			{
				action.SoldierController = this;
				action.Initialize();
			}

			if(muzzleFlashEffect != null)
			{
				muzzleFlashEffect = Instantiate(muzzleFlashEffect, new Vector3(0,0,0), Quaternion.identity) as GameObject;

				GameObject muzzle = GameHelpers.FindChildRecursive(this.gameObject, "Muzzle");

				if(muzzle != null)
				{
					muzzleFlashEffect.transform.parent   =   muzzle.transform;
					
					muzzleFlashEffect.transform.localPosition = new Vector3(0,0,0);

					muzzleFlashEmitter  = muzzleFlashEffect.GetComponent<ParticleSystem>();

					muzzleFlashEmitter.Stop();
				}
				
			}

			if(laserEffect != null)
			{
				laserEffect = Instantiate(laserEffect, new Vector3(0,0,0), Quaternion.identity) as GameObject;

				GameObject laserHitPosition = GameHelpers.FindChildRecursive(this.gameObject, "AimLaserHitTransform");

				laserTransform = laserHitPosition.transform;

				if(laserHitPosition != null)
				{
					laserEffect.transform.parent   =   laserHitPosition.transform;
					
					laserEffect.transform.localPosition = new Vector3(0,0,0);

					laserEmitter  = laserEffect.GetComponent<ParticleSystem>();

					startLaserSize = laserEmitter.startSize;

					laserEmitter.startSize = laserEmitter.startSize * (100 + laserDistanceToPlayerInPercentage);

					laserEmitter.Stop();
				}	
				
			}

			Reload();

			aimTargetType = AimTargetType.AIM_TARGET_NONE;

			GameHelpers.SetTargetActive(this);

			IsAlive = true;

			if(moveToPositionProperties.WaypointArray.Length > 0)
			{
				StartAction(ActionType.ACTION_IDLE);
			}
			else
			{
				AnimatorComponent.SetBool("ImmediateProne", true);
				StartAction(ActionType.ACTION_WAIT);
			}

			if(HealthComponent     &&     TeamIdComponent.IsEnemy)
			{
				SceneCommon   sceneCommon   =   FindObjectOfType<SceneCommon>();

				if(sceneCommon     &&     sceneCommon.CurrentSceneType == SceneCommon.SceneType.SCENE_SNIPER)
				{
					HealthComponent.Health = GamePlayerStats.EnemyHealthThisLevel;

					if(HealthComponent.Health == 0 || GameHelpers.IsWaveLevel)
					{
						HealthComponent.Health = 2;
					}
				}
			}

			#if !UNITY_WSA
			damageAreas.UpperArmDamageFactor      =    DamageZones.UpperArmDamageFactor;
			damageAreas.LowerArmDamageFactor      =    DamageZones.LowerArmDamageFactor;
			damageAreas.HeadDamageFactor          =    DamageZones.HeadDamageFactor;
			damageAreas.LowerBodyDamageFactor     =    DamageZones.LowerBodyDamageFactor;
			damageAreas.UpperBodyDamageFactor     =    DamageZones.UpperBodyDamageFactor;
			damageAreas.LowerLegDamageFactor      =    DamageZones.LowerLegDamageFactor;
			damageAreas.UpperLegDamageFactor      =    DamageZones.UpperLegDamageFactor;
			#endif
			IsReloading = false;		
		}

		public void StartAction(ActionType type)
		{
			if(activeAction != null)
			{
				activeAction.Stop();
			}

			activeAction = actionArray[(int)type];

			activeAction.Start();
		}

		protected Vector3 positionLastUpdate = Vector3.zero;

		protected Vector3 simulatedVelocity = Vector3.zero;

		protected int simulatedVelocityPoolSize =   10;

		protected int currentSimulatedVelocityPoolIndex;

		protected Vector3[]      simulatedVelocityPool   =   new Vector3[10];

		public Vector3      SimulatedVelocity
		{
			get
			{
				return simulatedVelocity;
			}
		}

		void UpdateVelocitySimulation()
		{
			Vector3      lastDelta      =      this.transform.position - positionLastUpdate;

			positionLastUpdate = this.transform.position;

			Vector3      currentVelocity      =      lastDelta / Time.fixedDeltaTime;

			float currentMagnitude = currentVelocity.magnitude;

			if(currentMagnitude <= 0.001f)
				return;

			currentMagnitude = Mathf.Clamp(currentMagnitude, 0.0001f, 8.0f);

			currentVelocity = currentVelocity.normalized * currentMagnitude;

			simulatedVelocityPool[currentSimulatedVelocityPoolIndex++] = currentVelocity;

			if(currentSimulatedVelocityPoolIndex >= simulatedVelocityPoolSize)
				currentSimulatedVelocityPoolIndex = 0;

			simulatedVelocity = Vector3.zero;

			for(int i = 0; i < simulatedVelocityPoolSize; ++i)
				simulatedVelocity += simulatedVelocityPool[i];

			simulatedVelocity /= (float)simulatedVelocityPoolSize;
		}

		void FixedUpdate()
		{
			UpdateVelocitySimulation();
			UpdateVelocitySimulation();
		}

		public void RenderFlare(bool render)
		{
			if(ActiveSniperRifle.Instance && ActiveSniperRifle.Instance.IsInScope == false)
				return;

			if(render)
			{
				lensFlareComponent.enabled = true;

				aimSwayTime = Random.Range(0.0f, 5.0f);
			}
			else 
				lensFlareComponent.enabled = false;
		}

		public void RenderTrajectory(bool render)
		{
			if(render)
			{
				lineRendererComponent.enabled = true;

				laserEmitter.startLifetime = (((AimAction)actionArray[(int)ActionType.ACTION_AIM])).TotalAimTime;

				if(!hasPerceptedPlayer)
				{
					laserEmitter.startSize = startLaserSize;
				}
				else
				{
					laserEmitter.startSize = (startLaserSize * (100 + laserDistanceToPlayerInPercentage));
				}

				laserEmitter.Play();

				aimSwayTime = Random.Range(0.0f, 5.0f);

			}
			else 
			{
				laserEmitter.Stop();
				lineRendererComponent.enabled = false;
			}

		}

		public void Reload()
		{
			CurrentClipSize = clipSize;
		}

		public void Fire()
		{
			muzzleFlashEmitter.Play();

			SoundManager.instance.PlaySound("sniper_rifle", 1.0f, transform.position, 100.0f, 128);

			CurrentClipSize--;

			Vector3 aimDirection = aimAtTransform.position - aimTransform.position;

			RaycastHit[]   hitArray = Physics.RaycastAll(new Ray(AimTransform.position, aimDirection));

			RaycastHit actualHit = new RaycastHit();
			
			float closestHitDistance = 1000.0f;

			GameObject hitObject = null;

			for(int i = 0; i < hitArray.Length; ++i)
			{
				if(hitArray[i].collider.gameObject != this.gameObject)
				{
					float hitDistance = Vector3.Distance(hitArray[i].collider.gameObject.transform.position, this.transform.position);

					if(hitDistance < closestHitDistance		&&		hitDistance > 2.0f)
					{
						closestHitDistance = hitDistance;

						hitObject = hitArray[i].collider.gameObject;

						actualHit = hitArray[i];
					}
				}
			}

			if(hitObject != null &&  Vector3.Distance(this.transform.position, ActiveSniperRifle.Instance.transform.position)   > closestHitDistance)
			{
				InteractiveObject interactiveObject = hitObject.GetComponent<InteractiveObject>();

				if(interactiveObject == null)
				{
					interactiveObject = hitObject.transform.GetComponentInParent<InteractiveObject>();
				}

				if(interactiveObject     !=     null)
				{
					if(interactiveObject.IsCharacter)
					{
						interactiveObject.IsHitBy(this, new Ray(AimTransform.position, aimDirection), actualHit.point, hitDamage);
					}
					else
					{
						interactiveObject.TakeDamage(hitDamage);
					}

					interactiveObject.IsShotAt(this, this.transform.position);
				}
				else
				{
					GameObject impactEffect = null;

					if(actualHit.collider.gameObject.name == "Terrain")
					{
						impactEffect = Instantiate(Resources.Load("Effects/BulletHitParticleContainer"), actualHit.point, Quaternion.FromToRotation(Vector3.up,-aimDirection)) as GameObject;
					}
					else
					{
						impactEffect = Instantiate(Resources.Load("Effects/BulletHitMetal"), actualHit.point, Quaternion.FromToRotation(Vector3.up, actualHit.normal)) as GameObject;
						
						impactEffect.transform.parent = actualHit.transform;
					}
				}

				GameHelpers.AlertTargetsInRange(this, this.transform.position, InformObjectsOnFiredAtRange, TeamIdComponent.OtherTeamId);
			}
			else if(TargetType == AimTargetType.AIM_TARGET_PLAYER)
			{
				if(UnityEngine.Random.Range(0.0f, 1.0f) <= fireAccuracy)
				{
					SniperGameMode.PlayerHealth -= hitDamage;

					CameraShake.StartShake(0.25f);
					
					Instantiate(Resources.Load("Effects/PlayerHitEffect"), this.transform.position + Vector3.up, Quaternion.identity);
				}
			}
		}

		void UpdateAimFlare()
		{
			aimSwayTime += Time.deltaTime;

			Vector3	cameraDirection = Camera.main.transform.position - aimTransform.position;

			float cameraDistance = cameraDirection.magnitude;

			cameraDirection = cameraDirection.normalized * (cameraDistance - 1.0f);

			Vector3 rotationAmount;

			rotationAmount = new Vector3();
			rotationAmount.x = aimSwayCurveX.Evaluate(aimSwayTime) * AimSwayFactor;
			rotationAmount.y = aimSwayCurveY.Evaluate(aimSwayTime) * AimSwayFactor;

			cameraDirection = Quaternion.Euler(rotationAmount.x, 0, 0) * cameraDirection;
			cameraDirection = Quaternion.Euler(0, rotationAmount.y, 0) * cameraDirection;
		
			Transform child = this.transform.Find("AimFlare");

			child.position = aimTransform.position + cameraDirection;
		}

		void UpdateAimTrajectory()
		{
			aimSwayTime += Time.deltaTime;

			float totalAimTime = ((AimAction)actionArray[(int)ActionType.ACTION_AIM]).TotalAimTime;

			float aimTimeLeft= ((AimAction)actionArray[(int)ActionType.ACTION_AIM]).AimTimeLeft;

			float aimTimeLeftRatio = aimTimeLeft / totalAimTime;

			float laserColorAlpha = Mathf.Lerp(maxLaserAlpha, 0, aimTimeLeftRatio);

			laserColor.a = laserColorAlpha;

			lineRendererComponent.SetColors(laserColor, laserColor);

			Vector3 cameraDirection = aimAtTransform.position - aimTransform.position;

			lineRendererComponent.SetVertexCount(2);

			lineRendererComponent.SetPosition(0, aimTransform.position);

			Vector3 rotationAmount;

			rotationAmount = new Vector3();
			rotationAmount.x = aimSwayCurveX.Evaluate(aimSwayTime) * AimSwayFactor;
			rotationAmount.y = aimSwayCurveY.Evaluate(aimSwayTime) * AimSwayFactor;

			cameraDirection = Quaternion.Euler(rotationAmount.x, 0, 0) * cameraDirection;
			cameraDirection = Quaternion.Euler(0, rotationAmount.y, 0) * cameraDirection;

			float distance = Vector3.Distance(aimAtTransform.position, aimTransform.position);

			RaycastHit hit = new RaycastHit();

			Physics.Raycast(aimTransform.position, cameraDirection.normalized, out hit, distance);

			if(hit.collider != null)
			{
				laserTransform.position = hit.point;

				lineRendererComponent.SetPosition(1, laserTransform.position);
			}
			else
			{
			 	laserTransform.position = aimTransform.position + cameraDirection * (1.0f - (laserDistanceToPlayerInPercentage / 100.0f));

			 	lineRendererComponent.SetPosition(1, laserTransform.position);
			}
		}

		void Update()
		{

			if(autoDetectPlayerTime > 0.0f)
			{
				autoDetectPlayerTime -= Time.deltaTime;

				if(autoDetectPlayerTime <= 0.0f)
				{
					aboutToPerceptPlayer = true;

					autoDetectPlayerTime = -1.0f;
				}
			}
			if(lineRendererComponent.enabled == true)
			{
				UpdateAimTrajectory();
			}
			else if(lensFlareComponent.enabled == true)
			{
				UpdateAimFlare();
			}
			

			if(aboutToPerceptPlayer)
			{
				perceptPlayerTimeLeft -= Time.deltaTime;

				if(perceptPlayerTimeLeft <= 0.0f)
				{
					aboutToPerceptPlayer   = false;

					hasPerceptedPlayer     = true;

					aimAtTransform = Camera.main.transform;

					aimTargetType          = AimTargetType.AIM_TARGET_PLAYER;

					SniperGameMode.PlayerDetected = true;
				}
			}

			timeLeftToUpdateTarget -= Time.deltaTime;

			if(timeLeftToUpdateTarget <= 0.0f)
			{
				timeLeftToUpdateTarget = timeBetweenTargetUpdates;

				SelectTarget();
			}

			if(activeAction != null)
			{
				activeAction.Update();

				activeAction.HandleStateTransition();
			}
		}

		bool CanAimAtPoint(Vector3 point)
		{
			Vector3 rifleToEnemy = point - rifleTransform.position;

			Vector3 rifleFlat = new Vector3(rifleToEnemy.x, 0, rifleToEnemy.z);

			float angle = Vector3.Angle(rifleToEnemy.normalized, rifleFlat.normalized);

			if(angle > 40.0f)
			{
				return false;
			}

			return true;
		}

		public void SelectTarget()
		{
			if(hasPerceptedPlayer)
			{
				SniperGameMode.PlayerDetected = true;

				aimTargetType = AimTargetType.AIM_TARGET_PLAYER;

				return;
			}

			if(currentTargetObject != null)
			{
				if(currentTargetObject.gameObject.activeSelf == false		||		currentTargetObject.IsAlive == false)
				{
					currentTargetObject   = null;

					aimTargetType           = AimTargetType.AIM_TARGET_NONE;

					aimAtTransform = null;
				}
			}

			ArrayList targetList = new ArrayList();

			GameHelpers.FindTargetsInRange(this.transform.position, perceptionRadius, TeamIdComponent.OtherTeamId, targetList);

			sortedTargetsList.Clear();

			GameHelpers.GetPrioritySortedTargetList(targetList, sortedTargetsList, targetPriority);

			InteractiveObject interactiveObject = null;

			SortedLinkedList<InteractiveObject>.ListItem currentItem = sortedTargetsList.RootItem;;

			while(currentItem != null)
			{
				interactiveObject = currentItem.Data;

				Vector3         directionToTarget   =   (interactiveObject.transform.position - this.transform.position).normalized;

				float           angle               =   Vector3.Angle(this.transform.forward, directionToTarget);

				if(angle > (perceptionAngle / 2))
				{
					currentItem = currentItem.Next;  

					continue;
				}

				if(CanAimAtPoint(interactiveObject.AttackTransform.position) == false)
				{
					currentItem = currentItem.Next;  

					continue;
				}

				if(HasLineOfSightToObject(interactiveObject.gameObject, interactiveObject.AttackTransform.position) == false)
				{
					currentItem = currentItem.Next;

					continue;
				}

				if(GameHelpers.PointInPerceptionRestrictedArea(interactiveObject.transform.position))
				{
					currentItem = currentItem.Next;  

					continue;
				}

				currentTargetObject   = interactiveObject;

				aimTargetType         = AimTargetType.AIM_TARGET_OBJECT;

				aimAtTransform  = currentTargetObject.AttackTransform;

				break;
			}
		}

		public float CalculateHealthReduction(BodyPart.BodyPartId bodyPartType, float rifleDamage)
		{
			float bodyAreaDamageFactor = 0f;

			switch(bodyPartType)
			{
				case BodyPart.BodyPartId.BODYPART_UPPER_LEG: 
				{
					bodyAreaDamageFactor = damageAreas.UpperLegDamageFactor;
				}
				break;

				case BodyPart.BodyPartId.BODYPART_LOWER_LEG: 
				{
					bodyAreaDamageFactor = damageAreas.LowerLegDamageFactor;
				}
				break;

				case BodyPart.BodyPartId.BODYPART_UPPER_BODY: 
				{
					bodyAreaDamageFactor = damageAreas.UpperBodyDamageFactor;
				}
				break;

				case BodyPart.BodyPartId.BODYPART_LOWER_BODY: 
				{
					bodyAreaDamageFactor = damageAreas.LowerBodyDamageFactor;
				}
				break;

				case BodyPart.BodyPartId.BODYPART_UPPER_ARM: 
				{
					bodyAreaDamageFactor = damageAreas.UpperArmDamageFactor;
				}
				break;

				case BodyPart.BodyPartId.BODYPART_LOWER_ARM: 
				{
					bodyAreaDamageFactor = damageAreas.LowerArmDamageFactor;
				}
				break;

				case BodyPart.BodyPartId.BODYPART_HEAD: 
				{
					bodyAreaDamageFactor = damageAreas.HeadDamageFactor;
				}
				break;

				default: 
				{
					bodyAreaDamageFactor = 1;
				}
				break;
			}

			float healthReductionAmount = rifleDamage * bodyAreaDamageFactor;

			return healthReductionAmount;
		}

		protected virtual void OnCharacterDied(Ray trajectoryRay)
		{
			AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.SniperKilled);
			DailyMissionPollingStation.instance.IncreaseDailyMissionCounter(DailyMission.DailyMissionTypes.SniperKilled);

			RagdollHelper ragdollHelper = this.transform.GetComponent<RagdollHelper>();
			
			if(ragdollHelper)
			{
				ragdollHelper.EnableRagdollMode(false);
				
				ragdollHelper.ApplySniperHitEffect(trajectoryRay);
			}
				
			if(ActiveSniperRifle.Instance.InBulletCamera == false)
			{
				SoundManager.instance.PlaySound("soldier_killed", 0.5f, 128);
			}

			GameHelpers.SetTargetDeactive(this);

			IsAlive = false; 
		}

		public void IsHitBy(InteractiveObject interactiveObject, Ray trajectoryRay, 
			float hitDamage, BodyPart.BodyPartId bodyPartId = BodyPart.BodyPartId.BODYPART_NOT_SET)
		{
			float healthReduction    =   CalculateHealthReduction(bodyPartId, hitDamage);

			healthComponent.ReduceHealth(healthReduction);

			if(healthComponent.IsAlive == false)
			{
				OnCharacterDied(trajectoryRay);

				if(SceneCommon.Instance.CurrentSceneType != SceneCommon.SceneType.SCENE_GUNSHIP)
				{
					SniperGamePlayer.bodypartHitCounter.AddBodypartCounter(bodyPartId);
				}
			}
		}

		public override void IsHitBy(InteractiveObject interactiveObject, Ray trajectoryRay, Vector3 targetPos, float hitDamage)
		{
			IsHitBy(interactiveObject, trajectoryRay, hitDamage, BodyPart.BodyPartId.BODYPART_NOT_SET);
		}

		public bool HasLineOfSightToObject(GameObject destinationObject, Vector3      targetPosition)
		{
			Vector3 turretPosition =   aimTransform.position;

			Vector3      destinationPosition   =   targetPosition;

			Vector3      rayAttackDirection    =   (destinationPosition - turretPosition);

			RaycastHit raycastHit = new RaycastHit();

			Physics.Raycast(turretPosition, rayAttackDirection.normalized, out raycastHit, rayAttackDirection.magnitude - 0.05f);

			if(raycastHit.collider == null || raycastHit.collider.gameObject == destinationObject)
			{
				return true;
			}
			else if(raycastHit.collider == null || GameHelpers.ObjectIsParent(destinationObject, raycastHit.collider.gameObject))
			{
				return true;
			}
			else
			{
				BodyPart bodyPart = raycastHit.collider.GetComponent<BodyPart>();

				if(bodyPart != null)
				{
					return bodyPart.SoldierController.gameObject == destinationObject;
				}

				return false;
			}
		}

        public override void IsShotAt(InteractiveObject firingObject, Vector3 dangerPosition)
		{
			if(firingObject == null)
			{
				perceptPlayerTimeLeft = Random.Range(0.0f,1.5f);
				
				aboutToPerceptPlayer = true;
			}
		}

        private void OnDrawGizmos()
		{
			if(OutputDebugInformation)
			{
				Vector3 minDirection    = Quaternion.Euler(0, -(perceptionAngle / 2.0f), 0.0f) * Vector3.forward;

				minDirection = transform.rotation * minDirection;

				Vector3 maxDirection    = Quaternion.Euler(0, (perceptionAngle / 2.0f), 0.0f) * Vector3.forward;

				maxDirection = transform.rotation * maxDirection;

				Gizmos.color = Color.green;

				Gizmos.DrawLine(transform.position, transform.position + minDirection * perceptionRadius);

				Gizmos.DrawLine(transform.position, transform.position + maxDirection * perceptionRadius);

				minDirection                = Quaternion.Euler(-(perceptionAngle / 2.0f), 0, 0) * Vector3.forward;

				minDirection = transform.rotation * minDirection;

				maxDirection                = Quaternion.Euler((perceptionAngle / 2.0f), 0, 0 ) * Vector3.forward;

				maxDirection = transform.rotation * maxDirection;

				Gizmos.color = Color.green;

				Gizmos.DrawLine(transform.position, transform.position + minDirection * perceptionRadius);

           		Gizmos.DrawLine(transform.position, transform.position + maxDirection * perceptionRadius);
			}
		}

		[System.Serializable]
		public class DamageAreas
		{
			public float            UpperLegDamageFactor        =   0.33f;
			public float            LowerLegDamageFactor        =   0.25f;
			public float            UpperBodyDamageFactor       =   0.5f;
			public float            LowerBodyDamageFactor       =   0.45f;
			public float            UpperArmDamageFactor        =   0.33f;
			public float            LowerArmDamageFactor        =   0.25f;
			public float            HeadDamageFactor            =   1000.0f;
		}
	}
}
