using UnityEngine;
using tactical.sound;


namespace tactical.misc
{
	/// <summary>
	/// Repeats a cycle: wait a random gap, switch the effects on for a random duration, then switch
	/// them off. With oneShot the component disables itself after one cycle.
	/// </summary>
	public class NoiseMaker : MonoBehaviour
	{
		[SerializeField]
		private	bool	oneShot;

		[SerializeField]
		bool	alwaysPlay;

		[SerializeField]
		float	maxTimeSoundIsPlayed = 5.5f;
		[SerializeField]
		float	minTimeSoundIsPlayed = 5.0f;

		[SerializeField]
		float	maxTimeBetweenSounds = 3.5f;
		[SerializeField]
		float	minTimeBetweenSounds = 2.5f;

		[SerializeField]
		float	soundVolume = 1.0f;

		[SerializeField]
		string	soundName;

		// A timer that keeps track of how long we have to play the sound
		float	soundPlayingTimer;
		// A timer that keeps track of how long to wait between playing sounds
		float	timeBetweenTimer;

		ParticleSystem	particleSystem;
		Animator		animator;
		Light			light;
		EnvironmentNoise environmentNoise;

		AudioSource audioSource;

		
		// Use this for initialization
		void Start ()
		{
			environmentNoise = FindObjectOfType <EnvironmentNoise> ();

			//searches for a child emitter for particles to enable
			particleSystem = GetComponent<ParticleSystem> ();

			//search for animator on gameobject
			animator = GetComponent <Animator> ();

			//search for a light component to simulate visibility
			light = GetComponent <Light> ();
			
			if (light != null) {
				light.enabled = false;
			}

			//set up random start values
			timeBetweenTimer = Random.Range (minTimeBetweenSounds, maxTimeBetweenSounds);

			if (oneShot) {
				soundPlayingTimer = Random.Range(minTimeSoundIsPlayed, maxTimeSoundIsPlayed);
			}
		}


		void Update ()
		{
			// With alwaysPlay nothing here runs, so the effects are never toggled and no sound is
			// started by this component.
			if (alwaysPlay) {
				return;
			}

			// A positive gap timer means the waiting phase. Otherwise the component is in the
			// playing phase until the sound timer runs out.
			if (timeBetweenTimer > 0)
			{
				timeBetweenTimer -= Time.deltaTime;

				if (timeBetweenTimer <= 0.0f)
				{
					// turn on all event noise systems
					if (animator != null) {
						animator.StartPlayback ();
					}
					if (particleSystem != null)
					{	particleSystem.Play ();
					}
					if (light != null) {
						light.enabled = true;
					}
					if (environmentNoise != null) {
						environmentNoise.AddNoise ();
					}

					soundPlayingTimer = Random.Range (minTimeSoundIsPlayed, maxTimeSoundIsPlayed);
				}
			}
			else {
				soundPlayingTimer -= Time.deltaTime;

				// The sound is requested again whenever the previous one has finished, so it
				// repeats for the whole playing phase.
				if (soundName.Length > 0) {
					if (audioSource) {
						if (!audioSource.isPlaying) {
							audioSource = SoundManager.instance.PlaySound (soundName, soundVolume, transform.position, 200, 128);
						}
					}
					else {
						audioSource = SoundManager.instance.PlaySound (soundName, soundVolume, transform.position, 200, 128);
					}
				}

				if (soundPlayingTimer <= 0.0f) {
					if (animator != null) {
						animator.StopPlayback ();
					}
					if (particleSystem != null) {
						particleSystem.Stop ();
					}
					if (light != null) {
						light.enabled = false;
					}
					if (environmentNoise != null) {
						environmentNoise.RemoveNoise ();
					}

					if (oneShot) {
						enabled = false;
					}
					else {
						// Re-arming the gap timer returns to the waiting phase on the next frame.
						timeBetweenTimer = Random.Range (minTimeBetweenSounds, maxTimeBetweenSounds);
					}
				}
			}
		}
	}
}
