/*
 * Runs the pinch-point offer popup. The static SetMenuContents starts a coroutine on the Instance
 * set in Awake; it fetches the catalogue and, on success, has SetupProducts fill the parent with
 * one PinchPointStoreItem for each purchasable product whose ID contains the pinch's OfferName.
 * Existing children are reused and any surplus ones destroyed. If the store fails, a yes/no dialog
 * offers to run the same coroutine again. Items call BuyProduct, whose coroutine credits the item,
 * records the purchase on the pinch and closes the popup on success, and offers a retry on
 * failure.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using tactical.storeandaccount;
using UnityEngine.UI;
using tactical.persistentstorage;
using tactical.gamemode;
using tactical.sound;
using tactical.misc;
using tactical.misc.message;
using System.Text;
using tactical.menu.pinch;

namespace tactical.menu.store {
    public class PinchPointStoreMenu : MonoBehaviour {

        [SerializeField]
        Transform productParentTransform = null;

        [SerializeField]
        bool debugSimulateTransactionTime = false;

        /// <summary>
        /// Set in Awake; SetMenuContents goes through it, so Awake must have run first.
        /// </summary>
        public static PinchPointStoreMenu Instance = null;

        ProductCollection products = null;
        StoreInterface storeInterface = null;
        StoreProductInfo storeProductInfo = null;
        /// <summary>
        /// Found once in Awake; used to close the popup after a purchase, after a cancellation, or
        /// when no offer matches.
        /// </summary>
        MenuManager menuManager;

        void Awake()
        {
            Instance = this;
            storeInterface = FindObjectOfType<StoreInterface>();
            storeProductInfo = FindObjectOfType<StoreProductInfo>();
            menuManager = FindObjectOfType<MenuManager>();
        }

        void SetupProducts(PinchBaseType pinch)
        {
            //available products contains all the available SKU
            int numProds = products.all.Length;
            string offerFilter = pinch.OfferName;

            // An empty OfferName stops setup with an error and leaves the existing children as
            // they are.
            if(offerFilter == string.Empty)
            {
                Debug.LogError("Tried to show a pinch point menu without specifying which reward should be used. " +
                    "This might mean the pinch point store menu is enabled on startup. Make sure the MainMenu.unity object " +
                    "PinchPointStoreMenu has its PitchPointStoreMenu component disabled.");
                return;
            }

            //instantiate item models according to prefabs
            int childCount = productParentTransform.childCount;
            int numDisplayedOffers = 0;
            for (int i = 0; i < numProds; i++)
            {
                Product item = products.all[i];

                //check offer name
                if (!item.definition.id.ToLower().Contains(offerFilter.ToLower())) continue;
                if (!item.availableToPurchase) continue;


                StoreProductInfo.PinchPointProductDesc pinchPointProductDesc 
                    = (StoreProductInfo.PinchPointProductDesc)storeProductInfo.GetProductDesc(item.definition.id);

                // Skipped products do not raise numDisplayedOffers, so they take no container.
                if (pinchPointProductDesc == null)
                {
                    Debug.LogError("IAP: Store returned item [" + item.definition.id + "] but no local info found");
                    continue;
                }

                ++numDisplayedOffers;


                //view containers
                GameObject productContainer;

                // Example: with 2 existing children, offers 1 and 2 reuse children 0 and 1, and
                // offer 3 creates a new item.
                if (numDisplayedOffers > childCount)
                {
                    productContainer = (GameObject)Instantiate(Resources.Load("Store\\PinchPointStoreItem"));
                    productContainer.transform.SetParent(productParentTransform);
                }
                else
                    productContainer = productParentTransform.GetChild(numDisplayedOffers - 1).gameObject;

                PinchPointStoreItem storeItem = productContainer.GetComponent<PinchPointStoreItem>();
                storeItem.Product = item;

                //Copy info from app store
                pinchPointProductDesc.Currency = item.metadata.isoCurrencyCode;
                pinchPointProductDesc.Price = (float)item.metadata.localizedPrice;

                storeItem.Initialize(pinchPointProductDesc, pinch);

                ((RectTransform)productContainer.transform).localPosition = Vector3.zero;
                ((RectTransform)productContainer.transform).localScale = Vector3.one;
            }

            //remove unused previous offer objects
            for (; childCount > numDisplayedOffers; childCount--)
            {
                // Works from the last child down; with 4 children and 2 shown offers, children 3
                // and 2 are removed.
                Transform tempActiveChild
                    = productParentTransform.GetChild(childCount - 1);

                Destroy(tempActiveChild.gameObject);
                // Destroy only takes effect at the end of the frame; detaching now takes the
                // object out of the parent at once.
                tempActiveChild.SetParent(null);
            }

            // If no offer matched, the popup is closed and every product ID in the catalogue is
            // logged.
            if (numDisplayedOffers == 0)
            {
                menuManager.ClosePopUpMenu();

                StringBuilder availableOffers = new StringBuilder();

                //inform about bug, since this should never happen
                for (int i = 0; i < numProds; i++)
                {
                    Product item = products.all[i];
                    availableOffers.Append(item.definition.id + ", ");
                }

                Debug.LogError("A pinch point tried to show all offers containing the word \"" + offerFilter +
                    "\" but couldn't find any. " +
                    "Rehiding menu. The available pinch point offers are: " + availableOffers);
            }
        }

        IEnumerator GetStoreProductsCoroutine(PinchBaseType pinch)
        {
            SpinWait.StartSpin();

            StoreInterface.GetProductsRequest request = new StoreInterface.GetProductsRequest();
            storeInterface.GetProducts(request);

            while (!request.IsDone) yield return null;

            //simulate a transaction delay in the editor
            if (debugSimulateTransactionTime) {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 3.0f));
            }

            // The spinner is stopped before the result is handled, so the dialogs below appear
            // without it.
            SpinWait.StopSpin();

            if (request.State == StoreInterface.RequestState.GET_PRODUCTS_SUCCESS) {
                products = request.Products;

                SetupProducts(pinch);
            }
            else if (request.State == StoreInterface.RequestState.GET_PRODUCTS_STORE_EMPTY) {
                // An empty store only shows a toast; the component stays enabled and the popup is
                // not closed.
                MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M228"), 2.0f);
                yield break;
            }
            else
            {
                // Any other state, including a failure, asks the player whether to retry.
                YesNoDialog dialog = MessageManager.CreateYesNoDialog(SmartLocalization.LanguageManager.Instance.GetTextValue("M229"), SmartLocalization.LanguageManager.Instance.GetTextValue("M230"));
                while (!dialog.ButtonPressed) yield return null;

                if (dialog.YesButtonPressed) {
                    MessageManager.ReleaseDialog(dialog);
                    // The dialog is released before the fetch starts again as a new coroutine,
                    // which shows the spinner again; declining disables the component instead.
                    StartCoroutine(GetStoreProductsCoroutine(pinch));
                    yield break;
                }

                MessageManager.ReleaseDialog(dialog);
                enabled = false;
                yield break;
            }
        }

        public void BuyProduct(Product productToPurchase, PinchPointStoreItem targetItem)
        {
            // There is no transaction check here; PinchPointStoreItem only calls this while the
            // popup flag is clear.
            MenuManager.IsVoxelBusterPopupActive = true;
            StartCoroutine(BuyStoreProductCoroutine(productToPurchase, targetItem));
        }

        IEnumerator BuyStoreProductCoroutine(Product product, PinchPointStoreItem targetItem)
        {
            // Unlike PackStoreMenu, the purchase shows the spinner until the request finishes.
            SpinWait.StartSpin();

            StoreInterface.BuyProductRequest request = new StoreInterface.BuyProductRequest();
            request.Product = product;
            storeInterface.BuyProduct(request);

            while (!request.IsDone) yield return null;

            //simulate a transaction delay in the editor
            if (debugSimulateTransactionTime) {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 3.0f));
            }

            SpinWait.StopSpin();

            // Already-owned shows a modal info dialog and ends the coroutine once the player
            // dismisses it.
            if (request.State == StoreInterface.RequestState.BUY_PRODUCT_ALREADY_HAS_PRODUCT) {
                InfoDialog dialog = MessageManager.CreateInfoDialog(SmartLocalization.LanguageManager.Instance.GetTextValue("M229"), SmartLocalization.LanguageManager.Instance.GetTextValue("M231"));
                while (!dialog.ButtonPressed) yield return null;
                MessageManager.ReleaseDialog(dialog);
                yield break;
            }

            if (request.State == StoreInterface.RequestState.BUY_PRODUCT_SUCCESS)
            {
                // UpdateGame credits and saves before the pinch's LastBuyTime and BoughtTimes are
                // updated.
                targetItem.UpdateGame();
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;
                menuManager.ClosePopUpMenu();

                // LastBuyTime is the local time from DateTime.Now.
                targetItem.CachedPinch.LastBuyTime = DateTime.Now;
                ++targetItem.CachedPinch.BoughtTimes;

                MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M232"), 1.5f);
            }
            else if (request.State == StoreInterface.RequestState.BUY_PRODUCT_CANCELLED) {
                // A cancellation shows a toast, counts toward DeclinedBuying and closes the popup.
                MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M233"), 1.5f);
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;

                if (PinchSystem.Instance != null && PinchSystem.Instance.enabled)
                {
                    PinchTypeNumber temp = PinchSystem.Instance
                        .GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.DeclinedBuying);

                    if (temp != null)
                        ++temp.NumCurrent;
                }

                menuManager.ClosePopUpMenu();
            }
            else {
                // On failure, yes retries the same product and item in a new coroutine; no clears
                // the popup flag and disables this component.
                YesNoDialog dialog = MessageManager.CreateYesNoDialog(SmartLocalization.LanguageManager.Instance.GetTextValue("M229"), SmartLocalization.LanguageManager.Instance.GetTextValue("M234"));
                while (!dialog.ButtonPressed) yield return null;

                if (dialog.YesButtonPressed) {
                    MessageManager.ReleaseDialog(dialog);
                    StartCoroutine(BuyStoreProductCoroutine(product, targetItem));
                    yield break;
                }

                MessageManager.ReleaseDialog(dialog);
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;
                enabled = false;
                yield break;
            }

            yield return null;
        }

        public static void SetMenuContents(PinchBaseType pinch)
        {
            // Needs Instance to be set; the coroutine runs on that instance, so it stops if that
            // instance's GameObject is deactivated.
            Instance.StartCoroutine(Instance.GetStoreProductsCoroutine(pinch));
        }
    }
}
