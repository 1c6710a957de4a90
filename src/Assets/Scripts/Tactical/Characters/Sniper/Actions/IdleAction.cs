/*
 * Holds the sniper for IdleTime seconds, then requests the move-to-position action; Start resets
 * the timer and Update counts it down by the frame time.
 */
using System;
using UnityEngine;

namespace tactical.characters.sniper.actions
{
	public class IdleAction : BaseAction
	{
		[Serializable]
		public class IdleProperties
		{
			public float IdleTime = 1.0f;
		}
		
		public IdleProperties Properties;
		
		private float idleTimeLeft;
		
		
		public override void Initialize ()
		{
			Type = ActionType.ACTION_IDLE;
		}
	
		public override void Start ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Start idle-action");
			
			idleTimeLeft = Properties.IdleTime;
		}
		
		public override void Stop ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Stop idle-action");
		}
		
		public override void Update ()
		{
			idleTimeLeft -= Time.deltaTime;
		}
	
		public override void HandleStateTransition ()
		{
			// With the default 1 s, this triggers on the first frame where the summed deltaTime
			// reaches one second.
			if (idleTimeLeft <= 0.0f)
			{
				SoldierController.StartAction(ActionType.ACTION_MOVE_TO_POSITION);
			}
		}
	}
}
