/*
 * Sniper action kinds with fixed numbers, idle at zero, none at -1.
 */
namespace tactical.characters.sniper.actions {
	
	public enum ActionType {
		ACTION_NONE = -1,
		ACTION_IDLE = 0,
		ACTION_MOVE_TO_POSITION = 1,
		ACTION_LAY_DOWN = 2,
		ACTION_WAIT = 3,
		ACTION_AIM = 4,
		ACTION_FIRE = 5,
		ACTION_RELOAD = 6,
		/// <summary>
		/// Seven, one past RELOAD at 6.
		/// </summary>
		ACTION_COUNT = 7
	}
	
}
