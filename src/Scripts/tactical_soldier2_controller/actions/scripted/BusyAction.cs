/*
 * Walks the soldier to StartPosition in MOVEMENT_3. Once there, each Update turns it standing
 * toward AimTargetTransform. It never fires and never ends on its own.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.scripted
{
  public class BusyAction : BaseAction
  {
    public BusyAction.BusyProperties Properties;
    public Transform AimTargetTransform;
    public Vector3 StartPosition;
    private MovementController movementController;

    public override void Initialize()
    {
      this.Type = ActionType.SCRIPTED_BUSY;
      this.movementController = this.SoldierController.MovementControllerComponent;
    }

    public override void Start(ActionType previousActionType)
    {
      this.movementController.SetMovementType(MovementController.MovementType.MOVEMENT_3);
      this.movementController.WalkToPosition(this.StartPosition, 1f);
    }

    public override void Stop()
    {
    }

    public override void Update()
    {
      // Nothing happens before DestinationReached, so the turn cannot interrupt the walk. After
      // arrival the turn is issued again on every call, so it follows a moving target.
      if (!this.movementController.DestinationReached)
        return;
      this.movementController.TurnTowardsPositionStanding(this.AimTargetTransform.position);
    }

    public override void HandleStateTransition()
    {
    }

    [System.Serializable]
    public class BusyProperties
    {
    }
  }
}
