/*
 * Drives one gold store entry. Initialize fills its texts and images from a gold product
 * description and wires the buy button. A click hands the Product to GoldStoreMenu unless a store
 * popup is open, and UpdateGame credits the rubies. The amount to credit is stored by Initialize,
 * so Initialize must run before UpdateGame.
 */
using tactical.gamemode;
using tactical.menu.pinch;
using tactical.persistentstorage;
using tactical.sound;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace tactical.menu.store
{
    public class GoldStoreItem : MonoBehaviour
    {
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
        private Image maskEffectImage;
        [SerializeField]
        private Button buyButton;

        private int amountToAdd;

        public Text AmountText
        {
            get { return amountText; }
        }

        public void Initialize(StoreProductInfo.GoldProductDesc desc)
        {
            productNameText.text = desc.Name;
            buttonText.text = desc.Currency + " " + desc.Price;
            amountText.text = desc.Amount.ToString();
            // Availability is shown as a percentage, e.g. 20 becomes "20% Free".
            availabilityText.text = desc.Availability + "% Free";
            amountToAdd = desc.Amount;
            image.sprite = desc.image;
            if (maskEffectImage != null)
            {
                maskEffectImage.sprite = desc.maskEffectImage;
            }

            // The delegate reads the Product field at click time, so Product may be assigned after
            // Initialize.
            buyButton.onClick.AddListener(delegate { OnButtonClicked(Product); });
        }

        private void OnButtonClicked(Product product)
        {
            if (!MenuManager.IsVoxelBusterPopupActive)
            {
                GoldStoreMenu.Instance.BuyProduct(product, this);
                // The sound plays when the purchase is requested, before its outcome is known.
                SoundManager.instance.PlaySound("shopping_cash", 1.0f);
            }
        }

        public void UpdateGame()
        {
            GamePlayerStats.AddRubies(amountToAdd);

            // The purchase is counted for the pinch system only when it exists and is enabled; the
            // save below runs either way.
            if (PinchSystem.Instance != null && PinchSystem.Instance.enabled)
            {
                PinchTypeNumber pinch = PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.BoughtProducts);
                if (pinch != null)
                {
                    pinch.NumCurrent++;
                }
            }

            StorageManager.SaveData2(true);
        }
    }
}
