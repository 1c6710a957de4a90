/*
 * Keeps the prone sniper idly scanning while no target is set. Start marks the soldier as proning
 * and makes the first Update pick a new look goal. Every few seconds Update draws a random look
 * direction, speed and duration, and it eases the HorizontalAimAngle and VerticalAimAngle animator
 * floats toward that goal. A player or object target hands over to the aim action.
 */
using System;
using UnityEngine;

namespace tactical.characters.sniper.actions
{
	public class WaitAction : BaseAction
	{
		[Serializable]
		public class WaitProperties
		{
			public float MinVerticalLookAngle = -30.0f;
			public float MaxVerticalLookAngle = 10.0f;
			
			public float MinHorizontalLookAngle = -10.0f;
			public float MaxHorizontalLookAngle = 10.0f;
			
			public float MinLookTime = 3.0f;
			public float MaxLookTime = 8.0f;
			
			public float MinAimSpeed = 5.0f;
			public float MaxAimSpeed = 20.0f;
		}
		
		public WaitProperties Properties;
		
		private float lookTimeLeft;
		
		private float randomLookAngleVertical;
		private float randomLookAngleHorizontal;
		
		private float randomAimSpeed;
		
		private float totalVerticalAimAngle;
		private float totalHorizontalAimAngle;
		

		public override void Initialize ()
		{
			Type = ActionType.ACTION_WAIT;
		}
	
		public override void Start ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Start wait-action");
			
			SoldierController.IsProning = true;
			// Negative, so the first Update draws a look goal straight away.
			lookTimeLeft = -1.0f;
		}
		
		public override void Stop ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Stop wait-action");
			
		}
		
		public override void Update ()
		{
			lookTimeLeft -= Time.deltaTime;
			
			if(lookTimeLeft < 0.0f)
			{
				lookTimeLeft = UnityEngine.Random.Range(Properties.MinLookTime, Properties.MaxLookTime);
				
				randomLookAngleVertical = UnityEngine.Random.Range(Properties.MinVerticalLookAngle, Properties.MaxVerticalLookAngle);
				randomLookAngleHorizontal = UnityEngine.Random.Range(Properties.MinHorizontalLookAngle, Properties.MaxHorizontalLookAngle);
				
				randomAimSpeed = UnityEngine.Random.Range(Properties.MinAimSpeed, Properties.MaxAimSpeed);
				
				float hAngleFactor = SoldierController.AnimatorComponent.GetFloat("HorizontalAimAngle");
				float vAngleFactor = SoldierController.AnimatorComponent.GetFloat("VerticalAimAngle");
				
				// The gap between the current angle and the goal at the moment of the pick; it
				// scales the easing rate below.
				totalHorizontalAimAngle = Mathf.Abs(randomLookAngleHorizontal - hAngleFactor);
				totalVerticalAimAngle = Mathf.Abs(randomLookAngleVertical - vAngleFactor);
			}
			
			float hAngle = SoldierController.AnimatorComponent.GetFloat("HorizontalAimAngle");
			float vAngle = SoldierController.AnimatorComponent.GetFloat("VerticalAimAngle");
			
			// Lerping by deltaTime times speed divided by gap makes the first step about
			// randomAimSpeed degrees per second, and the steps slow as the gap closes. Example:
			// speed 10, gap 20 and deltaTime 0.02 give a factor of 0.01, so the first step is 0.2
			// degrees.
			float horizontalMixingFactor = Time.deltaTime * (randomAimSpeed / totalHorizontalAimAngle);
			float verticalMixingFactor   = Time.deltaTime * (randomAimSpeed / totalVerticalAimAngle);
			
			float newHAngle = Mathf.Lerp(hAngle, randomLookAngleHorizontal, horizontalMixingFactor);
			float newVAngle = Mathf.Lerp(vAngle, randomLookAngleVertical, verticalMixingFactor);
			
			SoldierController.AnimatorComponent.SetFloat("HorizontalAimAngle", newHAngle);
			SoldierController.AnimatorComponent.SetFloat("VerticalAimAngle", newVAngle);
		}
	
		public override void HandleStateTransition ()
		{
			if (SoldierController.TargetType == SniperSoldierController.AimTargetType.AIM_TARGET_PLAYER)
			{
				SoldierController.StartAction(ActionType.ACTION_AIM);
			}
			else if (SoldierController.TargetType == SniperSoldierController.AimTargetType.AIM_TARGET_OBJECT) {
				SoldierController.StartAction(ActionType.ACTION_AIM);
			}
		}
	}
}
