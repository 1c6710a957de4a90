using UnityEngine;
using UnityEngine.UI;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.menu.pinch;
using tactical.sound;

/// <summary>
/// Button for one tech in the tree. Static data comes from the serialized scriptable object. The
/// current level is read from and written back to GamePlayerStats, and the prerequisite link to
/// another node is built at runtime in Start.
/// </summary>
public class TechNode : MonoBehaviour
{
		[SerializeField]
		private TechScriptableObject techScriptableObject;

		/// <summary>
		/// The tech scriptable object for this game object. 
		/// It should contain all the static information about this node, and should be replicated with the prefab in the editor
		/// </summary>
		/// <value>The tech scriptable object.</value>
		public TechScriptableObject TechScriptableObject
		{
			get { return techScriptableObject; }
		}

		TechNode lockedUntilThisIsUnlocked;

		/// <summary>
		/// Gets the locked until this is unlocked.
		/// 
		/// Lockedness is not read from this thus having to hold the X amount of a tech to read it,
		/// this reference is made once in the start method      
		/// </summary>
		/// <value>The locked until this is unlocked.</value>
		public TechNode LockedUntilThisIsUnlocked
		{
			get { return lockedUntilThisIsUnlocked; }
		}

		TechNode iUnlockThis;

		/// <summary>
		/// Gets the i unlock this.
		/// 
		/// iUnlock this is not read for lockedness and just there for ease of setting color mostly        
		/// </summary>
		/// <value>The i unlock this.</value>
		public TechNode IUnlockThis
		{
			get { return iUnlockThis; }
		}


		[SerializeField]
		ParticleSystem upgradeEffect;

		[SerializeField]
		ParticleSystem maxedOutEffect;
	
		int tier;

		/// <summary>
		/// Gets the tier.
		/// The row it is layd out on in the tech tree     
		/// </summary>
		/// <value>The tier.</value>
		public int Tier
		{
			get { return tier; }
		}

		[SerializeField]
		Color maxedOutColor = Color.green;

		[SerializeField]
		Color selcetedOutlineColor = Color.yellow;

		int currentLevel;

		int maxLevel;

		int pointsSpent;

		[SerializeField]
		Text nameText;

		[SerializeField]
		Text levelText;

		[SerializeField]
		Image outline;

		[SerializeField]
		Image checkmark;

		Image thumbnailImage;

		/// <summary>
		/// Gets the thumbnail image.
		/// The image on the node prefab     
		/// </summary>
		/// <value>The thumbnail image.</value>
		public Image ThumbnailImage
		{
			get { return thumbnailImage; }
			set { thumbnailImage = value; }
		}

		Image briefingImage;

		Text briefingHeader;

		Text briefingText;

		Text bonusText;

		Text techLevelText;

		GameObject upgradeButton;

		Text upgradeText;

		TechTree techTree;

		bool maxedOut;

		/// <summary>
		/// Gets a value indicating whether this <see cref="TechNode"/> is maxed out.
		/// used for detecting that this tech is maxed out       
		/// </summary>
		/// <value>Is this thing maxed out value <c>true</c> if maxed out; otherwise, <c>false</c>.</value>
		public bool MaxedOut
		{
			get { return maxedOut; }
		}

		float errorTimer;

		GameObject myUnlockEffect;

		public GameObject UnlockEffect 
		{
			get
			{
				return myUnlockEffect;
			}
			set
			{
				myUnlockEffect = value;
			}
		}

		#region UI SlicedUpdate

		/// <summary>
		/// Shared by every TechNode through a static field. Only the first node registered as
		/// InstanceManager drives it, so UI refreshes are spread round-robin across frames instead
		/// of every node refreshing each frame.
		/// </summary>
		private class SlicedUIUpdate
		{
			public TechNode InstanceManager;
			public int CurrentIndex = 0;
			public System.Collections.Generic.List<TechNode> InstanceArray = new System.Collections.Generic.List<TechNode>();
			/// <summary>
			/// Despite the name, this is how many nodes are refreshed per call, which means per
			/// frame of the manager's Update. With 30 nodes, each one is refreshed every 10 frames.
			/// </summary>
			public int UpdatePerSecond = 3;

			public void UpdateSliced()
			{
				// The index wraps after each step, so with fewer nodes than UpdatePerSecond some
				// nodes refresh twice in one call. For example, with 2 nodes the order is 0, 1, 0.
				// The list is not empty while this runs, because only the manager calls it and the
				// manager added itself in Awake.
				for(int u = 0; u <  UpdatePerSecond; u++)
				{                
					InstanceArray[CurrentIndex++].UpdateUI();
					if(CurrentIndex >= InstanceArray.Count)
						CurrentIndex = 0;
				}             
			}

