/*
 * Completes when every sub-objective of the BaseObjective cached by the base class reports
 * IsCompleted. An objective with no sub-objectives counts as complete at once.
 */
using UnityEngine;

namespace tactical.objectivesystem.completion
{
    public class SubObjectiveCompletion : BaseObjectiveCompletion
    {
        public override bool ObjectiveIsCompleted()
        {
            if (objective.SubObjectivesList.Count > 0)
            {
                for (int i = 0; i < objective.SubObjectivesList.Count; i++)
                {
                    if (!objective.SubObjectivesList[i].IsCompleted)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
