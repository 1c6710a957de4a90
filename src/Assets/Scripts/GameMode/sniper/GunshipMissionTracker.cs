/*
 * Counts how many tracked friendlies are still non-null and active each frame and plays a voice
 * line when that number drops. Lines are limited by a 1.5 s cooldown and a ban flag, which other
 * components can query and update through the public methods.
 */
using UnityEngine;
using System.Collections.Generic;
using tactical.sound;

public class GunshipMissionTracker : MonoBehaviour 
{
	[SerializeField] private List<GameObject> friendliesToTrack;

	private string[] vipSounds = 
	{ 
		"navredhor_onevipleft", 
		"navredhor_twovipleft", 
		"navredhor_threevipleft"
	};

	private int friendliesFromStart;

	private int previousFriendliesCount;

	private float timeSinceLastSound;
	private float minTimeBetweenSounds = 1.5f;

	private bool banSounds = false;


	private void Start () 
	{
		friendliesFromStart = friendliesToTrack.Count;
		previousFriendliesCount = friendliesFromStart;
	}

	private void Update ()
	{
		timeSinceLastSound += Time.deltaTime;
		int count = 0;
		for (int i = 0; i < friendliesToTrack.Count; ++i) 
		{
			if  (friendliesToTrack[i] != null && friendliesToTrack[i].activeSelf)
			{
				count++;
			}
		}

		// If we lost some people
		if ( (count < previousFriendliesCount) && (timeSinceLastSound >= minTimeBetweenSounds) && !banSounds )
		{
			// The integer Random.Range excludes its upper bound, so this is a 50/50 choice between
			// 0 and 1.
			int randomValue = Random.Range (0, 2);

			if (randomValue == 0) 
			{
				// Play random VO
				if( count > 0 && count <= vipSounds.Length)
				{
					// Plays only when 1 to 3 friendlies remain, with count - 1 indexing the array.
					// Otherwise nothing plays, yet the cooldown below still restarts.
					SoundManager.instance.PlaySound (vipSounds[count - 1], 0.5f, 128);
				}
			}
			else
			{
				// Play we lost another
				if (count < friendliesFromStart - 1)
				{
					// With 5 at start, a drop to 4 plays "welostone", and any count of 3 or fewer
					// plays "welostanother".
					SoundManager.instance.PlaySound ("navredhor_welostanother", 0.5f, 128);
				}
				else
				{
					SoundManager.instance.PlaySound ("navredhor_welostone", 0.5f, 128);
				}
			}	

			timeSinceLastSound = 0f;
		}

		if ( count == 0 && timeSinceLastSound > 3f )
		{
		}

		// Updated every frame, so a loss that happens during the cooldown is never announced
		// later.
		previousFriendliesCount = count;

	}

	public bool OkToPlaySound()
	{
		return timeSinceLastSound >= minTimeBetweenSounds && !banSounds;
	}

	public void NotifyAboutSoundPlaying()
	{
		timeSinceLastSound = 0f;
	}

		public void BanSounds()
	{
		banSounds = true;
	}

	public void UnBanSounds()
	{
		banSounds = false;
	}


}