			/// <summary>
			/// Clears the manager too, so no node drives the sliced refresh until another node's
			/// Awake claims the role.
			/// </summary>
			public void Reset()
			{
				CurrentIndex = 0;
				InstanceManager = null;
				InstanceArray.Clear();
			}
		}

		/// <summary>
		/// Static, so it outlives any single node and is shared by every tech tree instance in the
		/// process.
		/// </summary>
		private static SlicedUIUpdate uiUpdate = new SlicedUIUpdate();	

		#endregion

		/// <summary>
		/// The first node to wake becomes the manager; every node, the manager included, joins the
		/// refresh list.
		/// </summary>
		void Awake()
		{		
			// register a static instance manager
			if(uiUpdate.InstanceManager == null) { uiUpdate.InstanceManager = this; }

			// register a instance to the array
			uiUpdate.InstanceArray.Add(this);
		}

		/// <summary>
		/// Disabling the manager empties the whole list, not just its own entry. Awake runs once
		/// per object, so nodes that are re-enabled later are not added back; only newly created
		/// nodes register again.
		/// </summary>
		void OnDisable()
		{
			// this is important - when we disable the collectable then we need to reset it. And one of them need to be the static instance
			if(uiUpdate.InstanceManager == this) { uiUpdate.Reset(); }
		}

		void Start()
		{
			// These lookups go by child object name, so renaming those children in the prefab
			// breaks them. The serialized nameText and levelText are overwritten here.
			levelText = GameHelpers.FindChildRecursive(gameObject, "Level").GetComponent<Text>();
			nameText = GameHelpers.FindChildRecursive(gameObject, "Text").GetComponent<Text>();
			thumbnailImage = GameHelpers.FindChildRecursive(gameObject, "thumbnailImage").GetComponent<Image>();
			outline.color = Color.white;
			checkmark.color = Color.clear;
			techTree = FindObjectOfType<TechTree>();

			#region Setup from scriptable Object
			if (techScriptableObject)
			{
				thumbnailImage.sprite = this.techScriptableObject.techThumbnail;
				tier = this.techScriptableObject.tier;
				maxLevel = this.techScriptableObject.maxLevel;
                


				//if a tag has been supplied, us that, otherwise us the hardcoded name
				//because i am a terrble programmer, i cant figure out a way to make this value
				//retriveable when setup of the menu is done, so it gets set every time this node
				//is instanciated.
				nameText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(techScriptableObject.techName);

			}
			#endregion

			//there is some pending object issues so the check here is because I am an idiot
			if(techTree)
			{
				briefingImage = GameHelpers.FindChildRecursive(techTree.gameObject, "Brief Image").transform.Find("Image").GetComponent<Image>();
				briefingHeader = GameHelpers.FindChildRecursive(techTree.gameObject, "TechNameText").GetComponent<Text>();
				briefingText = GameHelpers.FindChildRecursive(techTree.gameObject, "TechInfoText").GetComponent<Text>();
				bonusText = GameHelpers.FindChildRecursive(techTree.gameObject, "Tech EnhancementText").GetComponent<Text>();
				techLevelText = GameHelpers.FindChildRecursive(techTree.gameObject, "TechValueText").GetComponent<Text>();
				upgradeButton = GameHelpers.FindChildRecursive(techTree.gameObject, "UpgradeButton").gameObject;
				upgradeText = upgradeButton.GetComponentInChildren<Text>();
			}

			//this tecth/node is locked until this const/enum is unlocked
			TechNode[] nodes = FindObjectsOfType<TechNode>();
			// Links this node to the node whose scriptable object is named as its prerequisite.
			// The first match wins.
			for(int i = 0; i < nodes.Length; i++)
			{
				if(nodes[i].TechScriptableObject == this.techScriptableObject.lockedUntilThisIsUnlocked)
				{
					this.lockedUntilThisIsUnlocked = nodes[i];
					// Each node keeps only one back reference. If several nodes share a
					// prerequisite, the node whose Start runs last is kept.
					nodes[i].iUnlockThis = this;
					break;
				}
			}

			// Must run before UpdateUI and the colour checks below, since both read currentLevel.
			InitLevel();
			UpdateUI();           

            // maxedOut is set only here and in AddStarsToNode; nothing sets it back to false.
            if (currentLevel == maxLevel)
            {
                nameText.color = maxedOutColor;
                levelText.color = maxedOutColor;
                thumbnailImage.color = maxedOutColor;
                checkmark.color = maxedOutColor;
                this.maxedOut = true;
            }
            else if (currentLevel == 0)
            {
                // Unbought techs are drawn at 30% alpha.
                Color c = new Color(1f, 1f, 1f, 0.3f);
                nameText.color = c;
                levelText.color = c;
                thumbnailImage.color = c;
                outline.color = Color.clear;
                checkmark.color = Color.clear;
            }
            else
            {
                Color c = Color.white;
                nameText.color = c;
                levelText.color = c;
                thumbnailImage.color = c;
                outline.color = c;
                checkmark.color = Color.clear;
            }
            
        }

