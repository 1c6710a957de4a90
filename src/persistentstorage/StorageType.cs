/*
 * Persistent storage targets: local is 0 and cloud is 1.
 */
namespace tactical.persistentstorage {
	
	public enum StorageType {
		STORAGE_LOCAL,
		STORAGE_CLOUD
	}
}
