/*
 * Fails once the player's fired-shot count reaches failShotCount; with the default, the tenth shot
 * fails it.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.objectivesystem.failure
{
    public class ShotCountObjectiveFailure : BaseObjectiveFailure
    {
        [Tooltip("Objective will fail after X shots fired")]
        [SerializeField] int failShotCount = 10;

        public override bool ObjectiveIsFailed()
        {
            return SniperGamePlayer.ShotsFired >= failShotCount;
        }
    }
}
