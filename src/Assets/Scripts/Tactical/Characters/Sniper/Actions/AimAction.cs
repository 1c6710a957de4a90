/*
 * Turns the sniper toward its aim target, then holds a randomly timed aim before asking for a
 * shot. Start caches the current target and enters the rotate phase. Update runs either the rotate
 * phase or the aim phase, and HandleStateTransition uses the countdown and the target to choose
 * fire, wait or a fresh aim. The rotate phase drives the TurnLeft and TurnRight animator flags
 * until the flattened target lies within 10 degrees of forward. The aim phase steers the
 * HorizontalAimAngle and VerticalAimAngle animator floats and feeds AimSwayFactor, and it falls
 * back to rotating when either angle leaves its ±40 degree window.
 */
using System;
using UnityEngine;

namespace tactical.characters.sniper.actions
{
	public class AimAction : BaseAction
	{
		[Serializable]
		public class AimProperties
		{
			/// <summary>
			/// The aim duration is drawn uniformly between MinAimTime and MaxAimTime each time the
			/// rotate phase finishes.
			/// </summary>
			public float MinAimTime     = 3.0f;
			public float MaxAimTime     = 6.0f;
			/// <summary>
			/// Both offsets are degrees added to the computed aim angles before the ±40 degree
			/// window check and before smoothing.
			/// </summary>
			public float RifleVerticalOffset = -6.0f;
			public float RifleHorizontalOffset = -3.0f;
			
		}

		private enum AimState
		{
			AIM_ROTATE,
			AIM_AIM
		}
		private AimState aimState;
		
		public AimProperties Properties;
		
		private float aimTimeLeft;
		public float AimTimeLeft {
			get { return aimTimeLeft; }
		}
		
		/// <summary>
		/// Holds the drawn aim duration so UpdateAimState can turn aimTimeLeft into a sway factor
		/// that runs from 1 down to 0.
		/// </summary>
		private float totalAimTime;
		public float TotalAimTime {
			get { return totalAimTime; }
		}
		
		/// <summary>
		/// Target seen at Start; HandleStateTransition compares it with the controller's current
		/// target to detect a switch.
		/// </summary>
		private Transform currentAimAtTransform;
		
		
		public override void Initialize ()
		{
			Type = ActionType.ACTION_AIM;
		}
	
		public override void Start ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Start aim-action");
			
			currentAimAtTransform = SoldierController.AimAtTransform;
			aimState = AimState.AIM_ROTATE;
			
			
			SoldierController.RenderTrajectory(false);
			SoldierController.RenderFlare(false);
		}
		
		public override void Stop ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Stop aim-action");
			
