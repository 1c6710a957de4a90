/*
 * Wraps Unity IAP. It registers every product id from StoreProductInfo, initializes purchasing and
 * hands callers request objects that they poll through IsDone and State. The controller, extension
 * provider, product collection and current-request slots are static, so all instances share them,
 * and Start initializes only while no controller exists. GetProducts finishes its request at once.
 * BuyProduct parks its request in a slot that ProcessPurchase or OnPurchaseFailed later completes
 * and clears. A purchase that arrives with no buy pending is treated as a restore and raises
 * ProductRestoredEvent. Serialized debug flags let the inspector force initialization, empty-store
 * and restore failures.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using tactical.menu.chestOpening;

namespace tactical.storeandaccount
{
	public class StoreInterface : MonoBehaviour, IStoreListener
	{
		/// <summary>
		/// WAITING states mean the store is still working; every other state is a final outcome
		/// that comes with IsDone set to true.
		/// </summary>
		public enum RequestState
		{
			REQUEST_IDLE, 
			GET_PRODUCTS_WAITING, 
			GET_PRODUCTS_SUCCESS, 
			GET_PRODUCTS_FAILURE, 
			GET_PRODUCTS_STORE_EMPTY, 
			BUY_PRODUCT_ALREADY_HAS_PRODUCT,
			BUY_PRODUCT_WAITING, 
			BUY_PRODUCT_SUCCESS, 
			BUY_PRODUCT_FAILURE,
			BUY_PRODUCT_CANCELLED,
			RESTORE_PRODUCTS_WAITING, 
			RESTORE_PRODUCTS_SUCCESS, 
			RESTORE_PRODUCTS_FAILURE
		}
		
		public abstract class BaseRequest
		{
			public RequestState State;
			/// <summary>
			/// Callers poll this flag; it turns true once State holds a final outcome.
			/// </summary>
			public bool IsDone;
		}
		
		public class GetProductsRequest : BaseRequest
		{
			public ProductCollection Products;
		}
		
		public class BuyProductRequest : BaseRequest
		{
			public Product Product;
			/// <summary>
			/// Filled with the PurchaseFailureReason name when a purchase fails or is cancelled,
			/// and stays empty otherwise.
			/// </summary>
			public string FailureReason = string.Empty;
		}
		
		public class RestoreProductsRequest : BaseRequest
		{
		}
		
		/// <summary>
		/// Raised with the product id for purchases that arrive while no buy request is pending.
		/// </summary>
		public static event Action<string> ProductRestoredEvent;
		
		private static GetProductsRequest currentGetProductsRequest = null;
		private static BuyProductRequest currentBuyProductRequest = null;
		private static RestoreProductsRequest currentRestoreProductsRequest = null;
		
		private static IStoreController storeController = null;
		private static IExtensionProvider storeExtensionProvider = null;
		private static ProductCollection productCollection = null;
		
		#region Debug
		
		[Header("Debug")]
		
		[SerializeField]
		private bool simulateConnectionError = false;
		
		[SerializeField]
		private bool simulateStoreEmpty = false;
		
		[SerializeField]
		private bool simulateUnknownApp = false;
		
		[SerializeField]
		private bool simulateRestoreFailed = false;
		
		#endregion
		
		/// <summary>
		/// True while any current-request slot holds a request; for a buy this lasts from
		/// BuyProduct until a purchase callback clears the slot.
		/// </summary>
		public bool TransactionInProgress
		{
			get
			{
				if (currentGetProductsRequest != null || currentBuyProductRequest != null || currentRestoreProductsRequest != null)
				{
					return true;
				}
				
				return false;
			}
		}
		
		public Product GetProductForId( string productId )
		{	
			// Reads through the controller, so it can only be used after OnInitialized has stored
			// one.
			return storeController.products.WithID(productId);
		}
		
		private void Start ()
		{
			// Because the controller is static, a StoreInterface in a later scene reuses the
			// existing store instead of initializing again.
			if( storeController == null )
			{
				InitializeStore();
			}
		}
		
		
		#region UnityPurchasing
		// Initial store setup only happens once.
		public void InitializeStore()
		{
			Debug.Log("StoreInterface: InitializeStore start");
			// Create unity store.
			ConfigurationBuilder builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());
			List<string> productIds = StoreProductInfo.Instance.AllProductIdsList;
			for (int i = 0; i < productIds.Count; i++ )
			{
				string productId = productIds[i];
				UnityEngine.Purchasing.ProductType productType = StoreProductInfo.Instance.GetProductDesc(productId).purchaseType;
				
				// Each product is registered under its own id, and the same id is mapped for the
				// Apple App Store.
				builder.AddProduct(productId, productType, new IDs{{productId, AppleAppStore.Name}});
			}
			
			// Simulate test error?
			if (simulateConnectionError)
			{
				if (simulateUnknownApp)
				{
					OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason.AppNotKnown);
				}
				else if (simulateStoreEmpty)
				{
					OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason.NoProductsAvailable);
				}
				else
				{
					OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason.PurchasingUnavailable);
				}
			}
			else
			{
				// All products added to our ConfigurationBuilder.
				UnityPurchasing.Initialize(this, builder);
			}
			
			Debug.Log("StoreInterface: InitializeStore end");
		}
		
		// Returns the store's product collection to the caller.
		public void GetProducts( GetProductsRequest request )
		{
			Debug.Log("StoreInterface: GetProducts start");
			
			// Failure is checked before emptiness, so a store that is uninitialized and also has
			// no products reports FAILURE, not STORE_EMPTY.
			if ( storeController == null || simulateConnectionError )
			{
				request.State = RequestState.GET_PRODUCTS_FAILURE;
			}
			else if (productCollection == null || productCollection.all == null || productCollection.all.Length == 0 || simulateStoreEmpty )
			{
				request.State = RequestState.GET_PRODUCTS_STORE_EMPTY;
			}							
			else 
			{
				request.Products = productCollection;
				request.State = RequestState.GET_PRODUCTS_SUCCESS;
			}
			
			request.IsDone = true;
			Debug.Log( "StoreInterface: GetProducts end" );
		}
		
		// Called by the UI after the user has selected a product to buy.
		// Kicks off the buy process.
		public void BuyProduct( BuyProductRequest request )
		{
			Debug.Log("StoreInterface: BuyProduct start");
			
			// The request takes the shared slot before the ownership check, so the slot is set for
			// the whole call.
			currentBuyProductRequest = request;
			
			// already has product
			if (request != null && request.Product.definition.type != ProductType.Consumable && request.Product.hasReceipt == true)
			{
				currentBuyProductRequest.State = RequestState.BUY_PRODUCT_ALREADY_HAS_PRODUCT;
				currentBuyProductRequest.IsDone = true;
				currentBuyProductRequest = null;
				
				Debug.Log( "StoreInterface: GetProducts return" );
				return;
			}
			
			// The request stays in WAITING until ProcessPurchase or OnPurchaseFailed completes it.
			currentBuyProductRequest.State = RequestState.BUY_PRODUCT_WAITING;
			// request.Product contains the exact product, as selected by the user from the list returned by GetProducts.  Pass this to the store
			// as-is, and the store handles the rest.
			storeController.InitiatePurchase(request.Product);
			
			Debug.Log( "StoreInterface: GetProducts end" );
		}
		
		// Restore previously purchased products
		public void RestoreProducts( RestoreProductsRequest request )		
		{
			Debug.Log( "StoreInterface: RestoreProducts start" );
			
			// Before initialization, the call returns without touching the request, so its IsDone
			// stays false.
			if( storeController == null || storeExtensionProvider == null )
			{
				return;
			}
			
			// Non-iOS stores do not support this calling this API so just call success.
			Debug.Log( "StoreInterface: RestoreProducts not iOS" );
			// Once the store is initialized, restores report success right away without contacting
			// the store.
			request.State = RequestState.RESTORE_PRODUCTS_SUCCESS;
			request.IsDone = true;
			
			Debug.Log( "StoreInterface: RestoreProducts end" );
		}
		
		
		
		// Invoked when initialization is complete.  The "controller" and "extension" parameters provide access to the store specific APIs.
		public void OnInitialized(IStoreController controller, IExtensionProvider extension)
		{
			Debug.Log("StoreInterface: OnInitialized start");
			storeController = controller;
			storeExtensionProvider = extension;
			
			// Store the product collection after initialization.
			productCollection = controller.products;
			
			Debug.Log("StoreInterface: OnInitialized end");
		}
		
		
		// Invoked when there is a catastrophic error with initialization.
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("StoreInterface: OnInitializedFailed start");
			// All shared state is cleared, and any pending request is dropped without IsDone being
			// set.
			storeController = null;
			storeExtensionProvider = null;
			
			productCollection = null;
		
			currentGetProductsRequest = null;
			currentBuyProductRequest = null;
			currentRestoreProductsRequest = null;
			
			Debug.Log("StoreInterface: OnInitializedFailed end");
		}
		
		// Invoked when a purchase has completed or has been restored.
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			Debug.Log("StoreInterface: ProcessPurchase start");
			// A pending buy request means this purchase answers BuyProduct; otherwise it is
			// reported as a restored product.
			if( currentBuyProductRequest != null )
			{			
				currentBuyProductRequest.State = RequestState.BUY_PRODUCT_SUCCESS;
				currentBuyProductRequest.IsDone = true;
				currentBuyProductRequest = null;
				Debug.Log("StoreInterface: ProcessPurchase buy (" + args.purchasedProduct.metadata.localizedTitle + ")");
			}
			else
			{
				// Must have purchased when when restoring products.
				Debug.Log( "StoreInterface: ProcessPurchase restore (" + args.purchasedProduct.metadata.localizedTitle + ")");
				if( ProductRestoredEvent != null )
				{
					ProductRestoredEvent(args.purchasedProduct.definition.id);
				}
			}
			
			Debug.Log("StoreInterface: ProcessPurchase end");
			// Complete tells Unity IAP the purchase is fully handled, so the store does not
			// deliver it again as pending.
			return PurchaseProcessingResult.Complete;
		}
		
		// Invoked when a purchase fails to complete.
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{	
			Debug.Log("StoreInterface: OnPurchaseFailed start (" + product.metadata.localizedTitle + ")");
			// A user cancellation maps to BUY_PRODUCT_CANCELLED, and every other reason maps to
			// BUY_PRODUCT_FAILURE; both record the reason text.
			if ( failureReason == PurchaseFailureReason.UserCancelled )
			{
				currentBuyProductRequest.State = RequestState.BUY_PRODUCT_CANCELLED;
			}
			else
			{
				currentBuyProductRequest.State = RequestState.BUY_PRODUCT_FAILURE;
			}
			currentBuyProductRequest.FailureReason = failureReason.ToString();
			
			currentBuyProductRequest.IsDone = true;
			currentBuyProductRequest = null;
			
			Debug.Log("StoreInterface: OnPurchaseFailed end");
		}
		
		
		public void RestoreProduct( bool success )
		{
			Debug.Log("StoreInterface: RestoreProduct start");
			// On success the state becomes RESTORE_PRODUCTS_SUCCESS unless simulateRestoreFailed
			// is on; either way the request is marked done and the slot is cleared.
			currentRestoreProductsRequest.IsDone = true;
			if( success == true && simulateRestoreFailed == false )
			{
				currentRestoreProductsRequest.State = RequestState.RESTORE_PRODUCTS_SUCCESS;
				Debug.Log("StoreInterface: RestoreProduct success");
			}
			else
			{
				currentRestoreProductsRequest.State = RequestState.RESTORE_PRODUCTS_FAILURE;
				Debug.Log("StoreInterface: RestoreProduct end");
			}
			
			currentRestoreProductsRequest = null;
			Debug.Log( "StoreInterface: RestoreProduct end" );
			
		}
		
		#endregion // UnityPurchasing
	}
} // tactical.storeandaccount
