/*
 * Builds the pack section of the in-app store and runs pack purchases. Each time the component is
 * enabled, a coroutine asks StoreInterface for the product catalogue. On success, SetupProducts
 * creates one PackStoreItem for each purchasable product whose ID contains "_pack", copies the
 * store's localized price and title into the local description, and parents the items in ascending
 * StorePriority order. If the store is empty or the request fails, it shows a toast, returns to
 * the menu on the "IAP Resources" object and disables itself. Items call back into BuyProduct,
 * whose coroutine waits for the purchase request and reports the result.
 */
using System;
using System.Collections;
using tactical.gamemode;
using tactical.misc;
using tactical.misc.message;
using tactical.objects.weapons;
using tactical.persistentstorage;
using tactical.sound;
using tactical.storeandaccount;
using tactical.menu.pinch;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

namespace tactical.menu.store {
    public class PackStoreMenu : MonoBehaviour {
        [SerializeField]
        Transform productParentTransform = null;

        [SerializeField]
        bool debugSimulateTransactionTime = false;

        /// <summary>
        /// Set in Awake, so it refers to whichever instance woke last.
        /// </summary>
        public static PackStoreMenu Instance = null;

        StoreInterface storeInterface = null;
        ProductCollection products = null;
        StoreProductInfo storeProductInfo = null;

        /// <summary>
        /// Created from the SniperRifleSelection resource in Awake; SetupProducts reads its
        /// WeaponSelectionArray to turn a pack's weapon name into a weapon ID.
        /// </summary>
        SniperRifleSelection rifleSelection = null;

        public SniperRifleSelection RifleSelection
        {
            get { return rifleSelection; }
        }

        void Awake()
        {
            Instance = this;
            storeInterface = FindObjectOfType<StoreInterface>();
            storeProductInfo = FindObjectOfType<StoreProductInfo>();

            // Needs a prefab named SniperRifleSelection under a Resources folder that has a
            // SniperRifleSelection component, or the cast and GetComponent have nothing to work
            // on.
            GameObject temp = (GameObject)Instantiate(Resources.Load("SniperRifleSelection"));
            rifleSelection = temp.GetComponent<SniperRifleSelection>();
        }

        void OnEnable()
        {
            // Runs every time the menu is shown, so the catalogue is fetched and the items rebuilt
            // each time; OnDisable removes the previous items.
            StartCoroutine(GetStoreProductsCoroutine());
        }

        void OnDisable()
        {
            // The child count is read once, and Destroy is deferred to the end of the frame, so
            // the children keep their indices while the loop walks them.
            for (int i = productParentTransform.childCount, j = 0; j < i; j++) {
                Destroy(productParentTransform.GetChild(j).gameObject);
            }
        }

        void SetupProducts()
        {
            // Keyed by StorePriority, so the second loop parents items in ascending priority;
            // SortedList.Add throws ArgumentException if two shown packs have the same priority.
            SortedList sortedList = new SortedList();
            for (int i = products.all.Length, j = 0; j < i; j++) {
                Product item = products.all[j];

                // Only product IDs that contain "_pack" belong in this menu; the match is
                // case-sensitive.
                if (!item.definition.id.Contains("_pack")) {
                    continue;
                }

                if (!item.availableToPurchase) {
                    continue;
                }

                GameObject tempProduct = (GameObject)Instantiate(Resources.Load("Store\\PackStoreItem"));
                PackStoreItem storeItem = tempProduct.GetComponent<PackStoreItem>();
                storeItem.Product = item;
                // The local description, looked up by product ID, supplies the pack contents and
                // StorePriority; the store metadata supplies the price and title below.
                StoreProductInfo.PackProductDesc desc = (StoreProductInfo.PackProductDesc)storeProductInfo.GetProductDesc(item.definition.id);

                //Null checking
                if (desc == null) {
                    Debug.LogError("IAP: Store returned item [" + item.definition.id + "] but no local info found");
                    // A product with no local description is hidden and never added to the sorted
                    // list, so it is not parented with the shown items.
                    tempProduct.SetActive(false);
                    continue;
                }

                //Copy info from app store
                desc.Currency = item.metadata.isoCurrencyCode;
                desc.Price = (float)item.metadata.localizedPrice;
                // Keeps only the text before the first " ("; for example, the title "Gold Pack
                // (Extra)" becomes "Gold Pack".
                desc.Name = item.metadata.localizedTitle.Split(new string[] { " (" }, System.StringSplitOptions.RemoveEmptyEntries)[0];

                storeItem.Initialize(desc, this);

                if (desc.WeaponName != null && desc.WeaponName.Length > 0) {
                    int weaponLevel = 0;
                    // The loop has no break, so if several entries share the name, the last one's
                    // level wins; weaponLevel stays 0 when none match.
                    for (int loop = 0; loop < RifleSelection.WeaponSelectionArray.Length; loop++) {
                        if (RifleSelection.WeaponSelectionArray[loop].weaponName == desc.WeaponName) {
                            WeaponScriptableObject tempWSO = RifleSelection.WeaponSelectionArray[loop];
                            weaponLevel = GamePlayerStats.weaponLevels[tempWSO.weaponID];
                        }
                    }

                    // A nonzero level for one of these three weapons adds 20 to the priority,
                    // which moves the pack later in the ascending order; for example, priority 3
                    // becomes 23.
                    if (weaponLevel > 0) {
                        if (desc.WeaponName == "Kielbasa") {
                            desc.StorePriority += 20;
                        }
                        else if (desc.WeaponName == "Protoge") {
                            desc.StorePriority += 20;
                        }
                        else if (desc.WeaponName == "Prototype") {
                            desc.StorePriority += 20;
                        }
                    }
                }

                ((RectTransform)tempProduct.transform).localPosition = Vector3.zero;
                ((RectTransform)tempProduct.transform).localScale = Vector3.one;

                sortedList.Add(desc.StorePriority, tempProduct);
            }

            // GetByIndex walks the keys in ascending order, so the lowest StorePriority is
            // parented first and comes first among the siblings.
            for (int i = 0; i < sortedList.Count; i++) {
                GameObject tempProduct = (GameObject)sortedList.GetByIndex(i);

                // SetParent keeps the world position by default, so the local position and scale
                // are reset again after reparenting.
                tempProduct.transform.SetParent(productParentTransform);

                ((RectTransform)tempProduct.transform).localPosition = Vector3.zero;
                ((RectTransform)tempProduct.transform).localScale = Vector3.one;
            }
        }

