/*
 * An objective component that polls the activation, completion and failure components on its own
 * GameObject. While its ObjectiveSystem is active, an inactive objective asks
 * ObjectiveSystem.AddObjective once any activation fires. An active objective then reports failure
 * or completion through the static ObjectiveSystem methods. The OnObjective callbacks set the
 * state, notify every component and start sub-objectives found by parent id. On disable, an
 * objective that was ever activated writes a summary entry for SniperGamePlayer.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.gamemode.sniper;
using tactical.objectivesystem.activation;
using tactical.objectivesystem.completion;
using tactical.objectivesystem.failure;

namespace tactical.objectivesystem
{
	public class BaseObjective : MonoBehaviour
	{
		/// <summary>
		/// -1 marks an objective without its own id or without a parent.
		/// </summary>
		public const int ID_NOT_SET = -1;

		public enum RenderType
		{
			RENDER_IMMEDIATELY = 0,
			RENDER_ON_COMPLETION,
			RENDER_ON_FAILURE,
			RENDER_ON_COMPLETION_FAILURE
		}

		[SerializeField] private int objectiveId = ID_NOT_SET;
		[SerializeField] private int parentObjectiveId = ID_NOT_SET;
		[SerializeField] private bool isMainObjective = true;
		[SerializeField] private bool completeEndsGame;
		[SerializeField] private bool failEndsGame = true;
		[SerializeField] private bool includeStateInText;
		[SerializeField] private RenderType textRendering = RenderType.RENDER_IMMEDIATELY;
		[SerializeField] private string objectiveDescription = string.Empty;
		[SerializeField] private string popupObjectiveDescription = string.Empty;
		public int worthStars;
		public AudioClip revealSound;
		public AudioClip completedSound;
		public AudioClip failureSound;

		private BaseObjectiveActivation[] activations;
		private BaseObjectiveCompletion[] completions;
		private BaseObjectiveFailure[] failures;
		private List<BaseObjective> subObjectivesList;
		private ObjectiveSystem objectiveSystem;
		/// <summary>
		/// Set once an activation has been requested, so Update does not ask ObjectiveSystem again
		/// on every frame before OnObjectiveActivated arrives.
		/// </summary>
		private bool activationRequested;
		private string failureReason = string.Empty;

		public int ObjectiveId { get { return objectiveId; } }
		public int ParentObjectiveId { get { return parentObjectiveId; } }
		public bool IsMainObjective { get { return isMainObjective; } }
		public bool CompleteEndsGame { get { return completeEndsGame; } }
		public bool FailEndsGame { get { return failEndsGame; } }
		public bool IncludeStateInText { get { return includeStateInText; } }
		public RenderType TextRendering { get { return textRendering; } }
		public string ObjectiveDescription { get { return objectiveDescription; } }
		/// <summary>
		/// An empty popup text falls back to the normal description.
		/// </summary>
		public string PopupObjectiveDescription { get { return popupObjectiveDescription.Length > 0 ? popupObjectiveDescription : objectiveDescription; } }
		public string FailureReason { get { return failureReason; } }
		public bool IsActive { get; private set; }
		public bool IsCompleted { get; private set; }
		public bool IsFailed { get; private set; }
		public bool IsDone { get { return IsCompleted || IsFailed; } }

		public List<BaseObjective> SubObjectivesList
		{
			get
			{
				// The list is built once, on first access, from the BaseObjectives that Unity's
				// FindObjectsOfType returns, which skips inactive objects. Objectives that appear
				// later are not added.
				if (subObjectivesList == null)
				{
					subObjectivesList = new List<BaseObjective>();
					foreach (BaseObjective obj in FindObjectsOfType<BaseObjective>())
					{
						// For example, an objective with id 3 collects every other objective whose
						// parent is 3. The ID_NOT_SET test keeps objectives without a parent out
						// when this id is also -1.
						if (obj != this && obj.parentObjectiveId != ID_NOT_SET && obj.parentObjectiveId == objectiveId)
						{
							subObjectivesList.Add(obj);
						}
					}
				}
				return subObjectivesList;
			}
		}

		void Awake()
		{
			// The components are gathered once; components added later are not polled.
			activations = GetComponents<BaseObjectiveActivation>();
			completions = GetComponents<BaseObjectiveCompletion>();
			failures = GetComponents<BaseObjectiveFailure>();
		}

		void Start()
		{
			// Until Start finds the ObjectiveSystem, Update returns straight away.
			objectiveSystem = FindObjectOfType<ObjectiveSystem>();
		}

		void Update()
		{
			if (IsDone || objectiveSystem == null || !objectiveSystem.isActiveAndEnabled)
			{
				return;
			}

			if (!IsActive)
			{
				if (activationRequested)
				{
					return;
				}
				foreach (BaseObjectiveActivation activation in activations)
				{
					if (activation.ObjectiveIsActivated())
					{
						activationRequested = true;
						ObjectiveSystem.AddObjective(objectiveId);
						break;
					}
				}
				return;
			}

			// Failures are checked before completions, so if both fire in the same frame, the
			// objective fails.
			foreach (BaseObjectiveFailure failure in failures)
			{
				if (failure.ObjectiveIsFailed())
				{
					// The failure that fired supplies the reason shown later.
					failureReason = failure.FailureDescription;
					ObjectiveSystem.FailObjective(objectiveId);
					return;
				}
			}

			foreach (BaseObjectiveCompletion completion in completions)
			{
				if (completion.ObjectiveIsCompleted())
				{
					ObjectiveSystem.CompleteObjective(objectiveId);
					return;
				}
			}
		}

		public string GetObjectiveDescription()
		{
			if (!includeStateInText)
			{
				return objectiveDescription;
			}
			foreach (BaseObjectiveCompletion completion in completions)
			{
				// done stays -1 for completion types without counts, so the loop moves on to the
				// next completion.
				int done = -1, total = 0;
				if (completion is ObjectStateObjectiveCompletion)
				{
					ObjectStateObjectiveCompletion c = (ObjectStateObjectiveCompletion)completion;
					done = c.NumObjectsCompleted;
					total = c.NumObjectsToComplete;
				}
				else if (completion is TriggerObjectiveCompletion)
				{
					TriggerObjectiveCompletion c = (TriggerObjectiveCompletion)completion;
					done = c.NumObjectsCompleted;
					total = c.NumObjectsToComplete;
				}
				else if (completion is ObjectMarkedObjectiveCompletion)
				{
					ObjectMarkedObjectiveCompletion c = (ObjectMarkedObjectiveCompletion)completion;
					done = c.NumObjectsCompleted;
					total = c.NumObjectsToComplete;
				}
				if (done >= 0)
				{
					// Min caps the display; for example, 5 done of 4 shows "(4/4)".
					return objectiveDescription + " (" + Mathf.Min(done, total) + "/" + total + ")";
				}
			}
			return objectiveDescription;
		}

		public bool ObjectiveStateChanged()
		{
			bool changed = false;
			foreach (BaseObjectiveCompletion completion in completions)
			{
				// |= asks every completion, even after one has already reported a change.
				changed |= completion.StateChanged();
			}
			return changed;
		}

		public void OnObjectiveActivated()
		{
			// Repeat calls and calls after the objective is finished are ignored.
			if (IsActive || IsDone)
			{
				return;
			}
			IsActive = true;
			activationRequested = true;
			foreach (BaseObjectiveActivation a in activations) a.OnObjectiveActivated();
			foreach (BaseObjectiveCompletion c in completions) c.OnObjectiveActivated();
			foreach (BaseObjectiveFailure f in failures) f.OnObjectiveActivated();

			foreach (BaseObjective sub in SubObjectivesList)
			{
				// Only sub-objectives that carry a SubObjectiveActivation are requested when the
				// parent activates.
				if (!sub.IsActive && !sub.IsDone && sub.GetComponent<SubObjectiveActivation>() != null)
				{
					sub.activationRequested = true;
					ObjectiveSystem.AddObjective(sub.objectiveId);
				}
			}
		}

		public void OnObjectiveCompleted()
		{
			if (IsDone)
			{
				return;
			}
			IsActive = false;
			IsCompleted = true;
			foreach (BaseObjectiveActivation a in activations) a.OnObjectiveCompleted();
			foreach (BaseObjectiveCompletion c in completions) c.OnObjectiveCompleted();
			foreach (BaseObjectiveFailure f in failures) f.OnObjectiveCompleted();
		}

		public void OnObjectiveFailed()
		{
			if (IsDone)
			{
				return;
			}
			IsActive = false;
			IsFailed = true;
			// Without a recorded reason, the first failure component's description is used.
			if (string.IsNullOrEmpty(failureReason) && failures.Length > 0)
			{
				failureReason = failures[0].FailureDescription;
			}
			foreach (BaseObjectiveActivation a in activations) a.OnObjectiveFailed();
			foreach (BaseObjectiveCompletion c in completions) c.OnObjectiveFailed();
			foreach (BaseObjectiveFailure f in failures) f.OnObjectiveFailed();
		}

		public void OnDisable()
		{
			if (!isActiveAndEnabled || (!IsActive && !IsDone))
			{
				// An objective that was never activated writes no summary.
				return;
			}
			SummaryScreenInfo info = new SummaryScreenInfo();
			info.objectiveText = objectiveDescription;
			info.failureText = failureReason;
			info.isMainObjective = isMainObjective;
			info.isCompleted = IsCompleted;
			// The entry is keyed by objective id, so a later write for the same id replaces it.
			SniperGamePlayer.ObjectiveInfo[objectiveId] = info;
		}

		public bool ManualActivation()
		{
			ManualObjectiveActivation manual = GetComponent<ManualObjectiveActivation>();
			if (manual == null || IsActive || IsDone)
			{
				return false;
			}
			// This only raises the component's flag; IsActive is not changed here.
			manual.IsActivated = true;
			return true;
		}

		public bool ManualCompletion()
		{
			ManualObjectiveCompletion manual = GetComponent<ManualObjectiveCompletion>();
			// Unlike ManualActivation, completion and failure can be flagged before the objective
			// is active; only a finished objective refuses.
			if (manual == null || IsDone)
			{
				return false;
			}
			manual.IsCompleted = true;
			return true;
		}

		public bool ManualFailure()
		{
			ManualObjectiveFailure manual = GetComponent<ManualObjectiveFailure>();
			if (manual == null || IsDone)
			{
				return false;
			}
			manual.IsFailed = true;
			return true;
		}
	}
}
