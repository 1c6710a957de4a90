/*
 * Holds the store catalogue as Inspector-filled arrays of product descriptions, one array per
 * product kind, and exposes it through a single persistent instance. Awake keeps the first
 * instance alive across scenes, destroys later copies, and builds a flat list of platform ids from
 * six of the arrays. GetProductDesc looks an id up across the same six arrays in the same order.
 * Gift descriptions sit apart, have no platform id and are looked up by Name.
 */
using tactical.gamemode;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace tactical.storeandaccount {
	public class StoreProductInfo : MonoBehaviour {
		/// <summary>
		/// Shared by every purchasable kind: an IAP product type plus a display id and per-store
		/// ids; the gift description does not derive from it.
		/// </summary>
		[Serializable]
		public class BaseProductDesc {
			// IAP
			public ProductType purchaseType;
			public string Id = "Not set"; // Just an Identification name for the product
			/// <summary>
			/// Returns AndroidId on every platform, and both the id list and GetProductDesc match
			/// on this value.
			/// </summary>
			public string PlatformId {
				get 
				{
					return AndroidId;
				}
			}
			public string iOSId = "Not set"; // Id used for IOS store
			public string AndroidId = "Not set"; // Id used for android store
		}
		
		[Serializable]
		public class CashProductDesc : BaseProductDesc {
			public StoreProductType ProductType;
			/// <summary>
			/// Hidden from the Inspector, so Name, Price and Currency keep their defaults unless
			/// code assigns them at runtime.
			/// </summary>
			[HideInInspector]
			public string Name = "Not set"; //Visual name for the product
			[HideInInspector]
			public float Price = -1; //Price
			[HideInInspector]
			public string Currency = "X"; //Currency
			public int Amount = -1;
			public int Availability = -1;
			public int StorePriority = -1;
			public Sprite image;
			public Sprite imageEffect;
		}
		
		[Serializable]
		public class GoldProductDesc : BaseProductDesc {
			public StoreProductType ProductType;
			[HideInInspector]
			public string Name = "Not set"; //Visual name for the product
			[HideInInspector]
			public float Price = -1; //Price
			[HideInInspector]
			public string Currency = "X"; //Currency
			public int Amount = -1;
			public int Availability = -1;
			public int StorePriority = -1;
			public Sprite image;
			public Sprite maskEffectImage;
			
		}
		
		[Serializable]
		public class PackProductDesc : BaseProductDesc {
			public StoreProductType ProductType;
			[HideInInspector]
			public string Name = "Not set"; //Visual name for the product
			[HideInInspector]
			public float Price = -1; //Price
			[HideInInspector]
			public string Currency = "X"; //Currency
			public string WeaponName = string.Empty; //PrimaryWeapon Name used to unlock primarywepaon
			public string WeaponVisualName = string.Empty;
			public int Availability = -1;
			public int StorePriority = -1;
			public int CashAmount;
			public int GoldAmount;
			public int DiamondAmount;
            public int techPointsToAdd;
            /// <summary>
            /// Soft boosts included in the pack, given as an array of boost types and an array of
            /// amounts.
            /// </summary>
            public PackSoftBoostCollection SoftBoosts;
			public Sprite image;
			public Sprite weaponImage;
		}
		
		[Serializable]
		public class SoftBoostProductDesc : BaseProductDesc {
			public StoreProductType ProductType;
			[HideInInspector]
			public string Name = "Not set"; //Visual name for the product
			[HideInInspector]
			public string Description = "Not set"; //Visual description for the product
			[HideInInspector]
			public string Currency = "X"; //Currency
			public float Price = -1;
			public int Amount = -1;
			public int Availability = -1;
			public int StorePriority = -1;
			public Sprite image;
			public GameObject mesh;
		}

		[Serializable]
		public class PackSoftBoostCollection
		{
			public StoreProductType[] softBoostType;
			public int[] amount;
		}
		
		[Serializable]
		public class PinchPointProductDesc : BaseProductDesc
		{
			public StoreProductType ProductType;
			[HideInInspector]
			public string Name = "Not set"; //Visual name for the product
			[HideInInspector]
			public float Price = -1; //Price
			[HideInInspector]
			public string Currency = "X"; //Currency
			public int Amount = -1;
			public int Availability = -1;
			public int StorePriority = -1;
			public Sprite image;
		}

		/// <summary>
		/// Not a BaseProductDesc: it has no platform id, is left out of AllProductIdsList and
		/// GetProductDesc, and is found by Name through GetPinchPointGiftDesc.
		/// </summary>
		[Serializable]
		public class PinchPointGiftProductDesc
		{
			public string Name = "Not set"; //Visual name for the product
			public string Title = "Title";
			public int EnergyAmount;
			public int CashAmount;
			public int DiamondAmount;
            public int TechPointAmount;
            public int SBAirstrikeAmount;
            public int SBAutoScannerAmount;
            public int SBDamageBoostAmount;
            public int SBWolfpackAmount;
            public int SBPiercingBulletAmount;
            public Sprite Image;
        }

        [Serializable]
		public class WeaponProductDesc : BaseProductDesc
		{
			/// <summary>
			/// Preset to PRODUCT_WEAPON, so new entries added in the Inspector start with the
			/// weapon type.
			/// </summary>
			public StoreProductType ProductType = StoreProductType.PRODUCT_WEAPON;
		}

		/// <summary>
		/// Inspector-filled arrays; the lookups and the id list loop over their Length, so each
		/// must be non-null when Awake runs.
		/// </summary>
		[SerializeField]
		private CashProductDesc[] cashProductArray;
		[SerializeField]
		private GoldProductDesc[] goldProductArray;
		[SerializeField]
		private PackProductDesc[] packProductArray;
		[SerializeField]
		private SoftBoostProductDesc[] softBoostProductArray;
		[SerializeField]
		private PinchPointProductDesc[] pinchPointProductArray;
		[SerializeField]
		private WeaponProductDesc[] weaponProductArray;
		[SerializeField]
		private PinchPointGiftProductDesc[] pinchPointGiftProductArray;

		public PinchPointGiftProductDesc[] GiftProductArray {
			get{
				return pinchPointGiftProductArray;
			}
		}
		
		/// <summary>
		/// The setter replaces the array that GetProductDesc searches, but AllProductIdsList was
		/// built in Awake and does not pick up the change.
		/// </summary>
		public SoftBoostProductDesc[] SoftBoostProductArray
		{
			get {
				return softBoostProductArray;
			}
			set {
				softBoostProductArray = value;
			}
		}
		
		/// <summary>
		/// Set by the first Awake and never cleared here, so Instance stays null until that object
		/// has awoken.
		/// </summary>
		private static StoreProductInfo instance = null;
		
		private List<string> allProductIdsList = null;
		
		public List<string> AllProductIdsList
		{
			get {
				return allProductIdsList;
			}
		}
		
		public static StoreProductInfo Instance
		{
			get {
				return instance;
			}
		}
		
		/// <summary>
		/// A second copy finds instance already set and destroys its own GameObject before building
		/// anything, so only the first copy survives scene loads.
		/// </summary>
		private void Awake()
		{
			if(instance != null)
			{
				GameObject.Destroy(gameObject);
				return;
			}
			instance = this;
			GameObject.DontDestroyOnLoad(gameObject);
			
			// Built once here; later changes to the arrays are not reflected in it.
			allProductIdsList = GetAllProductIds();
		}
		
		/// <summary>
		/// Appends the PlatformId of each cash, gold, pack, soft boost, pinch point and weapon
		/// entry, in that order. Duplicates are kept, so two entries with the same AndroidId both
		/// appear in the list.
		/// </summary>
		private List<string> GetAllProductIds()
		{
			List<string> idListToReturn = new List<string>();
			
			for(int i = 0; i < cashProductArray.Length; i++)
			{
				idListToReturn.Add(cashProductArray[i].PlatformId);
			}
			for(int i = 0; i < goldProductArray.Length; i++)
			{
				idListToReturn.Add(goldProductArray[i].PlatformId);
			}
			
			for(int i = 0; i < packProductArray.Length; i++)
			{
				idListToReturn.Add(packProductArray[i].PlatformId);
			}
			
			for(int i = 0; i < softBoostProductArray.Length; i++)
			{
				idListToReturn.Add(softBoostProductArray[i].PlatformId);
			}

			for(int i = 0; i < pinchPointProductArray.Length; i++)
			{
				idListToReturn.Add(pinchPointProductArray[i].PlatformId);
			}

			for(int i = 0; i < weaponProductArray.Length; i++)
			{
				idListToReturn.Add(weaponProductArray[i].PlatformId);
			}

			return idListToReturn;
		}
		
		/// <summary>
		/// Loops through all different ProductId lists
		/// </summary>
		/// <returns>
		/// The product desc.
		/// </returns>
		/// <param name='productId'>
		/// The id being looked for.
		/// </param>
		public BaseProductDesc GetProductDesc(string productId)
		{
			// Searches the arrays in the same order as GetAllProductIds and returns the first
			// match. If a cash entry and a pack entry share AndroidId "x", GetProductDesc("x")
			// returns the cash entry.
			for(int i = 0; i < cashProductArray.Length; i++)
			{
				CashProductDesc desc = cashProductArray[i];
				if(desc.PlatformId == productId)
				{
					return desc;
				}
			}
			
			for(int i = 0; i < goldProductArray.Length; i++)
			{
				GoldProductDesc desc = goldProductArray[i];
				if(desc.PlatformId == productId)
				{
					return desc;
				}
			}
			for(int i = 0; i < packProductArray.Length; i++)
			{
				PackProductDesc desc = packProductArray[i];
				if(desc.PlatformId == productId)
				{
					return desc;
				}
			}
			
			for(int i = 0; i < softBoostProductArray.Length; i++)
			{
				SoftBoostProductDesc desc = softBoostProductArray[i];
				if(desc.PlatformId == productId)
				{
					return desc;
				}
			}	
			for(int i = 0; i < pinchPointProductArray.Length; i++)
			{
				PinchPointProductDesc desc = pinchPointProductArray[i];
				if(desc.PlatformId == productId)
				{
					return desc;
				}
			}	
			
			for(int i = 0; i < weaponProductArray.Length; i++)
			{
				WeaponProductDesc desc = weaponProductArray[i];
				if(desc.PlatformId == productId)
				{
					return desc;
				}
			}		
			
			// Reached when no entry's PlatformId equals productId; the caller receives null and
			// must check for it.
			Debug.Log("Product with id: '" + productId + "' wasn't found");
			
			return null;
		}

		/// <summary>
		/// Compares productId with each gift's Name rather than any store id and returns the first
		/// match or null. The loop needs the gift array to be non-null.
		/// </summary>
		public PinchPointGiftProductDesc GetPinchPointGiftDesc(string productId){
			PinchPointGiftProductDesc pinchDesc = null;
			for (int i = 0; i < pinchPointGiftProductArray.Length; i++) {
				pinchDesc = pinchPointGiftProductArray [i];
				if (productId == pinchDesc.Name) {
					return pinchDesc;
				}
			}
			return null;
		}
	}
}
