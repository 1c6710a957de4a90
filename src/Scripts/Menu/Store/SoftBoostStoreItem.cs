/*
 * Runs one soft-boost product tile in the store. Initialize copies a store-filled description into
 * the UI, shows the current owned count for the product type, chooses between the buy and free
 * buttons by tutorial state, and wires their click handlers. A buy click goes to whichever store
 * menu instance exists, which calls UpdateGame on success to add the bought amount to the matching
 * GamePlayerStats counter and save. A free click calls GetFree, which adds a fixed amount.
 * Counters live in static GamePlayerStats members, so every tile of the same type shares them.
 */
using System;
using Facebook.Unity;
using SmartLocalization;
using tactical.gamemode;
using tactical.menu.pinch;
using tactical.misc;
using tactical.persistentstorage;
using tactical.sound;
using tactical.softboost;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.UI;

namespace tactical.menu.store
{
	public class SoftBoostStoreItem : MonoBehaviour
	{				
		[SerializeField]
		private Text productNameText;
		
		[SerializeField]
		private Text buttonText;

		[SerializeField]
		private Text amountText;

		[SerializeField] 
		private Text availabilityText;

		[SerializeField] 
		private Text descriptionText;

		[SerializeField]
		private Image image;

		[SerializeField]
		private Button buyButton;

		[SerializeField]
		private Button freeButton;

		/// <summary>
		/// Local offset for the instantiated mesh icon under this object.
		/// </summary>
		[SerializeField]
		private Vector3 localIconPosition = new Vector3(0, -14, 0);

		[SerializeField] GameObject mesh;
		
		public StoreProductType ProductType { get; set; }
		
		public UnityEngine.Purchasing.Product Product;

		/// <summary>
		/// Units granted per purchase, copied from the description; UpdateGame truncates it to int.
		/// </summary>
		private float amount;

		private float price;
		
		public float Price { get { return price; } }

		private MenuTutorial menuTutorial;

		private SoftBoostButtonControl softBoostButtonControl;
		
