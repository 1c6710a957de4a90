/*
 * Sets up a grenade-throw action whose only state is a countdown. The countdown is loaded from
 * ThrowGrenadeTime in Start and reduced by Time.deltaTime in Update. Stop and
 * HandleStateTransition have empty bodies, so this class starts no follow-up action.
 */
using System;
using tactical.characters.soldier2;
using UnityEngine;


namespace tactical.characters.soldier2.actions.combat
{
    public class ThrowGrenadeAction : BaseAction
    {
        [Serializable]
        public class ThrowGrenadeProperties
        {
            /// <summary>
            /// Seconds, since Update counts it down by Time.deltaTime.
            /// </summary>
            public float ThrowGrenadeTime = 0.75f;
        }


        public ThrowGrenadeProperties Properties;

        private float throwTimeLeft = 0.0f;

        public ThrowGrenadeAction() : base()
        {
        }

        public override void Initialize()
        {
            Type = ActionType.COMBAT_THROW_GRANADE;
        }

        public override void Start(ActionType previousActionType)
        {
            throwTimeLeft = Properties.ThrowGrenadeTime;
        }

        public override void Stop()
        {
        }

        public override void Update()
        {
            throwTimeLeft -= Time.deltaTime;
        }

        public override void HandleStateTransition()
        {
        }
    }
}
