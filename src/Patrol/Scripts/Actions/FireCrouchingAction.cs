/*
 * Moves a scripted soldier through a fixed sequence: turn to face an attack point, crouch, fire
 * while crouched, then stand back up. Update moves the sequence forward by calling one handler for
 * the current state. Start saves the current movement type, starts a standing turn toward the
 * attack point and enters CROUCH_TURN. Kneeling and rising each wait on the animator's base layer
 * twice: first until the transition clip is playing, then until it has ended. Abort only sets a
 * flag, which is read once the soldier is fully down. Stop restores the saved movement type and
 * clears the crouch and fire flags.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.scripted
{
  public class FireCrouchingAction : BaseAction
  {
    public FireCrouchingAction.FireCrouchingProperties Properties;
    private MovementController movementController;
    public Transform AttackTransform;
    public Vector3 StartPosition;
    /// <summary>
    /// Handlers only ever move this forward through CrouchState. Start is the only place that sets
    /// it back to CROUCH_TURN.
    /// </summary>
    private FireCrouchingAction.CrouchState currentState;
    /// <summary>
    /// Saved in Start and restored in Stop, so Stop restores this run's value only if Start ran
    /// first.
    /// </summary>
    private MovementController.MovementType previousMovementType;
    /// <summary>
    /// Set by Abort and cleared by Start, but read only in CROUCH_IS_DOWN. An abort during the turn
    /// or while kneeling therefore takes effect once the soldier is fully down.
    /// </summary>
    private bool isAborted;

    public override void Initialize()
    {
      this.Type = ActionType.SCRIPTED_FIRE_CROUCHING;
      this.movementController = this.SoldierController.MovementControllerComponent;
    }

    /// <summary>
    /// Returns true in CROUCH_TURN and CROUCH_IS_UP, and false in every state from CROUCH_WAIT_DOWN
    /// through CROUCH_GET_UP. The soldier therefore counts as stopped before kneeling begins and
    /// again after standing up.
    /// </summary>
    public override bool IsStopped()
    {
      if (this.currentState != FireCrouchingAction.CrouchState.CROUCH_TURN)
        return this.currentState == FireCrouchingAction.CrouchState.CROUCH_IS_UP;
      return true;
    }

    public override void Abort()
    {
      this.isAborted = true;
    }

    public override void Start(ActionType previousActionType)
    {
      this.previousMovementType = this.SoldierController.MovementControllerComponent.CurrentMovementType;
      this.SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
      this.SoldierController.FireOverride = false;
      this.SoldierController.AnimatorComponent.SetBool("IsAlerted", true);
      this.SoldierController.SetAlertState(true);
      // Setting the target's height to the aim origin's height leaves only the horizontal
      // direction for the standing turn.
      Vector3 position = this.AttackTransform.position;
      position.y = this.SoldierController.AimFromTransform.position.y;
      this.SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(position);
      // Clearing the flag here lets the same instance run again after an earlier abort.
      this.isAborted = false;
      this.currentState = FireCrouchingAction.CrouchState.CROUCH_TURN;
    }

    public override void Stop()
    {
      // Runs whatever state was reached, so the aim blend and movement type are restored even if
      // the sequence never finished.
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
      this.SoldierController.MovementControllerComponent.SetMovementType(this.previousMovementType);
      this.SoldierController.MovementControllerComponent.StopNavigation();
      this.SoldierController.IsCrouching = false;
      this.SoldierController.FireOverride = false;
    }

    /// <summary>
    /// Clearing the animator's IsCrouching parameter starts the crouch-to-stand transition, which
    /// CROUCH_WAIT_UP then watches for. The controller's IsCrouching stays true until Stop.
    /// </summary>
    private void StopCrouch()
    {
      this.SoldierController.AnimatorComponent.SetBool("IsCrouching", false);
      this.currentState = FireCrouchingAction.CrouchState.CROUCH_WAIT_UP;
    }

    /// <summary>
    /// Does nothing until the standing turn is done. It then halts navigation, raises the
    /// animator's crouch flag and switches to MOVEMENT_5 before waiting for the kneel clip.
    /// </summary>
    private void UpdateTurnState()
    {
      if (this.SoldierController.MovementControllerComponent.IsTurningStanding())
        return;
      this.SoldierController.MovementControllerComponent.StopNavigation();
      this.SoldierController.AnimatorComponent.SetBool("IsCrouching", true);
      this.SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_5);
      this.SoldierController.IsCrouching = true;
      this.currentState = FireCrouchingAction.CrouchState.CROUCH_WAIT_DOWN;
    }

    private void UpdateWaitDownState()
    {
      // This is the first half of a two-step wait. It waits until StandToCrouch becomes the
      // current base-layer state, so a call made before the animator has entered the clip is not
      // taken as the clip having ended.
      if (!this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
        return;
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
      this.currentState = FireCrouchingAction.CrouchState.CROUCH_GET_DOWN;
    }

    private void UpdateGetDownState()
    {
      // The second half of the wait: it moves on only once the base layer has left StandToCrouch,
      // and then applies the crouching aim blend again.
      if (this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.StandToCrouch"))
        return;
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_CROUCHING, false);
      this.currentState = FireCrouchingAction.CrouchState.CROUCH_IS_DOWN;
    }

    /// <summary>
    /// This is the crouched firing loop. It repeats on every Update call until Abort sets
    /// isAborted.
    /// </summary>
    private void UpdateIsDownState()
    {
      if (this.isAborted)
      {
        this.StopCrouch();
      }
      else
      {
        // FireOverride is recomputed on every call, so firing stops as soon as the aim is no
        // longer within the tolerance passed here.
        this.SoldierController.FireOverride = this.SoldierController.IsAimingAtPosition(this.AttackTransform.position, 25f);
        this.movementController.SetLookAtPosition(this.AttackTransform.position);
      }
    }

    private void UpdateWaitUpState()
    {
      // Mirrors the kneeling wait with CrouchToStand: it waits for the clip to start, and the next
      // state waits for it to end before reaching CROUCH_IS_UP.
      if (!this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
        return;
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
      this.currentState = FireCrouchingAction.CrouchState.CROUCH_GET_UP;
    }

    private void UpdateGetUpState()
    {
      if (this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Crouching.CrouchToStand"))
        return;
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
      this.currentState = FireCrouchingAction.CrouchState.CROUCH_IS_UP;
    }

    /// <summary>
    /// This is the final state. Nothing happens here, and IsStopped reports true from this point
    /// on.
    /// </summary>
    private void UpdateIsUpState()
    {
    }

    public override void Update()
    {
      // Only one handler runs per call, so each state change takes at least one Update call.
      switch (this.currentState)
      {
        case FireCrouchingAction.CrouchState.CROUCH_TURN:
          this.UpdateTurnState();
          break;

        case FireCrouchingAction.CrouchState.CROUCH_WAIT_DOWN:
          this.UpdateWaitDownState();
          break;

        case FireCrouchingAction.CrouchState.CROUCH_GET_DOWN:
          this.UpdateGetDownState();
          break;

        case FireCrouchingAction.CrouchState.CROUCH_IS_DOWN:
          this.UpdateIsDownState();
          break;

        case FireCrouchingAction.CrouchState.CROUCH_WAIT_UP:
          this.UpdateWaitUpState();
          break;

        case FireCrouchingAction.CrouchState.CROUCH_GET_UP:
          this.UpdateGetUpState();
          break;

        case FireCrouchingAction.CrouchState.CROUCH_IS_UP:
          this.UpdateIsUpState();
          break;
      }
    }

    public override void HandleStateTransition()
    {
    }

    /// <summary>
    /// The values are listed in the order the action passes through them. No handler moves back to
    /// an earlier value.
    /// </summary>
    private enum CrouchState
    {
      CROUCH_TURN,
      CROUCH_WAIT_DOWN,
      CROUCH_GET_DOWN,
      CROUCH_IS_DOWN,
      CROUCH_WAIT_UP,
      CROUCH_GET_UP,
      CROUCH_IS_UP,
    }

    [System.Serializable]
    public class FireCrouchingProperties
    {
    }
  }
}
