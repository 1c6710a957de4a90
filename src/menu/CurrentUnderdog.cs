namespace tactical.menu {

	/**
	 * All available underdogs.
	 */
	public enum CurrentUnderdog {
		
		// Alphabetic order
		Africa, Asia, Australia, Europe, NorthAmerica, SouthAmerica
		
	}

}
