/*
 * Registers itself under COMBAT_CHANGE_COVER in Initialize. Its start, stop, update and transition
 * hooks do nothing, so it never moves the soldier or starts another action itself.
 */
using UnityEngine;

namespace tactical.characters.soldier2.actions.combat {
	public class ChangeCoverAction : BaseAction {
		[System.Serializable]
		public class ChangeCoverProperties {
		}

		public ChangeCoverProperties Properties;

		private bool newCoverAreaFound;

		public ChangeCoverAction () {
		}

		public override void Initialize () {
			this.Type = ActionType.COMBAT_CHANGE_COVER;
		}

		public override void Start (ActionType previousActionType) {
		}

		public override void Stop () {
		}

		public override void Update () {
		}

		public override void HandleStateTransition () {
		}
	}
}
