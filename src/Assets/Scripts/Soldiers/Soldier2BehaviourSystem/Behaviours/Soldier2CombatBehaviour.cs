/*
 * Runs a soldier's combat state as a table of actions indexed by ActionType, with exactly one
 * action active at a time. InitializeBehaviour builds the table, gives each action its
 * inspector-set properties, the controller and this behaviour, and initializes it. StartBehaviour
 * records the behaviour to return to and prepares movement, aiming and firing. Each
 * UpdateBehaviour tick makes sure an action is running, updates it and lets it pick its own
 * transition, which StartAction carries out by stopping the old action and starting the new one.
 * When the target is lost the active action is aborted, and the switch back completes on a later
 * tick once that action reports it has stopped.
 */
using System;
using tactical.characters.soldier2.actions;
using tactical.characters.soldier2.actions.combat;
using UnityEngine;

namespace tactical.characters.soldier2 {
    /// <summary>
    /// Serializable lets Unity store the public property blocks below with the behaviour, which is
    /// how inspector values reach the actions in InitializeBehaviour.
    /// </summary>
    [Serializable]
    public class Soldier2CombatBehaviour : Soldier2BaseBehaviour {
        // Use this index to get the action from the actionArray
        // NOTE: Index must match ActionType! Array size must be large enough for the last ActionType index
        private BaseAction[] actionArray;

        // The action which is either running or has been started previously (use as "Previous Action" in Start(prevActionType) method)
        private BaseAction activeAction;

        // Data of specific actions
        [SerializeField] public IdleAction.IdleProperties idleProperties;
        [SerializeField] public FireStandingAction.FireStandingProperties fireStandingProperties;
        [SerializeField] public RunForCoverAction.RunForCoverProperties runForCoverProperties;
        [SerializeField] public InCoverAction.InCoverProperties inCoverProperties;
        [SerializeField] public EnterCoverFireAction.EnterCoverFireProperties enterCoverFireProperties;
        [SerializeField] public CoverFireAction.CoverFireProperties coverFireProperties;
        [SerializeField] public ExitCoverFireAction.ExitCoverFireProperties exitCoverFireProperties;
        [SerializeField] public MoveToLOSAction.MoveToLOSProperties moveToLOSProperties;
        [SerializeField] public MoveToRestrictionAreaAction.MoveToRestrictionAreaProperties moveToRestrictAreaProperties;
        [SerializeField] public MoveInRestrictionAreaAction.MoveInRestrictionAreaProperties moveInRestrictAreaProperties;
        [SerializeField] public TakeDamageAction.TakeDamageProperties takeDamageProperties;
        [SerializeField] public FireCrouchingAction.FireCrouchingProperties fireCrouchingProperties;
        [SerializeField] public FireProningAction.FireProningProperties fireProningProperties;
        [SerializeField] public CoverFireCrouchingAction.CoverFireCrouchingProperties coverFireCrouchingProperties;
        [SerializeField] public InCoverFireCrouchingAction.InCoverFireCrouchingProperties inCoverFireCrouchingProperties;
        [SerializeField] public InCoverFireProningAction.InCoverFireProningProperties inCoverFireProningProperties;

        /// <summary>
        /// Started whenever no action is active, which happens on the first UpdateBehaviour after
        /// StartBehaviour clears activeAction; it must be one of the types created in
        /// InitializeBehaviour.
        /// </summary>
        [SerializeField] private ActionType startAction = ActionType.COMBAT_RUN_FOR_COVER;

        /// <summary>
        /// Behaviour to return to when the target is lost, recorded by StartBehaviour from its
        /// argument.
        /// </summary>
        private Soldier2BehaviourType previousBehaviourType;
        /// <summary>
        /// Handed to the controller when a pending switch completes; holds BEHAVIOUR_NONE outside a
        /// switch, and StopBehaviour puts it back.
        /// </summary>
        private Soldier2BehaviourType behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_NONE;
        /// <summary>
        /// True from the tick the active action is aborted on target loss until the switch
        /// completes or the behaviour is started or stopped again.
        /// </summary>
        private bool isSwitchingBehaviour;

        public override void PrintStateInfo() {
            Debug.Log("Printing State Info");
            Debug.Log("Behaviour: " + this);
            Debug.Log("Action: " + activeAction);
        }

