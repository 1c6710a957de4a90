/*
 * Runs a soldier's scripted behaviour: fourteen scripted actions share one active slot, alongside
 * an EventProgression object that is active while the behaviour runs and deactivated when it
 * stops. UpdateBehaviour drives the active action, and when the soldier perceives the player or
 * has a target, it decides whether to leave. Where it may go depends on the scene type, the team
 * and the EventProgression state, so an unfinished script can hold the soldier in place. Switches
 * take two steps: the action is aborted and the wanted behaviour recorded, and the controller
 * starts that behaviour only after the action reports stopped.
 */
using UnityEngine;

using tactical.characters.soldier2.actions;
using scripted = tactical.characters.soldier2.actions.scripted;
using tactical.eventsystem;

namespace tactical.characters.soldier2 {
	[System.Serializable]
	public class Soldier2ScriptedBehaviour : Soldier2BaseBehaviour {
		[SerializeField]
		private ActionType startAction = ActionType.SCRIPTED_IDLE;
		
		/// <summary>
		/// Indexed by an ActionType cast to int; only the scripted slots are filled and the rest
		/// stay null.
		/// </summary>
		private BaseAction[] actionArray;
		private BaseAction activeAction;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.IdleAction.IdleProperties idleProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.MoveToPositionAction.MoveToPositionProperties moveToPositionProperties;
			
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.TurnTowardsPositionAction.TurnTowardsPositionProperties turnTowardsPositionProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.LookAroundAction.LookAroundProperties lookAroundProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.FireStandingAction.FireStandingProperties fireStandingProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.FireMovingAction.FireMovingProperties fireMovingProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.BusyAction.BusyProperties busyProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.SyncAction.SyncProperties syncProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.WaitTriggerAction.WaitTriggerProperties waitTriggerProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.ThrowGrenadeAction.ThrowGrenadeProperties throwGrenadeProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.FireCrouchingAction.FireCrouchingProperties fireCrouchingProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.IdleCrouchingAction.IdleCrouchingProperties idleCrouchingProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.FireProningAction.FireProningProperties fireProningProperties;
		
		[SerializeField]
		public tactical.characters.soldier2.actions.scripted.IdleProningAction.IdleProningProperties idleProningProperties;
		
		/// <summary>
		/// Consulted for IsDone and CanEnterCombat, which decide where a perceiving or targeting
		/// soldier may go; StartBehaviour and UpdateBehaviour dereference it directly, so it must
		/// be assigned for this behaviour to run.
		/// </summary>
		[SerializeField]
		private EventProgression eventProgression;
		
		/// <summary>
		/// When true, a finished script lets the soldier attack enemies as it returns to patrol.
		/// </summary>
		[SerializeField]
		private bool canAttackEnemyOnFinish = false;
		
		/// <summary>
		/// Set while a requested change waits for the aborted action to stop; it also keeps the
		/// first request in a frame from being overwritten by a later check.
		/// </summary>
		private bool isSwitchingBehaviour = false;
		
		private Soldier2BehaviourType behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_NONE;
		
		public Soldier2ScriptedBehaviour() {
			
		}
		
		public override void PrintStateInfo() {
			Debug.Log("Printing State Info");
			Debug.Log("Behaviour: " + this);
			Debug.Log("Action: " + this.activeAction);
		}

