/*
 * Runs the prone counterpart of the crouched firing sequence: a standing turn toward the attack
 * point, going prone, firing while down, then rising. Update runs one handler for the current
 * ProneState. Going down and getting up each wait for the animator's base-layer transition clip to
 * start and then to end. Abort sets a flag that is checked only once the soldier is fully prone.
 * Stop restores the movement type saved in Start and clears the prone and fire flags. StopProne
 * switches movement back and halts navigation as soon as rising begins.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.scripted
{
  public class FireProningAction : BaseAction
  {
    public FireProningAction.FireProningProperties Properties;
    private MovementController movementController;
    public Transform AttackTransform;
    public Vector3 StartPosition;
    /// <summary>
    /// Handlers only move this forward. Start resets it to PRONE_TURN.
    /// </summary>
    private FireProningAction.ProneState currentState;
    /// <summary>
    /// Saved in Start and restored by Stop.
    /// </summary>
    private MovementController.MovementType previousMovementType;
    /// <summary>
    /// Cleared by Start, set by Abort, and acted on only in PRONE_IS_DOWN.
    /// </summary>
    private bool isAborted;

    public override void Initialize()
    {
      this.Type = ActionType.SCRIPTED_FIRE_PRONING;
      this.movementController = this.SoldierController.MovementControllerComponent;
    }

    /// <summary>
    /// Returns true in PRONE_TURN and PRONE_IS_UP, and false in every state from PRONE_WAIT_DOWN
    /// through PRONE_GET_UP.
    /// </summary>
    public override bool IsStopped()
    {
      if (this.currentState != FireProningAction.ProneState.PRONE_TURN)
        return this.currentState == FireProningAction.ProneState.PRONE_IS_UP;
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
      // Matching the target's height to the aim origin keeps the standing turn horizontal.
      Vector3 position = this.AttackTransform.position;
      position.y = this.SoldierController.AimFromTransform.position.y;
      this.SoldierController.MovementControllerComponent.TurnTowardsPositionStanding(position);
      // Resetting the flag lets an instance that was aborted earlier run again.
      this.isAborted = false;
      this.currentState = FireProningAction.ProneState.PRONE_TURN;
    }

    public override void Stop()
    {
      // Restores the standing aim blend and the saved movement type, whichever state the sequence
      // stopped in.
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
      this.SoldierController.MovementControllerComponent.SetMovementType(this.previousMovementType);
      this.SoldierController.MovementControllerComponent.StopNavigation();
      this.SoldierController.IsProning = false;
      this.SoldierController.FireOverride = false;
    }

    /// <summary>
    /// Clearing IsProning in the animator starts ProneToStand. Unlike the crouch version, this also
    /// returns to MOVEMENT_3 and halts navigation as soon as rising begins, instead of leaving that
    /// to Stop.
    /// </summary>
    private void StopProne()
    {
      this.SoldierController.AnimatorComponent.SetBool("IsProning", false);
      this.SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
      this.SoldierController.MovementControllerComponent.StopNavigation();
      this.currentState = FireProningAction.ProneState.PRONE_WAIT_UP;
    }

    /// <summary>
    /// Waits for the standing turn to finish. It then applies the proning aim blend straight away,
    /// before the stand-to-prone clip has started, and applies it again in the next two states.
    /// </summary>
    private void UpdateTurnState()
    {
      if (this.SoldierController.MovementControllerComponent.IsTurningStanding())
        return;
      this.SoldierController.MovementControllerComponent.StopNavigation();
      this.SoldierController.AnimatorComponent.SetBool("IsProning", true);
      this.SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_6);
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false);
      this.SoldierController.IsProning = true;
      this.currentState = FireProningAction.ProneState.PRONE_WAIT_DOWN;
    }

    private void UpdateWaitDownState()
    {
      // This state waits until StandToProne is actually playing, so the check in the next state
      // cannot pass before the clip has begun.
      if (!this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne"))
        return;
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false);
      this.currentState = FireProningAction.ProneState.PRONE_GET_DOWN;
    }

    private void UpdateGetDownState()
    {
      // Moves on once the base layer has left StandToProne, which means the soldier is down.
      if (this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.StandToProne"))
        return;
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_PRONING, false);
      this.currentState = FireProningAction.ProneState.PRONE_IS_DOWN;
    }

    private void UpdateIsDownState()
    {
      // The look-at is refreshed before the abort check so the soldier keeps facing the target on
      // the call where rising starts.
      this.movementController.SetLookAtPosition(this.AttackTransform.position);
      if (this.isAborted)
      {
        // Cleared here on abort because no state between this one and Stop writes FireOverride
        // again.
        this.SoldierController.FireOverride = false;
        this.StopProne();
      }
      else
      {
        // FireOverride is set only while the aim is within the tolerance passed, and is checked
        // again on every call.
        this.SoldierController.FireOverride = this.SoldierController.IsAimingAtPosition(this.AttackTransform.position, 25f);
        this.movementController.SetLookAtPosition(this.AttackTransform.position);
      }
    }

    private void UpdateWaitUpState()
    {
      // Only waits for ProneToStand to begin. The aim layer is blended back to standing in the
      // next state, after that clip has ended.
      if (!this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand"))
        return;
      this.currentState = FireProningAction.ProneState.PRONE_GET_UP;
    }

    private void UpdateGetUpState()
    {
      if (this.SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Proning.ProneToStand"))
        return;
      // The standing blend is applied only once the rise clip has finished, which keeps the prone
      // aim pose for the whole clip.
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
      this.currentState = FireProningAction.ProneState.PRONE_IS_UP;
    }

    /// <summary>
    /// This is the final state, and IsStopped reports true here.
    /// </summary>
    private void UpdateIsUpState()
    {
    }

    public override void Update()
    {
      switch (this.currentState)
      {
        case FireProningAction.ProneState.PRONE_TURN:
          this.UpdateTurnState();
          break;

        case FireProningAction.ProneState.PRONE_WAIT_DOWN:
          this.UpdateWaitDownState();
          break;

        case FireProningAction.ProneState.PRONE_GET_DOWN:
          this.UpdateGetDownState();
          break;

        case FireProningAction.ProneState.PRONE_IS_DOWN:
          this.UpdateIsDownState();
          break;

        case FireProningAction.ProneState.PRONE_WAIT_UP:
          this.UpdateWaitUpState();
          break;

        case FireProningAction.ProneState.PRONE_GET_UP:
          this.UpdateGetUpState();
          break;

        case FireProningAction.ProneState.PRONE_IS_UP:
          this.UpdateIsUpState();
          break;
      }
    }

    public override void HandleStateTransition()
    {
    }

    /// <summary>
    /// The values follow the order of the sequence, and no handler goes back to an earlier one.
    /// </summary>
    private enum ProneState
    {
      PRONE_TURN,
      PRONE_WAIT_DOWN,
      PRONE_GET_DOWN,
      PRONE_IS_DOWN,
      PRONE_WAIT_UP,
      PRONE_GET_UP,
      PRONE_IS_UP,
    }

    [System.Serializable]
    public class FireProningProperties
    {
    }
  }
}
