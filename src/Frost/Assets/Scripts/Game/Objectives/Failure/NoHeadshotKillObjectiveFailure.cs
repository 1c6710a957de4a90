/*
 * Fails as soon as the player's headshot counter differs from the number of dead enemy soldiers
 * and snipers, such as after one kill that is not a head hit.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.objectivesystem.failure
{
    public class NoHeadshotKillObjectiveFailure : BaseObjectiveFailure
    {
        public override bool ObjectiveIsFailed()
        {
            int numKillCount = GameHelpers.DeadEnemySoldierList.Count + GameHelpers.DeadEnemySniperList.Count;

            return (SniperGamePlayer.bodypartHitCounter.headCounter != numKillCount);
        }
    }
}
