/*
 * Completes when evaluationCollider has stayed over the screen centre, tall enough on screen, for
 * activationTime seconds of time-scale-independent delta time. Losing it for one check reloads the
 * timer.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.objectivesystem.completion
{
    public class LookAtObjectiveCompletion : BaseObjectiveCompletion
    {
        [SerializeField] Collider evaluationCollider;
        [SerializeField] float minActivationScreenHeightFactor = 0.15f;
        [SerializeField] float activationTime = 1.0f;

        /// <summary>
        /// Starts at zero, so a collider already in view on the first check completes at once.
        /// </summary>
        float activationTimeLeft;

        bool ColliderOnScreen()
        {
            Bounds bounds = evaluationCollider.bounds;
            // Only the two bounds corners are projected, so the rectangle takes the per-axis min
            // and max of those two points.
            Vector2 min = Camera.main.WorldToScreenPoint(bounds.min);
            Vector2 max = Camera.main.WorldToScreenPoint(bounds.max);

            Rect screenRect = new Rect();
            screenRect.min = new Vector2(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y));
            screenRect.max = new Vector2(Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));

            // Example: at a screen height of 1080 px and a factor of 0.15, the projected box must
            // be at least 162 px tall.
            if(screenRect.height < Screen.height * minActivationScreenHeightFactor)
                return false;

            // A 20 by 20 pixel square centred on the screen is the region that must overlap.
            Rect crosshairRect = new Rect(Screen.width / 2.0f - 10.0f, Screen.height / 2.0f - 10.0f, 20.0f, 20.0f);

            if(!screenRect.Overlaps(crosshairRect))
                return false;

            return true;
        }

        public override bool ObjectiveIsCompleted()
        {
            if(ColliderOnScreen())
            {
                activationTimeLeft -= GameHelpers.TimeScaleIndependentDeltaTime;
                if(activationTimeLeft <= 0)
                    return true;
            }
            else
            {
                activationTimeLeft = activationTime;
            }

            return false;
        }
    }
}
