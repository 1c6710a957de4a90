/*
 * Holds a sneaking soldier in place: starting it halts any navigation in progress, and it neither
 * updates nor starts another action itself.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.sneak
{
    public class IdleAction : BaseAction
    {
        [SerializeField]
        public IdleProperties Properties;

        public IdleAction()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.SNEAK_IDLE;
        }

        public override void Start(ActionType previousActionType)
        {
            // An unfinished walk left by a previous move action ends here at once.
            SoldierController.MovementControllerComponent.StopNavigation();
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
        }

        public override void HandleStateTransition()
        {
        }

        [System.Serializable]
        public class IdleProperties
        {
        }
    }
}
