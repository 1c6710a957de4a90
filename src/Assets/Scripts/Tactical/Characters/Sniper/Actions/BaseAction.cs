/*
 * Base for sniper actions: subclasses set Type in Initialize and drive the controller held in
 * SoldierController.
 */
namespace tactical.characters.sniper.actions
{
	public abstract class BaseAction
	{
		public SniperSoldierController SoldierController;
		public ActionType Type;
		
		public abstract void Initialize();
		public abstract void Start();
		public abstract void Stop();
		public abstract void Update();
		public abstract void HandleStateTransition();
		
	}
}
