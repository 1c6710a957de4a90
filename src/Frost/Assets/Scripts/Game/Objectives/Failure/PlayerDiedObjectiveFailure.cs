/*
 * Fails when the game mode instance exists and player health is at or below 0.0001. Without an
 * instance, it never fails.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.objectivesystem.failure
{
    public class PlayerDiedObjectiveFailure : BaseObjectiveFailure
    {
        public override bool ObjectiveIsFailed()
        {
            if (SniperGameMode.Instance != null)
            {
                return (SniperGameMode.PlayerHealth <= 0.0001f);
            }

            return false;
        }
    }
}
