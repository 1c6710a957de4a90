/*
 * Shows one in-game store offer for a soft boost or cash product, then runs its purchase through
 * the shared StoreInterface. Enable starts a coroutine that fetches the whole catalogue, picks the
 * product with the requested id, and hands it to Init. Init spawns a store item prefab under this
 * object and fills it from both the matching StoreProductInfo entry and the store's localized
 * metadata. The item's buy button calls back into BuyProduct, whose coroutine waits for the
 * request and then reacts to its final state. While a purchase is pending, the static flags on
 * StorageManager and MenuManager are raised, and every outcome lowers them again.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections;
using tactical.menu.store;
using tactical.menu.pinch;
using tactical.sound;
using tactical.misc.message;
using tactical.misc;
using tactical.gamemode;
using tactical.persistentstorage;
using SmartLocalization;

namespace tactical.storeandaccount
{
    public class IngameSoftBoostStoreMenu : MonoBehaviour
    {
        /// <summary>
        /// Found in the scene in Start. It carries out both the catalogue request and the purchase
        /// request. A second purchase is refused while its TransactionInProgress is set.
        /// </summary>
        private StoreInterface storeInterface = null;
        private ProductCollection products = null;
        /// <summary>
        /// Holds one descriptor per soft boost type. If the scene has no StoreProductInfo,
        /// InitViaLevelHax builds one in code.
        /// </summary>
        private StoreProductInfo storeProductInfo = null;

        /// <summary>
        /// Set in Start, so it stays null until the first frame this component runs. If several
        /// instances exist, the last one to start wins.
        /// </summary>
        public static IngameSoftBoostStoreMenu Instance = null;

        private string storeID = null;
        private PauseGame pauseGame = null;

        /// <summary>
        /// The single item currently on display. Init destroys it before spawning the next one, so
        /// at most one offer is shown at a time.
        /// </summary>
        private GameObject currentProductObject = null;

        /// <summary>
        /// May be absent from the scene. Each use is null-checked.
        /// </summary>
        private tactical.softboost.SoftBoostButtonControl softBoostButtonControl = null;

        /// <summary>
        /// The scene lookups happen here rather than in Awake, so Instance and the references are
        /// not ready before this object's first Start.
        /// </summary>
        private void Start()
        {
            Instance = this;
            storeInterface = FindObjectOfType<StoreInterface>();
            storeProductInfo = FindObjectOfType<StoreProductInfo>();
            softBoostButtonControl = FindObjectOfType<tactical.softboost.SoftBoostButtonControl>();
            pauseGame = FindObjectOfType<PauseGame>();

            //if we started a level directly in the editor, store info wasnt instantiated
            //we hax it manually for now.
            if(storeProductInfo == null)
            {
                Debug.Log("Game was started via a Level, So storeProductInfo wasnt created.");
                Debug.Log("[StoreProductInfo] Was Initialized via hax to work");

                InitViaLevelHax();
            }
        }

        // Called from e.g. Button OnPressed
        public void Enable(StoreProductType type, string id)
        {
            // Returns at once. The item appears only after the catalogue request finishes, and
            // nothing is shown if no product carries this id.
            StartCoroutine(GetStoreProductCoroutine(type, id));
        }

        private void Update()
        {
            if (currentProductObject)
            {
            }
        }

        public void Init(StoreProductType type, UnityEngine.Purchasing.Product product)
        {
            // The loop has no break, so when several descriptors share the type, the last one in
            // the array is used.
            StoreProductInfo.SoftBoostProductDesc productInfo = null;

            //get corresponding store info
            for (int i = 0; i < storeProductInfo.SoftBoostProductArray.Length; i++)
            {
                if (storeProductInfo.SoftBoostProductArray[i].ProductType == type)
                {
                    productInfo = storeProductInfo.SoftBoostProductArray[i];
                }
            }

            // delete existing product object
            if (currentProductObject)
            {
                // Destroy is deferred to the end of the frame. Clearing the reference below makes
                // sure the new instance replaces it straight away.
                Destroy(currentProductObject);
            }
            currentProductObject = null;

			// Cash offers use their own prefab. Every other type uses the soft boost prefab, which
			// gets its type immediately.
			if (type == StoreProductType.PRODUCT_CASH)
			{
				currentProductObject = Instantiate (Resources.Load ("Store\\CashStoreItem")) as GameObject;
			}
			else
			{
				currentProductObject = Instantiate (Resources.Load ("Store\\SoftBoostStoreInGameItem")) as GameObject;
				currentProductObject.GetComponent<SoftBoostStoreItem>().ProductType = type;
			}
            
            // SetParent keeps the world transform by default. The next lines reset local rotation,
            // position and scale so the item sits at this object's origin.
            currentProductObject.transform.SetParent(this.transform);
            currentProductObject.transform.localRotation = Quaternion.identity;
            currentProductObject.transform.localPosition = Vector3.zero;

            //set actual store object information
            SoftBoostStoreItem item = currentProductObject.GetComponent<tactical.menu.store.SoftBoostStoreItem>();
            // Set again from the matched descriptor. Because the match was made on type, this is
            // the same value written in the else branch.
            item.ProductType = productInfo.ProductType;
			item.Product = product;

            // The descriptor is a reference type taken from the shared array. These writes
            // therefore change the StoreProductInfo entry itself, and anything reading it later
            // sees the store's currency, price, name and description.
            productInfo.Currency = product.metadata.isoCurrencyCode;
            productInfo.Price = (float)product.metadata.localizedPrice;
            // The title is cut at the first " (". For example, "Air Strike (Game)" splits into
            // "Air Strike" and "Game)", and index 0 keeps "Air Strike". A title without " (" is
            // kept whole.
            productInfo.Name = product.metadata.localizedTitle.Split(new string[] { " (" }, System.StringSplitOptions.RemoveEmptyEntries)[0];
			productInfo.Description = product.metadata.localizedDescription;

            item.Initialize(productInfo,pauseGame, true);
            // The anchors are centred and the anchored position is zeroed, so the item is centred
            // in this object's rect whatever anchors the prefab had.
            RectTransform t = currentProductObject.transform as RectTransform;
            t.anchorMin = new Vector2(0.5f, 0.5f);
            t.anchorMax = new Vector2(0.5f, 0.5f);
            t.anchoredPosition = Vector2.zero;
            t.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// If a transaction is already running, this call does nothing: there is no queueing and no
        /// message.
        /// </summary>
        public void BuyProduct(UnityEngine.Purchasing.Product productToPurchase, SoftBoostStoreItem targetItem)
        {
            if (storeInterface.TransactionInProgress == false)
            {
                // Raised before the coroutine starts. Item buttons check this flag and ignore
                // clicks until the purchase finishes.
                MenuManager.IsVoxelBusterPopupActive = true;
                StartCoroutine(BuyStoreProductCoroutine(productToPurchase, targetItem));
            }
        }

        private IEnumerator BuyStoreProductCoroutine(UnityEngine.Purchasing.Product product, SoftBoostStoreItem targetItem)
        {
            // Stays set for the whole request. Each of the four result branches clears it.
            StorageManager.DisableLoadSaveOnPauseResume = true;

            StoreInterface.BuyProductRequest request = new StoreInterface.BuyProductRequest();
            request.Product = product;

            storeInterface.BuyProduct(request);

            // Polls once per frame until the request reports completion. There is no timeout, so
            // this waits as long as the store takes.
            while (request.IsDone == false)
            {
                yield return null;
            }

            // Each outcome branch also sets TurnVoxelBusterPopupBoolFalse instead of clearing
            // IsVoxelBusterPopupActive directly. This leaves the reset to whatever reads that
            // flag.
            if (request.State == StoreInterface.RequestState.BUY_PRODUCT_ALREADY_HAS_PRODUCT)
            {
                StorageManager.DisableLoadSaveOnPauseResume = false;
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;
                MessageToast toast = MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue("M231"), 2.0f);
            }

            else if (request.State == StoreInterface.RequestState.BUY_PRODUCT_SUCCESS)
            {
                StorageManager.DisableLoadSaveOnPauseResume = false;
                // Runs only on success. It applies the item's rewards before the button text is
                // refreshed, so the refresh shows the new counts.
                targetItem.UpdateGame();
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;

				if (softBoostButtonControl != null)
				{
					softBoostButtonControl.UpdateText ();
				}

                MessageToast toast = MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue("M232"), 2.0f);
            }

            else if (request.State == StoreInterface.RequestState.BUY_PRODUCT_CANCELLED)
            {
                StorageManager.DisableLoadSaveOnPauseResume = false;
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;

				// A cancelled purchase shows no toast. It only adds one to the declined-buying
				// counter, and only if the pinch system exists and is enabled.
				if (PinchSystem.Instance && PinchSystem.Instance.enabled)
				{
					PinchTypeNumber pinch = PinchSystem.Instance.GetPinch<PinchTypeNumber> (PinchTypeNumber.Kind.DeclinedBuying);
					if(pinch != null)
					{
						pinch.NumCurrent += 1;
					}
				}
            }

            else
            {
                // Any state not handled above, including unknown ones, ends up here with a generic
                // localized failure toast.
                StorageManager.DisableLoadSaveOnPauseResume = false;
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;
                MessageToast toast = MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue("M235"), 2.0f);
            }
        }

        private IEnumerator GetStoreProductCoroutine(StoreProductType type, string id)
        {
            // The spinner is started before the request and stopped after it completes, whatever
            // the result.
            SpinWait.StartSpin();

            StoreInterface.GetProductsRequest request = new StoreInterface.GetProductsRequest();

            storeInterface.GetProducts(request);

            while (request.IsDone == false)
            {
                yield return null;
            }
			
            SpinWait.StopSpin();

            // On success, every product whose id matches is passed to Init. Each call replaces the
            // previous item, so the last match is the one shown.
            if (request.State == StoreInterface.RequestState.GET_PRODUCTS_SUCCESS)
            {
                products = request.Products;

                for (int i = 0; i < products.all.Length; i++)
                {
					if (products.all [i].definition.id == id)
                    {
                        Init(type, products.all[i]);
                    }
                }
            }

            else if (request.State == StoreInterface.RequestState.GET_PRODUCTS_STORE_EMPTY)
            {
                MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue("M228") , 2.0f);
                // For both an empty store and a failure, the object named "IAP Resources" is shown
                // as a menu, provided a MenuManager exists.
                GameObject storeMenu = GameObject.Find("IAP Resources");
                MenuManager manager = FindObjectOfType<MenuManager>();
                if (manager)
                {
                    manager.ShowMenu(storeMenu.GetComponent<Menu>());
                }
                // Disables this component after falling back to the store menu.
                enabled = false;
            }
            else if (request.State == StoreInterface.RequestState.GET_PRODUCTS_FAILURE)
            {
                MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue("M236"), 2.0f);
                GameObject storeMenu = GameObject.Find("IAP Resources");
                MenuManager manager = FindObjectOfType<MenuManager>();
                if (manager)
                {
                    manager.ShowMenu(storeMenu.GetComponent<Menu>());
                }
                enabled = false;
            }
        }

        /// <summary>
        /// Used only when the scene has no StoreProductInfo. It fills in six soft boost descriptors
        /// with a fixed price, an amount of 1, an availability of 0 and no image.
        /// </summary>
        private void InitViaLevelHax()
        {
            storeProductInfo = new StoreProductInfo();

            storeProductInfo.SoftBoostProductArray = new StoreProductInfo.SoftBoostProductDesc[6];

            storeProductInfo.SoftBoostProductArray[0] = new StoreProductInfo.SoftBoostProductDesc();
            storeProductInfo.SoftBoostProductArray[0].ProductType = StoreProductType.PRODUCT_AIR_STRIKE;
            // These prices apply only until Init overwrites the descriptor with the store's
            // localized price.
            storeProductInfo.SoftBoostProductArray[0].Price = 4000;
            storeProductInfo.SoftBoostProductArray[0].Amount = 1;
            storeProductInfo.SoftBoostProductArray[0].Availability = 0;
            storeProductInfo.SoftBoostProductArray[0].image = null;

            storeProductInfo.SoftBoostProductArray[1] = new StoreProductInfo.SoftBoostProductDesc();
            storeProductInfo.SoftBoostProductArray[1].ProductType = StoreProductType.PRODUCT_ADD_MARKERS;
            storeProductInfo.SoftBoostProductArray[1].Price = 2000;
            storeProductInfo.SoftBoostProductArray[1].Amount = 1;
            storeProductInfo.SoftBoostProductArray[1].Availability = 0;
            storeProductInfo.SoftBoostProductArray[1].image = null;

            storeProductInfo.SoftBoostProductArray[2] = new StoreProductInfo.SoftBoostProductDesc();
            storeProductInfo.SoftBoostProductArray[2].ProductType = StoreProductType.PRODUCT_DAMAGE_BOOST;
            storeProductInfo.SoftBoostProductArray[2].Price = 2000;
            storeProductInfo.SoftBoostProductArray[2].Amount = 1;
            storeProductInfo.SoftBoostProductArray[2].Availability = 0;
            storeProductInfo.SoftBoostProductArray[2].image = null;

            storeProductInfo.SoftBoostProductArray[3] = new StoreProductInfo.SoftBoostProductDesc();
            storeProductInfo.SoftBoostProductArray[3].ProductType = StoreProductType.PRODUCT_WOLFPACK;
            storeProductInfo.SoftBoostProductArray[3].Price = 3000;
            storeProductInfo.SoftBoostProductArray[3].Amount = 1;
            storeProductInfo.SoftBoostProductArray[3].Availability = 0;
            storeProductInfo.SoftBoostProductArray[3].image = null;

            storeProductInfo.SoftBoostProductArray[4] = new StoreProductInfo.SoftBoostProductDesc();
            storeProductInfo.SoftBoostProductArray[4].ProductType = StoreProductType.PRODUCT_FOLLOW_TARGET;
            storeProductInfo.SoftBoostProductArray[4].Price = 2000;
            storeProductInfo.SoftBoostProductArray[4].Amount = 1;
            storeProductInfo.SoftBoostProductArray[4].Availability = 0;
            storeProductInfo.SoftBoostProductArray[4].image = null;

            storeProductInfo.SoftBoostProductArray[5] = new StoreProductInfo.SoftBoostProductDesc();
            storeProductInfo.SoftBoostProductArray[5].ProductType = StoreProductType.PRODUCT_PIERCING_BULLETS;
            storeProductInfo.SoftBoostProductArray[5].Price = 2000;
            storeProductInfo.SoftBoostProductArray[5].Amount = 1;
            storeProductInfo.SoftBoostProductArray[5].Availability = 0;
            storeProductInfo.SoftBoostProductArray[5].image = null;
        }
    }
}
