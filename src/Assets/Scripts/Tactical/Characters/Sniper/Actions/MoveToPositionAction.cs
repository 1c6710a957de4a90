/*
 * Walks the sniper through WaypointArray in order while the WalkForward animator flag is on. Each
 * Update moves on to the next waypoint once within 0.5 units on the ground plane. It also snaps
 * the soldier's height to the ground below and turns the soldier toward the next waypoint along
 * the terrain slope. After the last waypoint, HandleStateTransition requests the lay-down action.
 */
using System;
using UnityEngine;

namespace tactical.characters.sniper.actions
{
	public class MoveToPositionAction : BaseAction
	{
		[Serializable]
		public class MoveToPositionProperties
		{
			public Transform[] WaypointArray;
			
			public float RotationFactor = 1.0f;
		}
		
		public MoveToPositionProperties Properties;
		
		private int currentWaypointIndex;
		
		private bool movementDone;
		

		public override void Initialize ()
		{
			Type = ActionType.ACTION_MOVE_TO_POSITION;
		}
	
		public override void Start ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Start move-to-position-action");
			
			currentWaypointIndex = 0;
			movementDone = false;
			
			SoldierController.AnimatorComponent.SetBool("WalkForward", true);
		}
		
		public override void Stop ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Stop move-to-position-action");
			
			SoldierController.AnimatorComponent.SetBool("WalkForward", false);
		}
		
		public override void Update ()
		{
			Vector3 currentPos = SoldierController.transform.position;
			
			
			Vector3 xzCurrentPos = currentPos;
			// Height is dropped so a waypoint above or below the ground still counts. Example: a
			// soldier at (3,0,4.3) and a waypoint at (3,5,4) are 0.3 apart, so the index advances.
			xzCurrentPos.y = 0;
			
			
			Vector3 xzNextPos = Properties.WaypointArray[currentWaypointIndex].position;
			xzNextPos.y = 0;
			
			if(Vector3.Distance(xzCurrentPos, xzNextPos) < 0.5f) {
				currentWaypointIndex += 1;
				// Returning here keeps the index from being used past the end; the first read
				// needs WaypointArray to hold at least one entry.
				if(currentWaypointIndex >= Properties.WaypointArray.Length) {
					movementDone = true;
					return;
				}
			}
			
			Vector3 dir = Properties.WaypointArray[currentWaypointIndex].position - currentPos;
			
			Vector3 rayCheckStart = currentPos;
			rayCheckStart.y += 1.0f;
			
			LayerMask groundMask = LayerMask.GetMask("Ground", "Terrain", "Default");
			RaycastHit rayHit;
			// Casts 10 units down from 1 unit above the feet against the Ground, Terrain and
			// Default layers; the hit height becomes the soldier's y.
			Physics.Raycast(rayCheckStart, Vector3.down, out rayHit, 10.0f, groundMask);
			
			Vector3 newPosition = currentPos;
			newPosition.y = rayHit.point.y;
			
			SoldierController.transform.position = newPosition;
			
			Vector3 startPoint = rayHit.point;
			
			
			// A second probe 0.1 units toward the waypoint finds the ground ahead, so the heading
			// follows the slope between the two hits.
			rayCheckStart = currentPos + dir.normalized * 0.1f;
			rayCheckStart.y += 1.0f;
			Physics.Raycast(rayCheckStart, Vector3.down, out rayHit, 10.0f, groundMask);
			
			Vector3 nextPoint = rayHit.point;
			
			dir = nextPoint - startPoint;
			dir = dir.normalized;
			
			
			Quaternion newRotation = Quaternion.LookRotation(dir);
			// Only height and rotation are written here; turning eases in by deltaTime times
			// RotationFactor each frame.
			SoldierController.transform.rotation = Quaternion.Lerp(SoldierController.transform.rotation, newRotation, Time.deltaTime * Properties.RotationFactor);
		}
	
		public override void HandleStateTransition ()
		{
			if (movementDone)
			{
				SoldierController.StartAction(ActionType.ACTION_LAY_DOWN);
				return;
			}
			
			if(SoldierController.AboutToPerceptPlayer) {
				return;
			}
		}
	}
}