		public override void InitializeBehaviour() {
			Type = Soldier2BehaviourType.BEHAVIOUR_SCRIPTED;
			
			if(eventProgression != null) {
				eventProgression.gameObject.SetActive(true);
			}
			
			// Every ActionType stored here must have an int value below 95, or the assignment
			// throws.
			actionArray = new BaseAction[95];
			actionArray[(int)ActionType.SCRIPTED_IDLE] = new scripted.IdleAction();
			actionArray[(int)ActionType.SCRIPTED_MOVE_TO_POSITION] = new scripted.MoveToPositionAction();
			actionArray[(int)ActionType.SCRIPTED_TURN_TOWARDS_POSITION] = new scripted.TurnTowardsPositionAction();
			actionArray[(int)ActionType.SCRIPTED_LOOK_AROUND] = new scripted.LookAroundAction();
			actionArray[(int)ActionType.SCRIPTED_FIRE_STANDING] = new scripted.FireStandingAction();
			actionArray[(int)ActionType.SCRIPTED_FIRE_MOVING] = new scripted.FireMovingAction();
			actionArray[(int)ActionType.SCRIPTED_BUSY] = new scripted.BusyAction();
			actionArray[(int)ActionType.SCRIPTED_SYNC] = new scripted.SyncAction();
			actionArray[(int)ActionType.SCRIPTED_WAIT_TRIGGER] = new scripted.WaitTriggerAction();
			actionArray[(int)ActionType.SCRIPTED_THROW_GRENADE] = new scripted.ThrowGrenadeAction();
			actionArray[(int)ActionType.SCRIPTED_FIRE_CROUCHING] = new scripted.FireCrouchingAction();
			actionArray[(int)ActionType.SCRIPTED_FIRE_PRONING] = new scripted.FireProningAction();
			actionArray[(int)ActionType.SCRIPTED_IDLE_CROUCHING] = new scripted.IdleCrouchingAction();
			actionArray[(int)ActionType.SCRIPTED_IDLE_PRONING] = new scripted.IdleProningAction();
			
			((scripted.IdleAction)actionArray[(int)ActionType.SCRIPTED_IDLE]).Properties = idleProperties;
			((scripted.MoveToPositionAction)actionArray[(int)ActionType.SCRIPTED_MOVE_TO_POSITION]).Properties = moveToPositionProperties;
			((scripted.TurnTowardsPositionAction)actionArray[(int)ActionType.SCRIPTED_TURN_TOWARDS_POSITION]).Properties = turnTowardsPositionProperties;
			((scripted.LookAroundAction)actionArray[(int)ActionType.SCRIPTED_LOOK_AROUND]).Properties = lookAroundProperties;
			((scripted.FireStandingAction)actionArray[(int)ActionType.SCRIPTED_FIRE_STANDING]).Properties = fireStandingProperties;
			((scripted.FireMovingAction)actionArray[(int)ActionType.SCRIPTED_FIRE_MOVING]).Properties = fireMovingProperties;
			((scripted.BusyAction)actionArray[(int)ActionType.SCRIPTED_BUSY]).Properties = busyProperties;
			((scripted.SyncAction)actionArray[(int)ActionType.SCRIPTED_SYNC]).Properties = syncProperties;
			((scripted.WaitTriggerAction)actionArray[(int)ActionType.SCRIPTED_WAIT_TRIGGER]).Properties = waitTriggerProperties;
			((scripted.ThrowGrenadeAction)actionArray[(int)ActionType.SCRIPTED_THROW_GRENADE]).Properties = throwGrenadeProperties;
			((scripted.FireCrouchingAction)actionArray[(int)ActionType.SCRIPTED_FIRE_CROUCHING]).Properties = fireCrouchingProperties;
			((scripted.IdleCrouchingAction)actionArray[(int)ActionType.SCRIPTED_IDLE_CROUCHING]).Properties = idleCrouchingProperties;
			((scripted.FireProningAction)actionArray[(int)ActionType.SCRIPTED_FIRE_PRONING]).Properties = fireProningProperties;
			((scripted.IdleProningAction)actionArray[(int)ActionType.SCRIPTED_IDLE_PRONING]).Properties = idleProningProperties;
			
			// Null slots are skipped, so only the fourteen scripted actions get the controller,
			// this behaviour and their Initialize call.
			foreach(BaseAction action in actionArray) {
				if(action != null) {
					action.SoldierController = SoldierController;
					action.SoldierBehaviour = this;
					action.Initialize();
				}
			}
			
			isSwitchingBehaviour = false;
		}