			SoldierController.RenderTrajectory(false);
			SoldierController.RenderFlare(false);
			SoldierController.AnimatorComponent.SetBool("TurnLeft", false);
			SoldierController.AnimatorComponent.SetBool("TurnRight", false);
		}
		
		private void UpdateRotateState()
		{
			if (SoldierController.AimAtTransform == null)
				return;
			
			Vector3 directionToTarget = SoldierController.AimAtTransform.position - SoldierController.AimTransform.position;
			// Height is removed so only the horizontal bearing to the target decides when turning
			// stops.
			directionToTarget.y = 0;
			directionToTarget.Normalize();
			
			Vector3 currentForward = SoldierController.transform.forward;
			currentForward.y = 0;
			currentForward.Normalize();
			
			// In the soldier's local space, the angle to local forward is the turn still needed
			// and the sign of x gives the side. Example: local (-1,0,1) gives 45 degrees with
			// negative x, so TurnLeft is set.
			Vector3 dot = SoldierController.transform.InverseTransformDirection(directionToTarget);
			
			float angle = Vector3.Angle(dot, Vector3.forward);
			
			float dotThreshold = 10f;
			
			if (angle <= dotThreshold)
			{
				aimState = AimState.AIM_AIM;
				// A new duration is drawn on every handover, including after a fallback from the
				// aim phase.
				aimTimeLeft = UnityEngine.Random.Range(Properties.MinAimTime, Properties.MaxAimTime);
				totalAimTime = aimTimeLeft;
				
				if(SoldierController.TargetType == SniperSoldierController.AimTargetType.AIM_TARGET_OBJECT) {
					SoldierController.RenderTrajectory(true);
				}
				else
				if(SoldierController.TargetType == SniperSoldierController.AimTargetType.AIM_TARGET_PLAYER) {
					SoldierController.RenderTrajectory(true);
				}
				
				// The turn flags are cleared here because the aim phase never touches them.
				SoldierController.AnimatorComponent.SetBool("TurnLeft", false);
				SoldierController.AnimatorComponent.SetBool("TurnRight", false);
				
				return;
			}
			else {
				if(dot.x < 0) {
					SoldierController.AnimatorComponent.SetBool("TurnLeft", true);
					SoldierController.AnimatorComponent.SetBool("TurnRight", false);
				}
				else {
					SoldierController.AnimatorComponent.SetBool("TurnLeft", false);
					SoldierController.AnimatorComponent.SetBool("TurnRight", true);
				}
			}
		}
		
		private void UpdateAimState()
		{
			// Decremented before the null check, so the countdown keeps running while the target
			// is missing.
			aimTimeLeft -= Time.deltaTime;
			
			if (SoldierController.AimAtTransform == null)
				return;
			
			if(SoldierController.AboutToPerceptPlayer)
				SoldierController.RenderTrajectory(false);
			
			//vertical aim
			Vector3 directionToTarget = SoldierController.AimAtTransform.position - SoldierController.RifleTransform.position;
			Vector3 localDirectionToTarget = SoldierController.RifleTransform.InverseTransformDirection(directionToTarget);
			Quaternion targetRotationLocal = Quaternion.LookRotation(localDirectionToTarget);
		
			// Converts the rifle's euler x, which lies in 0..360, into an up-positive pitch.
			// Example: a rifle tilted 10 degrees down reads 10, gives 350, and the 270 check maps
			// it to -10.
			float baseRot = 360.0f - SoldierController.RifleTransform.rotation.eulerAngles.x;
			if(baseRot >= 270.0f)
				baseRot -= 360.0f;
			
			// Adds the target's pitch relative to the rifle, converted the same way, plus the
			// offset. Example: baseRot 10 with the target 5 degrees above gives 10 + 5 - 6 = 9;
			// with the target 5 degrees below it gives 359, which wraps to -1.
			float rotAngle = baseRot + (360.0f - targetRotationLocal.eulerAngles.x) + Properties.RifleVerticalOffset;
			if(rotAngle > 270.0f)
				rotAngle -= 360.0f;
			
			if(rotAngle < -40.0f || rotAngle > 40.0f)
				rotAngle = 0.0f;
	
			
			//horizontal aim
			directionToTarget = SoldierController.AimAtTransform.position - SoldierController.transform.position;
			localDirectionToTarget = SoldierController.transform.InverseTransformDirection(directionToTarget);
			targetRotationLocal = Quaternion.LookRotation(localDirectionToTarget);
			
			// Yaw to the target in the soldier's frame plus the offset. Example: 20 degrees left
			// reads 340, giving 337, which wraps to -23; 60 degrees right gives 57, which is
			// zeroed.
			float rotAngleX = (targetRotationLocal.eulerAngles.y) + Properties.RifleHorizontalOffset;
			if(rotAngleX > 270.0f)
				rotAngleX -= 360.0f;

			if(rotAngleX < -40.0f || rotAngleX > 40.0f)
				rotAngleX = 0.0f;
			
			
			// If either angle left its window or is exactly zero, both are zeroed, the trajectory
			// and flare are hidden, and the action returns to rotating, where a new aim time is
			// drawn.
			if(rotAngleX == 0.0f || rotAngle == 0.0f) {
				rotAngleX = 0.0f;
				rotAngle = 0.0f;
				
				SoldierController.RenderTrajectory(false);
				SoldierController.RenderFlare(false);
				
				aimState = AimState.AIM_ROTATE;
			}
	
			
			float hAngle = SoldierController.AnimatorComponent.GetFloat("HorizontalAimAngle");
			float vAngle = SoldierController.AnimatorComponent.GetFloat("VerticalAimAngle");
			
			// Moves each animator value by a fraction of about five times deltaTime per frame, so
			// the rifle eases toward the target.
			hAngle = Mathf.Lerp(hAngle, rotAngleX, Time.deltaTime * 5f);
			vAngle = Mathf.Lerp(vAngle, rotAngle, Time.deltaTime * 5f);
			
			SoldierController.AnimatorComponent.SetFloat("HorizontalAimAngle", hAngle);
			SoldierController.AnimatorComponent.SetFloat("VerticalAimAngle", vAngle);
			
			// Example: a total of 4 s with 1 s left gives a sway factor of 0.25.
			float aimT = aimTimeLeft / totalAimTime;
			SoldierController.AimSwayFactor = aimT;
		}
		
		public override void Update ()
		{
			switch (aimState)
			{
			case AimState.AIM_ROTATE:
				UpdateRotateState();
				break;
			
			case AimState.AIM_AIM:
				UpdateAimState();
				break;
			}
		}
	
		public override void HandleStateTransition ()
		{
			// Checked first, so an expired aim fires even if the target type changed on the same
			// frame.
			if (aimState == AimState.AIM_AIM && aimTimeLeft <= 0.0f)
			{
				SoldierController.StartAction(ActionType.ACTION_FIRE);
				return;
			}
			
			if (SoldierController.TargetType == SniperSoldierController.AimTargetType.AIM_TARGET_NONE)
			{
				SoldierController.StartAction(ActionType.ACTION_WAIT);
				return;
			}
			
			// A different target object requests the aim action again, so rotation and timing
			// restart for it.
			if(currentAimAtTransform != SoldierController.AimAtTransform)
			{
				SoldierController.StartAction(ActionType.ACTION_AIM);
				return;
			}
		}
	}
}
