/*
 * Only records its action type, SNEAK_CHANGE_COVER, in Initialize; starting, updating, stopping
 * and transition handling do no work, and its properties class holds no settings.
 */
using System;
using tactical.characters.soldier2.actions;
using UnityEngine;

namespace tactical.characters.soldier2.actions.sneak
{
    public class ChangeCoverAction : BaseAction
    {
        [SerializeField]
        public ChangeCoverProperties Properties;

        public ChangeCoverAction()
        {
        }


        public override void Initialize()
        {
            // Type keeps its default value until Initialize runs.
            Type = ActionType.SNEAK_CHANGE_COVER;
        }

        public override void Start(ActionType previousActionType)
        {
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
        public class ChangeCoverProperties
        {
        }
    }
}