		/// <summary>
		/// pauseGame is only used when isIngame is true, and must then be non-null, since the buy
		/// button calls CloseSoftboostPanel on it.
		/// </summary>
		public void Initialize(StoreProductInfo.SoftBoostProductDesc desc, PauseGame pauseGame = null, bool isIngame = false)
		{
			softBoostButtonControl = FindObjectOfType<SoftBoostButtonControl>();
			
			gameObject.name = desc.Name;
			productNameText.text = desc.Name;
			
			if(descriptionText)
			{
				descriptionText.text = desc.Description;
			}

			buttonText.text = desc.Currency + " " + desc.Price;
			// Availability is shown as a percent, e.g. 20 gives "20% Free".
			availabilityText.text = desc.Availability + "% Free";
			amount = desc.Amount;
	
			if (desc.image != null)
			{
				if(image != null)
				{
					image.sprite = desc.image;
				}
			}

			price = desc.Price;

			// Only runs when a mesh is assigned in the Inspector. The field is then replaced with
			// the new instance of desc.mesh, so the assigned object is only checked for null.
			if (mesh != null)
			{
				mesh = Instantiate(desc.mesh, gameObject.transform);
				mesh.transform.localPosition = localIconPosition;
			}

			menuTutorial = FindObjectOfType<MenuTutorial>();

			if (menuTutorial != null)
			{
				// Before the tutorial is done the tile offers the free button instead of the buy
				// button; otherwise the prefab's own button states are left as they are.
				if (!menuTutorial.TutorialDone())
				{
					buyButton.gameObject.SetActive(false);
					freeButton.gameObject.SetActive(true);
				}
			}
			
			// Types with a counter show it and, for most, hand the free button to the tutorial;
			// any value outside the listed ones throws.
			switch (ProductType)
			{
				case StoreProductType.PRODUCT_NOT_SET:
                    break;
				case StoreProductType.PRODUCT_CASH:
                    break;
				case StoreProductType.PRODUCT_EXTENDED_FOCUS:
                    break;
				case StoreProductType.PRODUCT_PIERCING_BULLETS:
					amountText.text = GamePlayerStats.PenetratingBulletCount.ToString();
					
					if (menuTutorial != null)
					{
						menuTutorial.penetratingBulletsButton = freeButton;
					}

					break;
				case StoreProductType.PRODUCT_NIGHT_VISION:
					break;
				case StoreProductType.PRODUCT_AIR_STRIKE:
					amountText.text = GamePlayerStats.AirStrikeCount.ToString();
					
					if (menuTutorial != null)
					{
						menuTutorial.airStrikeButton = freeButton;
					}

					break;
				case StoreProductType.PRODUCT_ADD_MARKERS:
					amountText.text = GamePlayerStats.AddMarkersCount.ToString();
					
					if (menuTutorial != null)
					{
						menuTutorial.autoScanButton = freeButton;
					}

					break;
				case StoreProductType.PRODUCT_DAMAGE_BOOST:
					amountText.text = GamePlayerStats.DamageBoostCount.ToString();
					
					if (menuTutorial != null)
					{
						menuTutorial.damageBoostButton = freeButton;
					}

					break;
				case StoreProductType.PRODUCT_WOLFPACK:
					amountText.text = GamePlayerStats.WolfPackCount.ToString();	
					
					if (menuTutorial != null)
					{
						menuTutorial.wolfPackButton = freeButton;
					}

					break;
				case StoreProductType.PRODUCT_FOLLOW_TARGET:
					amountText.text = GamePlayerStats.FollowTargetCount.ToString();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			
			// The lambda reads Product at click time, so it uses whatever the field holds when
			// clicked.
			buyButton.onClick.AddListener(() => 
			{ 
				OnButtonClicked(Product); 
			});

			freeButton.onClick.AddListener(() =>
			{
				GetFree();
			});

			if (menuTutorial)
			{
				freeButton.onClick.AddListener(() =>
				{
					menuTutorial.ButtonClicked(freeButton);
				});
			}

			// Added after the purchase handler, so in game the panel closes as the purchase
			// starts.
			if (isIngame)
			{
				buyButton.onClick.AddListener(() =>
				{
					pauseGame.CloseSoftboostPanel();
				});
			}
		}
		
		private void OnButtonClicked(UnityEngine.Purchasing.Product product)
		{
			// Boost buttons are turned off and active boosts deactivated even when the purchase is
			// then skipped because a popup is up.
			if (softBoostButtonControl != null)
			{
				
				softBoostButtonControl.ToggleAirStrikeButton(false);
				softBoostButtonControl.ToggleWolfpackBoostButton(false);
				softBoostButtonControl.DeactivateActiveSoftBoosts();
			}
			
			if (!MenuManager.IsVoxelBusterPopupActive)
			{	
				// The main store menu wins when both instances exist.
				if (SoftBoostStoreMenu.Instance != null)
				{
					SoftBoostStoreMenu.Instance.BuyProduct(product, this);
				}
				else if (IngameSoftBoostStoreMenu.Instance != null)
				{
					IngameSoftBoostStoreMenu.Instance.BuyProduct(product, this);
				}
				
				SoundManager.instance.PlaySound("shopping_cash", 1);
			}
		}

		/// <summary>
		/// Called by the store menu after a successful purchase. It counts a BoughtProducts pinch,
		/// adds amount (truncated, so 2.9 adds 2) to the matching counter, refreshes the text,
		/// resets the buttons for the tutorial state and saves. Types without a case, such as
		/// PRODUCT_CASH, change no counter.
		/// </summary>
		public void UpdateGame()
		{
				if (PinchSystem.Instance && PinchSystem.Instance.enabled)
				{
					PinchTypeNumber pinchProducts =
						PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.BoughtProducts);

					if (pinchProducts != null)
					{
						pinchProducts.NumCurrent++;
					}
				}

				switch (ProductType)
				{
					case StoreProductType.PRODUCT_EXTENDED_FOCUS:
						break;
					case StoreProductType.PRODUCT_PIERCING_BULLETS:
						GamePlayerStats.PenetratingBulletCount += (int)amount;
						amountText.text = GamePlayerStats.PenetratingBulletCount.ToString();
						break;

					case StoreProductType.PRODUCT_NIGHT_VISION:

						break;
					case StoreProductType.PRODUCT_AIR_STRIKE:
						GamePlayerStats.AirStrikeCount += (int)amount;

						amountText.text = GamePlayerStats.AirStrikeCount.ToString();
						break;
					case StoreProductType.PRODUCT_ADD_MARKERS:
						GamePlayerStats.AddMarkersCount += (int)amount;

						amountText.text = GamePlayerStats.AddMarkersCount.ToString();
						break;
					case StoreProductType.PRODUCT_DAMAGE_BOOST:
						GamePlayerStats.DamageBoostCount += (int)amount;

						amountText.text = GamePlayerStats.DamageBoostCount.ToString();
						break;
					case StoreProductType.PRODUCT_WOLFPACK:
						GamePlayerStats.WolfPackCount += (int)amount;

						amountText.text = GamePlayerStats.WolfPackCount.ToString();
						break;
					case StoreProductType.PRODUCT_FOLLOW_TARGET:
						GamePlayerStats.FollowTargetCount += (int) amount;

						amountText.text = GamePlayerStats.FollowTargetCount.ToString();
						break;
				}

				// Unlike Initialize, this also restores the buy button once the tutorial is done.
				if (menuTutorial != null && !menuTutorial.TutorialDone())
				{
					buyButton.gameObject.SetActive(false);
					freeButton.gameObject.SetActive(true);
				}
				else
				{
					buyButton.gameObject.SetActive(true);
					freeButton.gameObject.SetActive(false);
				}

				StorageManager.SaveData2(true);
		}

		/// <summary>
		/// Adds a fixed 5 per click, whatever amount the product holds. PRODUCT_FOLLOW_TARGET and
		/// types without a case change nothing, and nothing is saved here.
		/// </summary>
		public void GetFree()
		{
			SoundManager.instance.PlaySound("shopping_cash", 1);

			switch (ProductType)
			{
				case StoreProductType.PRODUCT_EXTENDED_FOCUS:
					break;
				case StoreProductType.PRODUCT_PIERCING_BULLETS:
					GamePlayerStats.PenetratingBulletCount += 5;
					amountText.text = GamePlayerStats.PenetratingBulletCount.ToString();
					break;

				case StoreProductType.PRODUCT_NIGHT_VISION:

					break;
				case StoreProductType.PRODUCT_AIR_STRIKE:
					GamePlayerStats.AirStrikeCount += 5;
					amountText.text = GamePlayerStats.AirStrikeCount.ToString();
					break;
				case StoreProductType.PRODUCT_ADD_MARKERS:
					GamePlayerStats.AddMarkersCount += 5;
					amountText.text = GamePlayerStats.AddMarkersCount.ToString();
					break;
				case StoreProductType.PRODUCT_DAMAGE_BOOST:
					GamePlayerStats.DamageBoostCount += 5;
					amountText.text = GamePlayerStats.DamageBoostCount.ToString();
					break;
				case StoreProductType.PRODUCT_WOLFPACK:
					GamePlayerStats.WolfPackCount += 5;
					amountText.text = GamePlayerStats.WolfPackCount.ToString();
					break;
			}
		}
	}
}
