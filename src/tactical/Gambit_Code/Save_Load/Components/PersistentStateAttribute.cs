using System;

namespace tactical.persistentstorage
{
	/// <summary>
	/// Gives information about where to save/load formerly saved data.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class PersistentStateAttribute : Attribute
	{
		#region Local Data
		
		private StorageType storageType;
		
		#endregion
		
		#region Initialize
		
		/// <summary>
		/// Constructor, gets a StorageType on creation.
		/// </summary>
		/// <param name="type">Type where the field/property shall be saved to/read from.</param>
		public PersistentStateAttribute(StorageType type)
		{
			this.storageType = type;
		}
		
		/// <summary>
		/// Private so every use of the attribute has to name a StorageType.
		/// </summary>
		private PersistentStateAttribute() {}
		
		#endregion

		#region Properties
		
		/// <summary>
		/// Is the Attribute for LOCAL storage?
		/// </summary>
		public bool UseLocalStorage
		{
			// Each property is true for exactly one StorageType, so any other value makes both
			// false.
			get { return this.storageType == StorageType.STORAGE_LOCAL; }
		}
		
		/// <summary>
		/// Is the Attribute for CLOUD storage?
		/// </summary>
		public bool UseCloudStorage
		{
			get { return this.storageType == StorageType.STORAGE_CLOUD; }
		}
		
		#endregion
	}
}
