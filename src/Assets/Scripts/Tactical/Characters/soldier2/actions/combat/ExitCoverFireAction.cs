/*
 * Walks the soldier back to its owned cover, starting a reload on the way when one is due, and
 * switches to the in-cover action once the soldier stands inside that cover.
 */
using UnityEngine;

namespace tactical.characters.soldier2.actions.combat {
	public class ExitCoverFireAction : BaseAction {

		[System.Serializable]
		public class ExitCoverFireProperties {

		}
		
		public ExitCoverFireProperties Properties;


		public ExitCoverFireAction()  {

		}

		public override void Initialize() {
			Type = ActionType.COMBAT_EXIT_COVER_FIRE;
		}

		public override void Start(ActionType previousActionType) {
			// OwnedCover must already be set when this action starts, because both Start and
			// HandleStateTransition dereference it.
			Vector3 fireFromCoverPosition = SoldierController.OwnedCover.transform.position;
			SoldierController.MovementControllerComponent.WalkToPosition(fireFromCoverPosition, 0.5f);

			if ((SoldierController.CanReload) && (SoldierController.NeedsReload) && 
				(!SoldierController.IsReloading)) {
				SoldierController.Reload = true;
			}
		}

		public override void Stop() {
				
		}

		public override void Update() {
		}

		public override void HandleStateTransition() {
			if (SoldierController.OwnedCover.ContainsPoint(SoldierController.transform.position)) {
				SoldierController.StartAction(ActionType.COMBAT_IN_COVER);
			}
		}
	}
}
