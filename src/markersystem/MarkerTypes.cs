/*
 * Map marker kinds; NONE is -1, so FRIENDLY_SOLDIER implicitly gets 0.
 */
namespace tactical.markersystem {
	
	public enum MarkerTypes {
		MARKER_NONE = -1,
		MARKER_FRIENDLY_SOLDIER,
		MARKER_ENEMY_SOLDIER,
		MARKER_OBJECTIVE,
		MARKER_SECRET
	}
	
}
