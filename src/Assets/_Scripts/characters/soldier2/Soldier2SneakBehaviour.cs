/*
 * Runs a soldier's sneak behaviour with an idle action and a move-to-position action.
 * InitializeBehaviour builds and wires them, UpdateBehaviour drives the active one each frame, and
 * StartAction swaps them. Unlike a two-step switch, it asks the controller for combat at once,
 * without aborting the action or waiting for it to stop. StopBehaviour remembers the move action's
 * destination, and the next StartBehaviour restarts that move, so an interrupted approach
 * continues.
 */
using UnityEngine;

using tactical.characters.soldier2.actions;
using sneak = tactical.characters.soldier2.actions.sneak;

namespace tactical.characters.soldier2 {
	[System.Serializable]
	public class Soldier2SneakBehaviour : Soldier2BaseBehaviour {
		
		[SerializeField]
		private ActionType startAction = ActionType.SNEAK_IDLE;
		
		/// <summary>
		/// Indexed by an ActionType cast to int; only the two sneak slots are filled, so each used
		/// type's value must be below 95.
		/// </summary>
		private BaseAction[] actionArray;
		private BaseAction activeAction;

		[SerializeField]
		public tactical.characters.soldier2.actions.sneak.IdleAction.IdleProperties idleProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.sneak.MoveToPositionAction.MoveToPositionProperties moveToPositionProperties;
		
		/// <summary>
		/// Destination Transform saved by StopBehaviour; it is read only while hasPendingMovement
		/// is true.
		/// </summary>
		private UnityEngine.Transform pendingMovementDestination;
		private bool hasPendingMovement = false;
		
		public Soldier2SneakBehaviour() {
			
		}
		
		public override void PrintStateInfo() {
			Debug.Log("Printing State Info");
			Debug.Log("Behaviour: " + this);
			Debug.Log("Action: " + this.activeAction);
		}

		public override void InitializeBehaviour() {
			Type = Soldier2BehaviourType.BEHAVIOUR_SNEAK;
			
			actionArray = new BaseAction[95];
			actionArray[(int)ActionType.SNEAK_IDLE] = new sneak.IdleAction();
			actionArray[(int)ActionType.SNEAK_MOVE_TO_POSITION] = new sneak.MoveToPositionAction();
			
			((sneak.IdleAction)actionArray[(int)ActionType.SNEAK_IDLE]).Properties = idleProperties;
			((sneak.MoveToPositionAction)actionArray[(int)ActionType.SNEAK_MOVE_TO_POSITION]).Properties = moveToPositionProperties;
			
			foreach(BaseAction action in actionArray) {
				if(action != null) {
					action.SoldierController = SoldierController;
					action.SoldierBehaviour = this;
					action.Initialize();
				}
			}
		}

		public override void StartBehaviour(Soldier2BehaviourType previousBehaviourType) {
			SoldierController.MovementControllerComponent.StopNavigation();
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_1);
			
			// True only after a StopBehaviour; on the first start nothing is started here, and
			// UpdateBehaviour starts startAction.
			if(hasPendingMovement == true) {
				sneak.MoveToPositionAction moveAction = (sneak.MoveToPositionAction)actionArray[(int)ActionType.SNEAK_MOVE_TO_POSITION];
				// The destination is set before StartAction so the move action's Start sees it.
				moveAction.destinationTransform = pendingMovementDestination;
				StartAction(ActionType.SNEAK_MOVE_TO_POSITION);
			}
			
			SoldierController.CanFireRifle = false;
			
			// Cleared so a saved destination is resumed only once.
			hasPendingMovement = false;
			
			if(SoldierController.UseHistoryQueue) {
				SoldierController.EventHistoryQueue.AddEvent("Starting behaviour: " + this.Type);
			}
		}
		
		public override void UpdateBehaviour() {
			// Combat starts when the soldier has a target and either ImmediateSneakAttack is on or
			// an enemy perceives it. With a target, ImmediateSneakAttack off and no enemy
			// perceiving it, the soldier keeps sneaking. The returns stop any sneak action from
			// updating after the hand-over.
			if(SoldierController.HasTarget == true) {
				if(SoldierController.ImmediateSneakAttack == false && SoldierController.IsPerceptedByEnemy == true) {
					SoldierController.StartBehaviour(Soldier2BehaviourType.BEHAVIOUR_COMBAT);
					return;
				} else if(SoldierController.ImmediateSneakAttack == true) {
					SoldierController.StartBehaviour(Soldier2BehaviourType.BEHAVIOUR_COMBAT);
					return;
				}
			}
			
			if(activeAction == null) {
				StartAction(startAction);
			}

			// While still sneaking with a target, the soldier switches movement type and faces the
			// target; without a target, type 1 is set again each frame.
			if(SoldierController.HasTarget == true) {
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_2);
				SoldierController.MovementControllerComponent.SetLookAtPosition(SoldierController.TargetObject.transform.position);
			} else {
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_1);
			}
			
			
			activeAction.Update();
			activeAction.HandleStateTransition();
		}
		
		public override void StopBehaviour() {
			// The destination is read from the move action even when idle is active, so it holds
			// the last destination given to that action.
			hasPendingMovement = true;
			sneak.MoveToPositionAction moveAction = (sneak.MoveToPositionAction)actionArray[(int)ActionType.SNEAK_MOVE_TO_POSITION];
			pendingMovementDestination = moveAction.destinationTransform;
		}
		
		public override void ResetBehaviour() {
			
		}
		
		public override bool CanSwitchBehaviour() {
			// With no active action a switch may go ahead at once; otherwise it waits until the
			// active action reports stopped.
			if(activeAction == null) {
				return true;
			}
			
			return activeAction.IsStopped();
		}
		
		public override T GetAction<T>(ActionType type) {
			// Casts the stored action through object, so an empty slot gives null and a mismatched
			// T throws InvalidCastException.
			return (T)(object)actionArray[(int)type];
		}
		
		public override bool CanFireRifle() {
			if(activeAction != null) {
				return activeAction.CanFireRifle();
			}
			return false;
		}
	
		/// <summary>
		/// Stops the current action, then starts the new one with the old type as its previous
		/// type; the type's slot must have been filled in InitializeBehaviour.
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