		//This seems pretty heavy, may revisit later and optimize UpdateUI 
		//call only when DNA is given to node and when techTree is assigned, 
		//we still have some optimize room, think about it
		void Update()
		{
			// Returning here also pauses the error timer and the sliced refresh while the tree is
			// hidden. techTree must be non-null by now.
			if(!techTree.IsTechTreeActive)
				return;

			// After a failed purchase, the briefing shows an error for errorTimer seconds, then
			// the tech summary is restored.
			if(errorTimer > 0.0f)
			{
				errorTimer -= Time.deltaTime;

				if(errorTimer <= 0.0f)
				{
					briefingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(techScriptableObject.summaryTag);
				}
			}

			// update the instances - idealy more than one each frame until the list has ran through.
			// by doing this each instance is using little CPU but still we are updating alot without doing it all the time.
			if(uiUpdate.InstanceManager == this) { uiUpdate.UpdateSliced(); }
		}

		/// <summary>
		/// Updates the UI.
		/// I want to make this more streamlined with the seprate tech panel
		/// so I dont have to update this when theinfo gets shown on it        
		/// </summary>
		void UpdateUI()
		{
			// Sets level text, colours, outline and checkmark from currentLevel, lock state and
			// whether this node is selected.
			bool isLocked = false;
			//techTree can be null if the TechNode wasnt given a reference to it. This is a skip for non existing references, since
			//we wont show locked info about the node if a null reference is encountered
			if(techTree != null && this.IsThisLocked())
			{
				isLocked = true;
				string replacement = SmartLocalization.LanguageManager.Instance.GetTextValue("TT135");//"Locked";
				// The text is only written when it differs, because this runs repeatedly from the
				// sliced refresh.
				if(!replacement.Equals(levelText.text))
					levelText.text = replacement;
			}

			#region dynamic check for my updates

			// This sets a baseline outline colour; the level-based branches below may override it
			// for bought techs.
			if(techTree.GetSelectedNode() != this)
			{
				outline.color = Color.white;

				//check if we have bought DSA, and if now lit up the node for it - Revisit
				if(currentLevel == 0 && isLocked)
				{
					outline.color = Color.clear;
				}
				//check if this is maxed out, then we want to show our maxed out color
				else if(currentLevel == maxLevel)
				{
					outline.color = maxedOutColor;
				}
			}
			else if(techTree.GetSelectedNode() != this && currentLevel == maxLevel)
				outline.color = maxedOutColor;
			#endregion

			// Locked nodes keep the locked label instead of "current/max".
			if(!isLocked)
				levelText.text = currentLevel + "/" + maxLevel;

			if(currentLevel == 0)
			{
				Color c = new Color(1f, 1f, 1f, 0.3f);
				nameText.color = c;
				levelText.color = c;
				if(techTree.GetSelectedNode() == this)
				{
					techLevelText.color = c;
				}
				thumbnailImage.color = c;
				if(isLocked)
				{
					outline.color = Color.clear;
				}
				checkmark.color = Color.clear;
			}
			else if(currentLevel != maxLevel)
			{
				Color c = Color.white;
				nameText.color = c;
				levelText.color = c;
				if(techTree.GetSelectedNode() == this)
				{
					techLevelText.color = c;
				}
				thumbnailImage.color = c;

				if(techTree.GetSelectedNode() == this)
				{
					outline.color = selcetedOutlineColor;
				}
				else
				{
					outline.color = c;
				}
				checkmark.color = Color.clear;
			}
			else if(currentLevel == maxLevel)
			{
				Color c = maxedOutColor;
				nameText.color = c;
				levelText.color = c;
				if(techTree.GetSelectedNode() == this)
				{
					techLevelText.color = c;
				}
				thumbnailImage.color = c;

				if(techTree.GetSelectedNode() == this)
				{
					outline.color = selcetedOutlineColor;
					// While a maxed node stays selected, the upgrade button is refreshed on every
					// UpdateUI call for it.
					techTree.UpdateUpgradeButton();
				}
				else
				{
					outline.color = c;
				}
				checkmark.color = c;
			}
		}