        /// <summary>
        /// Must run before StartBehaviour and UpdateBehaviour, since StartAction and GetAction
        /// index actionArray, which is null until here. Each call builds fresh action instances.
        /// </summary>
        public override void InitializeBehaviour()  {
            Type = Soldier2BehaviourType.BEHAVIOUR_COMBAT;

            // Slots are indexed by the ActionType value cast to int, so every combat ActionType
            // must be below 95; slots for types not created below stay null, and only the created
            // types may be passed to StartAction.
            actionArray = new BaseAction[95];

            // Create actions
            actionArray[(int) ActionType.COMBAT_IDLE] = new IdleAction();
            actionArray[(int) ActionType.COMBAT_FIRE_STANDING] = new FireStandingAction();
            actionArray[(int) ActionType.COMBAT_RUN_FOR_COVER] = new RunForCoverAction();
            actionArray[(int) ActionType.COMBAT_IN_COVER] = new InCoverAction();
            actionArray[(int) ActionType.COMBAT_ENTER_COVER_FIRE] = new EnterCoverFireAction();
            actionArray[(int) ActionType.COMBAT_COVER_FIRE] = new CoverFireAction();
            actionArray[(int) ActionType.COMBAT_EXIT_COVER_FIRE] = new ExitCoverFireAction();
            actionArray[(int) ActionType.COMBAT_MOVE_TO_LOS] = new MoveToLOSAction();
            actionArray[(int) ActionType.COMBAT_MOVE_TO_RESTRICTION_AREA] = new MoveToRestrictionAreaAction();
            actionArray[(int) ActionType.COMBAT_MOVE_IN_RESTRICTION_AREA] = new MoveInRestrictionAreaAction();
            actionArray[(int) ActionType.COMBAT_TAKE_DAMAGE] = new TakeDamageAction();
            actionArray[(int) ActionType.COMBAT_FIRE_CROUCHING] = new FireCrouchingAction();
            actionArray[(int) ActionType.COMBAT_FIRE_PRONING] = new FireProningAction();
            actionArray[(int) ActionType.COMBAT_COVER_FIRE_CROUCHING] = new CoverFireCrouchingAction();
            actionArray[(int) ActionType.COMBAT_IN_COVER_FIRE_CROUCHING] = new InCoverFireCrouchingAction();
            actionArray[(int) ActionType.COMBAT_IN_COVER_FIRE_PRONING] = new InCoverFireProningAction();

            // Configure actions (the properties must first be added in the editor inspector!)
            ((IdleAction) actionArray[(int) ActionType.COMBAT_IDLE]).Properties = idleProperties;
            ((FireStandingAction) actionArray[(int) ActionType.COMBAT_FIRE_STANDING]).Properties = fireStandingProperties;
            ((RunForCoverAction) actionArray[(int) ActionType.COMBAT_RUN_FOR_COVER]).Properties = runForCoverProperties;
            ((InCoverAction) actionArray[(int) ActionType.COMBAT_IN_COVER]).Properties = inCoverProperties;
            ((EnterCoverFireAction) actionArray[(int) ActionType.COMBAT_ENTER_COVER_FIRE]).Properties = enterCoverFireProperties;
            ((CoverFireAction) actionArray[(int) ActionType.COMBAT_COVER_FIRE]).Properties = coverFireProperties;
            ((ExitCoverFireAction) actionArray[(int) ActionType.COMBAT_EXIT_COVER_FIRE]).Properties = exitCoverFireProperties;
            ((MoveToLOSAction) actionArray[(int) ActionType.COMBAT_MOVE_TO_LOS]).Properties = moveToLOSProperties;
            ((MoveToRestrictionAreaAction) actionArray[(int) ActionType.COMBAT_MOVE_TO_RESTRICTION_AREA]).Properties = moveToRestrictAreaProperties;
            ((MoveInRestrictionAreaAction) actionArray[(int) ActionType.COMBAT_MOVE_IN_RESTRICTION_AREA]).Properties = moveInRestrictAreaProperties;
            ((TakeDamageAction) actionArray[(int) ActionType.COMBAT_TAKE_DAMAGE]).Properties = takeDamageProperties;
            ((FireCrouchingAction) actionArray[(int) ActionType.COMBAT_FIRE_CROUCHING]).Properties = fireCrouchingProperties;
            ((FireProningAction) actionArray[(int) ActionType.COMBAT_FIRE_PRONING]).Properties = fireProningProperties;
            ((CoverFireCrouchingAction) actionArray[(int) ActionType.COMBAT_COVER_FIRE_CROUCHING]).Properties = coverFireCrouchingProperties;
            ((InCoverFireCrouchingAction) actionArray[(int) ActionType.COMBAT_IN_COVER_FIRE_CROUCHING]).Properties = inCoverFireCrouchingProperties;
            ((InCoverFireProningAction) actionArray[(int) ActionType.COMBAT_IN_COVER_FIRE_PRONING]).Properties = inCoverFireProningProperties;

            // Empty slots are skipped. The controller and behaviour references are set before
            // Initialize runs, so they are already in place during it.
            foreach (BaseAction action in actionArray) {
                if (action != null) {
                    action.SoldierController = SoldierController;
                    action.SoldierBehaviour = this;
                    action.Initialize();
                }
            }

            isSwitchingBehaviour = false;
        }

