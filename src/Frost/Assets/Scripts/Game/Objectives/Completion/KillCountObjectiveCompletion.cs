using UnityEngine;
using tactical.gamemode.sniper;
using tactical.gamemode.sniper.enemy;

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
