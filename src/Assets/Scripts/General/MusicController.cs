/*
 * Fades the attached AudioSource's volume toward a target over half a second of unscaled time, so
 * Time.timeScale does not slow it. Once FadeOutMusic(true) runs, done stays set and later fade
 * calls are ignored.
 */
using tactical.gamemode;
using UnityEngine;

public class MusicController : MonoBehaviour
{
	private AudioSource audioSource;

	private float startTime;
	private bool done = false;
	private float targetVolume = 0.25f;
	private float duration = 0.5f;

	// Use this for initialization
	void Start ()
    {
        audioSource = GetComponent<AudioSource>();

        if (audioSource != null)
        {
            targetVolume = audioSource.volume;
        }

    }

	// Update is called once per frame
	void Update ()
    {
        if (!audioSource)
        {
            return;
        }

		// t passes 1 after duration seconds, and SmoothStep clamps it, so the volume then rests at
		// the target.
		float t = (Time.unscaledTime - startTime) / duration;
		audioSource.volume = Mathf.SmoothStep(audioSource.volume, targetVolume, t);
	}

	public void FadeOutMusic(bool finishedLevel = false)
	{
        if (!done)
        {
            startTime = Time.unscaledTime;
            targetVolume = 0;
            done = finishedLevel;
        }
	}

	public void FadeInMusic()
	{
        if (!done)
        {
            startTime = Time.unscaledTime;
            targetVolume = 0.5f;
        }
	}

	public AudioSource GetAudioSource()
	{	
		return audioSource;
	}
}
