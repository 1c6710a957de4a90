/*
 * Completes as soon as the sniper game mode reports the player detected.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.objectivesystem.completion
{
    public class PlayerDetectedObjectiveCompletion : BaseObjectiveCompletion
    {
        public override bool ObjectiveIsCompleted()
        {
            return SniperGameMode.PlayerDetected;
        }
    }
}
