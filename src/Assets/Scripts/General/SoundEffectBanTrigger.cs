using UnityEngine;

public class SoundEffectBanTrigger : MonoBehaviour
{
	[SerializeField]
	private bool banSounds;

	GunshipMissionTracker missionTracker;

	// Use this for initialization
	void Start ()
	{
		missionTracker = FindObjectOfType<GunshipMissionTracker>();		
	}
	
	private void OnTriggerEnter (Collider col)
	{
		// With no tracker found at Start, entering does nothing and the trigger stays enabled.
		if (missionTracker)
		{
			if (banSounds)
			{
				missionTracker.BanSounds();
			}
			else
			{
				missionTracker.UnBanSounds();
			}

			// Do not need this script anymore, disable script
			enabled = false;
		}
	}
}
