/*
 * Puts the sniper prone, then turns it to face the direction the final waypoint points. Start sets
 * the Prone animator flag. Update waits until layer 0 plays Rifle_Prone, then drives TurnLeft and
 * TurnRight until the soldier is within 10 degrees of that waypoint's forward.
 * HandleStateTransition requests the wait action once turning is done, or at once whenever the
 * controller reports AboutToPerceptPlayer.
 */
using System;
using UnityEngine;

namespace tactical.characters.sniper.actions
{
	public class LayDownAction : BaseAction
	{
		private enum LayDownState
		{
			LAYDOWN_LAYDOWN,
			LAYDOWN_ROTATE,
			LAYDOWN_DONE
		}
		
		private LayDownState layDownState;
		
		[Serializable]
		public class LayDownProperties
		{
		}
		
		public LayDownProperties Properties;
		

		public override void Initialize ()
		{
			Type = ActionType.ACTION_LAY_DOWN;
		}
	
		public override void Start ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Start lay-down-action");
			
			layDownState = LayDownState.LAYDOWN_LAYDOWN;
			
			if(SoldierController.AboutToPerceptPlayer)
				SoldierController.AnimatorComponent.speed = (1.0f + (1.0f/4.0f));
			
			SoldierController.AnimatorComponent.SetBool("Prone", true);
		}
		
		public override void Stop ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Stop lay-down-action");
			
			SoldierController.AnimatorComponent.speed = 1.0f;
		}
		
		private void UpdateLayDownState()
		{
			// Rotation starts only after the prone state is reached, so turning does not overlap
			// the lay-down transition.
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Rifle_Prone"))
				layDownState = LayDownState.LAYDOWN_ROTATE;
		}
		
		
		private void UpdateRotateState()
		{
			// The last waypoint's forward is the facing to reach, so the array must have at least
			// one entry. The local-space angle test matches aiming: a negative local x turns left.
			Vector3 localDirectionToTarget = SoldierController.moveToPositionProperties.WaypointArray[SoldierController.moveToPositionProperties.WaypointArray.Length - 1].forward;
			localDirectionToTarget.y = 0;
			localDirectionToTarget.Normalize();
			
			Vector3 currentForward = SoldierController.transform.forward;
			currentForward.y = 0;
			currentForward.Normalize();
			
			Vector3 dot = SoldierController.transform.InverseTransformDirection(localDirectionToTarget);
			
			float angle = Vector3.Angle(dot, Vector3.forward);
			
			float dotThreshold = 10f;
			
			if (angle <= dotThreshold)
			{
				SoldierController.AnimatorComponent.SetBool("TurnLeft", false);
				SoldierController.AnimatorComponent.SetBool("TurnRight", false);
				
				layDownState = LayDownState.LAYDOWN_DONE;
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
		
		public override void Update ()
		{
			switch (layDownState)
			{
			case LayDownState.LAYDOWN_LAYDOWN:					UpdateLayDownState();
				break;
			
			case LayDownState.LAYDOWN_ROTATE:					UpdateRotateState();
				break;
			
			}
		}
	
		public override void HandleStateTransition ()
		{
			if(layDownState == LayDownState.LAYDOWN_DONE)
			{
				SoldierController.StartAction(ActionType.ACTION_WAIT);
				return;
			}
			
			if(SoldierController.AboutToPerceptPlayer)
			{
				SoldierController.StartAction(ActionType.ACTION_WAIT);
				return;
			}
			
		}
	}
}
