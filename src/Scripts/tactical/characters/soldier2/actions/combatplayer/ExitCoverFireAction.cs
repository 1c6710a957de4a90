/*
 * Walks the soldier back to its owned cover's position after cover fire, and requests a reload on
 * the way when one is needed and possible. Once the soldier stands inside the cover's area, it
 * hands over to the in-cover action.
 */
using System;
using UnityEngine;

namespace tactical.characters.soldier2.actions.combatplayer
{
    public class ExitCoverFireAction : BaseAction
    {
        [Serializable]
        public class ExitCoverFireProperties
        {

        }


        public ExitCoverFireProperties Properties;

        public ExitCoverFireAction() : base()
        {
        }


        public override void Initialize()
        {
            Type = ActionType.COMBAT_PLAYER_EXIT_COVER_FIRE;
        }


        public override void Start(ActionType previousActionType)
        {
            Vector3 positionToWalkTo = SoldierController.OwnedCover.transform.position;
            SoldierController.MovementControllerComponent.WalkToPosition(positionToWalkTo, 0.5f);

            // All three conditions must hold; the IsReloading check stops a reload that is already
            // in progress from being requested again.
            if ((SoldierController.CanReload) &&
                (SoldierController.NeedsReload) &&
                (!SoldierController.IsReloading))
            {
                SoldierController.Reload = true;
            }
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
        }

        public override void HandleStateTransition()
        {
            if (SoldierController.OwnedCover.ContainsPoint(SoldierController.transform.position))
            {
                SoldierController.StartAction(ActionType.COMBAT_PLAYER_IN_COVER);
            }
        }
    }
}
