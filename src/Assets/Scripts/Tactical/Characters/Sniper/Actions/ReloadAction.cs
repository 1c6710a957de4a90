/*
 * Reloads the rifle and stays until the prone reload animation has played through. Start calls the
 * controller's Reload, sets IsReloading and raises the Reload animator flag; Stop clears
 * IsReloading.
 */
using System;
using UnityEngine;

namespace tactical.characters.sniper.actions
{
	public class ReloadAction : BaseAction
	{
		[Serializable]
		public class ReloadProperties
		{
			
		}
		
		public ReloadProperties Properties;
		
		private bool animStarted;
		
		
		public override void Initialize ()
		{
			Type = ActionType.ACTION_RELOAD;
		}
	
		public override void Start ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Start reload-action");
			
			SoldierController.Reload();
			
			SoldierController.IsReloading = true;
			SoldierController.AnimatorComponent.SetBool("Reload", true);
			animStarted = false;
		}
		
		public override void Stop ()
		{
			if (SoldierController.OutputDebugInformation)
				Debug.Log("Sniper: Stop reload-action");
			
			SoldierController.IsReloading = false;
		}
		
		public override void Update ()
		{
			
			// Once layer 0 is in Rifle_Prone_Reload, the flag is lowered so the animation is not
			// entered again, and animStarted records that it began.
			if(SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Rifle_Prone_Reload")) {
				SoldierController.AnimatorComponent.SetBool("Reload", false);
				animStarted = true;
			}
		}
	
		public override void HandleStateTransition ()
		{
			bool reloadActive = SoldierController.AnimatorComponent.GetCurrentAnimatorStateInfo(0).IsName("Rifle_Prone_Reload");
			
			// animStarted keeps the action from handing over on the frames before the animator has
			// entered the reload state.
			if(animStarted == true && reloadActive == false)
			{
				SoldierController.StartAction(ActionType.ACTION_WAIT);
				return;
			}
		}
	}
}
