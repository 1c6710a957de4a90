/*
 * Walks the soldier to StartPosition in alert, standing aim, then fires at AttackTransform while
 * turning to face it. Firing is blocked for 0.25 seconds after Start and whenever the aim is off
 * the target. Stop clears FireOverride.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.scripted
{
  public class FireStandingAction : BaseAction
  {
    public FireStandingAction.FireStandingProperties Properties;
    private MovementController movementController;
    public Transform AttackTransform;
    public Vector3 StartPosition;
    private float fireStartDelay;

    public override void Initialize()
    {
      this.Type = ActionType.SCRIPTED_FIRE_STANDING;
      this.movementController = this.SoldierController.MovementControllerComponent;
    }

    public override void Start(ActionType previousActionType)
    {
      this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
      this.movementController.SetMovementType(MovementController.MovementType.MOVEMENT_3);
      this.movementController.WalkToPosition(this.StartPosition, 1f);
      this.SoldierController.SetAlertState(true);
      this.fireStartDelay = 0.25f;
      this.SoldierController.FireOverride = false;
    }

    public override void Stop()
    {
      this.SoldierController.FireOverride = false;
    }

    public override void Update()
    {
      // During the delay the soldier neither fires nor turns toward the target. After it, the
      // standing turn is issued again on every call. FireOverride is decided from the aim as it is
      // before that call's turn.
      if (this.fireStartDelay > 0f)
      {
        this.fireStartDelay -= Time.deltaTime;
        this.SoldierController.FireOverride = false;
      }
      else
      {
        this.SoldierController.FireOverride = this.SoldierController.IsAimingAtPosition(this.AttackTransform.position, 25f);
        this.movementController.TurnTowardsPositionStanding(this.AttackTransform.position);
      }
    }

    public override void HandleStateTransition()
    {
    }

    [System.Serializable]
    public class FireStandingProperties
    {
    }
  }
}
