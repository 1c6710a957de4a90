/*
 * Shows one purchasable pack and, once it is bought, applies what the pack contains to the player.
 * Initialize copies the pack descriptor's rewards into fields and fills in the labels. It then
 * creates one PackStoreContent row under contentRoot for the weapon, each currency above zero and
 * each soft boost. Clicking the buy button sends the purchase to PackStoreMenu.Instance.
 * UpdateGame is the step that turns the stored reward fields into player stats and weapon levels,
 * and then saves them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using tactical.gamemode;

namespace tactical.menu.store
{
	public class PackStoreItem : MonoBehaviour
	{
		/// <summary>
		/// Read when the button is clicked, not when Initialize runs. This means it can be assigned
		/// before or after Initialize.
		/// </summary>
		public Product Product;

		[SerializeField]
		private Text productNameText;
		[SerializeField]
		private Text buttonText;
		[SerializeField]
		private Text amountText;
		[SerializeField]
		private Text availabilityText;
		[SerializeField]
		private Image image;
		[SerializeField]
		private Button buyButton;
		[SerializeField]
		private GameObject packContentObject;
        [SerializeField]
        private GameObject contentRoot;
        [SerializeField]
        private Sprite cashImage;
        [SerializeField]
        private Sprite diamondImage;
        [SerializeField]
        private Sprite techImage;
        /// <summary>
        /// Indexed by fixed position in AddSoftBoostTexts, so it needs at least six entries:
        /// piercing bullets, air strike, markers, damage boost, wolfpack and follow target, in that
        /// order.
        /// </summary>
        [SerializeField]
        private Sprite[] softBoostImages = null; 

        public string productName = string.Empty;

        /// <summary>
        /// Each reward field is copied from the descriptor in Initialize and granted in UpdateGame.
        /// </summary>
        int cashAmountToAdd = 0;
        int goldAmountToAdd = 0;
        int diamondAmountToAdd = 0;
        int techPointsToAdd = 0;

        string weaponToAdd = string.Empty;
        /// <summary>
        /// Holds two parallel arrays, softBoostType and amount. Entry i of one pairs with entry i
        /// of the other, so amount must be at least as long as softBoostType.
        /// </summary>
        storeandaccount.StoreProductInfo.PackSoftBoostCollection softBoosts = null;
        private float Price = 1.1f;
        private PackStoreMenu packStore;

		/// <summary>
		/// Call this once per item. Each call adds more content rows and another click listener.
		/// </summary>
		public void Initialize(storeandaccount.StoreProductInfo.PackProductDesc desc,PackStoreMenu store)
		{
            packStore = store;
			productNameText.text = desc.Name;
			// The label is the currency code, a space, then the price as it formats. For example,
			// "USD" and 4.99 give "USD 4.99".
			buttonText.text = desc.Currency + " " + desc.Price;
			availabilityText.text = desc.Availability + "% Free";

            cashAmountToAdd = desc.CashAmount;
            diamondAmountToAdd = desc.DiamondAmount;
            techPointsToAdd = desc.techPointsToAdd;
            weaponToAdd = desc.WeaponName;
            softBoosts = desc.SoftBoosts;
            image.sprite = desc.image;
            Price = desc.Price;
            
            amountText.text = string.Empty;

            // A weapon row is created only when the descriptor names a weapon. Its label is the
            // weapon's visual name, not the lookup name used in UpdateGame.
            if(weaponToAdd.Length > 0)
            {
                GameObject clone = GameObject.Instantiate(packContentObject) as GameObject;
                PackStoreContent content = clone.GetComponent<PackStoreContent>();
                content.text.text = desc.WeaponVisualName.ToString();
                content.image.sprite = desc.weaponImage;

                // The rows keep their order as added under contentRoot: weapon first, then cash,
                // diamonds, tech points and soft boosts.
                clone.transform.SetParent(contentRoot.transform);
            }


            if (cashAmountToAdd > 0)
            {
                GameObject clone = GameObject.Instantiate(packContentObject) as GameObject;
                PackStoreContent content = clone.GetComponent<PackStoreContent>();
                content.text.text = cashAmountToAdd.ToString();
                content.image.sprite = cashImage;

                clone.transform.SetParent(contentRoot.transform);
            }
            if (diamondAmountToAdd > 0)
            {
                GameObject clone = GameObject.Instantiate(packContentObject) as GameObject;
                PackStoreContent content = clone.GetComponent<PackStoreContent>();
                content.text.text = diamondAmountToAdd.ToString();
                content.image.sprite = diamondImage;

                clone.transform.SetParent(contentRoot.transform);
            }
            if (techPointsToAdd > 0)
            {
                GameObject clone = GameObject.Instantiate(packContentObject) as GameObject;
                PackStoreContent content = clone.GetComponent<PackStoreContent>();
                content.text.text = techPointsToAdd.ToString();
                content.image.sprite = techImage;

                clone.transform.SetParent(contentRoot.transform);
            }

            if (softBoosts != null)
            {
                // A row is created for every listed type, even those AddSoftBoostTexts does not
                // handle. Those rows keep the prefab's default text and image.
                for (int i = 0; i < softBoosts.softBoostType.Length; i++)
                {
                    GameObject clone = GameObject.Instantiate(packContentObject) as GameObject;
                    PackStoreContent content = clone.GetComponent<PackStoreContent>();

                    clone.transform.SetParent(contentRoot.transform);

                    AddSoftBoostTexts(softBoosts.softBoostType[i], softBoosts.amount[i], content);
                }
            }

            // Mirrors the label text that was just set from desc.Name.
            this.productName = productNameText.text;
			// The delegate reads the Product field at click time, so a product assigned after
			// Initialize is still the one that gets bought.
			buyButton.onClick.AddListener (delegate{ OnButtonClicked(Product);});

		}

		private void OnButtonClicked(Product product)
		{
			// Clicks are ignored while a store purchase flow has the popup flag raised.
			if(MenuManager.IsVoxelBusterPopupActive == false)
			{
				PackStoreMenu.Instance.BuyProduct(product,this);
                tactical.sound.SoundManager.instance.PlaySound("shopping_cash", 1.0f, 128);
			}
		}

		/// <summary>
		/// Runs once the purchase succeeds. It adds every stored reward to GamePlayerStats and
		/// saves last, so the save includes all the changes.
		/// </summary>
		public void UpdateGame()
		{
            GamePlayerStats.AddCash(cashAmountToAdd);
            GamePlayerStats.AddGold(goldAmountToAdd);
            GamePlayerStats.AddRubies(diamondAmountToAdd);
            GamePlayerStats.AddStars(techPointsToAdd);

            // Pinch counters are updated only when the pinch system exists and is enabled. The
            // bought-products counter goes up by one, and the shop-exit pinch is marked as a
            // purchase.
            if (tactical.menu.pinch.PinchSystem.Instance && tactical.menu.pinch.PinchSystem.Instance.enabled)
            {
                tactical.menu.pinch.PinchTypeNumber pinch = tactical.menu.pinch.PinchSystem.Instance.GetPinch<tactical.menu.pinch.PinchTypeNumber>(tactical.menu.pinch.PinchTypeNumber.Kind.BoughtProducts);
                if (pinch != null)
                {
                    pinch.NumCurrent += 1;
                }

                tactical.menu.pinch.PinchTypeShopExit Shoppinch = tactical.menu.pinch.PinchSystem.Instance.GetPinch<tactical.menu.pinch.PinchTypeShopExit>(tactical.menu.pinch.PinchTypeShopExit.Kind.BlackMarket);
                if (Shoppinch != null)
                {
                    Shoppinch.DidBuy = true;
                }
            }

            WeaponScriptableObject purchase = null;

            // Looks up the weapon by its lookup name. Without a break, the last matching entry
            // wins, and an empty or unknown name leaves purchase null.
            for(int i = 0; i < packStore.RifleSelection.WeaponSelectionArray.Length; i++)
            {
                if (packStore.RifleSelection.WeaponSelectionArray[i].weaponName == weaponToAdd)
                {
                    purchase = packStore.RifleSelection.WeaponSelectionArray[i];
                }
            }

            // A matched weapon raises that weapon's level by one, indexed by its weaponID.
            if (purchase != null)
            {
                GamePlayerStats.weaponLevels[purchase.weaponID] += 1;
            }

            if(softBoosts != null)
            {
                for (int i = 0; i < softBoosts.softBoostType.Length; i++)
                {
                    AddSoftBoost(softBoosts.softBoostType[i], softBoosts.amount[i]);
                }
            }


            // Persists all the changes made above in one save.
            persistentstorage.StorageManager.SaveData2(true);
		}

        /// <summary>
        /// Adds the amount to the player's stored count for that boost type. Extended focus and
        /// night vision grant nothing.
        /// </summary>
        private void AddSoftBoost(storeandaccount.StoreProductType sooftBoostType, int amount)
        {
            switch(sooftBoostType)
            {
                case storeandaccount.StoreProductType.PRODUCT_EXTENDED_FOCUS:
                    break;

                case storeandaccount.StoreProductType.PRODUCT_PIERCING_BULLETS:
                    GamePlayerStats.PenetratingBulletCount += amount;
                    break;

                case storeandaccount.StoreProductType.PRODUCT_NIGHT_VISION:
                    break;

                case storeandaccount.StoreProductType.PRODUCT_AIR_STRIKE:
                    GamePlayerStats.AirStrikeCount += amount;
                    break;

                case storeandaccount.StoreProductType.PRODUCT_ADD_MARKERS:
                    GamePlayerStats.AddMarkersCount += amount;
                    break;

                case storeandaccount.StoreProductType.PRODUCT_DAMAGE_BOOST:
                    GamePlayerStats.DamageBoostCount += amount;
                    break;

                case storeandaccount.StoreProductType.PRODUCT_WOLFPACK:
                    GamePlayerStats.WolfPackCount += amount;
                    break;

                case storeandaccount.StoreProductType.PRODUCT_FOLLOW_TARGET:
                    GamePlayerStats.FollowTargetCount += amount;
                    break;

            }
        }
        /// <summary>
        /// Fills a content row with the amount and the matching sprite. Unhandled types leave the
        /// row as the prefab made it.
        /// </summary>
        private void AddSoftBoostTexts(storeandaccount.StoreProductType sooftBoostType, int amount, PackStoreContent content)
        {
            switch (sooftBoostType)
            {
                case storeandaccount.StoreProductType.PRODUCT_EXTENDED_FOCUS:
                    break;

                case storeandaccount.StoreProductType.PRODUCT_PIERCING_BULLETS:
                    content.text.text = amount.ToString();
                    content.image.sprite = softBoostImages[0];
                    break;

                case storeandaccount.StoreProductType.PRODUCT_NIGHT_VISION:
                    break;

                case storeandaccount.StoreProductType.PRODUCT_AIR_STRIKE:
                    content.text.text = amount.ToString();
                    content.image.sprite = softBoostImages[1];
                    break;

                case storeandaccount.StoreProductType.PRODUCT_ADD_MARKERS:
                    content.text.text = amount.ToString();
                    content.image.sprite = softBoostImages[2];
                    break;

                case storeandaccount.StoreProductType.PRODUCT_DAMAGE_BOOST:
                    content.text.text = amount.ToString();
                    content.image.sprite = softBoostImages[3];
                    break;

                case storeandaccount.StoreProductType.PRODUCT_WOLFPACK:
                    content.text.text = amount.ToString();
                    content.image.sprite = softBoostImages[4];
                    break;

                case storeandaccount.StoreProductType.PRODUCT_FOLLOW_TARGET:
                    content.text.text = amount.ToString();
                    content.image.sprite = softBoostImages[5];
                    break;

            }
        }

    }
}
