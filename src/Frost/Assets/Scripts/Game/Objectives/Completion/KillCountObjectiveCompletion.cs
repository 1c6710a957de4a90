/*
 * Completes once the dead enemy soldiers and dead enemy snipers in GameHelpers together reach
 * killCount. For example, 1 soldier plus 1 sniper meets the default of 2.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.objectivesystem.completion
{
    public class KillCountObjectiveCompletion : BaseObjectiveCompletion
    {
        [SerializeField] int killCount = 2;

        public override bool ObjectiveIsCompleted()
        {
            int numKillCount = GameHelpers.DeadEnemySoldierList.Count + GameHelpers.DeadEnemySniperList.Count;

            return (numKillCount >= killCount);
        }
    }
}
