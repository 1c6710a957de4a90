/*
 * Runs a soldier's patrol state by keeping idle, patrol and investigate actions in an array
 * indexed by ActionType and running the active one on each update. InitializeBehaviour must run
 * first, because StartBehaviour, StopBehaviour, StepWaypoint and GetAction all read that array.
 * Each UpdateBehaviour checks the perception and target flags; if one is set, it aborts the active
 * action and records a pending switch. That switch completes through
 * SoldierController.StartBehaviour only once CanSwitchBehaviour reports the action stopped.
 * StopBehaviour saves the patrol waypoint index, so a later StartBehaviour resumes patrolling from
 * it in alert state.
 */
using UnityEngine;

using tactical.characters.soldier2.actions;
using patrol = tactical.characters.soldier2.actions.patrol;
using tactical.scene;

namespace tactical.characters.soldier2 {
	[System.Serializable]
	public class Soldier2PatrolBehaviour : Soldier2BaseBehaviour {
		[SerializeField]
		private ActionType startAction = ActionType.PATROL_IDLE;
		
		/// <summary>
		/// Indexed by casting ActionType to int; only the three patrol slots are filled and all
		/// other slots stay null.
		/// </summary>
		private BaseAction[] actionArray;
		private BaseAction activeAction;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.patrol.IdleAction.IdleProperties idleProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.patrol.PatrolAction.PatrolProperties patrolProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.patrol.InvestigateAction.InvestigateProperties investigateProperties;

		/// <summary>
		/// Set by StopBehaviour together with hasPendingWaypoint, which nothing here clears, so
		/// every later StartBehaviour resumes the patrol and raises the alert state.
		/// </summary>
		private int pendingWaypointIndex = 0;
		private bool hasPendingWaypoint = false;
		
		private bool isSwitchingBehaviour = false;
		
		private Soldier2BehaviourType behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_NONE;
		
		public Soldier2PatrolBehaviour() {
			
		}
		
		public override void PrintStateInfo() {
			Debug.Log("Printing State Info");
			Debug.Log("Behaviour: " + this);
			Debug.Log("Action: " + this.activeAction);
		}

		public override void InitializeBehaviour() {
			Type = Soldier2BehaviourType.BEHAVIOUR_PATROL;
			
			// The length must exceed the int value of every ActionType passed to StartAction or
			// GetAction, or indexing throws.
			actionArray = new BaseAction[95];
			actionArray[(int)ActionType.PATROL_IDLE] = new patrol.IdleAction();
			actionArray[(int)ActionType.PATROL_PATROL] = new patrol.PatrolAction();
			actionArray[(int)ActionType.PATROL_INVESTIGATE] = new patrol.InvestigateAction();
			
			((patrol.IdleAction)actionArray[(int)ActionType.PATROL_IDLE]).Properties = idleProperties;
			((patrol.PatrolAction)actionArray[(int)ActionType.PATROL_PATROL]).Properties = patrolProperties;
			((patrol.InvestigateAction)actionArray[(int)ActionType.PATROL_INVESTIGATE]).Properties = investigateProperties;
			
			// Null slots are skipped; each filled action gets its controller and this behaviour as
			// back-references before it initializes.
			foreach(BaseAction action in actionArray) {
				if(action != null) {
					action.SoldierController = SoldierController;
					action.SoldierBehaviour = this;
					action.Initialize();
				}
			}
			
			isSwitchingBehaviour = false;
		}
		
		public void StepWaypoint() {
			((patrol.PatrolAction)actionArray[(int)ActionType.PATROL_PATROL]).StepWaypoint();
		}

		public override void StartBehaviour(Soldier2BehaviourType previousBehaviourType) {
			SoldierController.MovementControllerComponent.StopNavigation();	
			SoldierController.CanFireRifle = false;
			
			// Cleared so StartAction reports ACTION_NONE as the previous type and does not call
			// Stop again on an action StopBehaviour already stopped.
			activeAction = null;
			
			// Patrol resumes only when an index was saved and the waypoint array is non-empty;
			// otherwise the soldier starts idle.
			if(hasPendingWaypoint == true && patrolProperties.WaypointArray.Length > 0) {
				patrol.PatrolAction patrolAction = (patrol.PatrolAction)actionArray[(int)ActionType.PATROL_PATROL];
				patrolAction.CurrentWaypointIndex = pendingWaypointIndex;
				StartAction(ActionType.PATROL_PATROL);
			} else {
				StartAction(ActionType.PATROL_IDLE);
			}
			
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_1);
			
