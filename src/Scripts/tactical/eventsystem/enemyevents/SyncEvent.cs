/*
 * Makes scripted soldiers wait at their sync points until every SyncEvent sharing their eventId
 * has arrived. A static dictionary maps each id to a list of the events that have not arrived yet.
 * Awake builds it, arrivals and aborts shrink it, and resumes add back to it. ConditionsFulfilled
 * becomes true for all members of a group once their list is empty.
 */
using tactical.characters;
using tactical.characters.soldier2;
using tactical.characters.soldier2.actions;
using tactical.characters.soldier2.actions.scripted;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tactical.eventsystem.enemyevents
{
    public class SyncEvent : BaseEvent
    {
        // Id that represents a sync-point for this event.
        [SerializeField] short eventId = EVENT_ID_NOT_SET;
        /// <summary>
        /// EVENT_ID_NOT_SET marks an event that belongs to no sync group. Awake leaves such events
        /// out of the dictionary, so the lookups by eventId elsewhere in the class expect a set id.
        /// </summary>
        [Tooltip("Id representing a specific sync-point for event-chains")]
        private static readonly short EVENT_ID_NOT_SET = -1;

        [Tooltip("Transform that soldier will aim towards")]
        [SerializeField] Transform aimTargetTransform = null;

        // Private, derived-fra-eksterne-parametre
        private Soldier2Controller soldierController;
        private MovementController movementController;

        private bool isWaitingForSync;

        /// <summary>
        /// Static, so a single map is shared by all SyncEvent instances.
        /// </summary>
        private static Dictionary<short, System.Collections.ArrayList> eventStateDictionary = new Dictionary<short, System.Collections.ArrayList>();

        private void Awake()
        {
            // Each instance's Awake clears the whole map and rebuilds it from the SyncEvents that
            // FindObjectsOfType returns.
            eventStateDictionary.Clear();

            SyncEvent[] syncEventArray = FindObjectsOfType<SyncEvent>();
            SyncEvent syncEvent = null;
            for (int a = 0; a < syncEventArray.Length; a++)
            {
                syncEvent = syncEventArray[a];
                if (syncEvent.eventId == EVENT_ID_NOT_SET)
                {
                    continue;
                }

                if (!eventStateDictionary.ContainsKey(syncEvent.eventId))
                {
                    eventStateDictionary.Add(syncEvent.eventId, new System.Collections.ArrayList());
                }

                eventStateDictionary[syncEvent.eventId].Add(syncEvent);
            }
        }

        /// <summary>
        /// Removing an aborted event keeps the rest of its group from waiting for a soldier that
        /// will not arrive; ArrayList.Remove does nothing if the entry is already gone.
        /// </summary>
        public override void OnEventAborted()
        {
            eventStateDictionary[eventId].Remove(this);
        }

        public override void OnEventResume()
        {
            int count1 = eventStateDictionary[eventId].Count;

            // Make sure that we don't add the same event multiple times if we get de-activated multiple times after we were resumed
            if (!eventStateDictionary[eventId].Contains(this))
            {
                eventStateDictionary[eventId].Add(this);
            }

            int count2 = eventStateDictionary[eventId].Count;

            // The assert expects exactly one entry to have been added, meaning this event was
            // absent from its group before resuming.
            Debug.Assert(count2 == count1 + 1, name + " has not been resumed successfully");
        }

        public override void OnEventStart()
        {
            soldierController = ObjectToControl.GetComponent<Soldier2Controller>();

            gameObject.SetActive(true);

            isWaitingForSync = false;

            movementController = soldierController.MovementControllerComponent;

            Soldier2ScriptedBehaviour scriptedBehaviour = soldierController.ScriptedBehaviour;
            SyncAction syncAction = scriptedBehaviour.GetAction<SyncAction>(ActionType.SCRIPTED_SYNC);
            syncAction.AimTargetTransform = aimTargetTransform;
            syncAction.StartPosition = StartPosition;

            scriptedBehaviour.StartAction(ActionType.SCRIPTED_SYNC);
            canStartUpdate = true;
        }

        public override void OnEventEnd()
        {
            soldierController.MovementControllerComponent.StopNavigation();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Example with three events sharing id 5: the list starts with 3 entries, and each soldier
        /// removes itself once on arrival, guarded by isWaitingForSync. The list drops to 2, then
        /// 1, then 0. The first two arrivals keep returning false, and after the third all three
        /// see an empty list and return true.
        /// </summary>
        protected override bool ConditionsFulfilled()
        {
            // Han er kommet frem. Nu må vi kigge på vores sync...
            if (movementController.DestinationReached && !isWaitingForSync)
            {
                eventStateDictionary[eventId].Remove(this);
                isWaitingForSync = true;
            }

            return eventStateDictionary[eventId].Count == 0;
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
            Gizmos.DrawSphere(aimTargetTransform.position, 0.5f);
            Gizmos.DrawLine(StartPosition, aimTargetTransform.position);
        }
    }
}
