/*
 * Fires one shot as soon as the action starts, then waits a random cooldown before handing over.
 * Update only counts the cooldown down. Once it reaches zero, HandleStateTransition requests a
 * reload when the clip is empty and a wait otherwise.
 */
using System;
using UnityEngine;

namespace tactical.characters.sniper.actions
{
	public class FireAction : BaseAction
	{
		[Serializable]
		public class FireProperties
		{
			public float MinFireCooldown = 0.5f;
			public float MaxFireCooldown = 1.5f;
		}
		
		public FireProperties Properties;
		
		private float fireCooldownLeft;
		
		
		public override void Initialize ()
		{
			Type = ActionType.ACTION_FIRE;
		}
	
		public override void Start ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Start fire-action");
			
			
			SoldierController.Fire();
			// The cooldown is drawn uniformly between MinFireCooldown and MaxFireCooldown, 0.5 to
			// 1.5 s by default.
			fireCooldownLeft = UnityEngine.Random.Range(Properties.MinFireCooldown, Properties.MaxFireCooldown);
			
		}
		
		public override void Stop ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Stop fire-action");
		}
		
		public override void Update ()
		{
			fireCooldownLeft -= Time.deltaTime;
		}
	
		public override void HandleStateTransition ()
		{
			if (fireCooldownLeft <= 0.0f)
			{
				if(SoldierController.CurrentClipSize <= 0)
					SoldierController.StartAction(ActionType.ACTION_RELOAD);
				else
					SoldierController.StartAction(ActionType.ACTION_WAIT);
				
				return;
			}
		}
	}
}
