/*
 * Plays registered subtitle sequences one at a time. Update takes the first Subtitle, shows its
 * front part's localized text and optional sound, and counts the display time. It then fades out,
 * waits a pause and pops the part, dropping the sequence once it is done. Text and both background
 * bars fade through per-frame lerps, and nothing advances while FullscreenFader.IsFadedOut is
 * false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using tactical.misc;
using tactical.sound;

namespace tactical.hud
{	
	public class SubtitleManager : MonoBehaviour {
		[SerializeField]
		Text subtitleTextComponent;

		[SerializeField]
		Image subtitleBackgroundTop;
		[SerializeField]
		Image subtitleBackgroundBottom;
		[SerializeField]
		private float pauseBetweenText=0.25f;

		[SerializeField]
		private float backgroundBarsAlpha=0.52f;

		List<Subtitle> subtitles=new List<Subtitle>();
		
		/// <summary>
		/// True when the front part has not yet been put on screen; it is cleared while a part
		/// shows and set again after the pause.
		/// </summary>
		bool readyToShowNewSubtitle=true;

		[SerializeField]
		private bool useScaledDeltaTime=false;

		float timeShownTimer=0;

		float pauseTimer=0;

		bool fadeIn;
		bool fadeOut;
		float fadeTimer=0;
		AudioSource cachedAudioSource;
		void Start()
		{
			cachedAudioSource=GetComponent<AudioSource>();
		}
		// Update is called once per frame
		void Update () {
			// While this reports false, the timers and fades are frozen.
			if (FullscreenFader.IsFadedOut==false)
				return;

			if (subtitles.Count>0)
			{
				Subtitle subtitle=subtitles[0];	
				if (readyToShowNewSubtitle==true)
				{
					readyToShowNewSubtitle=false;
					subtitleTextComponent.text=SmartLocalization.LanguageManager.Instance.GetTextValue(subtitle.GetCurrentSubtitlePart().textTag);
					// Forcing a canvas update makes cachedTextGenerator reflect the new text, so
					// the line count below belongs to this part rather than the previous one.
					Canvas.ForceUpdateCanvases();
					// The bottom bar is shown only when the text wraps onto two or more lines.
					if (subtitleTextComponent.cachedTextGenerator.lines.Count<2)
					{
						subtitleBackgroundBottom.gameObject.SetActive(false);
					}
					else
					{
						subtitleBackgroundBottom.gameObject.SetActive(true);
					}
					fadeIn=true;
					fadeOut=false;
					if (subtitle.GetCurrentSubtitlePart().soundClip!=null)
					{
						// The component's own AudioSource is preferred; the time-scale pitch
						// adjustment below applies only to that source, not to SoundManager
						// playback.
						if (cachedAudioSource)
						{
							cachedAudioSource.clip=subtitle.GetCurrentSubtitlePart().soundClip;
							cachedAudioSource.Play();
						}
						else
							SoundManager.instance.PlaySound(subtitle.GetCurrentSubtitlePart().soundClip,1.0f,128);
					}
				}
				
				// Display time ignores the time scale unless useScaledDeltaTime is set.
				if (useScaledDeltaTime==false)
				{
					timeShownTimer+=Time.unscaledDeltaTime;
				}
				else
				{
					timeShownTimer+=Time.deltaTime;
					if (cachedAudioSource)
					{
						cachedAudioSource.pitch=TimeScaleManager.GetTimeScale();
					}
				}
				
				if (timeShownTimer>=subtitles[0].GetCurrentSubtitlePart().timeToShow){
					// The pause always runs on unscaled time. For example, with timeToShow 3 and
					// the default 0.25 pause, the next part starts about 3.25 seconds after this
					// one appeared.
					pauseTimer+=Time.unscaledDeltaTime;
					fadeIn=false;
					fadeOut=true;
					if (pauseTimer>=pauseBetweenText){
						subtitle.PopSubtitle();
						if (subtitle.IsDone){
							// Once the sequence has no parts left, it is removed, and the next
							// registered Subtitle starts on the following frame.
							PopSubtitle();	
						}
						readyToShowNewSubtitle=true;
						pauseTimer=0;
						timeShownTimer=0; // Reset timer to show new text
					}
				}
			}
			
			// fade in and out text
			if (fadeIn){
				float textAlpha=subtitleTextComponent.color.a;
				// Background alpha is read from the top bar only and written to both bars, which
				// keeps the two in step.
				float backgroundAlpha=subtitleBackgroundTop.color.a; 
				textAlpha=Mathf.Lerp(textAlpha,1,Time.unscaledDeltaTime*10);
				
				backgroundAlpha=Mathf.Lerp(backgroundAlpha,backgroundBarsAlpha,Time.unscaledDeltaTime*10);
				subtitleTextComponent.color=new Color(subtitleTextComponent.color.r,subtitleTextComponent.color.g,subtitleTextComponent.color.b,textAlpha);
				subtitleBackgroundTop.color=new Color(subtitleBackgroundTop.color.r,subtitleBackgroundTop.color.g,subtitleBackgroundTop.color.b,backgroundAlpha);
				subtitleBackgroundBottom.color=new Color(subtitleBackgroundBottom.color.r,subtitleBackgroundBottom.color.g,subtitleBackgroundBottom.color.b,backgroundAlpha);
			}else if (fadeOut){
				float textAlpha=subtitleTextComponent.color.a;
				float backgroundAlpha=subtitleBackgroundTop.color.a; 
				textAlpha=Mathf.Lerp(textAlpha,0,Time.unscaledDeltaTime*10);
				backgroundAlpha=Mathf.Lerp(backgroundAlpha,0,Time.unscaledDeltaTime*10);
				subtitleTextComponent.color=new Color(subtitleTextComponent.color.r,subtitleTextComponent.color.g,subtitleTextComponent.color.b,textAlpha);
				subtitleBackgroundTop.color=new Color(subtitleBackgroundTop.color.r,subtitleBackgroundTop.color.g,subtitleBackgroundTop.color.b,backgroundAlpha);
				subtitleBackgroundBottom.color=new Color(subtitleBackgroundBottom.color.r,subtitleBackgroundBottom.color.g,subtitleBackgroundBottom.color.b,backgroundAlpha);
			}		
		}
		
		public void RegisterNewSubtitle(Subtitle newSubtitle)
		{
			subtitles.Add(newSubtitle);
		}
		
		public void PopSubtitle()
		{
			subtitles.RemoveAt(0); // get rid of the current subtitle
		}

		public void RemoveCurrentSubtitle()
		{
			if (subtitles.Count>0)
			{
				// Jumping the timer to timeToShow makes the next Update start the fade and pause,
				// so the part still pops after pauseBetweenText.
				timeShownTimer=subtitles[0].GetCurrentSubtitlePart().timeToShow; // this will cause the subtitle to auto-remove next time Update is called
			}
		}

		public bool HaveSubtitlesWaiting()
		{
			return subtitles.Count>0;
		}

		public void HideSubtitle()
		{
			subtitleTextComponent.gameObject.SetActive(false);
			subtitleBackgroundTop.gameObject.SetActive(false);
			subtitleBackgroundBottom.gameObject.SetActive(false);
		}

		public void ShowSubtitle()
		{
			subtitleTextComponent.gameObject.SetActive(true);
			subtitleBackgroundTop.gameObject.SetActive(true);
			subtitleBackgroundBottom.gameObject.SetActive(true);
		}
	};
}
