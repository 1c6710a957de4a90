/*
 * Completion that never succeeds on its own: the check always returns false.
 */
namespace tactical.objectivesystem.completion
{
    public class DisabledObjectiveCompletion : BaseObjectiveCompletion
    {
        public override bool ObjectiveIsCompleted()
        {
            return false;
        }
    }
}
