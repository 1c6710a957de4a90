/*
 * Runs the chest-opening screen. At Start it takes over the keys collected in the sniper mode,
 * splits the inspector treasures into a normal pool and a jackpot pool, and draws the jackpot
 * slots shown on screen. Update sends each tap or click either to picking a chest, when no chest
 * is current, or to the current ChestController's movement state. Each opening goes through
 * HandleOpeningTreasure, which rolls for a jackpot, spends a key and gives the chest one treasure
 * taken out of its pool. GetMoreKeys and WatchMovie add keys, capped at the number of unopened
 * chests.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using tactical.misc;
using tactical.gamemode.sniper;
using UnityEngine.UI;
using tactical.sound;
using tactical.gamemode;
using UnityEngine.SceneManagement;

namespace tactical.menu.chestOpening
{
	public class ChestHandler : MonoBehaviour 
	{
		[SerializeField]
		ChestContent[] myRandomTreasures;  //Thisconstains all possible treasures and is set in inspector
		[SerializeField]
		GameObject getMoreKeysContainer;
		[SerializeField]
		GameObject popUpBuyDiamondsMenu;
		
		[SerializeField]
		MeshRenderer keyMeshes; // are all the arrows above the chests
		[SerializeField]
		Animator keyMissingIndicator;
		[SerializeField]
		Image[] jackpotRepresentation;  //set in inspector, should be images that show the possible jackpot rewards
		[SerializeField]
		Image[] checkMarks;  //The images that get hidden when found or got the jackpots
		
		[SerializeField]
		AudioClip noKeySound;
		[SerializeField]
		int maxJackpots = 3;
		
		[SerializeField]
		int chanceOfJackpotInPercentage = 20;

		/// <summary>
		/// Replaced in Start. Each opening lowers it by one, and purchases raise it, clamped to the
		/// number of unopened chests.
		/// </summary>
		int keys = 3;
		
		[SerializeField]
		Button continueButton;
		[SerializeField]
		ParticleSystem BuyDimondsEffect1;
		[SerializeField]
		ParticleSystem BuyDimondsEffect2;
		
		[SerializeField]
		ParticleSystem WatchAddDimondsEffect1;
		[SerializeField]
		ParticleSystem WatchAddDimondsEffect2;
		[SerializeField]
		Button useAllButton;
		/// <summary>
		/// Jackpot slots drawn in Start, kept for display. myNotUsedRandomJackpots holds the same
		/// instances and loses each one as it is handed out.
		/// </summary>
		List<ChestContent>  myRandomJackpotTreasures = new List<ChestContent>();
		List<ChestContent> myNotUsedRandomJackpots = new List<ChestContent>(); //Holds treasures that are not handed out yet

		List<ChestContent> myJackpotTreasures = new List<ChestContent>();
		/// <summary>
		/// GiveTreasure removes each entry it hands out, so a normal treasure is given at most once
		/// while this screen is alive.
		/// </summary>
		List<ChestContent> myNormalTreasures = new List<ChestContent>();
		/// <summary>
		/// Set while the no-key sound plays so repeated taps do not stack it. CountdownForSound
		/// clears it.
		/// </summary>
		bool playingSound = false;
		
		[SerializeField]
		Sprite goldImage;
		[SerializeField]
		Sprite cashImage; //the money icon
		[SerializeField]
		Sprite rubiesImage; // the ruby icon
		[SerializeField]
		Sprite techImage; //tech icon
		[SerializeField]
		Sprite goldBackgroundImage;  //gold background panel
		[SerializeField]
		Sprite cashBackgroundImage; //cash background panel
		[SerializeField]
		Sprite techBackgroundImage; //tech background panel
		[SerializeField]
		Sprite JackpotBackgroudImage; //The jackpot background panel
		
		[SerializeField]
		Sprite airStrikeImage;
		[SerializeField]
		Sprite addMarkerImage;
		[SerializeField]
		Sprite damageBoostImage;
		[SerializeField]
		Sprite followTargetImage;
		[SerializeField]
		Sprite wolfPackImage;
		[SerializeField]
		Sprite penetratingBulletImage;
		
		[SerializeField]
		PrizeController prizeController;
		[SerializeField]
		Text keyRepresentationText;
		ChestController[] myChests;
		/// <summary>
		/// Jackpots rolled so far. CalculateIfJackpot compares this with maxJackpots.
		/// </summary>
		int numberOfJackpotsPlayed = 0;
		
		/// <summary>
		/// Counts every opening, jackpot or not. It is incremented at the end of
		/// CalculateIfJackpot, so HandleOpeningTreasure's remaining-chest check already sees the
		/// new value.
		/// </summary>
		int numberOfOpenedChests = 0;

		/// <summary>
		/// Copied from prizeController in Start. GetMoreKeys checks it against the player's
		/// balance.
		/// </summary>
		eCurrency keyCurrency;
		int keyCost;
		/// <summary>
		/// Chest being interacted with. While it is set, Update drives that chest's states instead
		/// of selecting a new chest.
		/// </summary>
		ChestController myCurrentChest;
		public enum eContent
		{
			GOLD,
			CASH,
			RUBIES,
			TECH,
			AIR_STRIKE,
			ADD_MARKER,
			DAMAGE_BOOST,
			FOLLOW_TARGET,
			WOLF_PACK,
			PENETRATING_BULLET
		}

		[System.Serializable]
		public class ChestContent
		{
			public eContent content;
			public int value;
			public bool isJackpot;
			public float chapterMultiplication;
			/// <summary>
			/// Slot position, set in Start only for the jackpot copies. It picks the matching check
			/// mark.
			/// </summary>
			[HideInInspector]
			public int index;
		}
		[HideInInspector]
		public int numberOfChestsOpeningRightNow;

		private bool firstFrame = true;

		public Button ContinueButton
		{
			get { return continueButton; }
		}

		void Start () 
		{
			// The length of this array is the total chest count used in every remaining-chest
			// calculation below.
			myChests = GetComponentsInChildren<ChestController>();
		
			foreach(Button button in getMoreKeysContainer.GetComponentsInChildren<Button>())
			{
				button.interactable = false;
			}

			keyCost = prizeController.Cost;
			keyCurrency = prizeController.Currency;
			
			// The keys carry over unless this is the drone tutorial level and the preference key
			// already exists; in that case the player starts with zero keys.
			bool tut = GamePlayerStats.IsTutorialDroneLevel; 
			
			keys = 0;
			if(tut == false || !UnityEngine.PlayerPrefs.HasKey("hasPlayedSecretTutorial"))
			{
				keys = SniperGamePlayer.KeysCollected;
			}
			
			// With no keys the purchase buttons are enabled; otherwise continue stays locked.
			// UpdateKeyRepresentation below sets continue and use-all again from the same count.
			if(keys == 0)
			{
				foreach(Button button in getMoreKeysContainer.GetComponentsInChildren<Button>())
				{
					button.interactable = true;
				}
				useAllButton.interactable = false;
			}
			else
			{
				continueButton.interactable = false;
			}

			if(tut == true)
			{
				// Creates the preference key, so a later tutorial visit starts with zero keys.
				UnityEngine.PlayerPrefs.SetInt("hasPlayedSecretTutorial", 0);
			}

			// The collected keys are consumed here, so they are not granted again on the next
			// visit.
			SniperGamePlayer.KeysCollected = 0;
			GamePlayerStats.IsTutorialDroneLevel = false;
			UpdateKeyRepresentation();

			//Sort all possible treasures in normal and jackpots

			for( int i = 0; i < myRandomTreasures.Length; i ++)
			{
				if(myRandomTreasures[i].isJackpot == true)
				{
					myJackpotTreasures.Add(myRandomTreasures[i]);
				}
				else
				{
					myNormalTreasures.Add(myRandomTreasures[i]);
				}
			}

			//Just Add as many jackpots as wanted
			for(int i = 0; i < maxJackpots; i ++)
			{
				// Draws with replacement, so two slots can hold the same reward. It needs at least
				// one jackpot treasure in the inspector array.
				int temp = Random.Range(0, myJackpotTreasures.Count);
				// A separate copy for each slot lets GiveTreasure remove one slot by reference
				// without touching another slot that holds the same reward. chapterMultiplication
				// is not copied.
				ChestContent chestContent = new ChestContent();
				chestContent.content = myJackpotTreasures[temp].content;
				chestContent.isJackpot = myJackpotTreasures[temp].isJackpot;
				chestContent.value = myJackpotTreasures[temp].value;
				chestContent.index = i;
				myNotUsedRandomJackpots.Add(chestContent);
				myRandomJackpotTreasures.Add(chestContent); //Save another instance of the jackpot that is actually used
			}
			// No jackpot has been handed out yet, so every check mark ends up transparent.
			UpdateJackpotRepresentation();
		}

		void OnDestroy()
		{
		}

		//Hand out a treasure
		void TryToSelectChest()
		{
			// An opened chest is released instead of picked, so the next tap selects again.
			if(myCurrentChest.IsOpened)
			{
				myCurrentChest = null;
				return;
			}
			else
			{
				myCurrentChest.PickThisChest();
			}
		}

		/// <summary>
		/// Draws one treasure from the pool chosen by the jackpot roll and removes it, so no entry
		/// repeats; that pool must not be empty. The chest then gets the treasure and a panel whose
		/// icon and background follow the content type. Rubies reuse the gold background, and the
		/// last six types share the jackpot background.
		/// </summary>
		void GiveTreasure(bool isJackpot)
		{
			ChestContent content;

			if(isJackpot == true)
			{
				int temp = Random.Range(0, myNotUsedRandomJackpots.Count);
				content = myNotUsedRandomJackpots[temp];
				myNotUsedRandomJackpots.Remove(myNotUsedRandomJackpots[temp]); //Treasure is handed out remove
			}
			else
			{
				int temp = Random.Range(0, myNormalTreasures.Count);
				content = myNormalTreasures[temp];
				myNormalTreasures.Remove(myNormalTreasures[temp]);
			}

			myCurrentChest.SetTreasure(content, isJackpot);

			switch(content.content)
			{
				case ChestHandler.eContent.CASH:
					myCurrentChest.SetPanelInfo(cashImage, cashBackgroundImage,content.value.ToString());
					break;
				
				case ChestHandler.eContent.GOLD:
					myCurrentChest.SetPanelInfo(goldImage, goldBackgroundImage, content.value.ToString());
					break;
				
				case ChestHandler.eContent.RUBIES:
					myCurrentChest.SetPanelInfo(rubiesImage, goldBackgroundImage, content.value.ToString());
					break;
				
				case ChestHandler.eContent.TECH:
					myCurrentChest.SetPanelInfo(techImage, techBackgroundImage, content.value.ToString());
					break;
				
				case ChestHandler.eContent.AIR_STRIKE:
					myCurrentChest.SetPanelInfo(airStrikeImage, JackpotBackgroudImage, content.value.ToString());
					break;
				case ChestHandler.eContent.ADD_MARKER:
					myCurrentChest.SetPanelInfo(addMarkerImage, JackpotBackgroudImage, content.value.ToString());
				break;

				case ChestHandler.eContent.DAMAGE_BOOST:
				myCurrentChest.SetPanelInfo(damageBoostImage, JackpotBackgroudImage, content.value.ToString());
				break;

				case ChestHandler.eContent.FOLLOW_TARGET:
				myCurrentChest.SetPanelInfo(followTargetImage, JackpotBackgroudImage, content.value.ToString());
				break;
			
				case ChestHandler.eContent.WOLF_PACK:
				myCurrentChest.SetPanelInfo(wolfPackImage, JackpotBackgroudImage, content.value.ToString());
				break;

				case ChestHandler.eContent.PENETRATING_BULLET:
				myCurrentChest.SetPanelInfo(penetratingBulletImage, JackpotBackgroudImage, content.value.ToString());
				break;
			}
		}

		/// <summary>
		/// Order matters: CalculateIfJackpot first increments numberOfOpenedChests, so the
		/// remaining-chest test already counts this chest. Example with 9 chests: using the last
		/// key on the ninth chest gives 9 opened, and the buy buttons stay disabled. Using it on
		/// the fifth gives 5 &lt; 9, and they are enabled again.
		/// </summary>
		void HandleOpeningTreasure()
		{
			bool isJackpot = false;
			CalculateIfJackpot(ref isJackpot);
			
			keys --;

			if(keys == 0)
			{
				continueButton.interactable = true;
				useAllButton.interactable = false;
				if(numberOfOpenedChests < myChests.Length)
				{
					foreach(Button button in getMoreKeysContainer.GetComponentsInChildren<Button>())
					{
						button.interactable = true;
					}
				}
			}
			
			UpdateKeyRepresentation();
			GiveTreasure(isJackpot);
		}

		void HandleAllOpeningTreasure()
		{
			bool isJackpot = false;
			CalculateIfJackpot(ref isJackpot);
			GiveTreasure(isJackpot);
		}

		/// <summary>
		/// Sends every chest back first, then opens one random idle chest per key. The loop count
		/// is read from keys once, because HandleOpeningTreasure lowers keys on each pass. The loop
		/// also stops when no idle chest is left. Example: 2 keys and 4 idle chests open 2 of them
		/// at random.
		/// </summary>
		public void OpenAllChests()
		{
			List<ChestController> idleChests = new List<ChestController>();

			for( int i = 0; i < myChests.Length; i ++)
			{
				// Reuses the shared myCurrentChest field. Afterwards it points to the last chest
				// handled, and Update follows that chest's state.
				myCurrentChest = myChests[i];
				myCurrentChest.StartMovingBack();

				if(myCurrentChest.IsOpened == true || myCurrentChest.IsOpening == true)
				{
					continue;
				}
				else
				{
					idleChests.Add(myCurrentChest);
				}
			}

			for( int i = keys; i > 0; i --)
			{
				int index = Random.Range(0, idleChests.Count);
				myCurrentChest = idleChests[index];

				HandleOpeningTreasure();
				myCurrentChest.OpenChest();

				idleChests.RemoveAt(index);

				if(idleChests.Count == 0)
				{
					break;
				}
			}
		}

		void Update () 
		{
			// Starts the fullscreen fader once, on the first frame.
			if(firstFrame == true)
			{
				FullscreenFader.FadeOut(1f);
				firstFrame = false;
			}
			
			// A chest in none of the three movement states is released, so the next tap can select
			// again.
			if(myCurrentChest != null)
			{
					if(myCurrentChest.IsLerpingToMiddle == true)
					{
						HandleMovingToMiddle();
					}
					else if(myCurrentChest.IsInMiddle == true)
					{
						CheckIfWannaOpenChest();
					}
					else if(myCurrentChest.IsLerpingBack == true)
					{
						HandleMovingBack();
					}
					else
					{
						myCurrentChest = null;
					}
			}
			else if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// On Android and iPhone only the first touch's Began phase is read; other
				// platforms read the left mouse button.
				if(Input.touchCount > 0)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Began)
					{
						Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch( 0 ).position);
						HandleSelectChest(ray);
					}
				}
			}
			else if(Input.GetMouseButtonDown(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				HandleSelectChest(ray);
			}
		}

		/// <summary>
		/// Compares the physics hit with each chest's collider, so hits on anything else are
		/// ignored. With keys, the hit chest becomes current. Without keys, the no-key sound plays,
		/// at most once per CountdownForSound window.
		/// </summary>
		void HandleSelectChest(Ray r)
		{
			RaycastHit hit;

			if(Physics.Raycast(r, out hit))
			{
				for( int i = 0; i < myChests.Length; i ++)
				{
					if(hit.collider == myChests[i].GetComponent<Collider>())
					{
						if(keys > 0)
						{
							myCurrentChest = hit.collider.transform.GetComponent<ChestController>();

							TryToSelectChest();
							return;
						}
						else
						{
							if(!playingSound)
							{
								playingSound = true;
								SoundManager.instance.PlaySound(noKeySound, 0.5f, 128);
								StartCoroutine(CountdownForSound());
							}
						}
					}
				}
			}

			
		}

		/// <summary>
		/// Runs while the chest sits in the middle. A tap anywhere sends an opened chest back;
		/// otherwise HandleOpenChest decides from where the tap lands.
		/// </summary>
		void CheckIfWannaOpenChest()
		{
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if(Input.touchCount > 0)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Began)
					{
						if(myCurrentChest.IsOpened == true)
						{
							myCurrentChest.StartMovingBack();
							return;
						}
						Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch( 0 ).position);
						HandleOpenChest(ray);
					}
				}
			}
			else if(Input.GetMouseButtonDown(0))
			{
				if(myCurrentChest.IsOpened == true)
				{
					myCurrentChest.StartMovingBack();
					return;
				}
				
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				HandleOpenChest(ray);
			}
		}
		
		/// <summary>
		/// Tests the ray only against the current chest's collider, up to 500 units. A hit opens
		/// the chest unless it is already opening, and a miss sends it back.
		/// </summary>
		void HandleOpenChest(Ray r)
		{
			RaycastHit hit;

			if(myCurrentChest.GetComponent<Collider>().Raycast(r, out hit, 500))
			{
				if(myCurrentChest.IsOpening == false)
				{
					HandleOpeningTreasure();
					myCurrentChest.OpenChest();
				}
			}
			else
			{
				myCurrentChest.StartMovingBack();
			}
		}

		/// <summary>
		/// A tap during the move to the middle calls MoveToMiddle, and the chest stays current.
		/// </summary>
		void HandleMovingToMiddle()
		{
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if(Input.touchCount > 0)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Began)
					{
						myCurrentChest.MoveToMiddle();
					}
				}
			}
			else if(Input.GetMouseButtonDown(0))
			{
				myCurrentChest.MoveToMiddle();
			}
		}
		
		/// <summary>
		/// A tap during the move back calls MoveBack and releases the chest, so the following tap
		/// selects a chest again.
		/// </summary>
		void HandleMovingBack()
		{
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if(Input.touchCount > 0)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Began)
					{
						myCurrentChest.MoveBack();
						myCurrentChest = null;
					}
				}
			}
			else if(Input.GetMouseButtonDown(0))
			{
				myCurrentChest.MoveBack();
				myCurrentChest = null;
			}
		}

		/// <summary>
		/// Only checks that the balance covers keyCost; nothing is deducted here. Too little cash
		/// or gold returns silently. Too few rubies opens the buy-diamonds pop-up when one is
		/// assigned.
		/// </summary>
		public void GetMoreKeys(int numberOfKeys)
		{
			switch(keyCurrency)
			{
				case eCurrency.CASH:
				if(GamePlayerStats.CashCurrency < keyCost)
				{
					return;
				}
				break;

				case eCurrency.GOLD:
				if(GamePlayerStats.GoldCurrency < keyCost)
				{
					return;
				}
				break;

				case eCurrency.RUBIES:
				if(GamePlayerStats.RubyCurrency < keyCost)
				{
					if(popUpBuyDiamondsMenu != null)
					{
						popUpBuyDiamondsMenu.SetActive(true);
					}
					return;
				}
				break;

			}

			if(keys != 9) // No certain reason that the maximum must be nine, This is a for of a lazy solution :)
			{
				keys = keys + numberOfKeys;
			
				//particle effect for when spending rubies
				if(BuyDimondsEffect1){ BuyDimondsEffect1.Play(true);}
				if(BuyDimondsEffect2){ BuyDimondsEffect2.Play(true);}
				
				foreach(Button button in getMoreKeysContainer.GetComponentsInChildren<Button>())
				{
					button.interactable = false;
				}
			}
			// Caps keys at the unopened chests. Example: 9 chests, 7 opened, 0 keys, buying 3
			// gives 3, which is clamped to 2.
			if(keys > (myChests.Length - numberOfOpenedChests))
			{
				keys = (myChests.Length - numberOfOpenedChests);      //Should not be able to pick more
			}
			UpdateKeyRepresentation();
		}

		/// <summary>
		/// Same key grant and cap as GetMoreKeys, with no balance check and its own particle
		/// effects.
		/// </summary>
		public void WatchMovie(int numberOfKeys)
		{
			if(keys != 9) // No certain reason that the maximum must be nine, This is a for of a lazy solution :)
			{
				keys = keys + numberOfKeys;

				if(WatchAddDimondsEffect1){ WatchAddDimondsEffect1.Play(true);}
				if(WatchAddDimondsEffect2){ WatchAddDimondsEffect2.Play(true);}
				foreach(Button button in getMoreKeysContainer.GetComponentsInChildren<Button>())
				{
					button.interactable = false;
				}
			}
			if(keys > (myChests.Length - numberOfOpenedChests))
			{
				keys = (myChests.Length - numberOfOpenedChests);      //Should not be able to pick more
			}
			UpdateKeyRepresentation();
		}

		public void GoBackToMenu()
		{
			OnBlackScreenContinue();
		}

		/// <summary>
		/// Rolls 0–99 and counts a jackpot when the roll is below chanceOfJackpotInPercentage, so
		/// 20 means rolls 0–19. Example: 9 chests, 6 opened, 0 of 3 jackpots played gives 3 == 3,
		/// which forces a jackpot. With 9 or more chests opened no band runs, and isJackpot keeps
		/// the caller's false. The opened count is always incremented.
		/// </summary>
		void CalculateIfJackpot(ref bool isJackpot)
		{
			int random;

			if(numberOfOpenedChests < 3)
			{
				random = Random.Range(0, 100);

				int numberOfRemainingChests = myChests.Length - numberOfOpenedChests;
				int maxJackPotsLeftToPlay = maxJackpots - numberOfJackpotsPlayed;

				if(numberOfRemainingChests == maxJackPotsLeftToPlay)
				{
					// Overwrites the field itself, so every later roll on this screen also uses
					// 100.
					chanceOfJackpotInPercentage = 100;
				}

				if(chanceOfJackpotInPercentage > random)
				{
					isJackpot = true;
					numberOfJackpotsPlayed ++;
				}
				else
				{
					isJackpot = false;
				}
			}
			else if(numberOfOpenedChests < 6)
			{
				random = Random.Range(0, 100);
				int numberOfRemainingChests = myChests.Length - numberOfOpenedChests;
				int maxJackPotsLeftToPlay = maxJackpots - numberOfJackpotsPlayed;

				if(numberOfRemainingChests == maxJackPotsLeftToPlay)
				{
					chanceOfJackpotInPercentage = 100;
				}

				if(chanceOfJackpotInPercentage > random)
				{
					// In this band a jackpot is only counted while fewer than maxJackpots have
					// been played.
					if(maxJackpots > numberOfJackpotsPlayed)
					{
						isJackpot = true;
						numberOfJackpotsPlayed ++;
					}
					else
					{
						isJackpot = false;
					}
				}
				else
				{
					isJackpot = false;
				}
			}
			else if(numberOfOpenedChests < 9)
			{
				random = Random.Range(0, 100);
				int numberOfRemainingChests = myChests.Length - numberOfOpenedChests;
				int maxJackPotsLeftToPlay = maxJackpots - numberOfJackpotsPlayed;

				if(numberOfRemainingChests == maxJackPotsLeftToPlay)
				{
					chanceOfJackpotInPercentage = 100;
				}

				if(chanceOfJackpotInPercentage > random)
				{

					if(maxJackpots > numberOfJackpotsPlayed)
					{
						isJackpot = true;
						numberOfJackpotsPlayed ++;
					}
					else
					{
						isJackpot = false;
					}
				}
				else
				{
					isJackpot = false;
				}
			}
			numberOfOpenedChests ++;
		}

		/// <summary>
		/// Besides the label, it sets continue and use-all from the key count, overriding what
		/// earlier code set. Zero keys enables continue and disables use-all; any other count does
		/// the reverse.
		/// </summary>
		void UpdateKeyRepresentation()
		{
			if(keyRepresentationText != null)
			{
				keyRepresentationText.text = "X " + keys.ToString();
			}
			else
			{
				Debug.LogError("keyRepresentationText is null");
			}

			if(keys == 0)
			{
				continueButton.interactable = true;
				useAllButton.interactable = false;
			}
			else
			{
				continueButton.interactable = false;
				useAllButton.interactable = true;
			}
		}


		/// <summary>
		/// Slot i of jackpotRepresentation and checkMarks shows jackpot slot i, so both arrays need
		/// at least maxJackpots entries. Every check mark is made opaque, then the marks of
		/// jackpots not yet handed out are made transparent. Only the marks of jackpots already
		/// given stay visible.
		/// </summary>
		public void UpdateJackpotRepresentation()
		{
			for( int i = 0; i < myRandomJackpotTreasures.Count;i ++)
			{
				switch(myRandomJackpotTreasures[i].content)
				{
					case ChestHandler.eContent.CASH:
						jackpotRepresentation[i].sprite = cashImage;
						break;
					
					case ChestHandler.eContent.GOLD:
						jackpotRepresentation[i].sprite = goldImage;
						break;
					
					case ChestHandler.eContent.RUBIES:
						jackpotRepresentation[i].sprite = rubiesImage;
						break;
					
					case ChestHandler.eContent.TECH:
						jackpotRepresentation[i].sprite = techImage;
						break;
					
					case ChestHandler.eContent.AIR_STRIKE:
						jackpotRepresentation[i].sprite = airStrikeImage;
						break;
				
					case ChestHandler.eContent.ADD_MARKER:
						jackpotRepresentation[i].sprite = addMarkerImage;
						break;

						case ChestHandler.eContent.DAMAGE_BOOST:
						jackpotRepresentation[i].sprite = damageBoostImage;
						break;

						case ChestHandler.eContent.FOLLOW_TARGET:
						jackpotRepresentation[i].sprite = followTargetImage;
						break;

						case ChestHandler.eContent.WOLF_PACK:
						jackpotRepresentation[i].sprite = wolfPackImage;
						break;

						case ChestHandler.eContent.PENETRATING_BULLET:
						jackpotRepresentation[i].sprite = penetratingBulletImage;
						break;
				}

				Color color =  checkMarks[i].gameObject.GetComponent<Image>().color;
				checkMarks[i].gameObject.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 1);
			}

			//The hide the checkmarks that are not in the game
			for(int i = 0; i < myNotUsedRandomJackpots.Count; i++)
			{
				Color color =  checkMarks[myNotUsedRandomJackpots[i].index].gameObject.GetComponent<Image>().color;
				checkMarks[myNotUsedRandomJackpots[i].index].gameObject.GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0);
			}
		}

		/// <summary>
		/// Sets the MenuManager goDirectly flag for the panel the player came from, checking the
		/// mission panel first, then loads MainMenu.
		/// </summary>
		void OnBlackScreenContinue()
		{
			string sceneToLoad = "MainMenu";
	
			// We test ugly here to see if we came from the map selection screen, if so go there directly
			if (MenuManager.cameFromMissionPanel == true)
	    	{
	        	MenuManager.goDirectlyToMissionPanel = true;
	    	}
	    	// Or maybe from the new WarEffortPanel.cs, then we want to go directly here
	    	else if (MenuManager.cameFromWarEffortPanel == true)
	    	{
	        	MenuManager.goDirectlyToWarEffortPanel = true;
	    	}

			if(!string.IsNullOrEmpty(sceneToLoad))
	    	{
	        	SceneManager.LoadScene(sceneToLoad);
	    	}
		}

		/// <summary>
		/// Clears playingSound after 80% of the clip length, so the no-key sound can restart
		/// shortly before the clip ends.
		/// </summary>
		IEnumerator CountdownForSound()
		{
			yield return new WaitForSeconds(noKeySound.length * 0.8f);
			playingSound = false;
		}
		/// <summary>
		/// ChestTutorial reads this each frame to wait until all keys are spent.
		/// </summary>
		public int GetNumKeys()
		{
			return keys;
		}
	}
}
