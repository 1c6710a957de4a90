/*
 * Base class for scripted soldier events, with a start, run, abort and resume cycle. Once started,
 * each frame calls OnUpdate. When the subclass has set canStartUpdate and its conditions hold, the
 * event fires and ends. Aborting remembers whether the event was running, so a later resume
 * restarts it from OnEventStart.
 */
using UnityEngine;

namespace tactical.eventsystem
{
	public abstract class BaseEvent : MonoBehaviour
	{
		[Tooltip("Soldier controlled by this event")]
		public GameObject ObjectToControl;

		protected Color StartPositionColor = Color.green;
		protected Color DestinationPositionColor = Color.blue;
		protected Color MovementColor = Color.white;
		protected Color AimTargetColor = Color.yellow;
		protected Color AttackTargetColor = Color.red;

		/// <summary>
		/// Subclasses set this to allow firing; it is reset to false on every start and abort.
		/// </summary>
		protected bool canStartUpdate;

		private bool isRunning;
		private bool wasRunningWhenAborted;
		private bool hasStartPosition;
		private Vector3 startPosition;

		public bool IsDone { get; set; }

		public bool IsRunning
		{
			get { return isRunning; }
		}

		public Vector3 StartPosition
		{
			get { return startPosition; }
			set { startPosition = value; hasStartPosition = true; }
		}

		public virtual Vector3 GetDestinationPosition()
		{
			// An event that moves nothing reports its start as its destination.
			return StartPosition;
		}

		public virtual void OnEventStart()
		{
		}

		public virtual void OnEventEnd()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnEventAborted()
		{
		}

		public virtual void OnEventResume()
		{
		}

		public virtual void DebugDraw()
		{
		}

		protected abstract bool ConditionsFulfilled();

		protected abstract void FireEvent();

		// Called by EventProgression: the event then runs itself (Update) until its conditions are fulfilled and IsDone is set.
		public void StartEvent()
		{
			if (!hasStartPosition && ObjectToControl != null)
			{
				// The start position is captured once, so a restarted event keeps its first start
				// position.
				StartPosition = ObjectToControl.transform.position;
			}
			IsDone = false;
			canStartUpdate = false;
			isRunning = true;
			OnEventStart();
		}

		public void AbortEvent()
		{
			wasRunningWhenAborted = isRunning;
			isRunning = false;
			canStartUpdate = false;
			OnEventAborted();
		}

		public void ResumeEvent()
		{
			OnEventResume();
			// Only an event that was running and never finished restarts; OnEventResume runs in
			// every case.
			if (wasRunningWhenAborted && !IsDone)
			{
				wasRunningWhenAborted = false;
				StartEvent();
			}
		}

		protected virtual void Update()
		{
			if (!isRunning || IsDone)
			{
				return;
			}

			OnUpdate();

			if (canStartUpdate && ConditionsFulfilled())
			{
				FireEvent();
				isRunning = false;
				IsDone = true;
				OnEventEnd();
			}
		}
	}
}
