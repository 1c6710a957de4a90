/*
 * Builds and runs an in-app purchase screen for diamond packs. On each enable, it requests
 * products from the store interface and polls the request each frame behind a spinner. It then
 * instantiates one item prefab per purchasable product whose id contains "of_diamonds", and fills
 * that item's local description with the store's price, currency and title. An empty or failed
 * product list shows a toast, switches to the "IAP Resources" menu and disables this component.
 * BuyProduct starts a coroutine that waits on a buy request and reacts to its result state, and
 * disabling destroys the spawned items so the next enable rebuilds them.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

namespace tactical.menu.store
{
	public class GoldStoreMenu : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake, so it refers to the most recently awakened instance.
		/// </summary>
		public static GoldStoreMenu Instance = null;

		[SerializeField] Transform productParentTransform = null;

		[SerializeField] bool debugSimulateTransactionTime = false;

		private storeandaccount.StoreInterface storeInterface = null;
		private ProductCollection products = null;
		private storeandaccount.StoreProductInfo storeProductInfo = null;
		/// <summary>
		/// Ascending pack amounts of the shown items; an amount's index here selects the buyEffect
		/// slot, e.g. amounts 500, 100, 1200 sort to 100, 500, 1200, so buying the 500 pack plays
		/// buyEffect[1].
		/// </summary>
		private List<int> pricingTiers = new List<int>();

		[SerializeField]
		private ParticleSystem[] buyEffect = null;

		void Awake()
		{
			Instance = this;
			this.storeInterface = FindObjectOfType<storeandaccount.StoreInterface>();
			this.storeProductInfo = FindObjectOfType<storeandaccount.StoreProductInfo>();
		}

		void OnEnable()
		{
			StartCoroutine(GetStoreProductsCoroutine());
		}

		void OnDisable()
		{
			// The child count is read once, and Destroy is deferred to the end of the frame, so
			// GetChild(j) indices stay valid for the whole loop.
			for (int i = this.productParentTransform.childCount, j = 0; j < i; j++)
			{
				Destroy(this.productParentTransform.GetChild(j).gameObject);
			}
		}

		private void SetupProducts()
		{
			// SetupProducts runs after every enable, so tiers from an earlier visit must not
			// accumulate.
			pricingTiers.Clear();

			for (int i = this.products.all.Length, j = 0; j < i; j++)
			{
				Product product = this.products.all[j];

				if (!product.definition.id.Contains("of_diamonds"))
				{
					continue;
				}

				if (!product.availableToPurchase)
				{
					continue;
				}

				// Create the GameObject
				GameObject currencyPack = Object.Instantiate(Resources.Load("Store\\GoldStoreItem")) as GameObject;
				currencyPack.transform.SetParent(this.productParentTransform);

				GoldStoreItem goldStoreItem = currencyPack.GetComponent<GoldStoreItem>();

				goldStoreItem.Product = product;

				storeandaccount.StoreProductInfo.BaseProductDesc desc = this.storeProductInfo.GetProductDesc(product.definition.id);
				// A direct cast throws if desc is a non-gold description; a null desc passes
				// through to the check below.
				storeandaccount.StoreProductInfo.GoldProductDesc goldProductDesc = (storeandaccount.StoreProductInfo.GoldProductDesc) desc;

				if (goldProductDesc == null)
				{
					Debug.LogError("IAP: Store returned item [" + product.definition.id + "] but no local info found");
					// The item stays under the parent but hidden, and its amount is left out of
					// pricingTiers.
					currencyPack.SetActive(false);
				}
				else
				{
					this.pricingTiers.Add(goldProductDesc.Amount);
					goldProductDesc.Currency = product.metadata.isoCurrencyCode;
					goldProductDesc.Price = (float) product.metadata.localizedPrice;
					// Keeps the text before the first " (", e.g. "100 Diamonds (Game)" becomes
					// "100 Diamonds".
					goldProductDesc.Name = product.metadata.localizedTitle.Split(new string[] { " (" }, System.StringSplitOptions.RemoveEmptyEntries)[0];

					goldStoreItem.Initialize(goldProductDesc);

					((RectTransform)currencyPack.transform).localPosition = Vector3.zero;
					((RectTransform)currencyPack.transform).localScale = Vector3.one;
				}
			}

			// Sorting makes tier index order match the order of the buyEffect array.
			this.pricingTiers.Sort();
		}

		private System.Collections.IEnumerator GetStoreProductsCoroutine()
		{
			misc.SpinWait.StartSpin();

			storeandaccount.StoreInterface.GetProductsRequest request = new storeandaccount.StoreInterface.GetProductsRequest();
			this.storeInterface.GetProducts(request);

			// Polls once per frame until the store interface marks the request done.
			while (!request.IsDone)
			{
				yield return null;
			}
			
			// Adds a random 1 to 3 second delay to mimic a slow store.
			if (this.debugSimulateTransactionTime)
			{
				yield return new WaitForSeconds(Random.Range(1f, 3f));
			}
			
			// Counts a store entry on the EnterStore counter, whatever the request outcome.
			if (pinch.PinchSystem.Instance && pinch.PinchSystem.Instance.enabled)
			{
				pinch.PinchTypeNumber pinchNumber = pinch.PinchSystem.Instance.GetPinch<pinch.PinchTypeNumber>(pinch.PinchTypeNumber.Kind.EnterStore);
			 
				if (pinchNumber != null)
				{
				    pinchNumber.NumCurrent += 1;
				}
			}

			// Stopped before branching so the spinner clears for every outcome.
			misc.SpinWait.StopSpin();

			if (request.State == storeandaccount.StoreInterface.RequestState.GET_PRODUCTS_SUCCESS)
			{
				this.products = request.Products;
				this.SetupProducts();
			}
			else if (request.State == storeandaccount.StoreInterface.RequestState.GET_PRODUCTS_STORE_EMPTY)
			{
				misc.message.MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M228"), 2.0f, false);
				GameObject iapResources = GameObject.Find("IAP Resources");
				var menuManager = FindObjectOfType<MenuManager>();
				menuManager.ShowMenu(iapResources.GetComponent<Menu>());
				// Disabling triggers OnDisable, which clears any item objects under the parent.
				this.enabled = false;
			}
			else if (request.State == storeandaccount.StoreInterface.RequestState.GET_PRODUCTS_FAILURE)
			{
				misc.message.MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M236"), 2.0f, false);
				GameObject iapResources = GameObject.Find("IAP Resources");
				var menuManager = FindObjectOfType<MenuManager>();
				menuManager.ShowMenu(iapResources.GetComponent<Menu>());
				this.enabled = false;
			}
		}

		public void BuyProduct(Product productToPurchase, GoldStoreItem targetItem)
		{
			// Taps are ignored while a transaction is running; the popup flag is set before the
			// coroutine starts.
			if (!this.storeInterface.TransactionInProgress)
			{
                MenuManager.IsVoxelBusterPopupActive = true;
				StartCoroutine(this.BuyStoreProductCoroutine(productToPurchase, targetItem));
			}
		}

		private System.Collections.IEnumerator BuyStoreProductCoroutine(Product product, GoldStoreItem targetItem)
		{
			storeandaccount.StoreInterface.BuyProductRequest request = new storeandaccount.StoreInterface.BuyProductRequest();
			request.Product = product;
			this.storeInterface.BuyProduct(request);

			while (!request.IsDone)
			{
				yield return null;
			}

			if (this.debugSimulateTransactionTime)
			{
				yield return new WaitForSeconds(Random.Range(1f, 3f));
			}

			if (request.State == storeandaccount.StoreInterface.RequestState.BUY_PRODUCT_ALREADY_HAS_PRODUCT)
			{
				// Each result branch sets this flag.
				MenuManager.TurnVoxelBusterPopupBoolFalse = true;
				misc.message.MessageToast messageToast = misc.message.MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M231"), 2.0f, false);
			}
			else if (request.State == storeandaccount.StoreInterface.RequestState.BUY_PRODUCT_SUCCESS)
			{
				targetItem.UpdateGame();
                MenuManager.TurnVoxelBusterPopupBoolFalse = true;
				
                for (int i = 0; i < this.pricingTiers.Count; i++)
                {
	                // The bought item's displayed amount text is parsed (int.Parse throws on
	                // non-numeric text) to find its tier index; the effect plays only if that
	                // index has a non-null buyEffect slot.
	                if (this.pricingTiers[i] == int.Parse(targetItem.AmountText.text) && 
	                    i < this.buyEffect.Length && this.buyEffect[i] != null)
	                {
		                this.buyEffect[i].Play();
		                
		                break;
	                }
                }

                misc.message.MessageToast messageToast = misc.message.MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M232"), 1.5f, false);
			}
			else if (request.State == storeandaccount.StoreInterface.RequestState.BUY_PRODUCT_CANCELLED)
			{
				MenuManager.TurnVoxelBusterPopupBoolFalse = true;
				// A cancel shows no toast and only increments the DeclinedBuying counter.
				if (pinch.PinchSystem.Instance && pinch.PinchSystem.Instance.enabled)
				{
					pinch.PinchTypeNumber pinchNumber = pinch.PinchSystem.Instance.GetPinch<pinch.PinchTypeNumber>(pinch.PinchTypeNumber.Kind.DeclinedBuying);
				 
					if (pinchNumber != null)
					{
					    pinchNumber.NumCurrent += 1;
					}
				}
			}
			else
			{
				// Any other end state shows the generic failure toast.
				MenuManager.TurnVoxelBusterPopupBoolFalse = true;
				misc.message.MessageToast messageToast = misc.message.MessageManager.CreateInfoToast(SmartLocalization.LanguageManager.Instance.GetTextValue("M235"), 2.0f, false);
			}
		}

	}
}
