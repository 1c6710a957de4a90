/*
 * Holds one queued sequence of subtitle parts and registers itself with the scene's
 * SubtitleManager on Start. The manager reads the front part, calls PopSubtitle after showing it,
 * and drops this object once IsDone reports an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using tactical.misc;

namespace tactical.hud
{	
	[System.Serializable]
	public class SubtitlePart
	{
		[TextArea(2,5)]
		public string textTag;
		public float timeToShow;
		public AudioClip soundClip;
	}
	public class Subtitle : MonoBehaviour 
	{					
		[SerializeField]
		private List<SubtitlePart> subtitles;

		public bool IsDone{
			get { return subtitles.Count==0; }
		}
			
		private SubtitleManager subtitleManager;
		void Start () {
			subtitleManager=FindObjectOfType<SubtitleManager>();
			if (subtitleManager) {
				subtitleManager.RegisterNewSubtitle(this);
			}
		}

		public void PopSubtitle()
		{
			subtitles.RemoveAt(0); // get rid of the current subtitle
		}
		
		public SubtitlePart GetCurrentSubtitlePart()
		{
			if (subtitles.Count>0)
			{
				return subtitles[0];
			}
			return null;
		}		
	}

}
