/*
 * Abstract base for soldier actions, holding references to the controller and behaviour. By
 * default an action allows rifle fire, reports itself as stopped, and ignores Abort.
 */
using UnityEngine;

namespace tactical.characters.soldier2.actions {
	[System.Serializable]
	public abstract class BaseAction {
		public Soldier2Controller SoldierController;
		public Soldier2BaseBehaviour SoldierBehaviour;
		public ActionType Type;

		public abstract void Initialize ();
		public abstract void Start (ActionType previousActionType);
		public abstract void Stop ();
		public abstract void Update ();
		public abstract void HandleStateTransition ();

		public virtual bool CanFireRifle () {
			return true;
		}

		public virtual bool IsStopped () {
			return true;
		}

		public virtual void Abort () {
		}
	}
}
