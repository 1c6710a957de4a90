/*
 * Runs a narrator sequence once CheckOutChestTutorial is called. Two subtitles appear at once, and
 * a third follows two seconds after ChestHandler reports zero keys. Once SubtitleManager has
 * nothing queued and two more seconds pass, the narrator hides and continue is enabled. The
 * subtitle manager stays disabled from Awake until the sequence starts.
 */
using UnityEngine;
using tactical.hud;
using tactical.menu.chestOpening;
using UnityEngine.UI;

namespace tactical.chestopening.menu
{
	public class ChestTutorial : MonoBehaviour 
	{
		[SerializeField]
		GameObject narrator;

		[SerializeField]
		GameObject[] subtitles;
		int subtitleIndex;

		[SerializeField]
		ChestHandler chestHandler;


		[SerializeField]
		ChestController chestController;
		[SerializeField]
		Button watchAddButton;
		float delayTimer;

		SubtitleManager subtitleManager;
		bool go;

		void Awake()
		{
			subtitleManager = FindObjectOfType<SubtitleManager>();
			subtitleManager.enabled = false;
		}

		public void CheckOutChestTutorial()
		{
			narrator.SetActive(true);
			subtitleManager.enabled = true;
			watchAddButton.interactable = false;
			go = true;
		}

		void LateUpdate () 
		{
			//We do tut here
			if(subtitleIndex < 2 && go == true)
			{
				// Activates one subtitle per frame, so subtitles 0 and 1 appear on consecutive
				// frames.
				subtitles[subtitleIndex].SetActive(true);
				subtitleIndex ++;
			}
			//We check if all keys are in chest, then show next subtitle
			else if(chestHandler.GetNumKeys() == 0 && subtitleIndex < 3 && go == true)
			{
				delayTimer += Time.deltaTime;
				if(delayTimer > 2.0f)
				{
					subtitles[subtitleIndex].SetActive(true);
					subtitleIndex ++;
					delayTimer = 0;
				}
			}

			if(subtitleIndex == 3 && go == true)
			{
				delayTimer += Time.deltaTime;

				if(subtitleManager.HaveSubtitlesWaiting() == false && delayTimer > 2.0f)
				{
					narrator.SetActive(false);
					chestHandler.ContinueButton.interactable = true;
				}
			}

		}
	}
}