		/// <summary>
		/// SetSelectedNode must run before UpdateUI, so that GetSelectedNode() == this inside it
		/// and the selected styling is applied.
		/// </summary>
		public void SelectTech()
		{
			techTree.SetSelectedNode(this);
			techTree.UpdateUpgradeButton();
            Debug.Log("Setting image in tech");
			briefingImage.sprite = this.techScriptableObject.techThumbnail;
			briefingHeader.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.techName);
			briefingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.summaryTag);

			if(currentLevel != maxLevel)
			{
				// Shows the price of the next level, not the current one. For example, at level 2
				// it shows CostOfUpgrade(3).
				upgradeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("M037") + " " + techTree.CostOfUpgrade(this.currentLevel + 1);
			}
			else
			{
				upgradeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("TT137");
			}

			outline.color = selcetedOutlineColor;

			SoundManager.instance.PlaySound("tech_click", 1.0f, 128);

			UpdateBonusText();
            
			UpdateUI();
		}

		/// <summary>
		/// The modifier array is indexed by level, so it needs at least maxLevel + 1 entries,
		/// covering 0 through maxLevel. Before max, the next level's value is shown; at max, the
		/// current one.
		/// </summary>
		private void UpdateBonusText()
		{
			techLevelText.text = currentLevel + "/" + maxLevel + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("M284");

			float[] mods = GetModifier();

			if(mods != null)
			{
				if(currentLevel + 1 <= maxLevel)
				{
					float modifierValue = mods[currentLevel + 1];

					if(techScriptableObject.percentageBasedBonus)
					{
						// Percentage bonuses are stored as fractions; for example, 0.15 is shown
						// as 15.
						modifierValue *= 100;
						bonusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.preBonusText) + 
							" " + modifierValue + " " + 
							SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.postBonusText);
					}
					else
					{
						bonusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.preBonusText) + 
							" " + modifierValue + " " + 
							SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.postBonusText);
					}
				}
				else
				{
					// currentLevel + 1 exceeds maxLevel here, so this is the maxed case and the
					// node's own value is shown.
					float modifierValue = mods[currentLevel];

					if(techScriptableObject.percentageBasedBonus)
					{
						modifierValue *= 100;

						bonusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.preBonusText) + 
							" " + modifierValue + " " + 
							SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.postBonusText);
					}
					else
					{
						bonusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.preBonusText) + 
							" " + modifierValue + " " + 
							SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.postBonusText);
					}

					if(currentLevel == maxLevel && techTree.GetSelectedNode() != this)
					{
						nameText.color = maxedOutColor;
						levelText.color = maxedOutColor;
						techLevelText.color = maxedOutColor;
						thumbnailImage.color = maxedOutColor;
						outline.color = maxedOutColor;
						checkmark.color = maxedOutColor;
					}
				}
			}
			else
			{
				if(currentLevel == maxLevel && techTree.GetSelectedNode() != this)
				{
					nameText.color = maxedOutColor;
					levelText.color = maxedOutColor;
					thumbnailImage.color = maxedOutColor;
					outline.color = maxedOutColor;
					checkmark.color = maxedOutColor;
				}

				// Types without a modifier array show only the pre text before purchase and only
				// the post text after.
				if(this.currentLevel == 0)
				{
					bonusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.preBonusText);
				}
				else
				{
					bonusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.techScriptableObject.postBonusText);
				}


			}
		}

		/// <summary>
		/// Attempts to buy one level with stars. At max level or while locked, it only refreshes
		/// the UI.
		/// </summary>
		public void AddStarsToNode(MenuManager menuManager)
		{
			//this is probably more of a nuanced, smarter approach needed
			//maybe make bool and property which gets called at the end of UpdateUI?
			if(currentLevel == maxLevel || IsThisLocked())
			{
				UpdateUI();
				return;
			}

			// techTree.LevelUp decides whether the purchase succeeds for the current level and
			// star balance.
			if(techTree.LevelUp(currentLevel, GamePlayerStats.StarsCurrency))
			{
				// The increment must come before LevelUp(), which copies currentLevel into
				// GamePlayerStats.
				currentLevel++;
				LevelUp();

				// Unlock effects play only on the first purchase.
				if(currentLevel == 1)
				{
					techTree.PlayUnlockEffects();
				}

				if(currentLevel == maxLevel)
				{
					this.maxedOut = true;
					upgradeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("TT137");

					if(maxedOutEffect != null)
					{
						maxedOutEffect.transform.SetParent(this.transform);
						maxedOutEffect.transform.localPosition = Vector3.zero;
						// The effect is moved to this node and offset by half the rect size. For a
						// 200x100 rect, that is (100, -50). The sound plays only when the effect
						// is assigned.
						maxedOutEffect.transform.localPosition += new Vector3(((RectTransform)transform).rect.width / 2, -((RectTransform)transform).rect.height / 2, 0);
						maxedOutEffect.Play();
						SoundManager.instance.PlaySound("upgrade_tech_max", 1.0f, 128);
					}
				}
				else
				{
					upgradeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("M037") + " " + techTree.CostOfUpgrade(this.currentLevel + 1);

					if(upgradeEffect != null)
					{
						upgradeEffect.transform.SetParent(this.transform);
						upgradeEffect.transform.localPosition = Vector3.zero;
						upgradeEffect.transform.localPosition += new Vector3(((RectTransform)transform).rect.width / 2, -((RectTransform)transform).rect.height / 2, 0);
						upgradeEffect.Play();
						SoundManager.instance.PlaySound("upgrade_tech", 1.0f, 128);
					}
				}

				CheckIfUnlockedNextTier();
				techTree.UpdateUpgradeButton();
				UpdateBonusText();
			}
			else
			{
                // Counts failed upgrade attempts for the pinch system, when one is present and
                // enabled.
                if(PinchSystem.Instance && PinchSystem.Instance.enabled == true)
                {
                    PinchTypeNumber pinch = PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.SpamUpgrade);
                    if(pinch != null)
                    {
                        pinch.NumCurrent += 1;
                    }
                }

				//We should show show a popup that shows the store or shows you an error to tell you we dont have enough stars
				briefingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("M169");
				// Update restores the summary text after 3 seconds.
				errorTimer = 3.0f;
				menuManager.ShowPopUpMenu(PopUpMenu.BUY_PACK);
			}

			// The dependent node is refreshed as well, because its locked state reads this node's
			// level.
			UpdateUI();

			if(iUnlockThis != null)
				iUnlockThis.UpdateUI();
		}

		/// <summary>
		/// Levels up the tech. 
		/// 
		/// This method should be called when the necessary requirements have been used,
		/// this will be called when the
		/// techTree.LevelUp(currentLevel) method returns true
		/// </summary>
		private void LevelUp()
		{
			// Writes currentLevel into GamePlayerStats. This switch must stay in step with
			// InitLevel, which reads the same fields back.
			thumbnailImage.color = Color.white;

			switch(this.techScriptableObject.techType)
			{
			case TechType.GIFTED:
				GamePlayerStats.TechXpMultiplier = this.currentLevel;
				break;
			case TechType.BETA_BLOCKERS:
				GamePlayerStats.TechSwayDecrease = this.currentLevel;
				break;
			case TechType.ZOOM:
				GamePlayerStats.TechZoomIncrease = this.currentLevel;
				break;
			case TechType.CLIP:
				GamePlayerStats.TechClipIncrease = this.currentLevel;
				break;
			case TechType.RELOAD_TIME:
				GamePlayerStats.TechReloadTime = this.currentLevel;
				break;
			case TechType.INFRASTRUCTURE:
				GamePlayerStats.TechEnergyRecovery = this.currentLevel;
				break;
			case TechType.DRONE:
				// On/off techs store true regardless of level; InitLevel maps true back to level
				// 1.
				GamePlayerStats.TechDroneUnlocked = true;
				break;
			case TechType.CASH:
				GamePlayerStats.TechCashMultiplier = this.currentLevel;
				break;
			case TechType.NIGHTVISION:
				GamePlayerStats.TechNightvisionUnlocked = true;
				break;
			case TechType.TAGGING:
				GamePlayerStats.TechTagNumberOfSoldiers = this.currentLevel;
				break;
			case TechType.HOLD_BREATH:
				GamePlayerStats.TechHoldBreathLevel = this.currentLevel;
				break;
			case TechType.PIERCING:
				GamePlayerStats.TechPenetrationLevel = this.currentLevel;
				break;
			case TechType.DRONE_CAMMO:
				GamePlayerStats.TechDroneAccuracyLevel = this.currentLevel;
				break;
			case TechType.GOLD:
				GamePlayerStats.TechGoldMultiplierLevel = this.currentLevel;
				break;
			case TechType.THERMAL:
				GamePlayerStats.TechThermalUnlocked = true;
				break;
			case TechType.WOLF_PACK:
				GamePlayerStats.TechWolfPackSniperLevel = this.currentLevel;
				break;
			case TechType.COOLING:
				GamePlayerStats.TechMinigunCoolingLevel = this.currentLevel;
				break;
			case TechType.SCANNING_SPEED:
				GamePlayerStats.TechScanningSpeedLevel = this.currentLevel;
				break;
			case TechType.DRONE_EVADE:
				GamePlayerStats.TechEvasiveDroneLevel = this.currentLevel;
				break;
			case TechType.DIAMONDS:
				GamePlayerStats.TechDiamondMultiplierLevel = this.currentLevel;
				break;
			case TechType.PLAYER_CAMMO:
				GamePlayerStats.TechPlayerCammoLevel = this.currentLevel;
				break;
			case TechType.FIRE_RATE_25MM:
				GamePlayerStats.Tech25mmRoFLevel = this.currentLevel;
				break;
			case TechType.FIRE_RATE_40MM:
				GamePlayerStats.Tech40mmRoFLevel = this.currentLevel;
				break;
			case TechType.FIRE_RATE_105MM:
				GamePlayerStats.Tech105mmRoFLevel = this.currentLevel;
				break;
			case TechType.FRIENDLY_ARMOR:
				GamePlayerStats.TechFriendliesArmorLevel = this.currentLevel;
				break;
			case TechType.FRIENDLY_DAMAGE:
				GamePlayerStats.TechFriendliesDmgLevel = this.currentLevel;
				break;
			case TechType.DRONE_SPEED:
				GamePlayerStats.TechDroneSpeedLevel = this.currentLevel;
				break;
			case TechType.EPIPEN:
				GamePlayerStats.TechEpipen = this.currentLevel;
				break;
			case TechType.BASE_DAMAGE:
				GamePlayerStats.TechBaseDamage = this.currentLevel;
				break;
			case TechType.DRONE_LIFT:
				GamePlayerStats.TechDroneLiftBoost = this.currentLevel;
				break;
			case TechType.DRONE_EXPLODE:
				GamePlayerStats.TechDroneExplodeOnDeath = true;
				break;
			case TechType.AIR_STRIKE_AOE:
				GamePlayerStats.TechAirStrikeAOE = this.currentLevel;
				break;
			case TechType.AIR_STRIKE_WAIT:
				GamePlayerStats.TechAirStrikeTimeToImpact = this.currentLevel;
				break;
			case TechType.AOE_40MM:
				GamePlayerStats.Tech40mmAOE = this.currentLevel;
				break;
			case TechType.AOE_105MM:
				GamePlayerStats.Tech105mmAOE = this.currentLevel;
				break;
			case TechType.DMG_ARMOR:
				GamePlayerStats.TechHardTargetDamageBoost = this.currentLevel;
				break;
			case TechType.MINIGUN_SPREAD:
				GamePlayerStats.TechMinigunSpreadLevel = this.currentLevel;
				break;
			case TechType.AUTOSCAN_SECRET:
				GamePlayerStats.TechAutoScanSecretUnlocked = true;
				break;
			// Unlisted tech types change no stats.
			default:
				break;
			}
		}

		/// <summary>
		/// A node is locked if its tier is not unlocked yet, or if its prerequisite node is still
		/// at level 0. techTree must be non-null.
		/// </summary>
		public bool IsThisLocked()
		{
			if(!techTree.Unlocked(this.tier))
			{
				return true;
			}
			else if(LockedUntilThisIsUnlocked == null)
			{
				return false;
			}


			//If this node has a dependant node and that node
			//has not been unlocked, this node (which is the
			//dependant node is locked)
			else if(LockedUntilThisIsUnlocked.currentLevel == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Restores the saved level from GamePlayerStats. There is no default branch, so an
		/// unlisted type stays at level 0.
		/// </summary>
		void InitLevel()
		{
			switch(this.techScriptableObject.techType)
			{
			case TechType.GIFTED:
				this.currentLevel = GamePlayerStats.TechXpMultiplier;
				break;
			case TechType.BETA_BLOCKERS:
				this.currentLevel = GamePlayerStats.TechSwayDecrease;
				break;
			case TechType.ZOOM:
				this.currentLevel = GamePlayerStats.TechZoomIncrease;
				break;
			case TechType.CLIP:
				this.currentLevel = GamePlayerStats.TechClipIncrease;
				break;
			case TechType.RELOAD_TIME:
				this.currentLevel = GamePlayerStats.TechReloadTime;
				break;
			case TechType.INFRASTRUCTURE:
				this.currentLevel = GamePlayerStats.TechEnergyRecovery;
				break;
			case TechType.DRONE:
				// Boolean techs count as level 1 when true, matching LevelUp.
				this.currentLevel = GamePlayerStats.TechDroneUnlocked == true ? 1 : 0;
				break;
			case TechType.CASH:
				this.currentLevel = GamePlayerStats.TechCashMultiplier;
				break;
			case TechType.NIGHTVISION:
				this.currentLevel = GamePlayerStats.TechNightvisionUnlocked == true ? 1 : 0; 
				break;
			case TechType.TAGGING:
				this.currentLevel = GamePlayerStats.TechTagNumberOfSoldiers;
				break;
			case TechType.HOLD_BREATH:
				this.currentLevel = GamePlayerStats.TechHoldBreathLevel;
				break;
			case TechType.PIERCING:
				this.currentLevel = GamePlayerStats.TechPenetrationLevel;
				break;
			case TechType.DRONE_CAMMO:
				this.currentLevel = GamePlayerStats.TechDroneAccuracyLevel;
				break;
			case TechType.GOLD:
				this.currentLevel = GamePlayerStats.TechGoldMultiplierLevel;
				break;
			case TechType.THERMAL:
				this.currentLevel = GamePlayerStats.TechThermalUnlocked == true ? 1 : 0; 
				break;
			case TechType.WOLF_PACK:
				this.currentLevel = GamePlayerStats.TechWolfPackSniperLevel;
				break;
			case TechType.COOLING:
				this.currentLevel = GamePlayerStats.TechMinigunCoolingLevel;
				break;
			case TechType.SCANNING_SPEED:
				this.currentLevel = GamePlayerStats.TechScanningSpeedLevel;
				break;
			case TechType.DRONE_EVADE:
				this.currentLevel = GamePlayerStats.TechEvasiveDroneLevel;
				break;
			case TechType.DIAMONDS:
				this.currentLevel = GamePlayerStats.TechDiamondMultiplierLevel;
				break;
			case TechType.PLAYER_CAMMO:
				this.currentLevel = GamePlayerStats.TechPlayerCammoLevel;
				break;
			case TechType.FIRE_RATE_25MM:
				this.currentLevel = GamePlayerStats.Tech25mmRoFLevel;
				break;
			case TechType.FIRE_RATE_40MM:
				this.currentLevel = GamePlayerStats.Tech40mmRoFLevel;
				break;
			case TechType.FIRE_RATE_105MM:
				this.currentLevel =  GamePlayerStats.Tech105mmRoFLevel;
				break;
			case TechType.FRIENDLY_ARMOR:
				this.currentLevel = GamePlayerStats.TechFriendliesArmorLevel;
				break;
			case TechType.FRIENDLY_DAMAGE:
				this.currentLevel = GamePlayerStats.TechFriendliesDmgLevel;
				break;
			case TechType.DRONE_SPEED:
				this.currentLevel = GamePlayerStats.TechDroneSpeedLevel;
				break;
			case TechType.EPIPEN:
				this.currentLevel = GamePlayerStats.TechEpipen;
				break;
			case TechType.BASE_DAMAGE:
				this.currentLevel = GamePlayerStats.TechBaseDamage;
				break;
			case TechType.DRONE_LIFT:
				this.currentLevel = GamePlayerStats.TechDroneLiftBoost;
				break;
			case TechType.DRONE_EXPLODE:
				this.currentLevel = GamePlayerStats.TechDroneExplodeOnDeath == true ? 1 : 0;
				break;
			case TechType.AIR_STRIKE_AOE:
				this.currentLevel = GamePlayerStats.TechAirStrikeAOE;
				break;
			case TechType.AIR_STRIKE_WAIT:
				this.currentLevel = GamePlayerStats.TechAirStrikeTimeToImpact;
				break;
			case TechType.AOE_40MM:
				this.currentLevel = GamePlayerStats.Tech40mmAOE;
				break;
			case TechType.AOE_105MM:
				this.currentLevel = GamePlayerStats.Tech105mmAOE;
				break;
			case TechType.DMG_ARMOR:
				this.currentLevel = GamePlayerStats.TechHardTargetDamageBoost;
				break;
			case TechType.MINIGUN_SPREAD:
				this.currentLevel = GamePlayerStats.TechMinigunSpreadLevel;
				break;
			case TechType.AUTOSCAN_SECRET:
				this.currentLevel = GamePlayerStats.TechAutoScanSecretUnlocked == true ? 1 : 0;
				break;
			}
		}

		/// <summary>
		/// Unlocks at most one new tier per purchase, and never beyond NumberOfTiers.
		/// </summary>
		private void CheckIfUnlockedNextTier()
		{
			if(techTree.CurrentUnlockedTier >= techTree.NumberOfTiers)
			{
				return;
			}

			// techTree.Unlocked decides whether the next tier's condition is now met.
			if(techTree.Unlocked(techTree.CurrentUnlockedTier + 1))
			{
				techTree.UnlockTier(techTree.CurrentUnlockedTier + 1);
			}
			this.UpdateUI(); //to update effect
		}

		/// <summary>
		/// Returns the per-level modifier table for this tech type. A null return makes
		/// UpdateBonusText fall back to plain text.
		/// </summary>
		private float[] GetModifier()
		{
			switch(this.techScriptableObject.techType)
			{
			case TechType.GIFTED:
				return TechModifiers.xpMultiplier;
			case TechType.BETA_BLOCKERS:
				return TechModifiers.swayDecrease;
			case TechType.ZOOM:
				return TechModifiers.zoomIncrease;
			case TechType.CLIP:
				return TechModifiers.clipIncrease;
			case TechType.RELOAD_TIME:
				return TechModifiers.reloadTimeDecrease;
			case TechType.INFRASTRUCTURE:
				return TechModifiers.energyTimeDecrease;
			case TechType.DRONE:
				return null;
			case TechType.CASH:
				return TechModifiers.cashMultiplier;
			case TechType.NIGHTVISION:
				//not in this version, no point in having this in tech tree
				return null;
			case TechType.TAGGING:
				return null;
			case TechType.HOLD_BREATH:
				return TechModifiers.holdBreathIncrease;
			case TechType.PIERCING:
				return TechModifiers.penetratingBulletHits;
			case TechType.DRONE_CAMMO:
				return TechModifiers.droneAccuracyDecrease;
			case TechType.GOLD:
				return TechModifiers.goldMultiplier;
			case TechType.THERMAL:
				return null;
			case TechType.WOLF_PACK:
				return TechModifiers.numberOfWolfPackSnipers;
			case TechType.COOLING:
				return TechModifiers.minigunCooling;
			case TechType.SCANNING_SPEED:
				return TechModifiers.scanSpeedDecrease;
			case TechType.DRONE_EVADE:
				// DRONE_EVADE and DRONE_CAMMO return the same table.
				return TechModifiers.droneAccuracyDecrease;
			case TechType.DIAMONDS:
				return TechModifiers.diamondMultiplier;
			case TechType.PLAYER_CAMMO:
				return TechModifiers.enemyAccuracyDecrease;
			case TechType.FIRE_RATE_25MM:
				// The three fire rate techs share one table, as do AOE_40MM and AOE_105MM further
				// down.
				return TechModifiers.rateOfFireGunShip;
			case TechType.FIRE_RATE_40MM:
				return TechModifiers.rateOfFireGunShip;
			case TechType.FIRE_RATE_105MM:
				return TechModifiers.rateOfFireGunShip;
			case TechType.FRIENDLY_ARMOR:
				return TechModifiers.friendlyArmorIncrease;
			case TechType.FRIENDLY_DAMAGE:
				return TechModifiers.friendlyDamageIncrease;
			case TechType.DRONE_SPEED:
				return TechModifiers.droneSpeed;
			case TechType.EPIPEN:
				return null;
			case TechType.BASE_DAMAGE:
				return TechModifiers.baseDamageIncrease;
			case TechType.DRONE_LIFT:
				return null;
			case TechType.DRONE_EXPLODE:
				return null;
			case TechType.AIR_STRIKE_AOE:
				return TechModifiers.airStrikeAoEIncrease;
			case TechType.AIR_STRIKE_WAIT:
				return TechModifiers.airStrikeWaitTimeDecrease;
			case TechType.AOE_40MM:
				return TechModifiers.areamDamageGunShip;
			case TechType.AOE_105MM:
				return TechModifiers.areamDamageGunShip;
			case TechType.DMG_ARMOR:
				return TechModifiers.vehicleDamageIncrease;
			case TechType.MINIGUN_SPREAD:
				return TechModifiers.miniGunSpreadReduction;
			case TechType.AUTOSCAN_SECRET:
				return null;
			default:
				return null;
			}
		}
	}
