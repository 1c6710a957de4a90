/*
 * Builds the cash store list from the products the store interface returns and sells them for
 * in-game cash. Each time the menu is enabled, a coroutine requests the product list under a
 * spinner. SetupProducts then creates one item per purchasable product that has a cash
 * description, and disabling the menu destroys those items. A buy button starts a coroutine that
 * waits on the purchase request and then grants cash, counts a declined purchase, or shows a
 * failure toast. MenuManager's popup flag lets only one purchase start at a time.
 */
using System.Collections;
using tactical.gamemode;
using tactical.misc;
using tactical.persistentstorage;
using tactical.sound;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace tactical.menu.store
{
	public class CashStoreMenu : MonoBehaviour
	{
		[SerializeField]
		private Transform productParentTransform = null;

		private StoreInterface storeInterface = null;
		private StoreProductInfo storeProductInfo = null;

		void Awake()
		{
			storeInterface = FindObjectOfType<StoreInterface>();
			storeProductInfo = FindObjectOfType<StoreProductInfo>();
		}

		void OnEnable()
		{
			StartCoroutine(GetStoreProductsCoroutine());
		}

		void OnDisable()
		{
			// Destroy is deferred to the end of the frame, so the child count and indices stay
			// valid while the loop runs.
			for (int i = productParentTransform.childCount, j = 0; j < i; j++)
			{
				Destroy(productParentTransform.GetChild(j).gameObject);
			}
		}

		private IEnumerator GetStoreProductsCoroutine()
		{
			SpinWait.StartSpin();
			StoreInterface.GetProductsRequest request = new StoreInterface.GetProductsRequest();
			storeInterface.GetProducts(request);
			// Polls the request once per frame; the spinner stays up until the interface marks the
			// request done, whatever its outcome.
			while (!request.IsDone)
			{
				yield return null;
			}
			SpinWait.StopSpin();
			if (request.State == StoreInterface.RequestState.GET_PRODUCTS_SUCCESS)
			{
				SetupProducts(request.Products);
			}
			else
			{
				Debug.Log("IAP: cash store got no products (" + request.State + ")");
			}
		}

		private void SetupProducts(ProductCollection products)
		{
			for (int i = 0; i < products.all.Length; i++)
			{
				Product product = products.all[i];
				// The as cast yields null for descriptions of another kind, so only products with
				// a cash description that the store reports as purchasable get an item.
				StoreProductInfo.CashProductDesc desc = storeProductInfo.GetProductDesc(product.definition.id) as StoreProductInfo.CashProductDesc;
				if (desc == null || !product.availableToPurchase)
				{
					continue;
				}
				// The localized currency and price are written into the shared description, so it
				// holds the values of the last product list fetched.
				desc.Currency = product.metadata.isoCurrencyCode;
				desc.Price = (float)product.metadata.localizedPrice;
				GameObject item = (GameObject)Instantiate(Resources.Load("Store\\CashStoreItem"));
				item.name = desc.Id;
				item.transform.SetParent(productParentTransform);
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;
				// The prefab's first Text shows the cash amount and its second the price, e.g.
				// "USD 0.99"; a missing Text is skipped.
				Text[] texts = item.GetComponentsInChildren<Text>();
				if (texts.Length > 0)
				{
					texts[0].text = desc.Amount.ToString();
				}
				if (texts.Length > 1)
				{
					texts[1].text = desc.Currency + " " + desc.Price;
				}
				Button button = item.GetComponentInChildren<Button>();
				if (button)
				{
					// product and desc are declared inside the loop body, so each listener
					// captures its own product and amount.
					button.onClick.AddListener(delegate { BuyProduct(product, desc.Amount); });
				}
			}
		}

		public void BuyProduct(Product product, int cashAmount)
		{
			if (!storeInterface.TransactionInProgress && !MenuManager.IsVoxelBusterPopupActive)
			{
				// The flag is set before the purchase starts, so later clicks are ignored until
				// the coroutine raises TurnVoxelBusterPopupBoolFalse.
				MenuManager.IsVoxelBusterPopupActive = true;
				StartCoroutine(BuyStoreProductCoroutine(product, cashAmount));
			}
		}

		private IEnumerator BuyStoreProductCoroutine(Product product, int cashAmount)
		{
			StoreInterface.BuyProductRequest request = new StoreInterface.BuyProductRequest();
			request.Product = product;
			storeInterface.BuyProduct(request);
			while (!request.IsDone)
			{
				yield return null;
			}
			MenuManager.TurnVoxelBusterPopupBoolFalse = true;
			if (request.State == StoreInterface.RequestState.BUY_PRODUCT_SUCCESS)
			{
				GamePlayerStats.AddCash(cashAmount);
				SoundManager.instance.PlaySound("shopping_cash", 1.0f);
				StorageManager.SaveData2(true);
			}
			else if (request.State == StoreInterface.RequestState.BUY_PRODUCT_CANCELLED)
			{
				// A cancelled purchase only bumps the DeclinedBuying counter, and only when the
				// pinch system exists and is enabled.
				pinch.PinchTypeNumber pinchNumber = pinch.PinchSystem.Instance && pinch.PinchSystem.Instance.enabled ? pinch.PinchSystem.Instance.GetPinch<pinch.PinchTypeNumber>(pinch.PinchTypeNumber.Kind.DeclinedBuying) : null;
				if (pinchNumber != null)
				{
					pinchNumber.NumCurrent += 1;
				}
			}
			else
			{
				misc.message.MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M235"), 2.0f, false);
			}
		}
	}
}
