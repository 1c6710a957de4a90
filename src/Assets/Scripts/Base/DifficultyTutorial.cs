/*
 * Runs a short two-line narrator sequence. InitiateNarrator disables every Button found at Awake
 * and starts a LateUpdate state machine. Stage 0 opens the narrator popup with the first localized
 * line and queues a wait event. Stage 1 waits at least five seconds and for the scrolling to
 * finish before showing the second line. Stage 2 waits the same way, then closes the popup,
 * dequeues the event queued at stage 0 and re-enables the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

using tactical.menu;

public class DifficultyTutorial : MonoBehaviour
{

	[SerializeField]
	Menu narratorMenu;
	[SerializeField]
	Text narratorText;
	[SerializeField]
	RectTransform narratorPanel;

	MenuManager menuManager;
	MenuTutorial menuTutorial;
	TutorialState currentTutorialState;

	ScrollText narratorScrollText;

	int tutorialStage;
	bool wait;
	float narratorTimer;

	bool go;

	[SerializeField]
	Button thisButton;

	Button[] buttons;
	bool[] buttonState;

	private Queue<TutorialEvent> eventQueue = new Queue<TutorialEvent>();
	private int delayFrames = 3;

	void Awake()
	{
		if (narratorText)
		{
			narratorScrollText = narratorText.gameObject.GetComponent<ScrollText>();
		}
		menuManager = FindObjectOfType<MenuManager>();

		menuTutorial = FindObjectOfType<MenuTutorial>();

		// Captured once, so buttons created later are never toggled. SetButtonStates skips entries
		// that have since been destroyed.
		buttons = FindObjectsOfType<Button>();

		buttonState = new bool[buttons.Length];
	}

	public void InitiateNarrator()
	{
		tutorialStage = 0;
		narratorTimer = 0;
		go = true;

		SetButtonStates(false);
	}

	private void LateUpdate()
	{
		if (go)
		{
			if (tutorialStage == 0)
			{
				ShowNarrator();
				NarratorTalk("diffyTut01");
				AddWaitForTextEvent();
				narratorTimer = 0;
				tutorialStage = 1;
			}
			else if (tutorialStage == 1)
			{
				narratorTimer += Time.deltaTime;

				// The five-second timer and the end of scrolling must both hold; without a
				// ScrollText, only the timer counts.
				if (narratorTimer > 5.0f && (!narratorScrollText || narratorScrollText.done))
				{
					ShowNarrator();
					NarratorTalk("diffyTut02");
					narratorTimer = 0;
					tutorialStage = 2;
				}
			}
			else if (tutorialStage == 2)
			{
				narratorTimer += Time.deltaTime;

				if (narratorTimer > 5.0f && (!narratorScrollText || narratorScrollText.done))
				{
					CloseNarrator();
					narratorTimer = 0;
					// Stage 4 matches no branch, and go is cleared, so the sequence stops until
					// InitiateNarrator is called again.
					tutorialStage = 4;
					eventQueue.Dequeue();
					go = false;
					SetButtonStates(true);
				}
			}
		}
	}

	private void SetButtonStates(bool STATE)
    {
        for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] != null)
			{
				buttons[i].interactable = STATE;
			}
		}
    }

	public void AddShowTextEvent()
	{
		eventQueue.Enqueue(TutorialEvent.SHOW_TEXT);
	}

	public void AddWaitForTextEvent()
	{
		eventQueue.Enqueue(TutorialEvent.WAIT_FOR_SCROLL_TEXT);
	}

	public void ShowNarrator()
	{
		if (menuManager && !menuManager.IsNarratorActive())
		{
			menuManager.ShowPopUpMenu(PopUpMenu.NARRATOR);
		}
	}

	void CloseNarrator()
	{
		if (menuManager && menuManager.IsNarratorActive())
		{
			menuManager.ClosePopUpMenu();
		}
	}

	void NarratorTalk(string tag)
	{
		if (narratorScrollText)
		{
			narratorScrollText.ShowText(LanguageManager.Instance.GetTextValue(tag));
		}
		else
		{
			narratorText.text = LanguageManager.Instance.GetTextValue(tag);
		}
	}
}
