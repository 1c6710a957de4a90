/*
 * Lists three currency kinds in the chest-opening menu namespace.
 */
namespace tactical.menu.chestOpening {

	public enum eCurrency {
		CASH,
		GOLD,
		RUBIES
	}

}
