/*
 * Counts clicks on each UI Button found when Start runs. Each button gets a ButtonClickedCounter
 * and an onClick listener, and the listener finds its counter by hash code and increments Counter.
 * If no counter has that hash, the click is only logged.
 */
using tactical.misc.playerTracker;
using UnityEngine;
using UnityEngine.UI;

namespace tactical.misc
{
	public class PlayerMovementWatcher : MonoBehaviour {
		static PlayerMovementWatcher instance = null;
		public static PlayerMovementWatcher Instance 
		{
			get 
			{
				return instance;
			}
		}
		ButtonClickedCounter[] buttonClickedCounters;
		public ButtonClickedCounter[] ButtonClickedCounters{ get{ return buttonClickedCounters; } }

		void Start () 
		{
			Button[] buttons = FindObjectsOfType<Button>();
			buttonClickedCounters = new ButtonClickedCounter[buttons.Length];
			for(int i = 0; i<buttonClickedCounters.Length; i++)
			{
				buttonClickedCounters[i] = new ButtonClickedCounter();
				// Stores the button's GetHashCode value, which GetButton later matches instead of
				// comparing Button references.
				buttonClickedCounters[i].Hash = buttons[i].GetHashCode();
				buttonClickedCounters[i].IndexInList = i;
				buttonClickedCounters[i].Button = buttons[i];
				AddListener(buttonClickedCounters[i].Button);
			}
		}

		void Update ()
		{
		}

		void AddListener(Button b)
		{
			// The lambda captures b, so each listener reports the button it was added to.
			b.onClick.AddListener(() =>{AddCounterToButton(b);});
		}

		public ButtonClickedCounter GetButton(Button btn)
		{
			for(int i = 0; i < buttonClickedCounters.Length; i ++)
			{
				if(buttonClickedCounters[i].Hash == btn.GetHashCode())
				{
					return buttonClickedCounters[i];
				}
			}

			// Returned when no counter has the button's hash; AddCounterToButton then logs instead
			// of counting.
			return null;
		}

		public void AddCounterToButton(Button btn)
		{
			ButtonClickedCounter counterBtn = GetButton(btn);
			if(counterBtn == null)
			{
				Debug.Log ("Failed to find button: " + btn.name);
			}
			else
			{
				counterBtn.Counter ++; 
			}
		}
	}
}

namespace tactical.misc.playerTracker
{
	/// <summary>
	/// Per-button click record; Start fills Button, Hash and IndexInList, and -1 in Hash or
	/// IndexInList marks a record that Start never filled in.
	/// </summary>
	public class ButtonClickedCounter
	{
		public int Counter = 0;
		public Button Button;
		public int Hash = -1;
		public int IndexInList = -1;
	}
}
