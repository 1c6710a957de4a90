/*
 * Declares the lifecycle every soldier behaviour implements: initialize, start with the previous
 * behaviour type, update, stop and reset. It also declares starting and looking up actions, and
 * reporting whether the rifle may fire or the behaviour may switch.
 */
using System;
using tactical.characters.soldier2.actions;

namespace tactical.characters.soldier2
{
    [System.Serializable()]
    public abstract class Soldier2BaseBehaviour
	{
		public Soldier2BehaviourType Type { get; set; }

		public Soldier2Controller SoldierController { get; set; }

		public abstract void InitializeBehaviour();

		public abstract void StartBehaviour(Soldier2BehaviourType previousBehaviourType);

		public abstract void UpdateBehaviour();

		public abstract void StopBehaviour();

		public abstract void ResetBehaviour();

		public abstract void StartAction(ActionType newActionType);

		public abstract T GetAction<T>(ActionType type);

		public abstract void PrintStateInfo();

		public abstract bool CanFireRifle();

		public abstract bool CanSwitchBehaviour();

	}
}
