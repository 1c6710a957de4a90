/*
 * Gunship cannon kinds, valued 0 to 2 in declaration order.
 */
namespace tactical.objects.weapons {
	
	public enum GunshipCannonType {
		MM25,
		MM40,
		MM105
	}
	
}