		/// <summary>
		/// No action is started here; on the first run activeAction is still null, so the first
		/// UpdateBehaviour starts startAction.
		/// </summary>
		public override void StartBehaviour(Soldier2BehaviourType previousBehaviourType) {
			SoldierController.MovementControllerComponent.StopNavigation();
			// Reactivates the progression object that StopBehaviour deactivates.
			eventProgression.gameObject.SetActive(true);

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
			// means nothing further runs for this behaviour in that frame.
			if(isSwitchingBehaviour == true && CanSwitchBehaviour()) {
				if(SoldierController.OutputDebugInformation) {
					Debug.Log("Complete behaviour switch from " + Type + " to " + behaviourToStart);
				}
				SoldierController.StartBehaviour(behaviourToStart);
				return;
			}

			// The perception checks run in order. An enemy-team soldier in a gunship scene goes to
			// defend. Otherwise a finished script sends it to patrol. Otherwise, if the script
			// allows combat, it goes to player combat. If none of these holds, it stays scripted
			// and keeps running its action.
			if(SoldierController.AboutToPerceptPlayer || SoldierController.PerceptedPlayer) {
				if(SoldierController.TeamIdComponent.IsEnemy == true && tactical.scene.SceneCommon.Instance.CurrentSceneType == tactical.scene.SceneCommon.SceneType.SCENE_GUNSHIP) {
					if(isSwitchingBehaviour == false) {
						if(SoldierController.OutputDebugInformation) {
							Debug.Log("Start behaviour switch from " + Type + " to " + Soldier2BehaviourType.BEHAVIOUR_DEFEND);
						}
						activeAction.Abort();
						behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_DEFEND;
						isSwitchingBehaviour = true;
					}
				} else {
					// IsDone is checked before CanEnterCombat, so within this branch a finished
					// script returns the soldier to patrol rather than to player combat.
					if(eventProgression.IsDone == true) {
						if(isSwitchingBehaviour == false) {
							if(SoldierController.OutputDebugInformation) {
								Debug.Log("Start behaviour switch from " + Type + " to " + Soldier2BehaviourType.BEHAVIOUR_PATROL);
							}
							
							// The attack permission is granted at request time, before the aborted
							// action has stopped and before patrol starts.
							if(canAttackEnemyOnFinish == true) {
								SoldierController.CanAttackEnemy = true;
							}
							
							activeAction.Abort();
							behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_PATROL;
							isSwitchingBehaviour = true;
						}
					} else if(eventProgression.CanEnterCombat() == true) {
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
			}
			
			// A target alone is not enough here: the script must also allow combat, and a request
			// already made earlier in the same frame takes precedence.
			if(SoldierController.HasTarget == true && eventProgression.CanEnterCombat() == true) {
				if(isSwitchingBehaviour == false) {
					if(SoldierController.OutputDebugInformation) {
						Debug.Log("Start behaviour switch from " + Type + " to " + Soldier2BehaviourType.BEHAVIOUR_COMBAT);
					}
					activeAction.Abort();
					behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_COMBAT;
					isSwitchingBehaviour = true;
				}
			}
			
			activeAction.Update();
			activeAction.HandleStateTransition();
		}
		
		public override void StopBehaviour() {
			isSwitchingBehaviour = false;
			behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_NONE;
			
			if(eventProgression != null) {
				// Events are aborted only when the soldier is dead; for a living soldier the
				// object is only deactivated, and StartBehaviour reactivates it.
				if(SoldierController.IsAlive == false) {
					eventProgression.AbortEvents();
				}
				
				eventProgression.gameObject.SetActive(false);
			}
			
			if (activeAction != null) {
				activeAction.Stop();
			}
		}
		
		public override void ResetBehaviour() {
			
		}
		
		public override bool CanSwitchBehaviour() {
			// With no active action a switch may go ahead at once; otherwise it waits until the
			// aborted action reports stopped.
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