			if(hasPendingWaypoint == true) {
				SoldierController.SetAlertState(true);	
			} else {
				SoldierController.SetAlertState(false);	
			}

			isSwitchingBehaviour = false;
			
			if(SoldierController.UseHistoryQueue) {
				SoldierController.EventHistoryQueue.AddEvent("Starting behaviour: " + this.Type);
			}
		}
		
		public override void UpdateBehaviour() {
			if(activeAction == null) {
				StartAction(startAction);
			}
			
			// A switch completes on a later update than the one that requested it: the request
			// aborts the action, and the switch waits until IsStopped returns true.
			if(isSwitchingBehaviour == true && CanSwitchBehaviour()) {
				if(SoldierController.OutputDebugInformation) {
					Debug.Log("Complete behaviour switch from " + Type + " to " + behaviourToStart);
				}
				SoldierController.StartBehaviour(behaviourToStart);
				return;
			}

			// Because this block sets isSwitchingBehaviour, the HasTarget check below is skipped
			// in the same frame, so perception takes priority. Enemy-team soldiers in a gunship
			// scene switch to defend; all others switch to player combat.
			if(SoldierController.AboutToPerceptPlayer || SoldierController.PerceptedPlayer) {
				if(SoldierController.TeamIdComponent.IsEnemy == true && SceneCommon.Instance.CurrentSceneType == SceneCommon.SceneType.SCENE_GUNSHIP) {
					if(isSwitchingBehaviour == false) {
						if(SoldierController.OutputDebugInformation) {
							Debug.Log("Start behaviour switch from " + Type + " to " + Soldier2BehaviourType.BEHAVIOUR_DEFEND);
						}
						activeAction.Abort();
						behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_DEFEND;
						isSwitchingBehaviour = true;
					}
				} else {
					if(isSwitchingBehaviour == false) {
						if(SoldierController.OutputDebugInformation) {
							Debug.Log("Start behaviour switch from " + Type + " to " + Soldier2BehaviourType.BEHAVIOUR_COMBAT_PLAYER);
						}
						activeAction.Abort();
						behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_COMBAT_PLAYER;
						isSwitchingBehaviour = true;
					}
				}
			}
			
			if(SoldierController.HasTarget == true && !isSwitchingBehaviour) {
				if(SoldierController.OutputDebugInformation) {
					Debug.Log("Start behaviour switch from " + Type + " to " + Soldier2BehaviourType.BEHAVIOUR_COMBAT);
				}
				activeAction.Abort();
				behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_COMBAT;
				isSwitchingBehaviour = true;
			}
			
			// Keeps running while a switch is pending; CanSwitchBehaviour depends on this action
			// reaching its stopped state.
			activeAction.Update();
			activeAction.HandleStateTransition();
		}
		
		public override void StopBehaviour() {
			isSwitchingBehaviour = false;
			behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_NONE;
			
			// The current patrol index is saved even when another action was active, so the next
			// start goes back to this waypoint.
			hasPendingWaypoint = true;
			pendingWaypointIndex = ((patrol.PatrolAction)actionArray[(int)ActionType.PATROL_PATROL]).CurrentWaypointIndex;
			
			if (activeAction != null) {
				activeAction.Stop();
			}
			
			if(SoldierController.IsAlive == true) {
				SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_2);
				SoldierController.AnimatorComponent.SetBool("IsAlerted", true);
			}
		}
		
		public override void ResetBehaviour() {
			
		}
		
		public override bool CanSwitchBehaviour() {
			// With no active action there is nothing to wait for, so a switch is allowed at once.
			if(activeAction == null) {
				return true;
			}
			
			return activeAction.IsStopped();
		}
		
		public override T GetAction<T>(ActionType type) {
			// Casting through object lets any T compile; a mismatched T throws at runtime, and an
			// empty slot gives null.
			return (T)(object)actionArray[(int)type];
		}
		
		public override bool CanFireRifle() {
			if(activeAction != null) {
				return activeAction.CanFireRifle();
			}
			return false;
		}
	
		public override void StartAction(ActionType type) {
			// Stays ACTION_NONE when nothing is active. Otherwise the old action is stopped before
			// the new one starts and receives this type as its predecessor.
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
