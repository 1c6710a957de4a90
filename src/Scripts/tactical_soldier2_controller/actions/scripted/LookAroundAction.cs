/*******************************************************************

Description: LookAroundAction

********************************************************************/

using System;
using UnityEngine;

using tactical.characters;

namespace tactical.characters.soldier2.actions.scripted
{
	/// <summary>
	/// Scripted action that first turns the soldier toward AimTarget for a fixed 1.5 seconds. It
	/// then keeps picking random upper-body yaw and pitch offsets around the target's direction and
	/// eases toward them.
	/// </summary>
	public class LookAroundAction : BaseAction 
	{
		#region CLASSES
		[Serializable]
		public class LookAroundProperties
		{
			/// <summary>
			/// Range in seconds for how long each random look direction is held before a new one is
			/// picked.
			/// </summary>
			public float MinChangeDirectionTime = 0.5f;
			public float MaxChangeDirectionTime = 1.5f;
		}
		#endregion
		
		#region PROPERTIES
		public LookAroundProperties Properties;
		#endregion
		
		#region PUBLIC VARIABLES
		public Transform AimTarget;
		
		/// <summary>
		/// Current upper-body yaw and pitch in degrees. Each frame they ease toward the target
		/// values.
		/// </summary>
		private float currentHorizontalRotation;
		private float currentVerticalRotation;
		
		private float targetHorizontalRotation;
		private float targetVerticalRotation;
		
		/// <summary>
		/// Time.time deadline for the initial turn phase, set in Start.
		/// </summary>
		private float turnEndTime;
		
		/// <summary>
		/// Starts below zero so the first Update after the turn picks a direction at once. Start
		/// does not reset it, so a later run keeps the leftover countdown.
		/// </summary>
		private float changeDirectionTimeLeft = -1f;
		private float changeDirectionTime = 1f;
		
		private bool isTurning = true;
		#endregion
		
		#region INITIALIZE
		public override void Initialize()
		{
			Type = ActionType.SCRIPTED_LOOK_AROUND;
		}
		#endregion

		#region START
		public override void Start(ActionType previousActionType) 
		{
			SoldierController.MovementControllerComponent.TurnTowardsPosition(AimTarget.position);
			SoldierController.ActivateAimLayer(Soldier2Controller.AnimLayerBlendState.BLEND_TO_STANDING);
			
			SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_3);
			// The turn phase ends after 1.5 seconds whether or not the turn has completed.
			turnEndTime = Time.time + 1.5f;
			
			isTurning = true;
		}
		#endregion
		
		#region STOP
		/// <summary>
		/// Zeroes the upper-body offsets so the soldier does not keep the last random look pose.
		/// </summary>
		public override void Stop() 
		{
			SoldierController.MovementControllerComponent.SetUpperBodyRotation(0, 0);	
		}
		#endregion

		#region UPDATE
		public override void Update()
		{
			if(isTurning)
			{
				if(Time.time >= turnEndTime)
				{					
					SoldierController.MovementControllerComponent.EnableMovement(true);
					SoldierController.MovementControllerComponent.SetMovementType(MovementController.MovementType.MOVEMENT_4);
					isTurning = false;
				}
				return;
			}
			
			changeDirectionTimeLeft -= Time.deltaTime;
			
			if(changeDirectionTimeLeft <= 0f)
			{
				// The direction to the target is moved into the soldier's local space, so the
				// pitch below is relative to the body.
				Vector3 targetDX = (AimTarget.position - SoldierController.transform.position).normalized;
				Vector3 currentDX = Quaternion.Inverse(SoldierController.transform.rotation) * targetDX;

				Quaternion lookRotation = Quaternion.LookRotation(currentDX);				
				
				// Unity's Euler x is positive when looking down and lies in 0..360, so 360 minus x
				// gives an upward-positive pitch. For example, a target 10° above gives x 350,
				// which becomes 10. A target 10° below gives x 10, which becomes 350, and
				// LerpAngle treats that as -10.
				float currentVerticalAngle = 360f - lookRotation.eulerAngles.x;
				
				changeDirectionTimeLeft = UnityEngine.Random.Range(Properties.MinChangeDirectionTime, Properties.MaxChangeDirectionTime);
				changeDirectionTime = changeDirectionTimeLeft;
				
				// Yaw wanders ±45° around straight ahead. Pitch ranges from 15° below to 45° above
				// the target's pitch.
				targetHorizontalRotation = UnityEngine.Random.Range(-45f, 45f);
				targetVerticalRotation = currentVerticalAngle + UnityEngine.Random.Range(-15f, 45f);
			}
			
			// With t = deltaTime × 4, each frame closes a share of the gap; at 60 fps that is
			// about 6.7%, giving a smooth ease. LerpAngle takes the short way across 0/360.
			currentHorizontalRotation = Mathf.LerpAngle(currentHorizontalRotation, targetHorizontalRotation, Time.deltaTime * 4);
			currentVerticalRotation = Mathf.LerpAngle(currentVerticalRotation, targetVerticalRotation, Time.deltaTime * 4);
			
			SoldierController.MovementControllerComponent.SetUpperBodyRotation(currentHorizontalRotation, currentVerticalRotation);
		}
		#endregion
		
		#region STATE TRANSITION
		public override void HandleStateTransition()
		{
			
		}
		#endregion
	}
}
