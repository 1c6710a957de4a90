/*******************************************************************

Description: MoveToPositionAction

********************************************************************/

using System;
using UnityEngine;

using tactical.characters;

namespace tactical.characters.soldier2.actions.scripted
{
	/// <summary>
	/// Scripted action that navigates the soldier to DestinationTransform at the chosen speed. In
	/// the two aiming modes it picks the closest target every 0.5 seconds and aims at it. Line of
	/// sight is refreshed for one target per frame, and aim falls back to the destination when
	/// there is no usable target.
	/// </summary>
	public class MoveToPositionAction : BaseAction 
	{
		#region ENUMS
		/// <summary>
		/// NON_ALERTED and ALERTED both use MOVEMENT_1 with no target tracking. 180_AIM uses
		/// MOVEMENT_2 and 360_AIM uses MOVEMENT_3, and both aim at targets.
		/// </summary>
		public enum MovementState
		{
			MOVEMENT_NON_ALERTED,
			MOVEMENT_ALERTED,
			MOVEMENT_ALERTED_180_AIM,
			MOVEMENT_ALERTED_360_AIM
		}
		
		public enum MovementSpeed
		{
			MOVEMENT_WALK,
			MOVEMENT_RUN,
			MOVEMENT_SPRINT
		}
		
		public enum TargetPriorityState
		{
			TARGET_CLOSEST
		}
		#endregion

		#region CLASSES
		[Serializable]
		public class MoveToPositionProperties 
		{
		}
		
		/// <summary>
		/// Pairs a target with its last line-of-sight result. IsVisible can be stale by up to one
		/// full round of UpdateTargetPerception.
		/// </summary>
		private class TargetWrapper
		{
			public Transform TargetTransform;
			public Boolean IsVisible;
			
			public TargetWrapper(Transform t, Boolean v)
			{
				TargetTransform = t;
				IsVisible = v;
			}
		}
		#endregion
		
		#region PROPERTIES
		public MovementSpeed MoveSpeed;
		public MovementState TypeOfMovement = MovementState.MOVEMENT_ALERTED_360_AIM;
		public TargetPriorityState TargetPriority;
		public Transform DestinationTransform;
		public MoveToPositionProperties Properties;
		/// <summary>
		/// When false, no line-of-sight checks run and the chosen target is aimed at regardless of
		/// blockers.
		/// </summary>
		public Boolean HandleAimBlockers = true;
		/// <summary>
		/// Decides whether a target known to be blocked is still aimed at (true) or aim falls back
		/// to the destination (false). It matters only when HandleAimBlockers is true.
		/// </summary>
		public Boolean KeepBlockedTargets = true;
		
		/// <summary>
		/// After switching targets, line-of-sight checks pause for this many seconds.
		/// </summary>
		public float MinTimeToKeepTarget = 0.75f;
		
		#endregion
		
		#region PRIVATE VARIABLES
		private float timeBetweenTargetUpdates = 0.5f;
		/// <summary>
		/// Starts at zero, so the first aiming Update picks a target immediately.
		/// </summary>
		private float timeLeftToUpdateTargets;
		
		/// <summary>
		/// Aim points sit 0.63 units above the chosen transform's position.
		/// </summary>
		private Vector3 aimOffsetVector = new Vector3(0f, 0.63f, 0f);
		
		private TargetWrapper[] targetWrapperArray;
		
		private TargetWrapper currentAimTargetWrapper;
		/// <summary>
		/// Round-robin cursor into targetWrapperArray, reset in Start.
		/// </summary>
		private int currentTargetPerceptionIndex;
		
		private float timeLeftToKeepTargetForced;
		
		#endregion
		
		#region PUBLIC
		/// <summary>
		/// Wraps each transform with visibility false. Targets count as blocked until the
		/// round-robin has checked them. Passing null throws.
		/// </summary>
		public void SetTargetArray(Transform[] targets)
		{
			targetWrapperArray = new TargetWrapper[targets.Length];
			for(int i = 0; i < targets.Length; ++i)
			{
				targetWrapperArray[i] = new TargetWrapper(targets[i], false);
			}
		}
		#endregion
		
		#region INITIALIZE
		public override void Initialize()
		{
			Type = ActionType.SCRIPTED_MOVE_TO_POSITION;
		}
		#endregion
		