        /// <summary>
        /// Prepares the soldier for combat: stops navigation, switches to the alert state, faces
        /// the target if there is one, sets movement and aim layer and allows rifle fire.
        /// </summary>
        public override void StartBehaviour(Soldier2BehaviourType previousBehaviourType) {
            this.previousBehaviourType = previousBehaviourType;

            SoldierController.MovementControllerComponent.StopNavigation();
            SoldierController.SetAlertState(true);

            if (SoldierController.HasTarget) {
                SoldierController.MovementControllerComponent.SetLookAtPosition(SoldierController.TargetObject.AttackTransform.position);
            }

            SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
            SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
            SoldierController.CanFireRifle = true;
            // Clearing activeAction makes the next UpdateBehaviour start startAction through
            // StartAction, which then passes ACTION_NONE as the previous type and has nothing to
            // stop.
            activeAction = null;
            isSwitchingBehaviour = false;

            if (SoldierController.UseHistoryQueue) {
                SoldierController.EventHistoryQueue.AddEvent("Starting behaviour: " + Type);
            }
        }

        /// <summary>
        /// Per-tick order: make sure an action is running, finish a pending switch, detect target
        /// loss, set movement and look direction, then update the action and let it choose its
        /// transition.
        /// </summary>
        public override void UpdateBehaviour() {
            if (activeAction == null) {
                StartAction(startAction);
            }

            // A switch begun on an earlier tick completes only once the aborted action reports it
            // has stopped; returning here skips updating the action on that tick.
            if (isSwitchingBehaviour && CanSwitchBehaviour()) {
                if (SoldierController.OutputDebugInformation) {
                    Debug.Log("Complete behaviour switch from " + Type + " to " +  previousBehaviourType);
                }

                // Movement type is reset before control passes to the behaviour stored in
                // behaviourToStart.
                SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_1);
                SoldierController.StartBehaviour(behaviourToStart);
                return;
            }

            // Target lost
            if (!SoldierController.HasTarget && !isSwitchingBehaviour) {
                if (SoldierController.OutputDebugInformation) {
                    Debug.Log("Start behaviour switch from " + Type + " to " +  previousBehaviourType);
                }

                // The action is aborted rather than replaced, and it keeps getting Update and
                // HandleStateTransition calls below until IsStopped lets the check above finish
                // the switch. The isSwitchingBehaviour guard makes this run once per loss.
                activeAction.Abort();
                behaviourToStart = previousBehaviourType;
                isSwitchingBehaviour = true;
            }

            // While sprinting, movement type and look direction are left alone. Otherwise the
            // movement type is MOVEMENT_3 in both branches, and the soldier only turns toward the
            // target's AttackTransform when it has both a target and line of sight.
            if (!SoldierController.IsSprinting) {
                if (SoldierController.HasTarget && SoldierController.HasLineOfSightToTarget) {
                    SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
                    SoldierController.MovementControllerComponent.SetLookAtPosition(SoldierController.TargetObject.AttackTransform.position);
                }
                else {
                    SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
                }
            }

            // Runs after the checks above, so an action aborted on this tick still gets its
            // update.
            activeAction.Update();
            activeAction.HandleStateTransition();
        }

        /// <summary>
        /// Clears any pending switch and stops the active action; activeAction keeps its reference,
        /// so CanSwitchBehaviour then follows that action's IsStopped.
        /// </summary>
        public override void StopBehaviour() {
            isSwitchingBehaviour = false;
            behaviourToStart = Soldier2BehaviourType.BEHAVIOUR_NONE;

            if (activeAction != null) {
                activeAction.Stop();
            }
        }

        public override void ResetBehaviour() {
            
        }

        /// <summary>
        /// True when no action has started yet, otherwise only once the active action reports it
        /// has stopped.
        /// </summary>
        public override bool CanSwitchBehaviour() {
            if (activeAction == null) {
                return true;
            }

            return activeAction.IsStopped();
        }

        /// <summary>
        /// Casting through object lets the stored BaseAction come back as the caller's T; a T that
        /// doesn't match the stored action's type throws InvalidCastException.
        /// </summary>
        public override T GetAction<T>(ActionType type) {
            return (T) (object) actionArray[(int) type];
        }

        /// <summary>
        /// Delegates to the active action; with none active, firing is refused.
        /// </summary>
        public override bool CanFireRifle() {
            if (activeAction != null) {
                return activeAction.CanFireRifle();
            }

            return false;
        }

        /// <summary>
        /// The previous type is read before Stop so the new action learns what preceded it.
        /// Example: with the run-for-cover action active and COMBAT_IN_COVER requested, the
        /// run-for-cover action is stopped and InCoverAction.Start receives its Type. Requesting
        /// the type already active stops and restarts the same instance with its own Type as
        /// previous.
        /// </summary>
        public override void StartAction(ActionType type) {
            ActionType prevActionType = ActionType.ACTION_NONE;

            if (activeAction != null) {
                prevActionType = activeAction.Type;
            }

            // Stop active action
            if (activeAction != null) {
                if (SoldierController.OutputDebugInformation) {
                    Debug.Log("Stop action: " + activeAction.Type);
                }

                activeAction.Stop();
            }

            activeAction = actionArray[(int) type];

            // Start requested new action
            if (SoldierController.OutputDebugInformation) {
                Debug.Log("Start action: " + type);
            }

            activeAction.Start(prevActionType);

            if (SoldierController.UseHistoryQueue) {
                SoldierController.EventHistoryQueue.AddEvent("Starting action: " + activeAction.Type);
            }
        }
    }
}
