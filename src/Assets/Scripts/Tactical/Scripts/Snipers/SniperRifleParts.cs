using UnityEngine;
using System;

namespace tactical.objects.weapons
{ 
    // This is the base class for all parts of a rifle.
	public class RifleParts
	{
		// General description about the rifle
		[Serializable]
        public class GeneralDesc
		{
			/// <summary>
			/// Inspector defaults only. ActivateRifle overwrites these from the weapon asset and
			/// the XML stats.
			/// </summary>
			public float Velocity = 75.0f;
			public float HitDamage = 10.0f;
			public float ReloadTime = 1.0f;
			/// <summary>
			/// Base clip size, before clipIncrease is added.
			/// </summary>
			public int ClipSize = 6;
			public float ClipChangeTime = 2.0f;
			public float SwayFactor = 1.0f;
			public float RecoilFactor = 1.0f;
			public float MinZoom = 2.0f;
		}

		//--------------------------------------
		// Rifle parts description
		//--------------------------------------



		//--------------------------
		// Handguard description
		//--------------------------
		[Serializable]
		public class HandguardDesc
		{
			/// <summary>
			/// Part descriptions hold only a mesh reference.
			/// </summary>
			public GameObject meshObject;
            // No other description as of now
		}

		//---------------------------
		// Grip description
		//---------------------------
		[Serializable]
		public class GripDesc
		{
			public GameObject meshObject;
		    // No other description as of now
		}


		//--------------------------
		// Stock description
		//--------------------------
		[Serializable]
		public class StockDesc
		{
			public GameObject meshObject;
			// No other description as of now
		}


		//--------------------------
		// Scope description
		//--------------------------
		[Serializable]
		public class ScopeDesc
		{
			/// <summary>
			/// zoomIncrease is added to this value, not multiplied.
			/// </summary>
			public float ZoomFactor = 50.0f;
			public Texture AimPointTexture;

		}


		//--------------------------
		// Muzzle description
		//--------------------------
		[Serializable]
		public class MuzzleDesc
		{
			public GameObject meshObject;
			// No other description as of now
		}

		//--------------------------
		// Barrel description
		//--------------------------
		[Serializable]
		public class BarrelDesc
		{
			public GameObject meshObject;
			// No other description as of now

		}

		//--------------------------
		// Reciever description
		//--------------------------
		[Serializable]
		public class ReceiverDesc
		{
			public GameObject meshObject;

		}

		// Rifle description
		[Serializable]
		public struct RifleDesc
		{
			/// <summary>
			/// The struct holds class references, so copying a RifleDesc shares the same General
			/// and Scope objects.
			/// </summary>
			public GeneralDesc General;
            public ScopeDesc Scope;
		}

		
	}
}
