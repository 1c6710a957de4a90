/*
 * Soldier action kinds numbered from zero, with -1 meaning none.
 */
namespace tactical.characters.soldier.actions {
	
	public enum ActionType {
		ACTION_NONE = -1,
		ACTION_IDLE = 0,
		ACTION_PATROL = 1,
		ACTION_SQUAD = 2,
		ACTION_TACTICAL = 3,
		/// <summary>
		/// Four, one past TACTICAL at 3.
		/// </summary>
		ACTION_COUNT = 4
	}
	
}
