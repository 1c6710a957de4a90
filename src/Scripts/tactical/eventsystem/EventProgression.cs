/*
 * Drives a list of BaseEvent objects for one soldier. Update starts at most one event per frame
 * and advances only after the current event reports IsDone. Disabling the component aborts the
 * running event and enabling it resumes that event, while AbortEvents stops the whole sequence for
 * good.
 */
using tactical.characters.soldier2;
using UnityEngine;

namespace tactical.eventsystem
{
	// Runs a scripted soldier's events one after another (the listed ones, or the events below this object) while the soldier is script controlled.
	public class EventProgression : MonoBehaviour
	{
		[SerializeField]
		private BaseEvent[] events;

		[SerializeField]
		private GameObject objectToControl;

		[SerializeField]
		private bool canEnterCombat = true;

		/// <summary>
		/// -1 means no event has started yet, so the first Update starts event 0.
		/// </summary>
		private int currentEventIndex = -1;

		private bool isAborted;

		private Soldier2Controller soldierController;

		public bool IsDone { get; private set; }

		public BaseEvent CurrentEvent
		{
			get { return currentEventIndex >= 0 && currentEventIndex < events.Length ? events[currentEventIndex] : null; }
		}

		private void Awake()
		{
			if (events == null || events.Length == 0)
			{
				events = GetComponentsInChildren<BaseEvent>(true);
			}
			// Fills the controlled object both ways. For events A (none), B (soldier) and C
			// (none), A stays without one, the progression takes B's soldier, and C gets it.
			foreach (BaseEvent baseEvent in events)
			{
				if (baseEvent.ObjectToControl == null)
				{
					baseEvent.ObjectToControl = objectToControl;
				}
				if (objectToControl == null)
				{
					objectToControl = baseEvent.ObjectToControl;
				}
			}
			if (objectToControl != null)
			{
				soldierController = objectToControl.GetComponent<Soldier2Controller>();
			}
		}

		private void OnEnable()
		{
			if (isAborted || currentEventIndex < 0 || IsDone)
			{
				return;
			}
			BaseEvent current = CurrentEvent;
			if (current != null && !current.IsDone && !current.IsRunning)
			{
				current.ResumeEvent();
			}
		}

		private void OnDisable()
		{
			BaseEvent current = CurrentEvent;
			if (!isAborted && current != null && current.IsRunning)
			{
				current.AbortEvent();
			}
		}

		private void Update()
		{
			if (IsDone || isAborted)
			{
				return;
			}
			// Progress pauses while the soldier has no active behaviour or is not script
			// controlled.
			if (soldierController != null && (soldierController.ActiveBehaviour == null || !soldierController.IsScriptControlled))
			{
				return;
			}
			BaseEvent current = CurrentEvent;
			if (current != null && !current.IsDone)
			{
				return;
			}
			currentEventIndex++;
			if (currentEventIndex >= events.Length)
			{
				IsDone = true;
				return;
			}
			events[currentEventIndex].StartEvent();
		}

		public bool CanEnterCombat()
		{
			return canEnterCombat || IsDone;
		}

		public void AbortEvents()
		{
			if (isAborted)
			{
				return;
			}
			isAborted = true;
			// Max covers the -1 index before any event has started, so aborting then begins at the
			// first event.
			for (int i = Mathf.Max(0, currentEventIndex); i < events.Length; i++)
			{
				if (!events[i].IsDone)
				{
					events[i].AbortEvent();
				}
			}
		}
	}
}
