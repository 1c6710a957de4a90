/*
 * Moves a soldier toward DestinationTransform while choosing, aiming at and firing on targets set
 * through SetTargetArray. Each Update counts down a forced-keep timer and checks line of sight to
 * one target per call in turn. Every timeBetweenTargetUpdates seconds it picks the closest target
 * again. The look-at point and FireOverride are then set from the chosen target, its visibility
 * and the HandleAimBlockers and KeepBlockedTargets options. When there is no target, the soldier
 * looks at the destination. Firing is held back for a short delay after Start.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.scripted
{
  public class FireMovingAction : BaseAction
  {
    /// <summary>
    /// Seconds between re-selections of the closest target.
    /// </summary>
    private float timeBetweenTargetUpdates = 0.5f;
    public FireMovingAction.MovementState TypeOfMovement = FireMovingAction.MovementState.MOVEMENT_ALERTED_360_AIM;
    /// <summary>
    /// When false, line of sight is never checked, and targets are aimed at and fired on regardless
    /// of cover.
    /// </summary>
    public bool HandleAimBlockers = true;
    /// <summary>
    /// When true, a chosen target with no line of sight is still looked at but not fired on. When
    /// false, the soldier looks at the destination instead.
    /// </summary>
    public bool KeepBlockedTargets = true;
    /// <summary>
    /// Seconds for which line-of-sight checks pause after the aim target changes.
    /// </summary>
    public float MinTimeToKeepTarget = 0.75f;
    public FireMovingAction.FireMovingProperties Properties;
    public FireMovingAction.MovementSpeed MoveSpeed;
    public FireMovingAction.TargetPriorityState TargetPriority;
    public Transform DestinationTransform;
    /// <summary>
    /// Zero on a new instance, so the first Update selects a target immediately. Start does not
    /// reset it.
    /// </summary>
    private float timeLeftToUpdateTargets;
    private FireMovingAction.TargetWrapper[] targetWrapperArray;
    private FireMovingAction.TargetWrapper currentAimTargetWrapper;
    /// <summary>
    /// Index of the wrapper whose line of sight is checked next.
    /// </summary>
    private int currentTargetPerceptionIndex;
    private float timeLeftToKeepTargetForced;
    /// <summary>
    /// Seconds left before firing is allowed. Start sets it to 0.25.
    /// </summary>
    private float fireStartDelay;

    /// <summary>
    /// Builds a new wrapper for each target, all starting as not visible. With HandleAimBlockers
    /// on, no target is fired on until its first line-of-sight check has passed.
    /// </summary>
    public void SetTargetArray(Transform[] targets)
    {
      this.targetWrapperArray = new FireMovingAction.TargetWrapper[targets.Length];
      for (int index = 0; index < targets.Length; ++index)
        this.targetWrapperArray[index] = new FireMovingAction.TargetWrapper(targets[index], false);
    }

    public override void Initialize()
    {
      this.Type = ActionType.SCRIPTED_FIRE_MOVING;
    }

    public override void Start(ActionType previousActionType)
    {
      this.fireStartDelay = 0.25f;
      this.SoldierController.FireOverride = false;
      this.SoldierController.SetAlertState(true);
      // Both aim modes blend the aim layer to standing. They differ only in the movement type
      // chosen.
      switch (this.TypeOfMovement)
      {
        case FireMovingAction.MovementState.MOVEMENT_ALERTED_180_AIM:
          this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
          this.SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_2);
          break;

        case FireMovingAction.MovementState.MOVEMENT_ALERTED_360_AIM:
          this.SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING, false);
          this.SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
          break;
      }
      if (this.MoveSpeed == FireMovingAction.MovementSpeed.MOVEMENT_WALK)
        this.SoldierController.MovementControllerComponent.WalkToPosition(this.DestinationTransform.position, 1f);
      else
        this.SoldierController.MovementControllerComponent.RunToPosition(this.DestinationTransform.position, 1f);
      // Restarts the visibility checks from the first target.
      this.currentTargetPerceptionIndex = 0;
    }

    public override void Stop()
    {
      this.SoldierController.FireOverride = false;
    }

    private void UpdateTargetPerception()
    {
      // Visibility is tracked only when aim blockers matter. Otherwise IsVisible is never read.
      if (!this.HandleAimBlockers || this.targetWrapperArray == null || this.targetWrapperArray.Length == 0)
        return;
      FireMovingAction.TargetWrapper targetWrapper = this.targetWrapperArray[this.currentTargetPerceptionIndex];
      Transform targetTransform = targetWrapper.TargetTransform;
      // A target whose Transform is null is marked not visible instead of being checked.
      targetWrapper.IsVisible = targetTransform != null && this.SoldierController.HasLineOfSightToObject(targetTransform.gameObject, targetTransform.position);
      // Example with 4 targets: the index runs 0, 1, 2, 3, 0. Each target is checked again on
      // every fourth call made outside a forced-keep window.
      ++this.currentTargetPerceptionIndex;
      if (this.currentTargetPerceptionIndex < this.targetWrapperArray.Length)
        return;
      this.currentTargetPerceptionIndex = 0;
    }

    public override void Update()
    {
      // The floor of -1 stops the counter from running further negative while no new target is
      // being held.
      this.timeLeftToKeepTargetForced = Mathf.Max(this.timeLeftToKeepTargetForced - Time.deltaTime, -1f);
      if (this.timeLeftToKeepTargetForced <= 0f)
        this.UpdateTargetPerception();
      this.timeLeftToUpdateTargets -= Time.deltaTime;
      if (this.timeLeftToUpdateTargets <= 0f)
      {
        this.timeLeftToUpdateTargets = this.timeBetweenTargetUpdates;
        // Clears the target when there are no targets. GetClosestTarget also returns null for a
        // null or empty array.
        if (this.targetWrapperArray == null || this.targetWrapperArray.Length == 0)
          this.currentAimTargetWrapper = null;
        if (this.TargetPriority == FireMovingAction.TargetPriorityState.TARGET_CLOSEST)
        {
          FireMovingAction.TargetWrapper currentAimTargetWrapper = this.GetClosestTarget();
          // A forced-keep window starts only when the choice actually changes, including a change
          // to null.
          if (currentAimTargetWrapper != this.currentAimTargetWrapper)
          {
            this.currentAimTargetWrapper = currentAimTargetWrapper;
            this.timeLeftToKeepTargetForced = this.MinTimeToKeepTarget;
          }
        }
      }
      // Drops a target whose Transform has become null, so the position reads below do not use it.
      if (this.currentAimTargetWrapper != null && this.currentAimTargetWrapper.TargetTransform == null)
        this.currentAimTargetWrapper = null;
      // Look-at priority: the destination when there is no target, the target when blockers are
      // ignored or it is visible, and otherwise as KeepBlockedTargets decides.
      if (this.currentAimTargetWrapper == null)
        this.SoldierController.MovementControllerComponent.SetLookAtPosition(this.DestinationTransform.position);
      else if (!this.HandleAimBlockers)
        this.SoldierController.MovementControllerComponent.SetLookAtPosition(this.currentAimTargetWrapper.TargetTransform.position);
      else if (this.currentAimTargetWrapper.IsVisible)
      {
        this.SoldierController.MovementControllerComponent.SetLookAtPosition(this.currentAimTargetWrapper.TargetTransform.position);
      }
      else
      {
        if (this.KeepBlockedTargets)
          this.SoldierController.MovementControllerComponent.SetLookAtPosition(this.currentAimTargetWrapper.TargetTransform.position);
        else
          this.SoldierController.MovementControllerComponent.SetLookAtPosition(this.DestinationTransform.position);
      }
      this.UpdateFire();
    }

    private void UpdateFire()
    {
      // Example: after Start the delay of 0.25 uses up Time.deltaTime on each call. Until it
      // reaches zero, FireOverride stays false. After that, firing needs a target, visibility if
      // blockers are handled, and aim within the tolerance.
      if (this.fireStartDelay > 0f)
      {
        this.fireStartDelay -= Time.deltaTime;
        this.SoldierController.FireOverride = false;
      }
      else if (this.currentAimTargetWrapper == null)
        this.SoldierController.FireOverride = false;
      else if (!this.HandleAimBlockers)
      {
        this.SoldierController.FireOverride = this.SoldierController.IsAimingAtPosition(this.currentAimTargetWrapper.TargetTransform.position, 25f);
      }
      else
      {
        if (!this.currentAimTargetWrapper.IsVisible)
          this.SoldierController.FireOverride = false;
        else
          this.SoldierController.FireOverride = this.SoldierController.IsAimingAtPosition(this.currentAimTargetWrapper.TargetTransform.position, 25f);
      }
    }

    /// <summary>
    /// Compares squared distances, which avoids square roots and gives the same order. Because the
    /// comparison is &lt;=, a tie goes to the later entry. Entries with a null Transform are
    /// skipped, and if none remain the result is null.
    /// </summary>
    private FireMovingAction.TargetWrapper GetClosestTarget()
    {
      if (this.targetWrapperArray == null)
        return null;
      float num = float.MaxValue;
      FireMovingAction.TargetWrapper targetWrapper1 = null;
      FireMovingAction.TargetWrapper targetWrapper2 = null;
      for (int index = 0; index < this.targetWrapperArray.Length; ++index)
      {
        targetWrapper2 = this.targetWrapperArray[index];
        if (targetWrapper2.TargetTransform == null)
          continue;
        float sqrMagnitude = Vector3.SqrMagnitude(targetWrapper2.TargetTransform.position - this.SoldierController.transform.position);
        if (sqrMagnitude <= num)
        {
          num = sqrMagnitude;
          targetWrapper1 = targetWrapper2;
        }
      }
      return targetWrapper1;
    }

    public override void HandleStateTransition()
    {
    }

    public enum MovementState
    {
      MOVEMENT_ALERTED_180_AIM,
      MOVEMENT_ALERTED_360_AIM,
    }

    public enum MovementSpeed
    {
      MOVEMENT_WALK,
      MOVEMENT_RUN,
    }

    public enum TargetPriorityState
    {
      TARGET_CLOSEST,
    }

    [System.Serializable]
    public class FireMovingProperties
    {
    }

    /// <summary>
    /// A class, so the IsVisible write in UpdateTargetPerception through a local variable changes
    /// the array entry itself.
    /// </summary>
    private class TargetWrapper
    {
      public Transform TargetTransform;
      public bool IsVisible;

      public TargetWrapper(Transform t, bool v)
      {
        this.TargetTransform = t;
        this.IsVisible = v;
      }
    }
  }
}
