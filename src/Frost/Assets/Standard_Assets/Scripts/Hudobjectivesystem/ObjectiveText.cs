/*
 * Drives one HUD line for an objective. Every 0.25 seconds of unscaled time, it copies the
 * objective's description into the Text and checks for progress, completion or failure. Every
 * frame, it applies the colour and style of the current state and advances a pulse effect. A pulse
 * scales the text up to 1.25 and back to 1, then stops until a later event restarts it. Objective
 * must be set before the first sync.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tactical.objectivesystem
{
	public class ObjectiveText : MonoBehaviour {
		enum TextState
		{
			TEXT_ACTIVE = 1,
			TEXT_COMPLETED,
			TEXT_FAILED
		}

		enum TextEffectState
		{
			TEXT_NORMAL = 0,
			TEXT_SCALE_UP,
			TEXT_SCALE_DOWN
		}
		
		Text textComponent;
		TextState currentState = TextState.TEXT_ACTIVE;
		TextEffectState currentTextState;
		
		[SerializeField] Color activeColor = Color.white;
		[SerializeField] Color completedColor = Color.gray;
		[SerializeField] Color failedColor = Color.red;
		[SerializeField] float textScaleSpeed = 1.0f;

		public BaseObjective Objective {
			get;
			set;
		}

		/// <summary>
		/// When set, completion and failure change the colour without starting a pulse.
		/// </summary>
		public bool IgnoreStateChange {
		get;
		set;
		}
		
		float timeBetweenObjectiveSync = 0.25f;
		float timeLeftToSyncWithObjective = 0.25f;

		// Use this for initialization
		void Start () {
			textComponent = GetComponent<Text>();
			textComponent.color = activeColor;
			// The line pulses once when it first appears.
			currentTextState = TextEffectState.TEXT_SCALE_UP;

			timeLeftToSyncWithObjective = timeBetweenObjectiveSync;
			currentState = TextState.TEXT_ACTIVE;

			// Needs a child named Background. Giving it its own Canvas with overrideSorting lets
			// it sort apart from the parent canvas.
			GameObject backgroundObject = transform.Find("Background").gameObject;
			Canvas backgroundCanvas = backgroundObject.AddComponent<Canvas>();
			backgroundCanvas.overrideSorting = true;

		}

		void UpdateActiveState()
		{
			textComponent.color = activeColor;
			textComponent.fontStyle = FontStyle.Normal;
		}

		void UpdateCompletedText()
		{
			textComponent.color = completedColor;
			textComponent.fontStyle = FontStyle.Normal;
		}

		void UpdateFailedText()
		{
			textComponent.color = failedColor;
			textComponent.fontStyle = FontStyle.Italic;
		}

		void UpdateTextEffect()
		{
			float scale = textComponent.rectTransform.localScale.x;
			if(currentTextState == TextEffectState.TEXT_SCALE_UP)
			{
				// Example: with a speed of 1 from scale 1.0, reaching 1.25 takes 0.25 s and
				// returning takes another 0.25 s.
				scale += textScaleSpeed * Time.unscaledDeltaTime;
				if(scale >= 1.25f)
				{
					scale = 1.25f;
					currentTextState = TextEffectState.TEXT_SCALE_DOWN;
				}
			}
			else
			{
				scale -= textScaleSpeed * Time.unscaledDeltaTime;
				if(scale <= 1.0f)
				{
					scale = 1.0f;
					currentTextState = TextEffectState.TEXT_NORMAL;
				}
			}
			
			textComponent.rectTransform.localScale = new Vector3(scale, scale, scale);
		}

		// Update is called once per frame
		void Update () {

			// Unscaled time keeps syncing and pulsing while the game's time scale is 0.
			timeLeftToSyncWithObjective -= Time.unscaledDeltaTime;
			if(timeLeftToSyncWithObjective <= 0)
			{
				textComponent.text = Objective.GetObjectiveDescription();

				// A progress change starts a pulse only when none is running and the objective
				// shows its state in the text.
				if(Objective.ObjectiveStateChanged() && Objective.IncludeStateInText)
				{
					if(currentTextState == TextEffectState.TEXT_NORMAL)
						currentTextState = TextEffectState.TEXT_SCALE_UP;
				}

				// Completion and failure are each entered once. If both hold, failure is checked
				// second and wins.
				if(Objective.IsCompleted && currentState != TextState.TEXT_COMPLETED)
				{
					if(!IgnoreStateChange)
					{
						currentTextState = TextEffectState.TEXT_SCALE_UP;
						currentState = TextState.TEXT_COMPLETED;
					}
					else
					{
						currentState = TextState.TEXT_COMPLETED;
					}
				}
				if(Objective.IsFailed && currentState != TextState.TEXT_FAILED)
				{
					if(!IgnoreStateChange)
					{
						currentTextState = TextEffectState.TEXT_SCALE_UP;
						currentState = TextState.TEXT_FAILED;
					}
					else
					{
						currentState = TextState.TEXT_FAILED;
					}
				}

				timeLeftToSyncWithObjective = timeBetweenObjectiveSync;
			}

			if(currentTextState != TextEffectState.TEXT_NORMAL)
				UpdateTextEffect();

			// Colour and style are reapplied every frame, not only when the state changes.
			switch(currentState)
			{
				case TextState.TEXT_ACTIVE:
					UpdateActiveState();
					break;

				case TextState.TEXT_COMPLETED:
					UpdateCompletedText();
					break;

				case TextState.TEXT_FAILED:
					UpdateFailedText();
					break;

			}
		}
	}
}
