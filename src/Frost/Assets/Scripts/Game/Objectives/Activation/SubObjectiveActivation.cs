/*
 * Activation that never fires by itself: the check always returns false.
 */
namespace tactical.objectivesystem.activation
{
    public class SubObjectiveActivation : BaseObjectiveActivation
    {
        public override bool ObjectiveIsActivated()
        {
            return false;
        }
    }
}
