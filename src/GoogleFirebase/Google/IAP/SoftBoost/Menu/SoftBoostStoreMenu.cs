/*
 * Builds and drives the menu store for soft-boost products. Enabling the menu starts a coroutine
 * that asks StoreInterface for the product list, polls the request once per frame, then spawns one
 * SoftBoostStoreItem per matching product; disabling the menu destroys those items. On an empty
 * store or a failure it shows a toast, switches to the "IAP Resources" menu and disables itself,
 * which runs the same cleanup. Items call BuyProduct through the static Instance, and the buy
 * coroutine reports the outcome and sets MenuManager's popup flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SmartLocalization;
using tactical.gamemode;
using tactical.menu.pinch;
using tactical.misc;
using tactical.misc.message;
using tactical.persistentstorage;
using tactical.softboost;
using tactical.storeandaccount;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

namespace tactical.menu.store
{
	public class SoftBoostStoreMenu : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and overwritten by any later copy's Awake.
		/// </summary>
		public static SoftBoostStoreMenu Instance = null;
		
		[SerializeField] 
		private Transform productParentTransform;
	
		/// <summary>
		/// When set, both coroutines wait an extra random 1–3 seconds after the request finishes,
		/// to mimic a slow store.
		/// </summary>
		[SerializeField]
		private bool debugSimulateTransactionTime;
		
		private StoreInterface storeInterface;
	
		private ProductCollection products;
	
		private StoreProductInfo storeProductInfo;
		
		private SoftBoostActivation softBoostActivation;

		[SerializeField] 
		private GameObject swipeCanvas;

		private MenuTutorial menuTutorial;

		private IEnumerator coroutine;
		private void Awake()

		{
			Instance = this;
			
			storeInterface = FindObjectOfType<StoreInterface>();
		
			storeProductInfo = FindObjectOfType<StoreProductInfo>();

			menuTutorial = FindObjectOfType<MenuTutorial>();
		}
		
		private void OnEnable()
		{
			StartCoroutine(GetStoreProductsCoroutine());

			if (softBoostActivation == null)
			{
				softBoostActivation = FindObjectOfType<SoftBoostActivation>();
			}
		}
		
		private void OnDisable()
		{
			// Destroy is deferred to the end of the frame, so childCount and the GetChild indices
			// stay valid for the whole loop.
			int count = productParentTransform.childCount;
			
			for(int i = 0 ; i < count ; i ++)
			{
				Destroy(productParentTransform.GetChild(i).gameObject);
			}

			if (swipeCanvas != null)
			{
				swipeCanvas.SetActive(false);
			}
		}
		
		/// <summary>
		/// Needs products to be set first; it is only called from the fetch coroutine after a
		/// successful request.
		/// </summary>
		private void SetupProducts()
		{
			int numProducts = products.all.Length;            
            
			for(int i = 0 ; i < numProducts ; i ++)
			{
				UnityEngine.Purchasing.Product product = products.all[i];

				// Don't add products if they don't match.

				if(!product.definition.id.Contains("sb_"))
				{
					continue;
				}
				
				if(!product.availableToPurchase)
				{
					continue;
				}
				
				GameObject gameObj = (GameObject)Instantiate(Resources.Load("Store\\SoftBoostStoreItem"));
				
				// SetParent keeps the world position, which is why local position and scale are
				// reset below for shown items.
				gameObj.transform.SetParent(productParentTransform);

				SoftBoostStoreItem item = gameObj.GetComponent<SoftBoostStoreItem>();

				// The explicit cast throws InvalidCastException if the id maps to a different
				// description type; a missing entry gives null, and the item is hidden rather than
				// removed.
				StoreProductInfo.SoftBoostProductDesc desc = (StoreProductInfo.SoftBoostProductDesc) storeProductInfo.GetProductDesc(product.definition.id);

				if(desc == null)
				{
					Debug.LogError("IAP: Store returned item [" + product.definition.id + "] but no local info found");
					
					gameObj.SetActive(false);
				}
				else
				{
                    item.ProductType = desc.ProductType;
                    item.Product = product;
					// Store metadata overwrites the local description, so price, currency, name
					// and text come from the store.
					desc.Currency = product.metadata.isoCurrencyCode;
					desc.Price = (float)product.metadata.localizedPrice;
                    
                    // Keeps the title up to the first " (", e.g. "Air Strike (Tactical)" becomes
                    // "Air Strike".
                    desc.Name = product.metadata.localizedTitle.Split(new string[]{" ("}, StringSplitOptions.RemoveEmptyEntries)[0];

                    desc.Description = product.metadata.localizedDescription;

                    item.Initialize(desc);

					gameObj.transform.localPosition = Vector3.zero;
					gameObj.transform.localScale    = Vector3.one;
				}
			}
		}

		private IEnumerator GetStoreProductsCoroutine()
		{
			// Start Spinning.
			SpinWait.StartSpin();
			
			StoreInterface.GetProductsRequest request = new StoreInterface.GetProductsRequest ();
			
			storeInterface.GetProducts(request);
			
			while(!request.IsDone)
			{
				yield return null;
			}
		
			if(debugSimulateTransactionTime)
			{
				yield return new WaitForSeconds (UnityEngine.Random.Range(1.0f, 3.0f));
			}
			
			// Stop Spinning.
			SpinWait.StopSpin();
			
			// Any state other than the three handled here leaves the list empty and the menu
			// enabled.
			if(request.State == StoreInterface.RequestState.GET_PRODUCTS_SUCCESS)
			{
				products = request.Products;
				SetupProducts();
			}
			else if(request.State == StoreInterface.RequestState.GET_PRODUCTS_STORE_EMPTY)
			{
				MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue ("M228"));	

				GameObject obj = GameObject.Find("IAP Resources");
				MenuManager menuManager = FindObjectOfType<MenuManager>();
				if (menuManager)
				{
					menuManager.ShowMenu(obj.GetComponent<Menu>());
				}
				// Disabling triggers OnDisable, which clears any spawned items and hides the swipe
				// canvas.
				this.enabled = false;
			}
			else if (request.State == StoreInterface.RequestState.GET_PRODUCTS_FAILURE)
			{
				MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue ("M236"));

				GameObject obj = GameObject.Find("IAP Resources");
				MenuManager menuManager = FindObjectOfType<MenuManager>();
				if (menuManager)
				{
					menuManager.ShowMenu(obj.GetComponent<Menu>());
				}

				this.enabled = false;
			}
		}
	
		public void BuyProduct(UnityEngine.Purchasing.Product productToPurchase, SoftBoostStoreItem targetItem)
		{
			// A second tap while a transaction runs is ignored; every branch of the buy coroutine
			// sets TurnVoxelBusterPopupBoolFalse after this flag is raised.
			if(!storeInterface.TransactionInProgress)
			{
				MenuManager.IsVoxelBusterPopupActive = true;
				StartCoroutine(BuyStoreProductCoroutine(productToPurchase, targetItem));
			}
		}
	
		private IEnumerator BuyStoreProductCoroutine(UnityEngine.Purchasing.Product product, SoftBoostStoreItem targetItem)
		{
			StoreInterface.BuyProductRequest request = new StoreInterface.BuyProductRequest ();
			
			request.Product = product;
			
			storeInterface.BuyProduct(request);
			
			while(!request.IsDone)
			{
				yield return null;
			}

			if(debugSimulateTransactionTime)
			{
				yield return new WaitForSeconds (UnityEngine.Random.Range(1.0f, 3.0f));
			}
			
			// Only BUY_PRODUCT_SUCCESS credits the item, via UpdateGame. Every other state just
			// sets the popup flag and, except a cancel, shows a toast.
			if(request.State == StoreInterface.RequestState.BUY_PRODUCT_ALREADY_HAS_PRODUCT)
			{
				MenuManager.TurnVoxelBusterPopupBoolFalse = true;
				MessageToast message = MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue ("M231"));
			}
			else if(request.State == StoreInterface.RequestState.BUY_PRODUCT_SUCCESS)
			{
				targetItem.UpdateGame();
				
				MenuManager.TurnVoxelBusterPopupBoolFalse = true;
				

				MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue ("M232"));
			}
			else if(request.State == StoreInterface.RequestState.BUY_PRODUCT_CANCELLED)
			{
				MenuManager.TurnVoxelBusterPopupBoolFalse = true;
                // A cancel shows no toast but counts one DeclinedBuying event when the pinch
                // system is running.
                if (PinchSystem.Instance && PinchSystem.Instance.enabled)
                {
	                PinchTypeNumber pinch = PinchSystem.Instance.GetPinch<PinchTypeNumber>(PinchTypeNumber.Kind.DeclinedBuying);

	                if (pinch != null)
	                {
		                pinch.NumCurrent++;
	                }
                }
            }
			else
			{
				MenuManager.TurnVoxelBusterPopupBoolFalse = true;
				MessageToast message = MessageManager.CreateInfoToast(LanguageManager.Instance.GetTextValue ("M235"));
			}
		}

		/// <summary>
		/// Loops forever, hiding swipeCanvas every waitTime seconds until the coroutine is stopped
		/// or the object is disabled.
		/// </summary>
		private IEnumerator DisableSwipeCanvas(float waitTime)
		{
			while (true)
			{
				yield return new WaitForSeconds(waitTime);
				swipeCanvas.SetActive(false);
			}
		}
	}
}
