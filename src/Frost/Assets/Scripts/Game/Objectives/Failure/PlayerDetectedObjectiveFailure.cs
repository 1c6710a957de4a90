/*
 * Fails as soon as the sniper game mode reports the player detected.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.objectivesystem.failure
{
    public class PlayerDetectedObjectiveFailure : BaseObjectiveFailure
    {
        public override bool ObjectiveIsFailed()
        {
            return (SniperGameMode.PlayerDetected);
        }
    }
}
