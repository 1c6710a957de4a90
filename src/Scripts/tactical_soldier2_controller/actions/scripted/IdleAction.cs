/*
 * Holds the soldier in place. Start switches to MOVEMENT_3 and stops navigation, and nothing else
 * happens on update, stop or transition.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.scripted
{
  public class IdleAction : BaseAction
  {
    public IdleAction.IdleProperties Properties;
    private MovementController movementController;

    public override void Initialize()
    {
      this.Type = ActionType.SCRIPTED_IDLE;
      this.movementController = this.SoldierController.MovementControllerComponent;
    }

    public override void Start(ActionType previousActionType)
    {
      this.movementController.SetMovementType(MovementController.MovementType.MOVEMENT_3);
      // Cancels any path left by the previous action, so the soldier stays where it was when this
      // action began.
      this.movementController.StopNavigation();
    }

    public override void Stop()
    {
    }

    public override void Update()
    {
    }

    public override void HandleStateTransition()
    {
    }

    [System.Serializable]
    public class IdleProperties
    {
    }
  }
}
