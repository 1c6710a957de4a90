/*
 * Fails as soon as the sniper game mode reports an alert.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.objectivesystem.failure
{
    public class AlertObjectiveFailure : BaseObjectiveFailure
    {
        public override bool ObjectiveIsFailed()
        {
            return (SniperGameMode.IsAlerted);
        }
    }
}