		#region START
		/// <summary>
		/// DestinationTransform must be non-null here. Start sets alert state, aim blend and
		/// movement type from TypeOfMovement, then issues one navigation call.
		/// </summary>
		public override void Start(ActionType previousActionType) 
		{
			if(TypeOfMovement == MovementState.MOVEMENT_NON_ALERTED)
			{
				SoldierController.SetAlertState(false);
			}
			else
			{
				SoldierController.SetAlertState(true);
			}
			
			switch(TypeOfMovement)
			{
				case MovementState.MOVEMENT_NON_ALERTED:
				case MovementState.MOVEMENT_ALERTED:

					SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_NON_ALERTED);	
	
					SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_1);
					break;
				case MovementState.MOVEMENT_ALERTED_180_AIM:
					SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);										
					SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_2);
					break;
				case MovementState.MOVEMENT_ALERTED_360_AIM:
					SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);										
					SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
					break;
			}
			
			// Cancels any standing turn still running before navigation is issued.
			SoldierController.MovementControllerComponent.AbortStandingTurn();
			
			if(MoveSpeed == MovementSpeed.MOVEMENT_WALK)
			{
				SoldierController.MovementControllerComponent.WalkToPosition(DestinationTransform.position, 1.0f);
			}
			else if(MoveSpeed == MovementSpeed.MOVEMENT_RUN)
			{
				SoldierController.MovementControllerComponent.RunToPosition(DestinationTransform.position, 1.0f);
			}
			else
			{
				SoldierController.MovementControllerComponent.SprintToPosition(DestinationTransform.position, 2.0f);
			}
			
			currentTargetPerceptionIndex = 0;
		}
		#endregion
		
		#region STOP
		public override void Stop() 
		{
			SoldierController.MovementControllerComponent.SetUpperBodyRotation(0, 0);
			SoldierController.MovementControllerComponent.StopNavigation();
		}
		#endregion
		
		#region HELPER FUNCTIONS
		/// <summary>
		/// Checks line of sight for only one target per call, then advances the cursor with
		/// wrap-around. With 4 targets, each one is rechecked every 4th call. A destroyed transform
		/// is marked not visible.
		/// </summary>
		private void UpdateTargetPerception()
		{			
			if(!HandleAimBlockers)
			{
				return;
			}
			
			if(targetWrapperArray == null || targetWrapperArray.Length == 0)
			{
				return;
			}
			
			TargetWrapper tW = targetWrapperArray[currentTargetPerceptionIndex];
			Transform tT = tW.TargetTransform;
			
			if(tT != null)
			{
				tW.IsVisible = SoldierController.HasLineOfSightToObject(tT.gameObject, tT.position);
			}
			else
			{
				tW.IsVisible = false;
			}
			
			currentTargetPerceptionIndex++;
			if(currentTargetPerceptionIndex >= targetWrapperArray.Length)
			{
				currentTargetPerceptionIndex = 0;
			}
		}
		#endregion
		
		#region UPDATE
		public override void Update()
		{
			// Non-aiming modes only navigate, so target tracking is skipped entirely.
			if(TypeOfMovement == MovementState.MOVEMENT_ALERTED || TypeOfMovement == MovementState.MOVEMENT_NON_ALERTED)
			{
				return;
			}
			
			// Clamped at -1 so the countdown stays bounded while idle.
			timeLeftToKeepTargetForced = Mathf.Max(timeLeftToKeepTargetForced - Time.deltaTime, -1);
			
			if(timeLeftToKeepTargetForced <= 0)
			{
				UpdateTargetPerception();
			}

			// The closest target is re-picked every timeBetweenTargetUpdates seconds (0.5), not
			// every frame.
			timeLeftToUpdateTargets -= Time.deltaTime;
			
			if(timeLeftToUpdateTargets <= 0)
			{
				timeLeftToUpdateTargets = timeBetweenTargetUpdates;
				
				// With no targets, both this branch and GetClosestTarget yield null, so aim falls
				// back to the destination.
				if(targetWrapperArray == null || targetWrapperArray.Length == 0)
				{
					currentAimTargetWrapper = null;
				}
				
				if(TargetPriority == TargetPriorityState.TARGET_CLOSEST)
				{
					TargetWrapper closestTarget = GetClosestTarget();
					
					// Only an actual change of target restarts the keep timer. Picking the same
					// target again leaves the timer as it is.
					if(closestTarget != currentAimTargetWrapper)
					{
						currentAimTargetWrapper = closestTarget;
						timeLeftToKeepTargetForced = MinTimeToKeepTarget;
					}
				}
			}
			
			// Unity compares destroyed objects equal to null, so a target destroyed since
			// selection is dropped here.
			if(currentAimTargetWrapper != null && currentAimTargetWrapper.TargetTransform == null)
			{
				currentAimTargetWrapper = null;
			}
			
			if(currentAimTargetWrapper == null)
			{
				SoldierController.MovementControllerComponent.SetLookAtPosition(DestinationTransform.position + aimOffsetVector);
			}
			else
			{
				if(!HandleAimBlockers)
				{
					SoldierController.MovementControllerComponent.SetLookAtPosition(currentAimTargetWrapper.TargetTransform.position + aimOffsetVector);
				}
				else
				{
					if(currentAimTargetWrapper.IsVisible)
					{
						SoldierController.MovementControllerComponent.SetLookAtPosition(currentAimTargetWrapper.TargetTransform.position + aimOffsetVector);
					}
					else
					{
						if(KeepBlockedTargets)
						{
							SoldierController.MovementControllerComponent.SetLookAtPosition(currentAimTargetWrapper.TargetTransform.position + aimOffsetVector);
						}
						else
						{
							SoldierController.MovementControllerComponent.SetLookAtPosition(DestinationTransform.position + aimOffsetVector);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Linear scan by squared distance, which avoids square roots but gives the same order.
		/// Destroyed transforms are skipped. Because of &lt;=, a tie goes to the later entry.
		/// Returns null when none remain.
		/// </summary>
		private TargetWrapper GetClosestTarget()
		{
			float minSqrDistance = float.MaxValue;
			TargetWrapper currentTarget = null;
			TargetWrapper tW = null;
			
			if(targetWrapperArray == null)
			{
				return null;
			}
			
			for(int i = 0; i < targetWrapperArray.Length; ++i)
			{
				tW = targetWrapperArray[i];
				
				if(tW.TargetTransform == null)
				{
					continue;
				}
				
				float currentSqrDistance = Vector3.SqrMagnitude(tW.TargetTransform.position - SoldierController.transform.position);
				
				if(currentSqrDistance <= minSqrDistance)
				{
					minSqrDistance = currentSqrDistance;
					currentTarget = tW;
				}
			}
			
			return currentTarget;
		}
		#endregion
		
		#region STATE TRANSITION
		public override void HandleStateTransition()
		{
			
		}
		#endregion
	}
}
