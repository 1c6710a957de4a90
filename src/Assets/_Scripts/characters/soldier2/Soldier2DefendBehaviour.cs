/*
 * Runs a soldier's defend behaviour as a small state machine of defend actions.
 * InitializeBehaviour builds one instance of each action, wires it to the controller and to this
 * behaviour, and hands it its Inspector properties, so it must run before StartBehaviour or
 * UpdateBehaviour. Each frame UpdateBehaviour drives the single active action, and StartAction is
 * the only place that swaps it. Leaving for combat takes two steps across frames: gaining a target
 * aborts the action and records the wanted behaviour, and the controller is asked to start that
 * behaviour only once the action reports stopped.
 */
using UnityEngine;

using tactical.characters.soldier2.actions;
using defend = tactical.characters.soldier2.actions.defend;

namespace tactical.characters.soldier2 {
	[System.Serializable]
	public class Soldier2DefendBehaviour : Soldier2BaseBehaviour {

		/// <summary>
		/// Indexed by an ActionType cast to int; only the five defend slots are filled and every
		/// other slot stays null.
		/// </summary>
		private BaseAction[] actionArray;
		/// <summary>
		/// Null until the first StartAction; UpdateBehaviour treats null as "start startAction
		/// now".
		/// </summary>
		private BaseAction activeAction;
		
		[SerializeField]
		private ActionType startAction = ActionType.DEFEND_IDLE;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.defend.IdleAction.IdleProperties idleProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.defend.RunForCoverAction.RunForCoverProperties runForCoverProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.defend.InCoverAction.InCoverProperties inCoverProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.defend.IdleCrouchingAction.IdleCrouchingProperties idleCrouchProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.defend.InCoverCrouchingAction.InCoverCrouchingProperties inCoverCrouchProperties;
		
		/// <summary>
		/// Set while a requested behaviour change waits for the aborted action to stop; it also
		/// stops a second request from overwriting behaviourToStart.
		/// </summary>
		private bool isSwitchingBehaviour = false;
		
		private Soldier2BehaviourType behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_NONE;
		
		public Soldier2DefendBehaviour() {
			
		}
		
		public override void PrintStateInfo() {
			Debug.Log("Printing State Info");
			Debug.Log("Behaviour: " + this);
			Debug.Log("Action: " + this.activeAction);
		}

		public override void InitializeBehaviour() {
			Type = Soldier2BehaviourType.BEHAVIOUR_DEFEND;
			
			// Every ActionType stored here must have an int value below 95, or the assignment
			// throws.
			actionArray = new BaseAction[95];
			actionArray[(int)ActionType.DEFEND_IDLE] = new defend.IdleAction();
			actionArray[(int)ActionType.DEFEND_CROUCH] = new defend.IdleCrouchingAction();
			actionArray[(int)ActionType.DEFEND_RUN_FOR_COVER] = new defend.RunForCoverAction();
			actionArray[(int)ActionType.DEFEND_IN_COVER] = new defend.InCoverAction();
			actionArray[(int)ActionType.DEFEND_IN_COVER_CROUCHING] = new defend.InCoverCrouchingAction();
			
			((defend.IdleAction)actionArray[(int)ActionType.DEFEND_IDLE]).Properties = idleProperties;
			((defend.RunForCoverAction)actionArray[(int)ActionType.DEFEND_RUN_FOR_COVER]).Properties = runForCoverProperties;
			((defend.InCoverAction)actionArray[(int)ActionType.DEFEND_IN_COVER]).Properties = inCoverProperties;
			((defend.IdleCrouchingAction)actionArray[(int)ActionType.DEFEND_CROUCH]).Properties = idleCrouchProperties;
			((defend.InCoverCrouchingAction)actionArray[(int)ActionType.DEFEND_IN_COVER_CROUCHING]).Properties = inCoverCrouchProperties;
			
			// Null slots are skipped, so only the five defend actions get the controller, the
			// owning behaviour and their Initialize call.
			foreach(BaseAction action in actionArray) {
				if(action != null) {
					action.SoldierController = SoldierController;
					action.SoldierBehaviour = this;
					action.Initialize();
				}
			}
			
			isSwitchingBehaviour = false;
		}

		public override void StartBehaviour(Soldier2BehaviourType previousBehaviourType) {
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
			SoldierController.CanFireRifle = false;
			
			StartAction(ActionType.DEFEND_IDLE);
			
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			SoldierController.SetAlertState(true);
			
			// With the reference cleared, the next UpdateBehaviour starts the serialized
			// startAction and passes ACTION_NONE as its previous type.
			activeAction = null;
			
			isSwitchingBehaviour = false;
			
			if(SoldierController.UseHistoryQueue) {
				SoldierController.EventHistoryQueue.AddEvent("Starting behaviour: " + this.Type);
			}
		}
		
		public override void UpdateBehaviour() {
			if(activeAction == null) {
				StartAction(startAction);
			}

			// A pending switch completes only after the aborted action has stopped; returning here
			// means this behaviour does not update an action after handing control to the new
			// behaviour.
			if(isSwitchingBehaviour == true && CanSwitchBehaviour()) {
				if(SoldierController.OutputDebugInformation) {
					Debug.Log("Complete behaviour switch from " + Type + " to " + behaviourToStart);
				}
				SoldierController.StartBehaviour(behaviourToStart);
				return;
			}
			
			// The isSwitchingBehaviour check keeps this from aborting again every frame while the
			// target remains; the aborted action still gets Update and HandleStateTransition below
			// until it stops.
			if(SoldierController.HasTarget == true && (isSwitchingBehaviour == false)) {
				if(SoldierController.OutputDebugInformation) {
					Debug.Log("Start behaviour switch from " + Type + " to " + Soldier2BehaviourType.BEHAVIOUR_COMBAT);
				}
				activeAction.Abort();
				behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_COMBAT;
				isSwitchingBehaviour = true;
			}
			
			activeAction.Update();
			activeAction.HandleStateTransition();
		}
		
		public override void StopBehaviour() {
			// Clearing the pending request means a later StartBehaviour begins without a stale
			// switch.
			isSwitchingBehaviour = false;
			behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_NONE;
			
			if (activeAction != null) {
				activeAction.Stop();
			}
		}
		
		public override void ResetBehaviour() {
			
		}
		
		public override bool CanSwitchBehaviour() {
			// With no active action a switch may go ahead at once; otherwise it waits on the
			// action's own stopped state, which gates the second step of a switch.
			if(activeAction == null) {
				return true;
			}
			
			return activeAction.IsStopped();
		}
		
		public override T GetAction<T>(ActionType type) {
			// Casts the stored action through object, so an empty slot gives null and a T that
			// does not match the stored action throws InvalidCastException.
			return (T)(object)actionArray[(int)type];
		}
		
		public override bool CanFireRifle() {
			if(activeAction != null) {
				return activeAction.CanFireRifle();
			}
			return false;
		}
	
		/// <summary>
		/// Stops the current action before starting the new one and passes the old type to Start,
		/// so the new action can react to what came before it; the type's slot must have been
		/// filled in InitializeBehaviour, or calling Start on the null slot throws.
		/// </summary>
		public override void StartAction(ActionType type) {
			ActionType prevType = ActionType.ACTION_NONE;
			
			if(activeAction != null) {
				prevType = activeAction.Type;
			}
			
			if(activeAction != null) {
				if(SoldierController.OutputDebugInformation) {
					Debug.Log("Stop action: " + activeAction.Type);
				}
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
