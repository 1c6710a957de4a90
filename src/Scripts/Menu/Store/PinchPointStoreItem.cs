/*
 * Represents one offer row in the pinch-point store. Initialize fills its texts and image from a
 * product description and a pinch, and wires the buy button to PinchPointStoreMenu.BuyProduct.
 * After a successful purchase the menu calls UpdateGame, which adds the bought amount to the
 * matching GamePlayerStats value, counts the purchase for the pinch system and saves.
 */
using tactical.persistentstorage;
using tactical.sound;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using tactical.gamemode;
using UnityEngine.Events;
using tactical.menu.pinch;

namespace tactical.menu.store {
    public class PinchPointStoreItem : MonoBehaviour {
        /// <summary>
        /// Set by PinchPointStoreMenu before Initialize; the button handler reads it at click time.
        /// </summary>
        public Product Product;

        [SerializeField]
        private StoreProductType productType;

        [SerializeField]
        Text productNameText = null;

        [SerializeField]
        Text buttonText = null;

        [SerializeField]
        Text amountText = null;

        [SerializeField]
        Text availabilityText = null;

        [SerializeField]
        Image image = null;

        [SerializeField]
        Button buyButton = null;

        private int amountToAdd;

        private PinchBaseType cachedPinch;
        public PinchBaseType CachedPinch {
            get { return cachedPinch; }
        }

        public void Initialize(StoreProductInfo.PinchPointProductDesc desc, PinchBaseType pinch)
        {
            productNameText.text = pinch.Title;
            // For example, currency USD and price 0.99 show "USD 0.99", and an Availability of 25
            // shows "25% Free".
            buttonText.text = desc.Currency + " " + desc.Price;
            amountText.text = desc.Amount.ToString();
            availabilityText.text = desc.Availability + "% Free";
            amountToAdd = desc.Amount;
            image.sprite = pinch.OfferSprite;

            Price = desc.Price;
            productType = desc.ProductType;
            cachedPinch = pinch;

            // The delegate reads the Product field when the button is clicked, not when it is
            // registered, so a later change to Product changes what is bought.
            buyButton.onClick.AddListener(delegate { OnButtonClicked(Product); });
        }

        private void OnButtonClicked(Product product)
        {
            // The purchase is skipped while the popup flag is set, but the click sound always
            // plays.
            if (!MenuManager.IsVoxelBusterPopupActive)
                PinchPointStoreMenu.Instance.BuyProduct(product, this);
            SoundManager.instance.PlaySound("button_click");
        }

        private float Price = 1.1f;

        public void UpdateGame()
        {
            // A product type not listed here adds nothing, yet still counts as a purchase and
            // saves.
            switch (productType)
            {
                case StoreProductType.PRODUCT_ADD_MARKERS:
                    GamePlayerStats.AddMarkersCount += amountToAdd;
                    break;
                case StoreProductType.PRODUCT_AIR_STRIKE:
                    GamePlayerStats.AirStrikeCount += amountToAdd;
                    break;
                case StoreProductType.PRODUCT_DAMAGE_BOOST:
                    GamePlayerStats.DamageBoostCount += amountToAdd;
                    break;
                case StoreProductType.PRODUCT_FOLLOW_TARGET:
                    GamePlayerStats.FollowTargetCount += amountToAdd;
                    break;
                case StoreProductType.PRODUCT_PIERCING_BULLETS:
                    GamePlayerStats.PenetratingBulletCount += amountToAdd;
                    break;
                case StoreProductType.PRODUCT_WOLFPACK:
                    GamePlayerStats.WolfPackCount += amountToAdd;
                    break;
                case StoreProductType.PRODUCT_GOLD:
                    // Gold and cash go through AddGold and AddCash; the other types increase their
                    // counters directly.
                    GamePlayerStats.AddGold(amountToAdd);
                    break;
                case StoreProductType.PRODUCT_CASH:
                    GamePlayerStats.AddCash(amountToAdd);
                    break;
            }

            if (PinchSystem.Instance != null && PinchSystem.Instance.enabled)
            {
                PinchTypeNumber temp = PinchSystem.Instance
                    .GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.BoughtProducts);
                if (temp != null)
                    ++temp.NumCurrent;
            }

            // Saves the updated stats after every call.
            StorageManager.SaveData2(true);
        }
    }
}
