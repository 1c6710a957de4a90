using tactical.characters;
using tactical.characters.soldier2;
using tactical.characters.soldier2.actions;
using tactical.characters.soldier2.actions.scripted;
using UnityEngine;

namespace tactical.eventsystem.enemyevents
{
    /// <summary>
    /// Scripted event that configures and starts the grenade-throw action and completes when the
    /// action reports it has stopped.
    /// </summary>
    public class ThrowGrenadeEvent : BaseEvent
    {
        [Tooltip("Transform that soldier will throw at")]
        [SerializeField] Transform impactTransform = null;

        [SerializeField]
        private float airTime = 1.0f;

        // Private, derived-fra-eksterne-parametre
        private Soldier2Controller soldierController;
        private MovementController movementController;

        // Private-parametre
        private ThrowGrenadeAction throwGrenadeAction;

        public override void OnEventStart()
        {
            gameObject.SetActive(true);

            soldierController = ObjectToControl.GetComponent<Soldier2Controller>();
            movementController = soldierController.MovementControllerComponent;

            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;
            // Kept in a field because ConditionsFulfilled polls this same action every check.
            throwGrenadeAction = scriptedBehaviour.GetAction<ThrowGrenadeAction>(ActionType.SCRIPTED_THROW_GRENADE);
            // Initialize is called first, so the values assigned after it are the ones in place
            // when StartAction runs.
            throwGrenadeAction.Initialize();
            throwGrenadeAction.ImpactTransform = impactTransform;
            throwGrenadeAction.StartPosition = StartPosition;
            throwGrenadeAction.AirTime = airTime;
            
            scriptedBehaviour.StartAction(ActionType.SCRIPTED_THROW_GRENADE);
            canStartUpdate = true;
        }

        public override void OnEventEnd()
        {
            soldierController.MovementControllerComponent.StopNavigation();
            gameObject.SetActive(false);
        }

        protected override bool ConditionsFulfilled()
        {
            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;

            return throwGrenadeAction.IsStopped();
        }

        protected override void FireEvent()
        {
        }

        private void OnDrawGizmosSelected()
        {
            DebugDraw();
        }

        public override void DebugDraw()
        {
            Gizmos.color = DestinationPositionColor;
            Gizmos.DrawCube(StartPosition, new Vector3(0.5f, 0.5f, 0.5f));

            Gizmos.color = AimTargetColor;
            Gizmos.DrawSphere(impactTransform.position, 0.5f);
            Gizmos.DrawLine(StartPosition, impactTransform.position);
        }
    }
}
