/*
 * Walks a soldier to waypoints in a list and hands off to idle or investigate behaviour. Start
 * clamps the waypoint index into range and walks the soldier to that waypoint.
 * HandleStateTransition starts PATROL_INVESTIGATE when ShouldInvestigate is set. Otherwise, once
 * navigation reports arrival, it sets the idle duration and facing from the waypoint and starts
 * PATROL_IDLE. StepWaypoint moves the index according to the path type but starts no movement
 * itself. WaypointReached does its own distance check against the current waypoint.
 */
using UnityEngine;


namespace tactical.characters.soldier2.actions.patrol
{
  public class PatrolAction : BaseAction
  {
    public PatrolAction.PatrolProperties Properties;
    /// <summary>
    /// -1 means no waypoint has been chosen yet. Start clamps it up to 0.
    /// </summary>
    private int currentWaypointIndex = -1;
    /// <summary>
    /// True while a ping-pong path is running backward through the array.
    /// </summary>
    private bool pathReversedInPingPong;

    public PatrolAction()
    {
    }

    public int CurrentWaypointIndex
    {
      get
      {
        return this.currentWaypointIndex;
      }
      set
      {
        this.currentWaypointIndex = value;
      }
    }

    public override void Initialize()
    {
      this.Type = ActionType.PATROL_PATROL;
    }

    public override void Start(ActionType previousActionType)
    {
      // Clamping also pulls back an index set through CurrentWaypointIndex that is past the end.
      // At least one waypoint is needed, because the element at the clamped index is read straight
      // away.
      this.currentWaypointIndex = Mathf.Clamp(this.currentWaypointIndex, 0, this.Properties.WaypointArray.Length - 1);
      this.SoldierController.MovementControllerComponent.WalkToPosition(this.Properties.WaypointArray[this.currentWaypointIndex].WaypointTransform.position, 1f);
    }

    public override void Stop()
    {
    }

    public bool HasWaypoint()
    {
      return this.Properties.WaypointArray.Length > 0;
    }

    /// <summary>
    /// Example with 3 waypoints starting at 0: ONE_SHOT gives 1, 2, 2, 2; PATH_LOOP gives 1, 2, 0,
    /// 1; PATH_PINGPONG gives 1, 2, 2, 1, 0, 0, 1. On overflow the ping-pong index steps back and
    /// the direction flips, so each end waypoint is selected twice in a row.
    /// </summary>
    public void StepWaypoint()
    {
      switch (this.Properties.pathType)
      {
        case PatrolAction.PatrolProperties.PathMovementType.ONE_SHOT:
          this.currentWaypointIndex = Mathf.Clamp(this.currentWaypointIndex + 1, 0, this.Properties.WaypointArray.Length - 1);
          break;

        case PatrolAction.PatrolProperties.PathMovementType.PATH_LOOP:
          ++this.currentWaypointIndex;
          if (this.currentWaypointIndex >= this.Properties.WaypointArray.Length)
          {
            this.currentWaypointIndex = 0;
            break;
          }
          break;

        case PatrolAction.PatrolProperties.PathMovementType.PATH_PINGPONG:
          if (!this.pathReversedInPingPong)
          {
            ++this.currentWaypointIndex;
            if (this.currentWaypointIndex >= this.Properties.WaypointArray.Length)
            {
              --this.currentWaypointIndex;
              this.pathReversedInPingPong = true;
              break;
            }
            break;
          }
          --this.currentWaypointIndex;
          if (this.currentWaypointIndex < 0)
          {
            ++this.currentWaypointIndex;
            this.pathReversedInPingPong = false;
            break;
          }
          break;
      }
    }

    /// <summary>
    /// Compares the straight-line world distance with 1.2. This is separate from navigation's
    /// DestinationReached, which HandleStateTransition uses instead.
    /// </summary>
    public bool WaypointReached()
    {
      Vector3 position = this.Properties.WaypointArray[this.currentWaypointIndex].WaypointTransform.position;
      return Vector3.Distance(this.SoldierController.transform.position, position) <= 1.2f;
    }

    public override void Update()
    {
    }

    public override void HandleStateTransition()
    {
      // Investigation takes priority over arrival. The flag is cleared after StartAction so that
      // it triggers only once.
      if (this.SoldierController.ShouldInvestigate)
      {
        this.SoldierController.StartAction(ActionType.PATROL_INVESTIGATE);
        this.SoldierController.ShouldInvestigate = false;
      }
      else
      {
        if (!this.SoldierController.MovementControllerComponent.DestinationReached)
          return;
        PatrolAction.WaypointInfo waypointInfo = this.Properties.WaypointArray[this.currentWaypointIndex];
        // The -1 defaults leave the idle override untouched. Only when both bounds are zero or
        // more is a random duration between them written.
        if (waypointInfo.MinIdleTime >= 0f && waypointInfo.MaxIdleTime >= 0f)
        {
          float duration = Random.Range(waypointInfo.MinIdleTime, waypointInfo.MaxIdleTime);
          this.SoldierBehaviour.GetAction<IdleAction>(ActionType.PATROL_IDLE).IdleTimeOverride = duration;
        }
        // A waypoint with UseFacingDirection turns the soldier to the waypoint's forward.
        // Otherwise navigation is simply stopped before idling.
        if (waypointInfo.UseFacingDirection)
          this.SoldierController.MovementControllerComponent.TurnTowardsDirection(this.Properties.WaypointArray[this.currentWaypointIndex].WaypointTransform.forward);
        else
          this.SoldierController.MovementControllerComponent.StopNavigation();
        this.SoldierController.StartAction(ActionType.PATROL_IDLE);
      }
    }

    [System.Serializable]
    public class PatrolProperties
    {
      public PatrolAction.WaypointInfo[] WaypointArray;
      public PatrolAction.PatrolProperties.PathMovementType pathType;

      public enum PathMovementType
      {
        PATH_LOOP,
        PATH_PINGPONG,
        ONE_SHOT,
      }
    }

    [System.Serializable]
    public class WaypointInfo
    {
      public Transform WaypointTransform;
      public bool UseFacingDirection;
      /// <summary>
      /// Negative values mean unset, and they are ignored when idle time is applied.
      /// </summary>
      public float MinIdleTime = -1f;
      public float MaxIdleTime = -1f;
    }
  }
}