        IEnumerator GetStoreProductsCoroutine()
        {
            // The spinner stays up until StopSpin below, which runs on every path once the request
            // has finished.
            SpinWait.StartSpin();

            StoreInterface.GetProductsRequest request = new StoreInterface.GetProductsRequest();
            storeInterface.GetProducts(request);

            // Polls once per frame until StoreInterface marks the request done.
            while (!request.IsDone) {
                yield return null;
            }

            //simulate a transaction delay in the editor
            if (debugSimulateTransactionTime) {
                // Only when the serialized debug flag is set: adds a random wait of 1 to 3 seconds
                // before the result is handled.
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 3.0f));
            }

            // Each finished catalogue fetch counts toward the EnterStore pinch counter, whatever
            // the result.
            if (PinchSystem.Instance != null
                && PinchSystem.Instance.enabled) {
                PinchTypeNumber temp = PinchSystem.Instance
                    .GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.EnterStore);
                
                if (temp != null)
                    ++temp.NumCurrent;
            }

            SpinWait.StopSpin();

            if (request.State == StoreInterface.RequestState.GET_PRODUCTS_SUCCESS) {
                products = request.Products;

                SetupProducts();
            }
            else if (request.State == StoreInterface.RequestState.GET_PRODUCTS_STORE_EMPTY) {
                // The empty-store and failure cases both show a localized toast, switch
                // MenuManager back to the menu on the "IAP Resources" object and disable this
                // component.
                MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M228"), 2.0f);
                GameObject g = GameObject.Find("IAP Resources");
                MenuManager mMan = FindObjectOfType<MenuManager>();
                mMan.ShowMenu(g.GetComponent<Menu>());
                this.enabled = false;
            }
            else if (request.State == StoreInterface.RequestState.GET_PRODUCTS_FAILURE) {
                MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M236"), 2.0f);
                GameObject g = GameObject.Find("IAP Resources");
                MenuManager mMan = FindObjectOfType<MenuManager>();
                mMan.ShowMenu(g.GetComponent<Menu>());
                this.enabled = false;
            }
        }

        public void BuyProduct(Product productToPurchase, PackStoreItem targetItem)
        {
            // A tap while StoreInterface reports a transaction in progress is ignored; otherwise
            // the popup flag is raised, and every outcome of the coroutine sets
            // TurnVoxelBusterPopupBoolFalse.
            if (!storeInterface.TransactionInProgress) {
                MenuManager.IsVoxelBusterPopupActive = true;
                StartCoroutine(BuyStoreProductCoroutine(productToPurchase, targetItem));
            }
        }

        IEnumerator BuyStoreProductCoroutine(Product product, PackStoreItem targetItem)
        {
            StoreInterface.BuyProductRequest request = new StoreInterface.BuyProductRequest();
            request.Product = product;
            storeInterface.BuyProduct(request);

            while (!request.IsDone) {
                yield return null;
            }

            //simulate a transaction delay in the editor
            if (debugSimulateTransactionTime) {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 3.0f));
            }

            // Already-owned is checked first and ends the coroutine, so it never reaches the
            // branches below.
            if (request.State == StoreInterface.RequestState.BUY_PRODUCT_ALREADY_HAS_PRODUCT) {
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;

                MessageToast info = MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M231"), 2.0f);

                yield break;
            }

            if (request.State == StoreInterface.RequestState.BUY_PRODUCT_SUCCESS) {
                // Grants the pack's contents through the item before the success toast appears.
                targetItem.UpdateGame();
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;

                MessageToast info = MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M232"), 1.5f);
            }
            else if (request.State == StoreInterface.RequestState.BUY_PRODUCT_CANCELLED) {
                // A cancelled purchase shows no message but counts toward the DeclinedBuying pinch
                // counter.
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;

                if (PinchSystem.Instance != null && PinchSystem.Instance.enabled) {
                    PinchTypeNumber temp = PinchSystem.Instance
                        .GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.DeclinedBuying);

                    if (temp != null)
                        ++temp.NumCurrent;
                }
            }
            else {
                // Any other state, including a failure, gets the generic localized toast.
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;

                MessageToast info = MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M235"), 2.0f);
            }
        }
    }
}
