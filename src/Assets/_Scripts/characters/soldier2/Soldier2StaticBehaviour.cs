/*
 * A soldier behaviour that keeps the soldier in place and runs one stationary action at a time.
 * InitializeBehaviour builds the action table and wires each action to the controller; it must run
 * before any update or StartAction. StartBehaviour halts navigation and clears the active action,
 * so the next UpdateBehaviour begins startAction again. Each update then runs the active action
 * and lets it handle its transition. StartAction stops the old action before it starts the new
 * one.
 */
using UnityEngine;

using tactical.characters.soldier2.actions;
using @static = tactical.characters.soldier2.actions.@static;

namespace tactical.characters.soldier2 {
	[System.Serializable]
	public class Soldier2StaticBehaviour : Soldier2BaseBehaviour {
		/// <summary>
		/// This is the action started whenever no action is active, such as after StartBehaviour or
		/// ResetBehaviour.
		/// </summary>
		[SerializeField]
		private ActionType startAction = ActionType.STATIC_IDLE;

		/// <summary>
		/// Slots are addressed by ActionType cast to int; only the five filled in
		/// InitializeBehaviour are set, and the rest stay null.
		/// </summary>
		private BaseAction[] actionArray;
		private BaseAction activeAction;

		/// <summary>
		/// These serialized settings are assigned to the matching action's Properties in
		/// InitializeBehaviour.
		/// </summary>
		[SerializeField]
		public @static.IdleAction.IdleProperties idleProperties;

		[SerializeField]
		public @static.LookAroundAction.LookAroundProperties lookAroundProperties;

		[SerializeField]
		public @static.FireStandingAction.FireStandingProperties fireStandingProperties;

		[SerializeField]
		public @static.FireCrouchingAction.FireCrouchingProperties fireCrouchingProperties;

		[SerializeField]
		public @static.FireProningAction.FireProningProperties fireProningProperties;

		public override void PrintStateInfo() {
			Debug.Log("Printing State Info");
			Debug.Log("Behaviour: " + this);
			Debug.Log("Action: " + this.activeAction);
		}

		public override void InitializeBehaviour() {
			Type = Soldier2BehaviourType.BEHAVIOUR_STATIC;

			actionArray = new BaseAction[95];
			actionArray[(int)ActionType.STATIC_IDLE] = new @static.IdleAction { Properties = idleProperties };
			actionArray[(int)ActionType.STATIC_LOOK_AROUND] = new @static.LookAroundAction { Properties = lookAroundProperties };
			actionArray[(int)ActionType.STATIC_FIRE_STANDING] = new @static.FireStandingAction { Properties = fireStandingProperties };
			actionArray[(int)ActionType.STATIC_FIRE_CROUCHING] = new @static.FireCrouchingAction { Properties = fireCrouchingProperties };
			actionArray[(int)ActionType.STATIC_FIRE_PRONING] = new @static.FireProningAction { Properties = fireProningProperties };

			// The controller and behaviour are set before Initialize so the action can use them
			// there; empty slots are skipped.
			foreach(BaseAction action in actionArray) {
				if(action != null) {
					action.SoldierController = SoldierController;
					action.SoldierBehaviour = this;
					action.Initialize();
				}
			}
		}

		public override void StartBehaviour(Soldier2BehaviourType previousBehaviourType) {
			// The previous action is not stopped here; clearing activeAction only makes the next
			// update start startAction again.
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.SetAlertState(true);
			activeAction = null;

			if(SoldierController.UseHistoryQueue) {
				SoldierController.EventHistoryQueue.AddEvent("Starting behaviour: " + this.Type);
			}
		}

		public override void UpdateBehaviour() {
			// The start action is started lazily on the first update after activeAction is
			// cleared.
			if(activeAction == null) {
				StartAction(startAction);
			}

			// Each frame the action updates first and then handles its transition, so the
			// transition sees this frame's state.
			activeAction.Update();
			activeAction.HandleStateTransition();
		}

		public override void StopBehaviour() {
			if(activeAction != null) {
				activeAction.Stop();
			}
		}

		public override void ResetBehaviour() {
			activeAction = null;
		}

		public override bool CanSwitchBehaviour() {
			// Switching is allowed when no action is running or the current one reports that it
			// has stopped.
			return activeAction == null || activeAction.IsStopped();
		}

		public override T GetAction<T>(ActionType type) {
			// The cast goes through object so any T compiles; a T that does not match the stored
			// action fails at run time.
			return (T)(object)actionArray[(int)type];
		}

		public override bool CanFireRifle() {
			return activeAction != null && activeAction.CanFireRifle();
		}

		public override void StartAction(ActionType type) {
			// ACTION_NONE is passed to Start when nothing was running before.
			ActionType prevType = ActionType.ACTION_NONE;

			if(activeAction != null) {
				prevType = activeAction.Type;
				if(SoldierController.OutputDebugInformation) {
					Debug.Log("Stop action: " + activeAction.Type);
				}
				// The old action is stopped before activeAction is replaced, and its type is
				// handed to the new action's Start.
				activeAction.Stop();
			}

			activeAction = actionArray[(int)type];

			if(SoldierController.OutputDebugInformation) {
				Debug.Log("Start action: " + type);
			}

			activeAction.Start(prevType);

			if(SoldierController.UseHistoryQueue) {
				SoldierController.EventHistoryQueue.AddEvent("Starting action: " + activeAction.Type);
			}
		}
	}
}
